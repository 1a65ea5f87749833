using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Opens the video on demand page.
    /// </summary>
    public class VodMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public VodMenuHotKeyAction() : base(Loc.g.GetString("VOD"), Shortcuts.Vod) { }

        public override bool Execute()
        {
            if (Window == null)
                return false;
            Window.IUIMainApi_SwitchMode(ELeftSideMode.VOD, ERightSideMode.NoneNone, new DlgPanelInitParams());
            return true;
        }
    }
}
