using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Main window sized to 200% of the video.
    /// </summary>
    public class AppWndSize200HotKeyAction : BaseMenuHotKeyAction
    {
        public AppWndSize200HotKeyAction() : base("200%", Shortcuts.AppWndZoom200) { }

        public override bool Execute()
        {
            return Managers.AutoFitAppWindow._m != null && Managers.AutoFitAppWindow._m.SetZoom(200);
        }
    }
}
