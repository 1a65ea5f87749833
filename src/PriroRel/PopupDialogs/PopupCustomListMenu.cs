/*
 * Pops up a single-choice menu of strings and reports the chosen index through a callback. Short
 * lists become one focusable grid per item, added to the popup's child group; longer ones go into
 * a MyListView bound to ListItemModel2 rows. Both paths build their rows with
 * SimpleItemView.CreateSimpleView and end in EventProc or EventProc2, which close the dialog and
 * then call the callback. The static _bNeedCurrentImage, set in Show, decides for both paths
 * whether rows get a radio image column.
 */
using System;
using System.Collections.Generic;
using TALSALIA.Customization;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using ProgSharedRes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using UIC;
using UIC.AppWindows;
using UIC.PlatformDepended;
using UIC.UIElementModels.List;

namespace PriroRel.PopupDialogs
{
    public class PopupCustomListMenu : PopupBaseDialog
    {
        private IPlatformDialogs.SelectItemEventHandler _OnSelect;
        private bool _bNotReturnFocusAfterSelect;
        /// <summary>
        /// Static because ListItemCell instances are created by the list's DataTemplate through a
        /// parameterless constructor and can only read shared state; every Show overwrites it.
        /// </summary>
        private static bool _bNeedCurrentImage;
        /// <summary>
        /// Row to focus when the appearing animation ends; the list-view path resets it to -1 once
        /// it has been used.
        /// </summary>
        int _DelayedCurrent = -1;
        private List<object> _Items;

        public PopupCustomListMenu(AppWindow w) : base(w, false, 0)
        {

        }

        public bool Show(List<string> list, int current, string caption, string checkName, IPlatformDialogs.SelectItemEventHandler ev, bool notReturnFocusAfterSelect = false)
        {
            // Lists under 70 items when GlobalCPC.IsMMTV is set, otherwise under 25, are built as
            // separate views; for example, 30 items without IsMMTV go into a list view.
            bool qlist = list.Count < (GlobalCPC.IsMMTV ? 70 : 25);

            if (!qlist)
            {
                _ListView = new MyListView(OwnerAppWindow, false, true);
            }

            // An empty list returns false before any layout is created; for the short path no list
            // view exists at this point.
            if (list.Count == 0 || !CreateLayout2(caption, _ListView, "_NO_CHECK_"))
            {
                return false;
            }
            bForceDisableHideAnimation = true;
            _DelayedCurrent = current >= 0 ? current : 0;
            // A negative current means no row is marked, so no radio image column is created, and
            // focus starts at row 0.
            _bNeedCurrentImage = current >= 0;

            _OnSelect = ev;
            _bNotReturnFocusAfterSelect = notReturnFocusAfterSelect;

            if (qlist)
            {
                CreateListOfItems(list, current);
            }
            else
            {
                UpdateSize();
                // In the list-view branch current is reset to -1, so no row gets the radio image
                // and the list starts at its first item.
                current = -1;
                CreateListView(list, current);
            }


            AfterAllControlsAdded(false);
            Show();
            return true;
        }

        private void CreateListView(List<string> list, int current)
        {
            // _Items keeps the models so that EventProc can turn a clicked model back into its
            // index.
            _Items = new List<object>();
            for (int i = 0; i < list.Count; i++)
            {
                var mi = new ListItemModel2(_ListView.ListStateAndBackground, _ListView);
                mi.Caption = list[i];
                if (current == i)
                {
                    mi.RadioImage = ProgSharedRes.UIImagesManager.UIImagesID2ImageSourceFromFile("radio_button");
                }
                _Items.Add(mi);
            }
            _ListView.HasUnevenRows = true;
            _ListView.RowHeight = -1; // unset the fixed row height
            _ListView.ItemTemplate = new DataTemplate(typeof(ListItemCell));
            current = -1;
            _ListView.SetItems(_Items, current > 0 ? current : 0, false, true);

            _ListView.OnItemClick += EventProc;
        }

        public class ListItemModel2 : FTVListItemModelBase
        {

            public string Caption { get; set; }
            public string RadioImage { get; set; }

            public ListItemModel2(ListStateAndBackground own, IListItemBaseModelClickReceiver cr) : base(own, cr)
            {
            }

            public override string GetTextForWidth()
            {
                return Caption;
            }

            public override bool IsSame(ListItemBaseModel p)
            {
                // Rows are the same only if they are the same model object.
                return this == p;
            }
        }

        public class ListItemCell : MyListView.ListItemViewCellBase
        {
            public RadioImageView _Image;

            public ListItemCell()
            {
                Init(false);
            }

            public ListItemCell(bool v)
            {
                Init(true);
            }

