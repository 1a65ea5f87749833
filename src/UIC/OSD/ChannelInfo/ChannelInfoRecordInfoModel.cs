/*
 * Keeps the recording part of the channel info overlay in step with the engine. The constructor
 * subscribes to record-state updates and sets up the initial display, and OnDestroy must be called
 * to unsubscribe. Updates for a graph other than the current one are ignored, and the rest are
 * posted to the UI thread. There the file name is stored and SetRecordMode picks a layout state
 * from recording and EPG visibility. On a change, it shows or hides the record info and refreshes
 * the file name and size text. The recording flag itself lives in the shared
 * ChannelInfoModelState.
 */
using System;

using ChList;
using BaseTypes;
using Tools;
using TALSALIA.Customization;
using UIC.ChannelList;
using EPG;
using UIC.OSD.GuideInfo;
using UIC.MultiChannel;
using static TALSALIA.PlatformDepended;

namespace UIC.OSD.ChannelInfo
{
    class ChannelInfoRecordInfoModel
    {
        UIC.OSD.GuideInfo.IUICChannelInfoView _Views = null;
        ChannelInfoModelState _State = null;
        UICChannelInfoModel _ChannelInfoMode = null;

        /// <summary>
        /// Read fresh from the global graph status each time; false when no status exists.
        /// </summary>
        bool IsErrorState { get { TALSALIA.Engines.GraphStatus status = TALSALIA.Engines.GraphStatus.g_CurrentStatus; return status != null && status.IsError; } }

        public bool IsRecordingState { get { return _RecordStatus != null; } }
        /// <summary>
        /// Shown until a real file name arrives from a record update or SetRecordSize.
        /// </summary>
        String _RecordFileName = "no file name!";

        /// <summary>
        /// Each state combines recording versus info with whether the current EPG is visible (Down)
        /// or hidden (EPG).
        /// </summary>
        enum EStateMode
        {
            None,
            Record_EPG,
            Info_EPG,
            Record_Down,
            Info_Down
        }
        EStateMode _StateMode = EStateMode.None;
        bool _RecordMode = false;
        BaseEngine.RecordStatus _RecordStatus = null;

        public ChannelInfoRecordInfoModel(UIC.OSD.GuideInfo.IUICChannelInfoView views, ChannelInfoModelState s, UICChannelInfoModel model)
        {
            _Views = views;
            _State = s;
            _ChannelInfoMode = model;
            TALSALIA.Engines.StaticEngineEvents.UpdateRecordState += OnRecord;
            InitRecordInfo();
        }

        public void OnDestroy()
        {
            TALSALIA.Engines.StaticEngineEvents.UpdateRecordState -= OnRecord;
            _RecordStatus = null;
        }
        /// <summary>
        /// If the shared state already says recording, only the texts are refreshed. Otherwise the
        /// current graph is probed, and force stops SetRecordMode from returning early when the
        /// computed state matches.
        /// </summary>
        void InitRecordInfo()
        {
            if (_State.bRecording)
            {
                _Views.SetRecordFileNameTextAndHideIfEmpty(_RecordFileName);
                SetRecordSize();
            }
            else
            {
                BaseEngine.Graph graph = TALSALIA.Engines.Main.GetCurrentGraph();
                BaseEngine.RecordProcessID recID = graph!=null ? graph.IsAnyRecordingInGraph() : null;

                SetRecordMode(recID != null, true);
                if (recID != null)
                {
                    SetRecordSize();
                    _Views.SetRecordFileNameTextAndHideIfEmpty(_RecordFileName);
                }
            }
        }

        void OnRecord(BaseEngine.RecordProcessID recID, BaseEngine.ERecordUpdateType state, String fname, TALSALIA.Scheduler.ESchedulerCommand finishComand)
        {
            BaseEngine.Graph cur = TALSALIA.Engines.Main.GetCurrentGraph();
            // A null recID passes this check, so only updates belonging to another graph are
            // dropped.
            if (cur == null || recID != null && !cur.ID.Equals(recID.GetGraphID()))
                return;

            lock (_ChannelInfoMode)
            {
                // In error state the whole update is dropped, including the file name.
                if (IsErrorState )
                    return;

                // Both Started and Update mean recording is active; every other update type
                // switches recording display off.
                bool bStarted = state == BaseEngine.ERecordUpdateType.Started || state == BaseEngine.ERecordUpdateType.Update;


                Sync.UIRunAsync(() =>
				{
					lock (_ChannelInfoMode)
					{
						_RecordFileName = MyFolders.RemoveRecordPathIfNeed(fname);
						SetRecordMode(bStarted, false);
					}
				});
            }
        }
        /// <summary>
        /// Re-reads the status from the current graph on each call, so the text reflects the latest
        /// size or duration. With no graph or no recording, the status is cleared and an empty text
        /// is set.
        /// </summary>
        public void SetRecordSize()
        {
            string sDurOrSz="";

            BaseEngine.Graph cur = TALSALIA.Engines.Main.GetCurrentGraph();
            if (cur == null)
                _RecordStatus = null;
            else
            {
                BaseEngine.RecordProcessID r = cur.IsAnyRecordingInGraph();
                if (r == null)
                {
                    _RecordStatus = null;
                }
                else
                {
                    _RecordStatus = r.GetStatus();
                    _RecordFileName = MyFolders.RemoveRecordPathIfNeed(_RecordStatus.m_FileName);
                }
            }
            if (_RecordStatus != null)
            {
                sDurOrSz = ChannelInfoFunctions.GetRecordDurationOrSizeStr(_RecordStatus);
            }

            _Views.SetRecordedSizeTextAndHideIfEmpty(sDurOrSz);
        }

        /// <summary>
        /// bRecording is updated even in error state, but the view changes are skipped. Examples:
        /// recording with EPG visible gives Record_Down, and no recording with EPG hidden gives
        /// Info_EPG. The UI callback checks again that the model is still working and that the
        /// state still differs before it applies anything.
        /// </summary>
        public void SetRecordMode(bool en, bool force)
        {
            _State.bRecording = en;
            if (IsErrorState)
                return;

            _RecordMode = en;

            bool epgOn = _Views.IsCurrentEpgVisible();
            EStateMode ns = en ? (epgOn ? EStateMode.Record_Down : EStateMode.Record_EPG) : (epgOn ? EStateMode.Info_Down : EStateMode.Info_EPG);

            if (_StateMode == ns && !force)
                return;

            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
			{
				lock (this)
				{
					if (_ChannelInfoMode._bWorking && _StateMode != ns)
					{
						_StateMode = ns;
						_Views.SetRecordInfoVisible(_State.bRecording);
						if (_State.bRecording)
						{
							_Views.SetRecordFileNameTextAndHideIfEmpty(_RecordFileName);
							SetRecordSize();
						}
					}
				}
			});
        }
    }
}
