/*
 * Shows one status line for background update tasks. The line is hidden at first and then shows
 * localized progress, completion or error text while ExchangeHub tasks run. UpdateProvider and
 * UpdateGuideLinks queue tasks and attach this model's error and finish handlers to the shared
 * task report manager once. An error switches the line to error colour, and a finish shows
 * "Completed" unless an error was shown in that round. OnDestroy must be called to detach these
 * handlers and any after-update callback from the shared manager.
 */
using System.Collections.Generic;
using System.Text;
using ExchangeHub;
using Providers;
using UIC.DialogPanels;

namespace UIC.UIElementModels
{
    public class StatusLineModel : UIElementBaseModel
    {
        private ILabelView _View;
        /// <summary>
        /// Set once the error and finish handlers are attached; it stops them being added twice and
        /// tells OnDestroy to remove them.
        /// </summary>
        private bool _onErrorUsed;
        private TaskReportManager.FinishEventHandler _afterUpdateHandler;
        // An error of the update round stays shown at its end.
        private bool _bErrorShown;
        public StatusLineModel(BaseDlgPanel context, IGroup group) : base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateStatusLineView(group, this);
            _View.SetVisible(false);
            context.Creator.bLastControlInBottom = true;
        }

        /// <summary>
        /// The handlers are removed with newly built delegates, which C# treats as equal when
        /// target and method match, so the ones added earlier are found and removed.
        /// </summary>
        public void OnDestroy()
        {
            if (_onErrorUsed)
            {
                ExchangeHub.TaskReportManager._m.OnErrorEvent -= new TaskReportManager.ErrorEventHandler(SetErrorText);
                ExchangeHub.TaskReportManager._m.OnFinishEvent -= new TaskReportManager.FinishEventHandler(_m_OnFinishEvent);
            }
            if (_afterUpdateHandler != null)
            {
                ExchangeHub.TaskReportManager._m.OnFinishEvent -= _afterUpdateHandler;
                _afterUpdateHandler = null;
            }
        }
        public void UpdateProvider(Provider prov, NoPCL.SimpleEventHandler afterUpdate)
        {
            List<ExchangeHub.Task> list = new List<ExchangeHub.Task>();
            // Cleared at the start of each round so that an error from an earlier round does not
            // block "Completed".
            _bErrorShown = false;
            // The provider fills list with the tasks to queue.
            prov.ScanOrUpdate(null, list, false);
            if (!_onErrorUsed)
            {
                ExchangeHub.TaskReportManager._m.OnErrorEvent += new TaskReportManager.ErrorEventHandler(SetErrorText);
                ExchangeHub.TaskReportManager._m.OnFinishEvent += new TaskReportManager.FinishEventHandler(_m_OnFinishEvent);
            }
            // Only the latest callback stays attached; it is detached in OnDestroy.
            if (_afterUpdateHandler != null)
            {
                ExchangeHub.TaskReportManager._m.OnFinishEvent -= _afterUpdateHandler;
                _afterUpdateHandler = null;
            }
            if (afterUpdate != null)
            {
                // The callback is wrapped in a finish handler, so it runs on every finish event
                // until it is replaced or OnDestroy detaches it.
                _afterUpdateHandler = new TaskReportManager.FinishEventHandler(() => { afterUpdate(); });
                ExchangeHub.TaskReportManager._m.OnFinishEvent += _afterUpdateHandler;
            }
            _onErrorUsed = true;
            // Tasks are queued only after the handlers are attached, so their error and finish
            // reports reach this line.
            ExchangeHub.TaskManager._m.AddTasks(list);
        }
        public void UpdateGuideLinks(bool messagebeepIfNoEvents)
        {
            ExchangeHub.UpdateProviderRequestParams up = new UpdateProviderRequestParams(new List<ExchangeHub.Task>(), ExchangeHub.Task.EForceMode.ShowError);
            up.IntervalMode = UpdateProviderRequestParams.EIntervalMode.Manual;
            ExchangeHub.TaskManager._m.GetGlobalGuideLinks(up);
            // GetGlobalGuideLinks fills up.Result. When it adds no tasks the line stays as it was,
            // and an error sound plays only if the caller asked for one.
            if (up.Result.Count > 0)
            {
                SetNormalText(TALSALIA.Loc.g.GetString("Updating"));
                if (!_onErrorUsed)
                {
                    ExchangeHub.TaskReportManager._m.OnErrorEvent += new TaskReportManager.ErrorEventHandler(SetErrorText);
                    ExchangeHub.TaskReportManager._m.OnFinishEvent += new TaskReportManager.FinishEventHandler(_m_OnFinishEvent);
                }
                _onErrorUsed = true;
                ExchangeHub.TaskManager._m.AddTasks(up.Result);
            }
            else if (messagebeepIfNoEvents)
            {
                PlatformDepended.API.UiSounds.PlayError();
            }
        }


        /// <summary>
        /// Runs on each finish event; if an error was shown after the last normal text, that error
        /// text stays.
        /// </summary>
        private void _m_OnFinishEvent()
        {
            if (!_bErrorShown)
                SetNormalText(TALSALIA.Loc.g.GetString("Completed"));
        }

        public void Hide()
        {
            _View.SetVisible(false);
        }
        /// <summary>
        /// SetNormalText clears the error flag and SetErrorText sets it. Both make the line visible
        /// and set its colour to match.
        /// </summary>
        public void SetNormalText(string t)
        {
            _bErrorShown = false;
            _View.SetVisible(true);
            _View.SetText(t);
            _View.SetErrorColor(false);
        }
        public void SetErrorText(string t)
        {
            _bErrorShown = true;
            _View.SetVisible(true);
            _View.SetText(t);
            _View.SetErrorColor(true);
        }
    }
}
