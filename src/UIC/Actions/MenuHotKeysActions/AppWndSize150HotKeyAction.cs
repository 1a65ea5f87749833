using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Main window sized to 150% of the video.
    /// </summary>
    public class AppWndSize150HotKeyAction : BaseMenuHotKeyAction
    {
        public AppWndSize150HotKeyAction() : base("150%", Shortcuts.AppWndZoom150) { }

        public override bool Execute()
        {
            return Managers.AutoFitAppWindow._m != null && Managers.AutoFitAppWindow._m.SetZoom(150);
        }
    }
}