            private void Init(bool test)
            {
                // The image view exists only when the menu marks a current item; otherwise the
                // grid has just the caption column.
                if (PopupCustomListMenu._bNeedCurrentImage)
                {
                    _Image = new RadioImageView();
                }

                FocusableGrid grid = PopupCustomListMenu.SimpleItemView.CreateSimpleView (_Image, _Caption);

                // Bindings to the Caption and RadioImage properties of ListItemModel2 are set only
                // by the parameterless constructor; the other constructor leaves the cell unbound.
                if (!test)
                {
                    _Caption.SetBinding(Label.TextProperty, new Binding("Caption"));

                    if (_Image != null)
                    {
                        _Image.SetBinding(Image.SourceProperty, new Binding("RadioImage"));
                    }
                }
                AfterConstructor(grid, false);
                base.View = grid;
            }
        }

        private void CreateListOfItems(List<string> list, int current)
        {
            int ind = 0;
            // _DelayedCurrent falls back to 0 and becomes current only when current matches an
            // item index, so an out-of-range current focuses the first item.
            _DelayedCurrent = 0;
            foreach (string itemText in list)
            {
                View item;
                SimpleItemView sim = new SimpleItemView(itemText, current == ind, out item, this, ind);
                if (current == ind)
                {
                    _DelayedCurrent = ind;
                }
                _PopupChildElementsGroup.AddChild(item);
                ind++;
            }
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
			// The list-view path focuses the whole list; the other path focuses the child at
			// _DelayedCurrent, which CreateListOfItems set from the item index.
			if (_ListView != null)
            {
                ((AppWindowForms)OwnerAppWindow).FocusManager.DoAsyncRequestFocus(_ListView);
                _DelayedCurrent = -1;
                UpdateListViewSize();
            }
            else if (_DelayedCurrent >= 0)
            {
                if (PopupChildElementsLayout != null)
                {
                    ((AppWindowForms)OwnerAppWindow).FocusManager.DoAsyncRequestFocus(PopupChildElementsLayout.Children[_DelayedCurrent] as View);
                }
                else if (_ListView != null)
                {
                    _ListView.SelectedItem = _ListView._Items[_DelayedCurrent];
                }
            }
        }

        public class SimpleItemView
        {
            private PopupCustomListMenu _Owner;
            private int _Index;

            public SimpleItemView(string captionText, bool _checked, out View v, PopupCustomListMenu owner, int index)
            {
                _Owner = owner;
                _Index = index;

                CaptionLabel captionLabel = new CaptionLabel();
                RadioImageView radioImageView = PopupCustomListMenu._bNeedCurrentImage ? new RadioImageView() : null;

                FocusableGrid grid = CreateSimpleView( radioImageView, captionLabel);
          
                grid._FormsMyControlHelper.Click += OnClick;
                captionLabel.Text = captionText;
                if (_checked && radioImageView != null)
                {
                    radioImageView.Source = UIImagesManager.MyImageFromResource("radio_button");
                }

                v = grid;
            }

            public static FocusableGrid CreateSimpleView(RadioImageView imageOrNull, Label caption)
            {
                // One auto-height row with a star column for the caption; when an image is given,
                // a second column of fixed Font_Large width holds it on the right.
                FocusableGrid grid = new FocusableGrid(true);
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                grid._FormsMyControlHelper.IsFocusable = true;
                grid.Padding = new Microsoft.Maui.Thickness(Dimentions.LeftRightBorder, Dimentions.LeftRightBorder * 0.75, Dimentions.LeftRightBorder, Dimentions.LeftRightBorder * 0.75);

                caption.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                caption.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
                caption.Margin = new Microsoft.Maui.Thickness(0, 0, Dimentions.TextEditLeft, 0);

                FrameworkConverter.GridAdd(grid, caption, 0, 0);

                if (imageOrNull != null)
                {
                    imageOrNull.WidthRequest = Dimentions.Font_Large;
                    imageOrNull.HeightRequest = Dimentions.Font_Large;
                    imageOrNull.Aspect = Aspect.AspectFill;
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = Dimentions.Font_Large });
                    FrameworkConverter.GridAdd(grid, imageOrNull, 1, 0);
                }

                return grid;
            }

            public virtual void OnClick()
            {
                // Reports this item's position in the original list to the owner.
                _Owner.EventProc2(_Index);
            }
        }

        private void EventProc(ListItemBaseModel item)
        {
            // A null item is ignored; otherwise the index is found in _Items by reference, so it
            // matches the position in the list passed to Show.
            if (item == null) return;

            // Done ahead of Close, and the callback runs only after the dialog has closed.
            if (_bNotReturnFocusAfterSelect)
            {
                _FocusedBeforeDialog = null; // No returning automtically focus
            }

            Close();
             if (_OnSelect != null)
             {
                 _OnSelect(_Items.IndexOf(item));
             }
            
        }

        private void EventProc2(int index)
        {
            if (_bNotReturnFocusAfterSelect)
            {
                _FocusedBeforeDialog = null; // No returning automtically focus
            }

            // As in EventProc, the dialog is closed before the callback sees the index.
            Close();
            if (_OnSelect != null)
            {
                _OnSelect(index);
            }
        }


    }
}
