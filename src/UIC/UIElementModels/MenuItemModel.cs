/*
 * Menu entry model whose view is always placed in the panel's root group, not in a caller-chosen
 * group. The entry's index, the menu item and a radio index (-1 by default) are passed to the view
 * once, at creation.
 */
using UIC.DialogPanels;
using TALSALIA.Customization;
using BaseTypes;

namespace UIC.UIElementModels
{
    public class MenuItemModel : UIElementBaseModel
    {
        internal IMenuItemPanelView _View;
        private UIC.MenuModels.UicMenuItem _Item;

        public MenuItemModel(BaseDlgPanel context, int index, UIC.MenuModels.UicMenuItem item, int radioIndexIndex = -1)
            : base(context)
        {
            _Item = item;
            _View = (IMenuItemPanelView)UIElementModelsViewCreator.Factory.CreateMenuItemPanelView(context.Creator.RootGroup, this, item, index, radioIndexIndex);
        }

        public override void SetVisible(bool en)
        {
            _View.SetVisible(en);
        }
        public bool IsVisible()
        {
            return _View.IsVisible();
        }

        public override void OnSkinChanged()
        {
            _View.OnSkinChanged();
        }
        /// <summary>
        /// Left empty so that a localization change does nothing for this entry.
        /// </summary>
        public override void OnChangeLocalization()
        {
        }
    }
}
