/*
 * Connects SchedulerProcessor to the engines and the UI. Init starts the processor in MsScheduler
 * mode with this object as its ICommandPerformance callback, then creates a 2000 ms timer whose
 * ticks call SchedulerProcessor.OnTimer; Done destroys the timer and stops the processor. Calls
 * into the processor are serialized by lock(this). The processor calls back through the
 * ICommandPerformance methods to show reminders, switch channels and start recordings, with UI
 * work marshalled to the UI thread. After an engine stops a recording, AfterStopRecording2 carries
 * out the item's finish command unless closing.
 */
using TALSALIA.Engines;
using NoPCL;
using System;
using System.Collections.Generic;

namespace TALSALIA.Scheduler
{
    public class TALSALIAScheduler : ICommandPerformance
    {
        private NoPCL.Timer _Timer = null;

        /// <summary>
        /// Set by Done; queued UI callbacks check it so they do nothing once shutdown has begun.
        /// </summary>
        private bool _bClosing = false;
        /// <summary>
        /// Logging is set up before Start; if Start fails, false is returned and no timer is
        /// created.
        /// </summary>
        public bool Init()
        {
            SchedulerProcessor.InitLog(Tools.MyFolders.GetLogsPath(), Tools.Log.bEnabledLogs);
            _bClosing = false;
            PlatformDepended.SchedulerPlatformApi.OnInit();
            if (!SchedulerProcessor.Start(new SCreateInstanceParams2() { m_Mode= ESchedulerMode.MsScheduler, m_PipMode=false, m_DataPath= Tools.MyFolders.GetDataPath(), m_pCommandPerformance = this })) return false;
            _Timer = API.Owner.Timer_Create(2000, OnTimer, 0);
            return true;
        }
        
        private void OnTimer()
        {
            // The lock keeps a tick from overlapping list reads, item edits or Done.
            lock (this)
            {
                SchedulerProcessor.OnTimer();
            }
        }
        public void Resume()
        {
        }

        public void Pause()
        {
        }

        public void Done()
        {
            // Set before taking the lock, so UI callbacks already queued see closing even while a
            // tick is still running.
            _bClosing = true;
            lock (this)
            {
                if (_Timer != null) 
                {
                    API.Owner.Timer_Destroy(_Timer);
                    _Timer = null;
                }
                SchedulerProcessor.Stop();
            }
        }

        /// <summary>
        /// Looks up the record's graph, which may be null, and forwards to the shared instance _m
        /// rather than to this.
        /// </summary>
        public void OnUpdateRecordStateProc(BaseEngine.RecordProcessID recID, BaseEngine.ERecordUpdateType state, string fname, ESchedulerCommand finishComand)
        {
            BaseEngine.Graph gr = Engines.Main.GetGraph(recID.GetGraphID());
             _m.AfterStopRecording2(state, finishComand, gr);
        }

        /// <summary>
        /// Acts only on RecordStopedFromEngine with a finish command other than DoNothing. The
        /// command runs later on the UI thread: StopChannel closes the graph if present, Exit2
        /// raises app closing, and StandBy and Hibernate both call Sleep. Each check re-reads
        /// _bClosing because Done may run between queuing and execution.
        /// </summary>
        public void AfterStopRecording2(BaseEngine.ERecordUpdateType updateType, ESchedulerCommand finalAction, BaseEngine.Graph graphOrNull)
        {
            if ((updateType == BaseEngine.ERecordUpdateType.RecordStopedFromEngine)&&(finalAction!= ESchedulerCommand.DoNothing))
            {
                PlatformDepended.Sync.UIRunAsync(delegate ()
                {
                    if ((!_bClosing) && (finalAction == ESchedulerCommand.StopChannel))
                    {
                        if (graphOrNull != null)
                        {
                            graphOrNull.Close();
                        }
                    }

                    if ((!_bClosing) && (finalAction == ESchedulerCommand.Exit2))
                    {
                        PlatformDepended.Application.RaiseClosingApp();
                    }
                    if ((!_bClosing) && (finalAction == ESchedulerCommand.StandBy))
                    {
                        PlatformDepended.SystemFunctions.Sleep();
                    }

                    if ((!_bClosing) && (finalAction == ESchedulerCommand.Hibernate))
                    {
                        PlatformDepended.SystemFunctions.Sleep();
                    }

                });
            }
        }

        public List<SchedulerItem> GetList()
        {
            List<SchedulerItem> res = null;
            lock (this)
            {
                res = SchedulerProcessor.GetList();
            }
            return res;

        }
        public void AddSchedulerItem(SchedulerItem it)
        {
            lock (this)
            {
                SchedulerProcessor.AddItem(it);
            }
        }
        /// <summary>
        /// Deletes by m_ID only, passed to the processor as a one-element list.
        /// </summary>
        public void DeleteSchedulerItem(SchedulerItem it)
        {
            List<int> _SList = new List<int>();
            _SList.Add(it.m_ID);
            lock (this)
            {
                SchedulerProcessor.DeleteItems(_SList);
            }

        }
        public bool SetItemAfterEdit(SchedulerItem item)
        {
            lock (this)
            {
                // Every edited item is set to one tuner before it is stored, whatever the caller
                // set.
                item.m_TunersCount = 1;
                SchedulerProcessor.SetItemAfterEdit(item);
            }
            return true;
            
        }

        /// <summary>
        /// Intervals for the listed channels between start_time and end_time, as computed by the
        /// processor under the lock.
        /// </summary>
        public List<STimeInterval> GetIntervals(List<BaseTypes.ChannelID> channel_id_list, DateTime start_time, DateTime end_time)
        {
            List<STimeInterval> res = null;
            lock (this)
            {
                res = SchedulerProcessor.GetIntervals(channel_id_list, start_time, end_time);
            }
            return res;
        }

