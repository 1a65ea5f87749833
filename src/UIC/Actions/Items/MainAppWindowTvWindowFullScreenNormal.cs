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
    /// Cycles the main window: normal, TV window, full screen.
    /// </summary>
    public class MainAppWindowTvWindowFullScreenNormal : BaseItemAction
    {
        public MainAppWindowTvWindowFullScreenNormal() : base(EAction.NormalWindowFullscreenMode, EActionType.Window, "windowmode", "Action_NormalWindowFullscreenMode", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            switch (MainAppWindowFullscreen.Current)
            {
                case PlatformDepended.EAppMainWindowFullScreenMode.Normal:
                    MainAppWindowFullscreen.Set(PlatformDepended.EAppMainWindowFullScreenMode.TvWindow);
                    break;
                case PlatformDepended.EAppMainWindowFullScreenMode.TvWindow:
                    MainAppWindowFullscreen.Set(PlatformDepended.EAppMainWindowFullScreenMode.Fullscreen);
                    break;
                default:
                    MainAppWindowFullscreen.Set(PlatformDepended.EAppMainWindowFullScreenMode.Normal);
                    break;
            }
        }
    }
}
