using System;
using ExchangeHub;
using UIC.UIElementModels;

namespace UIC.DialogPanels.UpdateDlgPanels
{
    /// <summary>
    /// Shows what the TaskManager is doing (the running task and its progress, once a second),
    /// the errors the tasks report while the panel is open, and once they finish their results.
    /// </summary>
    public class UpdatingStatusDlgPanel : BaseDlgPanel
    {
        readonly LabelModel _State;
        readonly LabelModel _Errors;
        System.Threading.Timer _Timer;
        readonly object _Lock = new object();
        string _ErrorText = "";
        readonly DateTime _Opened = DateTime.UtcNow;

        public UpdatingStatusDlgPanel(ContextParams cp, DlgPanelInitParams imps) : base(cp)
        {
            _State = new LabelModel(this, Creator.RootGroup, "", false, true);
            _Errors = new LabelModel(this, Creator.RootGroup, "", false, true);
            _Errors.SetErrorColor();
            _Errors.SetVisible(false);
            UpdateInfo();
            TaskReportManager._m.OnErrorEvent += OnTaskError;
            TaskReportManager._m.OnFinishEvent += OnTasksFinished;
            _Timer = new System.Threading.Timer(OnTimer, this, 1000, 1000);
        }

        void OnTimer(object param)
        {
            lock (_Lock)
            {
                if (_Timer != null)
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(new Action(UpdateInfo));
            }
        }

        void OnTaskError(string text)
        {
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                _ErrorText = string.IsNullOrEmpty(_ErrorText) ? text : _ErrorText + "\n" + text;
                _Errors.SetText(_ErrorText);
                _Errors.SetVisible(true);
            });
        }

        void OnTasksFinished()
        {
            TALSALIA.PlatformDepended.Sync.UIRunAsync(new Action(UpdateInfo));
        }

        void UpdateInfo()
        {
            string s = TaskManager._m.GetStateText();
            if (string.IsNullOrEmpty(s) && TaskManager._m.bAnyProcessesPresent)
                s = TALSALIA.Loc.g.GetString("Please wait updating process");
            else if (string.IsNullOrEmpty(s))
            {
                s = TALSALIA.Loc.g.GetString("Finished");
                foreach (var r in TaskReportManager._m.GetReports(TaskReport.EType.Result))
                    if (r.UtcTime >= _Opened)
                        s += "\n" + (string.IsNullOrEmpty(r.Caption) ? r.Text : r.Caption + ": " + r.Text);
            }
            _State.SetText(s);
        }

        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Updating");
        }

        public override string GetOKButtonCaptionOrNull()
        {
            return NO_OK_BUTTON;
        }

        public override string GetCancelCaption()
        {
            return TALSALIA.Loc.g.GetString("Close");
        }

        public override bool IsNoSleep()
        {
            return true;
        }

        public override void BeforeDestroy()
        {
            TaskReportManager._m.OnErrorEvent -= OnTaskError;
            TaskReportManager._m.OnFinishEvent -= OnTasksFinished;
            lock (_Lock)
            {
                _Timer?.Dispose();
                _Timer = null;
            }
            base.BeforeDestroy();
        }
    }
}
