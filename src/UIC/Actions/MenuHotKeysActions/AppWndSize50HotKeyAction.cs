using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Main window sized to 50% of the video.
    /// </summary>
    public class AppWndSize50HotKeyAction : BaseMenuHotKeyAction
    {
        public AppWndSize50HotKeyAction() : base("50%", Shortcuts.AppWndZoom50) { }

        public override bool Execute()
        {
            return Managers.AutoFitAppWindow._m != null && Managers.AutoFitAppWindow._m.SetZoom(50);
        }
    }
}
