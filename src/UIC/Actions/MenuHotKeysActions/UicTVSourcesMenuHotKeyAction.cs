using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Opens the TV sources page.
    /// </summary>
    public class UicTVSourcesMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public UicTVSourcesMenuHotKeyAction() : base(Loc.g.GetString("TV Sources"), Shortcuts.SettingsTVSources) { }

        public override bool Execute()
        {
            if (Window == null || TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.TvSources))
                return false;
            Window.IUIMainApi_SwitchMode(ELeftSideMode.TvSources, ERightSideMode.NoneExt2, new DlgPanelInitParams());
            return true;
        }
    }
}
