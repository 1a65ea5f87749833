using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Main window sized to 100% of the video.
    /// </summary>
    public class AppWndSize100HotKeyAction : BaseMenuHotKeyAction
    {
        public AppWndSize100HotKeyAction() : base("100%", Shortcuts.AppWndZoom100) { }

        public override bool Execute()
        {
            return Managers.AutoFitAppWindow._m != null && Managers.AutoFitAppWindow._m.SetZoom(100);
        }
    }
}
