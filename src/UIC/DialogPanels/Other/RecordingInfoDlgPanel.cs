/*
 * Shows elapsed duration, file size and free disk space for one recording, with channel and file
 * name when its graph description is known. ObjectParam can be a Graph, whose active recording is
 * used, or a RecordProcessID. A timer polls the record status on a thread-pool thread every 500 ms
 * and posts UpdateStatus to the UI thread. _csTimer and _bWorking stop that work after
 * BeforeDestroy. Cancel, captioned Stop, closes the graph or stops the recording.
 */
using System;
using System.Text;
using UIC.UIElementModels;
using UIC.UIElementModels.Folder;
using BaseEngine;
using Tools;

namespace UIC.DialogPanels.Other
{
    class RecordingInfoDlgPanel : BaseDlgPanel
    {
        static object _cs = 1;
        RecordProcessID _RecordID;
        Graph _Graph;
        RecordStatus _RecordStatus;
        LabelModel _DurationLabel;
        LabelModel _SizeLabel;
        LabelModel _FreeLabel;
        System.Threading.Timer _Timer;
        GraphDescription _GraphDescription;
        /// <summary>
        /// Cleared in BeforeDestroy; read under _csTimer by the timer callback and by its queued UI
        /// update.
        /// </summary>
        bool _bWorking = true;
        /// <summary>
        /// Lock object, a boxed int owned by this instance, that guards _bWorking and _Timer.
        /// </summary>
        object _csTimer =1;

        public RecordingInfoDlgPanel(ContextParams cp, DlgPanelInitParams pip) : base(cp)
        {
            // A Graph is used as is; any other ObjectParam is cast to RecordProcessID, and with a
            // graph the id comes from its recording, which may be null.
            _Graph = pip.ObjectParam as Graph;
            if(_Graph == null)
                _RecordID = (RecordProcessID)pip.ObjectParam;
            else
                _RecordID = _Graph.IsAnyRecordingInGraph();

            // With no recording, status stays null: no status update, no timer, an empty caption.
            if (null != _RecordID)
            {
                _RecordStatus = _RecordID.GetStatus();
                _GraphDescription = TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.GetDescription(_RecordID.GetGraphID());
            }

            _DurationLabel = new LabelModel(this, Creator.RootGroup, "", false, false, false);
            _SizeLabel = new LabelModel(this, Creator.RootGroup, "", false, false, false);
            _FreeLabel = new LabelModel(this, Creator.RootGroup, "", false, false, false);
            // The channel and file-name lines appear only when a graph description was found, and
            // that happens only when a record id exists.
            if (_GraphDescription != null)
            {
                UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                BaseTypes.Channel channelDsc = ChList.ChannelList._m.FindChannel(_GraphDescription.m_ChannelID);
                if (channelDsc != null)
                {
                    new LabelModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Channel") + ": " + channelDsc.m_Caption, false, false, false);
                }
                new LabelModel(this, Creator.RootGroup, MyFolders.RemoveRecordPathIfNeed(_RecordStatus.m_FileName), false, false, false);
            }
            if (null != _RecordStatus)
                UpdateStatus();
             // First tick after 100 ms, then every 500 ms; no timer is started without a record
             // id.
             if (null == _Timer && null != _RecordID)
                _Timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTimer), this, 100, 500);
        }

        /// <summary>
        /// Caption preference: graph description caption, then the recorded file name, then an
        /// empty string.
        /// </summary>
        public override string GetCaption()
        {
            if (_GraphDescription != null)
            {
                return _GraphDescription.m_Caption;
            }
            return _RecordStatus != null ? MyFolders.RemoveRecordPathIfNeed(_RecordStatus.m_FileName) : "";
        }

        public override string GetCancelCaption()
        {
            return TALSALIA.Loc.g.GetString("Stop");
        }

        public override string GetCustomButtonCaptionOrNull()
        {
            if ((TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3)
                || (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB))
                return TALSALIA.Loc.g.GetString("Edit");
            return base.GetCustomButtonCaptionOrNull();
        }

        public override bool DoCustomButton()
        {
            // The edit dialog receives the same record id this panel shows.
            DlgPanelInitParams pip = new DlgPanelInitParams();
            pip.ObjectParam = _RecordID;
            OwnerAppWindow.RaisePopupDlgPanel(LeftSide.ELeftSideMode.RecordingEditDlg, pip);
            return false;
        }

        void UpdateStatus()
        {
            TimeSpan dltTime = DateTime.UtcNow - _RecordStatus.m_UtcStartTime;
            // Seconds are rounded up unless just past a whole second: 12.3 s gives (int)13.29 =
            // 13, and 12.0 s gives (int)12.99 = 12.
            dltTime = TimeSpan.FromSeconds((int)(dltTime.TotalSeconds + 0.99));
            string Duration = TALSALIA.Loc.g.GetString("Duration") + ": " + dltTime.ToString("T");
            // A finish time of DateTime.MinValue means none is set; otherwise the start-to-finish
            // length is appended in parentheses.
            if (_RecordStatus.m_UtcFinishTime != DateTime.MinValue)
            {
                dltTime = _RecordStatus.m_UtcFinishTime - _RecordStatus.m_UtcStartTime;
                dltTime = TimeSpan.FromSeconds( (int)(dltTime.TotalSeconds + 0.99) );
                Duration += string.Format(" ({0})", dltTime.ToString( "T") );
            }
            _DurationLabel.SetText(Duration);
            _SizeLabel.SetText(TALSALIA.Loc.g.GetString("Size") + ": " + MyStrings.MyInt64SizeToStringSize(_RecordStatus.m_FileSize));
            _FreeLabel.SetText(TALSALIA.Loc.g.GetString("Free on disk") + ": " + MyStrings.MyInt64SizeToStringSize(_RecordStatus.m_FreeOnDisk));
        }

        void OnTimer(object v) 
        {
            lock (_csTimer)
            {
                if (!_bWorking)
                    return;

                // The status is fetched on the timer thread, while the label update is queued; the
                // queued action checks _bWorking again because it can run after BeforeDestroy.
                _RecordStatus = _RecordID.GetStatus();
                TALSALIA.PlatformDepended.Sync.UIRunAsync(
                     () =>
                    {
                        lock (_csTimer)
                        {
                            if (_bWorking)
                                UpdateStatus();
                        }
                    });
            }
        }
        public override bool OnCancel()
        {
            base.OnCancel();
            // With a Graph the whole graph is closed; otherwise only the record process is
            // stopped.
            if (_Graph != null)
            {
                _Graph.Close();
            }
            else
            {
                _RecordID.Stop();
            }
            return false;
        }
        public override void BeforeDestroy()
        {
            try
            {
                // Clearing the flag and disposing the timer under the same lock means no tick is
                // part-way through its work; any exception is swallowed so base.BeforeDestroy
                // still runs.
                lock (_csTimer)
                {
                    _bWorking = false;
                    if (_Timer != null)
                    {
                        _Timer.Dispose();
                    }
                    _Timer = null;
                }
            }
            catch { }
            base.BeforeDestroy();
        }

        public override string GetOKButtonCaptionOrNull()
        {
            return TALSALIA.Loc.g.GetString("Button_OK");
        }
    }
}
