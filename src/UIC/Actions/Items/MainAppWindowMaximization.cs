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
    /// Maximizes the main window or restores it.
    /// </summary>
    public class MainAppWindowMaximization : BaseItemAction
    {
        public MainAppWindowMaximization() : base(EAction.AppWindowMaximization, EActionType.Window, "maximize", "Action_AppWindowMaximization", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            MainAppWindowFullscreen.Toggle(PlatformDepended.EAppMainWindowFullScreenMode.Maximization);
        }
    }
}
