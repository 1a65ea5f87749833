/*
 * Tracks which list item is hovered, pressed, selected and marked, plus whether the list has
 * focus, and maps an item to the background color for its state. Each On... method swaps one of
 * these roles. When asked to, it makes both the previous and the new item update their background
 * and raises UpdateItemBackground for each. The colors are static, so all instances share them.
 */
using UIC.Helpers;

namespace UIC.UIElementModels.List
{
    public class ListStateAndBackground
    {
        public delegate void UpdateItemBackgroundHandler(ListItemBaseModel item);

        public delegate void ItemSelectHandler(ListItemBaseModel ev);

        /// <summary>
        /// Typed as object, so any color representation can be stored; GetColorForItemModel returns
        /// them unchanged.
        /// </summary>
        public static object MouseOverColor;
        public static object PressedColor;
        public static object FocusedColor;
        public static object ActiveButNotFocusedColor;
        public static object GroupFolderColor;
        public static object MarkColor;
        public static object TransparentColor;

        public event UpdateItemBackgroundHandler UpdateItemBackground;
        public event ItemSelectHandler ItemSelected;

        private ListItemBaseModel _ItemForcePressed;
        private ListItemBaseModel _ItemMouseOver;

        private ListItemBaseModel _MarkedItem;
        public ListItemBaseModel MarkedItem => _MarkedItem;

        private ListItemBaseModel _SelectedItem;
        public ListItemBaseModel SelectedItem => _SelectedItem;

        private bool _bFocused;
        public bool bFocused => _bFocused;


        public ListStateAndBackground()
        {
        }

        /// <summary>
        /// Checks in fixed priority: hover, then pressed, then selected, then marked. For example
        /// an item that is both selected and under the mouse gets MouseOverColor. The selected
        /// item's color depends on focus.
        /// </summary>
        public object GetColorForItemModel(ListItemBaseModel item)
        {
            if (_ItemMouseOver == item && _ItemMouseOver != null)
            {
                return MouseOverColor;
            }

            if (_ItemForcePressed == item && _ItemForcePressed != null)
            {
                return PressedColor;
            }

            if (_SelectedItem == item)
            {
                return _bFocused ? FocusedColor : ActiveButNotFocusedColor;
            }

            if (_MarkedItem == item)
            {
                return MarkColor;
            }

            // Items with no special state get GroupFolderColor if they are group headers or fake
            // items, otherwise the transparent color.
            return item.IsGroupHeaderOrFakeItem() ? GroupFolderColor : TransparentColor;
        }

        /// <summary>
        /// Repeated calls with the same value do nothing; only the selected item repaints, since
        /// focus affects no other color.
        /// </summary>
        public void OnFocus(bool f)
        {
            if (_bFocused == f)
            {
                return;
            }

            _bFocused = f;
            if (_SelectedItem != null)
            {
                _SelectedItem.UpdateBackgroundColor();
                UpdateItemBackground?.Invoke(_SelectedItem);
            }
        }

        /// <summary>
        /// Setting the same item again does nothing. ItemSelected fires on every change, also when
        /// updateBackground is false and when p is null to clear the selection.
        /// </summary>
        public void OnSelect(ListItemBaseModel p, bool updateBackground)
        {
            if (_SelectedItem != p)
            {
                var old = _SelectedItem;
                _SelectedItem = p;

                if (updateBackground)
                {
                    if (old != null)
                    {
                        old.UpdateBackgroundColor();
                        UpdateItemBackground?.Invoke(old);
                    }

                    if (_SelectedItem != null)
                    {
                        _SelectedItem.UpdateBackgroundColor();
                        UpdateItemBackground?.Invoke(_SelectedItem);
                    }
                }

                ItemSelected?.Invoke(p);
            }
        }

        /// <summary>
        /// Works like OnSelect but raises no selection event.
        /// </summary>
        public void OnMarkedItem(ListItemBaseModel p, bool updateBackground)
        {
            if (_MarkedItem != p)
            {
                var old = _MarkedItem;
                _MarkedItem = p;

                if (updateBackground)
                {
                    if (old != null)
                    {
                        old.UpdateBackgroundColor();
                        UpdateItemBackground?.Invoke(old);
                    }

                    if (_MarkedItem != null)
                    {
                        _MarkedItem.UpdateBackgroundColor();
                        UpdateItemBackground?.Invoke(_MarkedItem);
                    }
                }
            }
        }

        /// <summary>
        /// Passing null clears the pressed state and repaints the previously pressed item.
        /// </summary>
        public void OnPressed(ListItemBaseModel p, bool updateBackground)
        {
            if (_ItemForcePressed != p)
            {
                var old = _ItemForcePressed;
                _ItemForcePressed = p;

                if (updateBackground)
                {
                    if (old != null)
                    {
                        old.UpdateBackgroundColor();
                        UpdateItemBackground?.Invoke(old);
                    }

                    if (_ItemForcePressed != null)
                    {
                        _ItemForcePressed.UpdateBackgroundColor();
                        UpdateItemBackground?.Invoke(_ItemForcePressed);
                    }
                }
            }
        }

        public void OnMouseEnter(ListItemBaseModel p, bool updateBackground)
        {
            if (_ItemMouseOver != p)
            {
                var old = _ItemMouseOver;
                _ItemMouseOver = p;

                if (updateBackground)
                {
                    if (old != null)
                    {
                        old.UpdateBackgroundColor();
                        UpdateItemBackground?.Invoke(old);
                    }

                    if (_ItemMouseOver != null)
                    {
                        _ItemMouseOver.UpdateBackgroundColor();
                        UpdateItemBackground?.Invoke(_ItemMouseOver);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the hover state only if p is still the hovered item, so an exit that arrives
        /// after the pointer already entered another item keeps that newer item highlighted.
        /// </summary>
        public void OnMouseExit(ListItemBaseModel p, bool updateBackground)
        {
            if (_ItemMouseOver == p)
            {
                var old = _ItemMouseOver;
                _ItemMouseOver = null;
                if (updateBackground && old != null)
                {
                    old.UpdateBackgroundColor();
                    UpdateItemBackground?.Invoke(old);
                }
            }
        }
    }
}
