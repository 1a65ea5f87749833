/*
 * Menu panel whose items come from MenuModelsFactory for a given menu mode and init parameters.
 * Each factory entry becomes a MenuItemModel in the root group, and entries flagged as dividers
 * get a divider view first. The panel rebuilds its items when the localization changes and
 * unsubscribes from that event in BeforeDestroy.
 */
using UIC.UIElementModels;
using UIC.LeftSide;
using UIC.AppWindows;
using UIC.PlatformDepended;
using UIC.MenuModels;
using BaseEngine;
using BaseTypes;
using Tools;

namespace UIC.DialogPanels.Other
{
    public class MenuDlgPanel : BaseDlgPanel
    {
        private DlgPanelInitParams _Params;
        private EMenuMode _Mode;

        public MenuDlgPanel(ContextParams cp, EMenuMode mode, DlgPanelInitParams imps, ref int focusedItem)
            : base(cp)
        {
            _Mode = mode;
            _Params = imps;
            CreateMenu(ref focusedItem);
            Loc.OnLocalizationChanged += Loc_OnLocalizationChanged;
        }

        private void Loc_OnLocalizationChanged()
        {
            // Existing children are cleared first so the rebuild does not duplicate items; the
            // focus result of the rebuild is not used.
            Creator.RootGroup.ClearChilds();
            int focusedItem = -1;
            CreateMenu(ref focusedItem);
        }

        private void CreateMenu(ref int focusedItem)
        {
            UicMenuItemList list = new UicMenuItemList(this.OwnerAppWindow);

            int selectedItem = -1;

            MenuModelsFactory.CreateMenus2(_Mode, _Params, list, ref selectedItem, false);

            // i counts factory entries and v counts visual rows, including divider views. For
            // entries [A, div B, C] with C selected, B moves v from 1 to 2, C gets v = 3, and
            // focusedItem is 3.
            for (int i = 0, v = 0; i < list.Count; i++, v++)
            {
                if (list[i].IsDiv)
                {
                    UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                    v++;
                }
                new MenuItemModel(this, i, list[i], selectedItem);
                if (selectedItem == i)
                    focusedItem = v;
            }
        }

        /// <summary>
        /// Only the mode is replaced; _Params keeps the values given to the constructor, and the
        /// owner window is asked to refresh the menu panel view.
        /// </summary>
        public override void OnUpdateOfParameter(DlgPanelInitParams imps)
        {
            _Mode = imps.MenuMode;
            OwnerAppWindow.IUIMainApi_UpdateMenuPanelView();
        }

        public override bool IsNeedButtons()
        {
            return false;
        }
        public override string GetCaption()
        {
            return MenuModelsFactory.GetMenuCaption(_Mode, _Params.ParentItem, OwnerAppWindow);
        }
        public override void BeforeDestroy()
        {
            Loc.OnLocalizationChanged -= Loc_OnLocalizationChanged;
            base.BeforeDestroy();

        }
    }
}