        #region implementation of interface ICommandPerformance

        /// <summary>
        /// Returns true at once without waiting for the dialog, which is skipped if closing.
        /// </summary>
        public bool ICommandPerformance_Reminder(int ItemID, SReminderParams p)
        {
            PlatformDepended.Sync.UIRunAsync(delegate ()
            {
                if (!_bClosing)
                {
                    PlatformDepended.Dialogs.ShowReminder(p);
                }

            });


            return true;
        }

        /// <summary>
        /// Handles no commands and always returns false.
        /// </summary>
        public bool ICommandPerformance_DoCommand(int ItemID, ESchedulerCommand cmd, string param)
        {
            return false;
        }

        /// <summary>
        /// If the requested channel is already current and any playback runs, no switch happens and
        /// the current graph's ID, or Invalid when there is none, is returned. Otherwise the mode
        /// maps to a child channel mode, with other modes keeping the default from
        /// ParamsForChannelID. A channel missing from the base is logged and returns Invalid with
        /// isError true.
        /// </summary>
        public BaseEngine.GraphID ICommandPerformance_SetChannel(SchedulerItem Item, DateTime startTime, SSetChannelParams p, out bool isError)
        {
            SetChannelParams prm;
            BaseTypes.Channel cur = CurrentChannelStore.Engine_GetCurrentChannel();
            bool _bSkip = (cur != null) && (cur.m_ID.CompareIDes(p.m_ChannelID) == 0) && (Main.IsAnyPlayback());

            BaseEngine.GraphID res = BaseEngine.GraphID.Invalid();
            if (!_bSkip)
            {
                prm = SetChannelParams.ParamsForChannelID(p.m_ChannelID, true);
                if (p.m_Mode == ESchedulerSetChannelMode.BackgroundRecord)
                {
                    prm.SetChildChannelMode = BaseEngine.ESetChildChannelMode.BackgroundRecord;
                }
                if (p.m_Mode == ESchedulerSetChannelMode.Child)
                {
                    prm.SetChildChannelMode = BaseEngine.ESetChildChannelMode.Child;
                }
                if (p.m_Mode == ESchedulerSetChannelMode.Background2)
                {
                    prm.SetChildChannelMode = BaseEngine.ESetChildChannelMode.Background2;
                }



                if (prm.Channel == null)
                {
                    SchedulerProcessor.Log("Error! channel not in base");
                    isError = true;
                    return BaseEngine.GraphID.Invalid();
                }
                isError = false;
                // Blocks until the UI thread has switched, so res holds the new graph ID when
                // returned.
                PlatformDepended.Sync.UIRunSyncAndWait(delegate () { res = Engines.Main.SetCurrentChannel(prm); });
            }
            else
            {
                isError = false;
                BaseEngine.Graph gr2 = Engines.Main.GetCurrentGraph();
                res = gr2 != null ? gr2.ID : BaseEngine.GraphID.Invalid();
            }
            return res;
        }

        /// <summary>
        /// Runs on the UI thread and waits, so result is set before returning. It stays null if
        /// closing, if the graph is gone, or if DoRecord returns null. A result other than Ok shows
        /// an error with the file name as DoRecord left it through ref.
        /// </summary>
        public BaseEngine.RecordProcessID ICommandPerformance_StartRecord(SchedulerItem ItemID, BaseTypes.ChannelID chID, SRecordStartParams p)
        {
            BaseEngine.RecordProcessID result = null;
            PlatformDepended.Sync.UIRunSyncAndWait(delegate ()
            {
                if (!_bClosing)
                {
                    BaseEngine.Graph gr2 = Engines.Main.GetGraph(p.m_GraphID);
                    if (gr2 != null)
                    {
                        string fname = p.m_FileName;
                        BaseEngine.ERecordResult res;
                        result = Engines.Record.DoRecord(true, gr2, ref fname, p.m_ClipDurationOr0, p.m_FinishAction, Engines.Settings.CpcEnginesOptions.RecordFormat, out res, false);
                        if (res != BaseEngine.ERecordResult.Ok)
                        {
                            PlatformDepended.Dialogs.ShowRecordErrorMessage(res, fname);
                        }
                    }
                    else
                    {
                        SchedulerProcessor.Log("Error! Npt graph1 " + p.m_GraphID.UnsafeID.ToString());
                    }

                }
            });

            return result;
        }

        public void ICommandPerformance_OnError(int ItemID, EErrors err)
        {
        }

        
        /// <summary>
        /// Always reports success.
        /// </summary>
        public bool ICommandPerformance_EngineControl(bool start)
        {
            return true;
        }


        #endregion

        /// <summary>
        /// Both delegate to the platform API to add or remove the item's job in the operating
        /// system scheduler.
        /// </summary>
        public bool AddMsSchedulerJob(SchedulerItem item)
        {
            return PlatformDepended.SchedulerPlatformApi.AddSchedulerJobInOs(item);
        }

        public bool DeleteMsSchedulerJob(SchedulerItem item)
        {
            return PlatformDepended.SchedulerPlatformApi.DeleteSchedulerJobInOS(item);
        }

        /// <summary>
        /// Removes the OS job of each item the processor lists, reading the list without taking the
        /// lock.
        /// </summary>
        public void ResetAllProgSchedulerItems()
        {
            List<SchedulerItem> schedList = SchedulerProcessor.GetList();
            foreach (SchedulerItem sItem in schedList)
            {
                DeleteMsSchedulerJob(sItem);
            }
        }

        /// <summary>
        /// Shared instance that OnUpdateRecordStateProc forwards to.
        /// </summary>
        public static TALSALIAScheduler _m = new TALSALIAScheduler();

    }
}
