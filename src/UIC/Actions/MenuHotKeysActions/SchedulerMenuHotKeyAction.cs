using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Opens the scheduler.
    /// </summary>
    public class SchedulerMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public SchedulerMenuHotKeyAction() : base(Loc.g.GetString("Scheduler"), Shortcuts.Scheduler) { }

        public override bool Execute()
        {
            if (Window == null)
                return false;
            Window.IUIMainApi_SwitchMode(ELeftSideMode.SchedulerCommandsMenu, ERightSideMode.Scheduler, new DlgPanelInitParams());
            return true;
        }
    }
}
