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
    /// Minimizes the main window.
    /// </summary>
    public class MainAppWindowMinimization : BaseItemAction
    {
        public MainAppWindowMinimization() : base(EAction.AppWindowMinimization, EActionType.Window, "minimize", "Action_AppWindowMinimization", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            AppWindows.AppWindowsManager.MainWindow?.PlatformDependedWindowApi?.IAppMainWindow_DoMinimization();
        }
    }
}
