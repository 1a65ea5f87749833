using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Fitting the main window after each channel change on/off.
    /// </summary>
    public class AppWndSizeAudoModeHotKeyAction : BaseMenuHotKeyAction
    {
        public AppWndSizeAudoModeHotKeyAction() : base(Loc.g.GetString("Fit app window to video size"), Shortcuts.AppWndAutoZoom) { }

        public override bool Execute()
        {
            return Managers.AutoFitAppWindow._m != null && Managers.AutoFitAppWindow._m.SwitchAuto();
        }
    }
}
