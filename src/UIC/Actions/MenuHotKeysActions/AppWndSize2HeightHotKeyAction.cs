using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Main window width fitted to the video for its height.
    /// </summary>
    public class AppWndSize2HeightHotKeyAction : BaseMenuHotKeyAction
    {
        public AppWndSize2HeightHotKeyAction() : base(Loc.g.GetString("AppWndSize_Height"), Shortcuts.AppWndZoom2Height) { }

        public override bool Execute()
        {
            return Managers.AutoFitAppWindow._m != null && Managers.AutoFitAppWindow._m.SetZoom(-1);
        }
    }
}
