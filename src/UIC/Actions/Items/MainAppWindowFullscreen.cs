using System;
using System.Collections.Generic;
using BaseEngine;
using TALSALIA.Engines;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.DialogPanels;

namespace UIC.Actions.Items
{
    /// <summary>
    /// Full screen on/off for the main window.
    /// </summary>
    public class MainAppWindowFullscreen : BaseItemAction
    {
        public MainAppWindowFullscreen() : base(EAction.AppWindowFullScreen, EActionType.Window, "fullscreen", "Action_Fullscreen", MyKeycode.LeftDblClickButton) { }

        public override void Execute(ExecuteParam p)
        {
            Toggle(PlatformDepended.EAppMainWindowFullScreenMode.Fullscreen);
        }
        static PlatformDepended.IAppMainWindow MainWnd
        {
            get { return AppWindows.AppWindowsManager.MainWindow?.PlatformDependedWindowApi; }
        }
        /// <summary>mode, or back to the normal window when already in it</summary>
        internal static void Toggle(PlatformDepended.EAppMainWindowFullScreenMode mode)
        {
            var w = MainWnd;
            if (w == null)
                return;
            w.IAppMainWindow_SetFullscreenMode(w.IAppMainWindow_GetFullscreenMode() == mode ? PlatformDepended.EAppMainWindowFullScreenMode.Normal : mode);
        }
        internal static PlatformDepended.EAppMainWindowFullScreenMode Current
        {
            get { return MainWnd?.IAppMainWindow_GetFullscreenMode() ?? PlatformDepended.EAppMainWindowFullScreenMode.Normal; }
        }
        internal static void Set(PlatformDepended.EAppMainWindowFullScreenMode mode)
        {
            MainWnd?.IAppMainWindow_SetFullscreenMode(mode);
        }
    }
}
