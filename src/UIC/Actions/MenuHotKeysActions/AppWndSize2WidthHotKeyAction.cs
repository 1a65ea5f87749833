using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Main window height fitted to the video for its width.
    /// </summary>
    public class AppWndSize2WidthHotKeyAction : BaseMenuHotKeyAction
    {
        public AppWndSize2WidthHotKeyAction() : base(Loc.g.GetString("AppWndSize_Width"), Shortcuts.AppWndZoom2Width) { }

        public override bool Execute()
        {
            return Managers.AutoFitAppWindow._m != null && Managers.AutoFitAppWindow._m.SetZoom(-2);
        }
    }
}
