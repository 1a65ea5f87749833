using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Asks for a URL to play.
    /// </summary>
    public class OpenURLMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public OpenURLMenuHotKeyAction() : base(Loc.g.GetString("OpenURL"), Shortcuts.OpenURL) { }

        public override bool Execute()
        {
            if (Window == null)
                return false;
            Window.RaisePopupDlgPanel(ELeftSideMode.OpenURL, new DlgPanelInitParams());
            return true;
        }
    }
}
