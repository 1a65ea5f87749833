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
    /// TV-style window (video only) on/off.
    /// </summary>
    public class MainAppWindowTvWindow : BaseItemAction
    {
        public MainAppWindowTvWindow() : base(EAction.TvModeWindow, EActionType.Window, "tvwindow", "Action_TvModeWindow", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            MainAppWindowFullscreen.Toggle(PlatformDepended.EAppMainWindowFullScreenMode.TvWindow);
        }
    }
}
