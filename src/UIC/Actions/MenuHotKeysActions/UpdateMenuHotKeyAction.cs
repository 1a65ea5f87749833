using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Checks for a new version of the application.
    /// </summary>
    public class UpdateMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public UpdateMenuHotKeyAction() : base(Loc.g.GetString("Update"), Shortcuts.Update) { }

        public override bool Execute()
        {
            var tasks = new List<ExchangeHub.Task>();
            ExchangeHub.AppUpdate.VersionCheckerCreator._m.Create2(tasks, ExchangeHub.Task.EForceMode.ShowError | ExchangeHub.Task.EForceMode.ShowNoResult, null);
            if (tasks.Count == 0)
                return false;
            // The panel shows the errors of the check (offline: the site not reached): it opens before the check is queued.
            Window?.IUIMainApi_SwitchMode(ELeftSideMode.UpdatingStatus, ERightSideMode.NoChange, new DlgPanelInitParams());
            ExchangeHub.TaskManager._m.AddTasks(tasks);
            return true;
        }
    }
}
