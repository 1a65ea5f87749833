using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Opens the options.
    /// </summary>
    public class UicOptionsMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public UicOptionsMenuHotKeyAction() : base(Loc.g.GetString("Options"), Shortcuts.SettingsOptions) { }

        public override bool Execute()
        {
            if (Window == null)
                return false;
            Window.IUIMainApi_SwitchMode(ELeftSideMode.Menu, ERightSideMode.NoChange, new DlgPanelInitParams(EMenuMode.OptionsRoot));
            return true;
        }
    }
}
