/*
 * Bridges the native playback core and the Android UI layer. ProgDvbGraph stands for one playback
 * graph. Its constructor creates a UI player helper and registers the graph with its owning
 * engine. InitEvents then subscribes handlers to core and static engine events, OnDestroy
 * unsubscribes them, and most playback calls are forwarded to the helper. Core callbacks mostly
 * move their work to the UI thread through UIRunAsync. ProgEngineWrapperManager holds static
 * helpers that merge channel data reported by the stream into the channel list, and
 * UiRecoringStreamsManager keeps a locked list of open record streams keyed by recording ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using BaseEngine;
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Engines.Settings;
using TALSALIA.Engines.Storage;
using CrossPlatformCpp;
using EPG;
using Providers;
using Providers.OTTBase;
using Tools;

namespace TALSALIA.Engines.ProgEngine
{
	//Main class controls playback
	public class ProgDvbGraph : BaseEngine.Graph, BaseEngine.VideoSurface.IVideoSurfaceEvents
	{		
        /// <summary>
        /// Every access reads the static default API object, so all graphs share one platform API
        /// instance rather than holding their own.
        /// </summary>
        protected EnginePlatformApiCPCImp _EnginePlatformApi { get { return EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi; } }

		/// <summary>
		/// Set only through XtvGraph_SetVideoWindowController; DisconnectEngine notifies it when it
		/// is not null.
		/// </summary>
		IVideoWindowController m_VideoWindowController;
        /// <summary>
        /// Created in the constructor from the platform OS wrapper; pause, surface, volume,
        /// equalizer and PiP calls are forwarded to it.
        /// </summary>
        public IUIPlayerForProgEngineManager _UIPlayerForProgEngineManager;

        /// <summary>
        /// Assigned in InitEvents, not directly in the constructor, so it stays null until
        /// InitEvents has run; XtvGraph_GetEngine returns it.
        /// </summary>
        protected ProgDvbEngine2 _OwnerEngine;
        
		/// <summary>
		/// The UI player helper is created first because later handlers use it; the graph then
		/// registers itself with the engine and only after that subscribes to events.
		/// </summary>
		public ProgDvbGraph(ProgDvbEngine2 engine, BaseEngine.GraphID graphID)
            : base(graphID)
        {
            _UIPlayerForProgEngineManager = PlatformDepended.EnginesCreator.CreatePlayerForProgEngineManager(this, _EnginePlatformApi.OsWrapper);

            engine.AddNewGraph(this);
            InitEvents(engine);
        }

        /// <summary>
        /// Delegates the PiP capability check entirely to the UI player helper.
        /// </summary>
        public override bool IsPipSupported()
        {
            return _UIPlayerForProgEngineManager.IsPipSupported();
        }

        /// <summary>
        /// Virtual so a derived graph can change the subscriptions; an override that skips this
        /// base call leaves _OwnerEngine unset.
        /// </summary>
        protected virtual void InitEvents(ProgDvbEngine2 ownerEngine)
        {
            _OwnerEngine = ownerEngine;

			// The not-supported-channel handler is added once here, and OnDestroy removes it
			// once to match. Keep the add and remove counts equal when
			// changing either list.
			_EnginePlatformApi._BackApi.NotSupportedChannel_AddEvent(new EngineBackApi.OnNotSupportedChannelHandler(OnNotSupportedChannel));

			// The static engine events are shared by all graphs, so the tuner and media property
			// handlers check the graph ID themselves.
			StaticEngineEvents.TunerStatusChanged += new StaticEngineEvents.OnTunerStatusHandler(OnTunerStatusChanged);

            StaticEngineEvents.MediaPropertiesChanged += new StaticEngineEvents.OnMediaPropertiesHandler(OnMediaPropertiesChanged);

            // The dynamic URL and playback-finished handlers do no graph check here; they act on
            // whatever graph ID the core passes.
            _EnginePlatformApi._BackApi.UpdateDynamicUrl_AddEvent(new EngineBackApi.OnUpdateDynamicUrlHandler(UpdateDynamicUrl));
            _EnginePlatformApi._BackApi.OnPlaybackFinished_AddEvent(new EngineBackApi.OnPlaybackFinishedHandler(OnPlaybackFinished));
            
            // tag infos
            _EnginePlatformApi._BackApi.ChannelTextInfo_AddEvent(new EngineBackApi.OnChannelTextInfoHandler(OnChannelTextInfo));
        }

        /// <summary>
        /// Mirrors InitEvents in the same order, then passes a null surface to the UI player
        /// helper.
        /// </summary>
        public virtual void OnDestroy()
        {
			_EnginePlatformApi._BackApi.NotSupportedChannel_RemoveEvent(new EngineBackApi.OnNotSupportedChannelHandler(OnNotSupportedChannel));

            // Removing with a freshly created delegate works because C# delegate equality compares
            // target and method, not the delegate instance.
            StaticEngineEvents.TunerStatusChanged -= new StaticEngineEvents.OnTunerStatusHandler(OnTunerStatusChanged);

            StaticEngineEvents.MediaPropertiesChanged -= new StaticEngineEvents.OnMediaPropertiesHandler(OnMediaPropertiesChanged);

            _EnginePlatformApi._BackApi.UpdateDynamicUrl_RemoveEvent(new EngineBackApi.OnUpdateDynamicUrlHandler(UpdateDynamicUrl));
            _EnginePlatformApi._BackApi.OnPlaybackFinished_RemoveEvent(new EngineBackApi.OnPlaybackFinishedHandler(OnPlaybackFinished));
            
            // tag infos
            _EnginePlatformApi._BackApi.ChannelTextInfo_RemoveEvent(new EngineBackApi.OnChannelTextInfoHandler(OnChannelTextInfo));

            if (null != _UIPlayerForProgEngineManager)
                _UIPlayerForProgEngineManager.SetSurface(null, "DoneEvents");
        }

        /// <summary>
        /// Tells the attached window controller, if there is one, that the engine disconnected; the
        /// stored controller reference itself is kept.
        /// </summary>
        internal void DisconnectEngine()
        {
            if (m_VideoWindowController != null)
                m_VideoWindowController.IVideoWindowController_OnPlayerEngineDisconnect();
        }

		/// <summary>
		/// Asks the core for this graph's UtcStartTime state as a string and parses it; a null or
		/// empty reply yields DateTime.MinValue.
		/// </summary>
		public override System.DateTime GetUtcStartChannelTime()
		{
			// The graph ID is passed as its raw unsigned value because the state query takes a
			// uint.
			string startTime = IEnginePlatformApi.g_EnginePlatformApi.EnAPI_ThGetState((uint)ID.UnsafeID, IEnginePlatformApi.EStateMode.UtcStartTime);
			if (!String.IsNullOrEmpty(startTime))
				return JniTextConvertor.DateTimeFromStateString (startTime);
			return System.DateTime.MinValue;
		}

        public override IBaseEngine XtvGraph_GetEngine()
        {
            return _OwnerEngine;
        }

        /// <summary>
        /// Pause is handled by the UI player helper, which returns the pause result for this graph
        /// ID.
        /// </summary>
        public override Graph.EPauseResult Pause()
        {		
			return _UIPlayerForProgEngineManager.Engine_Pause(ID);
		}

        /// <summary>
        /// The helper's Engine_StopBeforUseTimeShift step always runs first, even when the base
        /// position change afterwards returns false.
        /// </summary>
        public override bool NavChangePosition(TimeSpan seconds, bool isOffset, int generation)
		{
			_UIPlayerForProgEngineManager.Engine_StopBeforUseTimeShift();
			return base.NavChangePosition(seconds, isOffset, generation);
		}

        /// <summary>
        /// A non-null controller is stored, told to connect with a normal surface, then handed to
        /// the helper. Null disconnects the UI by giving the core an empty surface wrapper with a
        /// zero handle; the helper is not told in that case.
        /// </summary>
        public override void XtvGraph_SetVideoWindowController(BaseEngine.IVideoWindowController ipi)
        {
            if (null != ipi)
            {
                m_VideoWindowController = ipi; // to avoid set ipi to graph in idl through callbacks
                // enabling video rendering
                ipi.IVideoWindowController_OnPlayerEngineConnect(BaseEngine.VideoSurface.EVideoSurfaceType.NormalSurface, this);
                _UIPlayerForProgEngineManager.SetVideoWindowController(ipi);
            }
            else
            {//disconnect UI from engine
                m_VideoWindowController = ipi; // to avoid set ipi to graph in idl through callbacks
                IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_SetSurfaceOrParentWnd(ID, new BaseEngine.VideoSurface.VideoSurfaceWrapper(null, IntPtr.Zero, false), "XtvGraph_SetVideoWindowController");
            }
		}

        public override IVideoWindowController XtvGraph_GetVideoWindowController()
		{
			return m_VideoWindowController;
		}

        /// <summary>
        /// Both volume values are passed to the helper unchanged.
        /// </summary>
        public override void Graph_SetVolume(float volumeLog, float volumeLine)
        {
            _UIPlayerForProgEngineManager.SetVolume(volumeLog, volumeLine);
        }

        #region graph playback timer SetStateGetInfo

        ///<summary>
        ///Info from player: position, playback status.
        ///</summary>
        private GraphPlaybackInfo TakeStateFromEngine(bool force)
        {
            // While bSkipStateUpdateInSetChannelTime is set, nothing is read or updated and
            // callers get null, the same result as a failed read.
            if (bSkipStateUpdateInSetChannelTime)
                return null;

            //===============================================
            string criticalMessage = null;
            // One core call returns the full playback info and may also fill criticalMessage with
            // text for an error dialog.
            GraphPlaybackInfo new_pi = _EnginePlatformApi.EnAPI_ThGetAllState2(ref criticalMessage);

            if (new_pi != null)
            {
                // The shared graph status is touched only on non-forced reads, and only when it
                // belongs to the current graph or to this one; SpeedArchive is updated either way.
                if (!force)
                {
                    var cur_graph_status = GraphStatus.g_CurrentStatus;
                    if (cur_graph_status.GraphID.IsCurrent || cur_graph_status.GraphID.Equals(ID))
                    {
                        cur_graph_status.SetState(new_pi.Signal.m_NetworkStatus, new_pi.Signal.m_LevelOrBufferingPercent);
                    }
                }
                // SpeedArchive receives every result, including the null case below, together with
                // the force flag.
                SpeedArchive.OnUpdate(new_pi.Signal, force);
            }
            else
            {
                // A null result is shown as Offline with a level of 0.
                if (!force)
                {
                    var cur_graph_status = GraphStatus.g_CurrentStatus;
                    if (cur_graph_status.GraphID.IsCurrent || cur_graph_status.GraphID.Equals(ID))
                    {
                        cur_graph_status.SetState(BaseEngine.ENetworkConnectionStatus.Offline, 0);
                    }
                }
                SpeedArchive.OnUpdate(null, force);
            }

            // Placeholder tags are stripped before display, e.g. "@VID_CODEC@ failed" becomes "
            // failed".
            if (criticalMessage != null)
            {
                criticalMessage = criticalMessage.Replace("@AUD_CODEC@", "");
                criticalMessage = criticalMessage.Replace("@AUD_RENDER@", "");
                criticalMessage = criticalMessage.Replace("@VID_CODEC@", "");
                criticalMessage = criticalMessage.Replace("@VID_RENDER@", "");
                criticalMessage = criticalMessage.Replace("#graphbuilder#", "");
                // The dialog is queued on the UI thread so this state read does not wait for it.
                PlatformDepended.Sync.UIRunAsync(() =>
                    {
                        PlatformDepended.Dialogs.ErrorMessageBox(criticalMessage);
                    });
            }
            return new_pi;
        }

        //================================
        internal override GraphPlaybackInfo XtvGraph_GetGraphPlaybackInfo(bool force)
        {
            // Forced reads do not query the core for this graph: they refresh the static last
            // value through UpdateStaticByTimer(null) and return it. Non-forced reads go through
            // TakeStateFromEngine with force false.
            if (force)
            {
                GraphPlaybackInfo.UpdateStaticByTimer(null);
                return GraphPlaybackInfo.LastValue;
            }
            else
                return TakeStateFromEngine(false);
        }

        /// <summary>
        /// Takes CurrentGraph's time shift status when one exists; otherwise it keeps the caller's
        /// object and only sets its view time to now.
        /// </summary>
        public override void XtvGraph_UpdateTimeShiftStatus(ref BaseEngine.TimeShiftStatus tss)
        {
            var c = CurrentGraph.GetTimeShiftStatus();
            if (c != null)
                tss = c;
			else
			{
				tss.m_UtcViewTime = System.DateTime.UtcNow;
			}
        }
        #endregion

        #region ISourceEvents implementation - events from Video Window


		/// <summary>
		/// Hands a newly created video surface to the helper; exceptions are logged rather than
		/// thrown back to the video window.
		/// </summary>
		public void ISourceEvents_Init(BaseEngine.VideoSurface.VideoSurfaceWrapper s, System.String dbg)
		{
			ProgEngineWrapperManager.LogLine("SourceEvents_Init " + dbg);
            try
            {
				ProgEngineWrapperManager.LogLine(">>>>>>>SetSurface ");
				_UIPlayerForProgEngineManager.SetSurface(s, dbg);
            }
            catch (System.Exception e)
            {
				ProgEngineWrapperManager.LogLine("SetDisplay Error " + e.Message);
			}
		}

        /// <summary>
        /// False tells the video window that the surface does not have to be recreated each time.
        /// </summary>
        public bool ISourceEvents_IsRecreateSurfaceEveryTime()
        {
            return false;
        }

		/// <summary>
		/// A surface change sets the same surface on the helper again after logging size, format
		/// and handle; any exception is swallowed.
		/// </summary>
		public void ISourceEvents_Changed(BaseEngine.VideoSurface.VideoSurfaceWrapper ss, System.Int32 format, System.Int32 width, System.Int32 height)
		{
			ProgEngineWrapperManager.LogLine(String.Format(">>>>>>>SurfaceChanged {0}x{1} {2} {3} {4}",
                width, height, format, ss.SurfaceHandleValue, this._UIPlayerForProgEngineManager));
            try
            {
                _UIPlayerForProgEngineManager.SetSurface(ss, "ISourceEvents_Changed");
            }
            catch
            {
            }
		}

		/// <summary>
		/// Clears the helper's surface before logging the destruction.
		/// </summary>
		public void ISourceEvents_Destroy()
		{
            _UIPlayerForProgEngineManager.SetSurface(null, "ISourceEvents_Destroy");
			ProgEngineWrapperManager.LogLine(">>>>>>>SurfaceDestroyed");          
		}

		public void ISourceEvents_PossibleFirstFrame()
		{
		}

#endregion

        

#region API

        //==============================
		// Recording

		public override BaseEngine.RecordPossibility GetRecordPossibility()
		{
			// Any failure in the core query or in parsing its reply returns null, so no record
			// possibility is reported.
			try
			{
				return JniTextConvertor.String2RecordPossibility (IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Record_GetPossibility (ID));
			}
			catch
			{
				return null;
			}
		}

        //================ audio bar MP, freq analyzer ========================
        public override BaseEngine.IEqualizerImplementation XtvGraph_GetEqualizer(bool force, out bool isPossibleNow)
        {
            // The equalizer belongs to the owning engine; if that is not a ProgDvbEngine2, the
            // call reports not possible and returns null.
            var engine = XtvGraph_GetEngine() as ProgDvbEngine2;
            if (engine == null)
            {
                isPossibleNow = false;
                return null;
            }
            return _UIPlayerForProgEngineManager.Engine_GetEqualizer(force, out isPossibleNow, engine._AndroidEngineEqualizer);
        }

        #region UI audio/sub

        /// <summary>
        /// Built from a local copy of the current channel plus all its addition stream URLs;
        /// current starts at -1 and GetAllAudioStreamsOfChannel then sets it.
        /// </summary>
        public override List<StreamItem> Graph_GetAudioStreams(out int current)
        {
            current = -1;
            var channel = CurrentChannelStore.GetLocalCopyOfCurrentChannel(this);
            var additionStreams = Tools.AdditionStreamUrlManager.GetAdditionStreamUrlCollecttion(channel, ID, Tools.AdditionStreamUrlManager.EFilter.All);
            return Tools.AudioTypes.GetAllAudioStreamsOfChannel(channel, additionStreams, out current, false, false);
        }
        public override List<StreamItem> Graph_GetSubtitles(out int current)
        {
            current = -1;
            var channel = CurrentChannelStore.GetLocalCopyOfCurrentChannel(this);
            var additionStreams = Tools.AdditionStreamUrlManager.GetAdditionStreamUrlCollecttion(channel, ID, Tools.AdditionStreamUrlManager.EFilter.All);
            // Same call as the audio list, except that the fourth flag is true.
            return Tools.AudioTypes.GetAllAudioStreamsOfChannel(channel, additionStreams, out current, true, false);
        }

        #endregion

        #endregion

        #region engine events handler(from c++ core)

        /// <summary>
        /// Called by the core when a stream cannot be played. Depending on the suggested operation,
        /// it replays the current channel through another player or shows an error. Nothing happens
        /// in TV screenshot mode.
        /// </summary>
        private void OnNotSupportedChannel(String url, String typeOrNull,
            EngineBackApi.ENotSupportOperation operation, bool permanent)
        {
            if (TALSALIA.Customization.GlobalCPC.ScreenShortMode == GlobalCPC.EScreenShotMode.TV)
            {//disable message box showing
                return;
            }
            // permanent is forced to false, so each player switch below is non-permanent whatever
            // the core asked for.
            permanent = false;

            // The current params are read on the UI thread when the work runs, not when the event
            // fired.
            PlatformDepended.Sync.UIRunAsync(() =>
            {
                // A null p skips every player switch but not the error message cases.
                SetChannelParams p = CurrentChannelStore.CurrentPlaybackChannelParams;

                switch (operation)
                {
                    case EngineBackApi.ENotSupportOperation.TryMediaPlayer:
                        if( p != null )
                            PlaybackEnginesManager.SetPlaybackTagOfChannelAndSetChannel(p, EPlayerWay.MediaPlayer, permanent, true);
                        break;
                    case EngineBackApi.ENotSupportOperation.TryMediaPlayerPlus2:
                        if( p != null )
                            PlaybackEnginesManager.SetPlaybackTagOfChannelAndSetChannel(p, EPlayerWay.MediaPlayerPlusTS, permanent, true);
                        break;
                    case EngineBackApi.ENotSupportOperation.ExternalPlayer:
                        // ExternalPlayer maps to TryExternalPlayer when the engine setting for
                        // external players is on, and to ExternalPlayer otherwise.
                        if( p != null )
                            PlaybackEnginesManager.SetPlaybackTagOfChannelAndSetChannel(p, EnginesSettings.bUseEngineForExternalPlayer
                                ? EPlayerWay.TryExternalPlayer : EPlayerWay.ExternalPlayer, permanent, true);
                        break;
                    case EngineBackApi.ENotSupportOperation.TryExoPlayer:
                        if( p != null )
                            PlaybackEnginesManager.SetPlaybackTagOfChannelAndSetChannel(p, EPlayerWay.ExoPlayer, permanent, true);
                        break;
                    case EngineBackApi.ENotSupportOperation.TryLibVLC:
                        if( p != null )
                            PlaybackEnginesManager.SetPlaybackTagOfChannelAndSetChannel(p, EPlayerWay.LibVLC, permanent, true);
                        break;
                    case EngineBackApi.ENotSupportOperation.ErrorMessage:
                    case EngineBackApi.ENotSupportOperation.ErrorMessageAc3:
                        PlatformDepended.Dialogs.ShowNotSupportError(operation == EngineBackApi.ENotSupportOperation.ErrorMessageAc3, typeOrNull);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Ignores other graphs. Copies the tuner status into the shared last playback info and,
        /// when the shared status belongs to the current graph or this one, into that status as
        /// well.
        /// </summary>
        private void OnTunerStatusChanged(BaseEngine.GraphID graphID, BaseEngine.ENetworkConnectionStatus s, int bufferLevel, int peers)
        {
            if( !graphID.Equals(ID) )
                return;
            // LastValue is changed in place, so its readers see the new signal without a fresh
            // state read.
            var lgpi = GraphPlaybackInfo.LastValue;
            if (null != lgpi)
            {
                lgpi.Signal.m_Peers = peers;
                lgpi.Signal.m_NetworkStatus = s;
                lgpi.Signal.m_LevelOrBufferingPercent = bufferLevel;
            }

            var cur_graph_status = GraphStatus.g_CurrentStatus;
            if (cur_graph_status.GraphID.IsCurrent || cur_graph_status.GraphID.Equals(ID))
            {
                cur_graph_status.SetState(s, bufferLevel);
            }
        }

        /// <summary>
        /// Compares the UI's current channel with the core's channel for this graph and lets the
        /// channel list update the stored ID, then refreshes the current channel store; any
        /// exception is dropped.
        /// </summary>
        private void OnMediaPropertiesChanged(GraphID graphID, MediaProperties mp)
        {
            if (!graphID.Equals(ID) )
                return;
            try
            {
                var c_ui = CurrentChannelStore.UI_GetCurrent_Channel(graphID);
                var c_java = _EnginePlatformApi.EnAPI_Graph_GetChannel(ID);
                if (c_ui != null && c_java != null)
                {

                    // Null means the channel list rejected the update, and the current channel
                    // store is left unchanged.
                    var cOld = ProgEngineWrapperManager.UpdateOldChannelAfterPmtScan(c_java, c_ui.m_ID);
                    if (cOld != null)
                    {
                        CurrentChannelStore.UpdateCurrentChannelAfterPmtParse(c_java, cOld);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A frames count of 0 or more sets the current channel to ParamsForStopAll and shows
        /// ShowSpeedResult with the three values. A negative count instead raises
        /// DoPlaybackFinished for id.
        /// </summary>
        private void OnPlaybackFinished(BaseEngine.GraphID id, int frames, int durationMS, int scale100ms)
        {
            PlatformDepended.Sync.UIRunAsync(() =>
            {
                if( frames >= 0 )
                {
                    Main.SetCurrentChannel(SetChannelParams.ParamsForStopAll());
                    PlatformDepended.Dialogs.ShowSpeedResult(frames, durationMS, scale100ms);
                }
                else
                {
                    StaticEngineEvents.DoPlaybackFinished(id);
                }
            });
        }

        /// <summary>
        /// Ignores info for other graphs and merges the rest into channel data on the UI thread,
        /// dropping any exception.
        /// </summary>
        private void OnChannelTextInfo(ChannelTextInfo info)
        {
            if( !info.m_GraphID.Equals(ID) )
                return;
            PlatformDepended.Sync.UIRunAsync(() =>
            {
                try
                {
                    ProgEngineWrapperManager.OnChannelInformationFromStream(info);
                }
                catch
                {
                }   
            });
        }

        /// <summary>
        /// Refreshes a channel's URL through its provider and reopens it on the same graph. Both
        /// the provider and a list channel must exist, but the list channel is only checked for
        /// existence; the channel actually used is rebuilt from ch0.
        /// </summary>
        private void UpdateDynamicUrl(GraphID graphID, Channel0 ch0)
        {
            PlatformDepended.Sync.UIRunAsync(() =>
            {
                Provider p = ProvidersManager._m.FindProviderForDeviceID(ch0.m_ID.m_DevID);
                if (p == null)
                {
                    UILog.Log("OnUpdateDynamicUrl Error! No provider!");
                    return;
                }

                var ch = ChList.ChannelList._m.FindChannel(ch0.m_ID);
                if (ch == null)
                {
                    UILog.Log("OnUpdateDynamicUrl Error! No base channel!");
                    return;
                }
                ch = ch0.ToNormalChannel();

                // The same time value is used for the URL request and as the start time of the
                // reopened channel.
                var utc = ChannelTime.GetTimeForOtt();

                var op = new GetUrlBaseParams(graphID, ch, ch, utc, EPlayerWay.Normal);
                // The channel is reopened only when the provider reports success and then has
                // non-null params.
                if (p.UpdateDynamicUrlBeforeOpenChannel(op, new GetUrlBaseCommandResultImpl(), true))
                {
                    var newParams = p.ProviderParams;
                    if (newParams != null)
                    {
                        var f = new BaseEngine.BaseEngineSetChannelParams(ESetChildChannelMode.Normal);
                        f.GraphID = graphID;
                        f.Channel = ch;
                        f.ProviderParams = new List<ProviderParams>();
                        f.ProviderParams.Add(newParams.Clone());

                        f.UtcStartTime = utc;
                        // The playback way is taken from the channel's playback tag, so the reopen
                        // keeps the player chosen for that channel.
                        f.ForcePlaybackWay = (EPlayerWay)ch.m_PlaybackTag;
                        var e = Main.Engines.GetEngineByIDOrCurrent(graphID);
                        e.Engine_SetChannel(f);
                    }
                }
            });
        }

        #endregion

    }

    //Callbacks from Engine for UI and helpers
    public class ProgEngineWrapperManager
    {

        /// <summary>
        /// Subscribes the static handlers, and Done removes them. The AceStream handler is added
        /// only when CpcApi2.Owner and SystemFunctions are both set. Removing a handler that was
        /// never added leaves a C# event unchanged.
        /// </summary>
        public static void Init()
        {
            if (null != CpcApi2.Owner && null != PlatformDepended.SystemFunctions)
                StaticEngineEvents.OnStartAceStream += PlatformDepended.SystemFunctions.TryRunAceStreamEngine;

            StaticEngineEvents.OnDVBDeviceBusy += OnDVBBusy;

            StaticEngineEvents.OnAddNewEvent += EpgInstance.AddNewEvent2;
        }

        public static void Done()
        {
            StaticEngineEvents.OnDVBDeviceBusy -= OnDVBBusy;

            if (null != PlatformDepended.SystemFunctions)
                StaticEngineEvents.OnStartAceStream -= PlatformDepended.SystemFunctions.TryRunAceStreamEngine;

            StaticEngineEvents.OnAddNewEvent -= EpgInstance.AddNewEvent2;
        }

        /// <summary>
        /// Shows the localized busy-device error on the UI thread.
        /// </summary>
        private static void OnDVBBusy()
        {
            PlatformDepended.Sync.UIRunAsync(() =>
            {
                PlatformDepended.Dialogs.ErrorMessageBox(Loc.g.GetString("DVBDevice_Busy"));
            });

        }		

		/// <summary>
		/// Calls made while UILog._m is null are dropped.
		/// </summary>
		public static void LogLine(String s)
		{
			if( UILog._m != null )
				UILog._m.WriteLine(s);
		}

        /// <summary>
        /// Returns null when the engine for the ID is not a ProgDvbEngine2; the ProgDvbGraph
        /// constructor already registers the graph and subscribes its events.
        /// </summary>
        public static ProgDvbGraph CreateProgDvbEngineGraph(BaseEngine.GraphID graphID, IEnginePlatformApi api)
        {
            var engine = Main.Engines.GetEngineByIDOrCurrent(graphID) as ProgDvbEngine2;
            if (engine == null)
                return null;
            var ret = new ProgDvbGraph(engine, graphID);
            if( !graphID.IsCurrent )
                engine.AddNewGraph(ret);
            return ret;
        }	

		/// <summary>
		/// Returns null when no logs folder is available.
		/// </summary>
		public static String GetLogPath()
		{
            var f = MyFolders.GetLogsPath();
            return f == null ? null : f.GetPath();
		}

	    /// <summary>
	    /// Adds channels found after a PAT update. The provider is looked up from the first
	    /// channel's device only and used for the whole list; an empty list or a missing provider
	    /// does nothing.
	    /// </summary>
	    public static void AddNewsChannelsAfterPATUpdate(List<BaseTypes.Channel0> list)
	    {
	        if (list.Count == 0)
	            return;
	        var p = Providers.ProvidersManager._m.FindProviderForDeviceID(list[0].m_ID.m_DevID);
	        if (p == null)
	        {
	            UILog.Log("AddNewsChannelsAfterPATUpdate Error! no provider");
	            return;
	        }
	        var newlist = new List<BaseTypes.Channel>();
	        foreach (var c0 in list)
	        {
	            // Entries whose transport ID is already set for their tuner type are skipped.
	            if (c0.m_ID.IsTransportIdInited(c0.m_TunerType))
	                continue;
	            var c = c0.ToNormalChannel();
	            // The incoming entry's ID is rewritten from the converted channel before the
	            // converted channel is queued for import.
	            c0.m_ID.SetFromChannel(c, c.m_ID.LnbPort, c.m_ID.Position);
                newlist.Add(c);
	        }

            ChList.ChannelList._m.ImportChannelsFromOneProvider(
                new ChList.ImportChannelsParams(p, newlist, ChList.EUpdateChannelsMode.OnlyAddNew, false), false);
	    }

	    /// <summary>
	    /// Moves a channel from oldID to the ID found by the PMT scan and persists it; returns null
	    /// when the list rejects the update, otherwise the stored channel.
	    /// </summary>
	    public static Channel UpdateOldChannelAfterPmtScan(Channel0 new_channel, ChannelID oldID)
	    {
	        bool bNeedSave;
	        bool bIdChanged;
	        Channel storeCh;

	        if (!ChList.ChannelList._m.UpdateChannelIDAfterPmt(oldID, new_channel, out bIdChanged, out bNeedSave, out storeCh))
	        {
	            return null;
	        }

	        // The EPG storage is told about the ID change before anything is saved.
	        if (bIdChanged)
	            EpgInstance.MainStorage.OnUpdateChannelID(oldID, new_channel.m_ID);

            // Three save paths: a full save of the old device's channels with extensions when a
            // save is needed, a single-channel save keyed by oldID when only the ID changed,
            // otherwise a single-channel save with the last flag true.
            if (bNeedSave)
	        {
                var p = new ChList.SaveParameters();
                p.bIncludeExt = true;
                p.DevIDList.Add(oldID.m_DevID.All);

	            ChList.ChannelList._m.Save(p);
	        }
	        else if (!bNeedSave && bIdChanged)
	        {
	            ((ChList.Storage.ChannelsStorage) ChList.ChannelList._m).TrySaveSingleChannelFromBase(storeCh, oldID, ChList.Storage.ChannelsStorage.EQickSaveFields.All);
            }
	        else
	        {	            
                ((ChList.Storage.ChannelsStorage)ChList.ChannelList._m).TrySaveSingleChannelFromBase(storeCh, ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
	        }
	        return storeCh;
	    }

	    /// <summary>
	    /// URLs already handled by OnChannelInformationFromStream; each URL is checked for the new
	    /// network channel prompt at most once until ResetChannelTextInfoHistory clears the list.
	    /// </summary>
	    private static List<string> m_NewUrlHisotory = new List<string>();

	    public static void ResetChannelTextInfoHistory()
	    {
	        m_NewUrlHisotory.Clear();
	    }

        /// <summary>
        /// Acts only on the first mark on a channel. The hybrid time shift is always told first,
        /// with an empty ChannelID when the info carries no channel.
        /// </summary>
        public static void OnChannelInformationFromStream(BaseEngine.ChannelTextInfo info)
        {
            if( !info.m_bFirstMarkOnChannel )
                return;

            HybridTimeShift._m.OnChannelInformationFromStream(
                info.m_Channel0 != null ? info.m_Channel0.m_ID : new ChannelID(), 
                info.m_bTimeShiftOverNetModule, info.m_ContectDuration);

            if( info.m_Channel0 == null )
                return;

            var isModified = false;

            // Lookup order: the channel list, then the open URL history, then a new channel
            // converted from the stream data. Only a channel from the list is ever saved.
            var fromList = ChList.ChannelList._m.FindChannel(info.m_Channel0.m_ID);
            var currentChannel = fromList != null ? fromList
                : Storage.OpenUrlManager.GetChannelFromHistory(info.m_Channel0.m_ID);
            if (currentChannel == null)
                currentChannel = info.m_Channel0.ToNormalChannel();

            // The stream name replaces the caption only when the user has not changed it and the
            // caption is empty, equals the URL or equals the stream's website. For example, a
            // caption equal to the URL with the name "News" becomes "News".
            if (!String.IsNullOrEmpty(info.m_Name) && !currentChannel.IsUserChangedFlag(EUserChangedFlags.Caption))
            {
                if (currentChannel.m_Caption != info.m_Name)
                {
                    if (BaseTypes.Channel.IsEmptyName(currentChannel.m_Caption) ||
                        currentChannel.m_Caption == currentChannel.m_Url ||
                        currentChannel.m_Caption == info.m_WebSite)
                    {
                        currentChannel.m_Caption = info.m_Name;

                        // The graph playing the channel gets the new parameters; if that graph is
                        // the current one, the channel is also set again.
                        var graph = Main.GetGraph(info.m_GraphID);
                        if( graph != null )
                        {
                            graph.UpdateChannelParameters(currentChannel);
                        }
                        if (fromList != null)
                            isModified = true;

                        var currentGraph = Main.GetCurrentGraph();
                        if( graph != null && graph.Equals(currentGraph == null ? GraphID.Invalid() : currentGraph.ID) )
                            Main.DnSetChannelOrFile(currentChannel, null);
                    }
                }
            }
            
            if (fromList != null)
            {
                // datail info
                if (info.m_VideoPresentOrMinus >= 0)
				{
					isModified = isModified || ((fromList.ChannelType == BaseTypes.EChannelType.Tv) != (info.m_VideoPresentOrMinus > 0));
				}
                            
                if (isModified && info.m_VideoPresentOrMinus >= 0)
                    fromList.ChannelType = info.m_VideoPresentOrMinus > 0 ? EChannelType.Tv : EChannelType.Radio;

                // Description and website changes below do not set isModified by themselves, while
                // bitrate and genre changes do.
                if (!fromList.IsUserChangedFlag(EUserChangedFlags.Caption))
                {
                    if (!String.IsNullOrEmpty(info.m_Description) || !String.IsNullOrEmpty(info.m_WebSite))
                    {
                        if( fromList.m_Description != info.m_Description )
                        {
                            fromList.m_Description = info.m_Description;
                        }

						// The website is not copied when it equals the channel URL.
						if (info.m_WebSite != fromList.m_Url)
						{
                            if( fromList.m_WebSite != info.m_WebSite )
                            {
                                fromList.m_WebSite = info.m_WebSite;
                            }
                        }
                    }

                    if (info.m_BitrateBPS != 0 && Tools.StreamMediaFormatUnpack.GetBitrate(fromList.m_FormatPack) != info.m_BitrateBPS)
                    {
                        fromList.m_FormatPack = StreamMediaFormatUnpack.SetBitrate(fromList.m_FormatPack, info.m_BitrateBPS);
                        isModified = true;
                    }

                    if (!String.IsNullOrEmpty(info.m_Genre) && fromList.m_ItvGenre != info.m_Genre)
                    {
                        fromList.m_ItvGenre = info.m_Genre;
                        isModified = true;
                    }
                }        

                // Saves only this channel, then raises the current channel update for its graph.
                if (isModified)
                {
                    ((ChList.Storage.ChannelsStorage) ChList.ChannelList._m).TrySaveSingleChannelFromBase(fromList,
                        ChList.Storage.ChannelsStorage.EQickSaveFields.All, false);
					CurrentChannelStore.RaiseUpdateCurrentChannelFieldsIfNeed(info.m_GraphID, fromList);
                }
            }else
            {
                // A channel not in the list is filled straight from the info without saving. Its
                // caption takes the name, or the description when there is no name, only if it is
                // empty or equal to its URL.
                currentChannel.m_Description = info.m_Description;
                currentChannel.m_WebSite = info.m_WebSite;
                currentChannel.m_ItvGenre = info.m_Genre;
                Tools.StreamMediaFormatUnpack.SetBitrate(currentChannel.m_FormatPack,
                    info.m_BitrateBPS);
                if (info.m_VideoPresentOrMinus >= 0)
				{
					currentChannel.ChannelType = info.m_VideoPresentOrMinus > 0 ? EChannelType.Tv : EChannelType.Radio;		
				}
                if (Channel.IsEmptyName(currentChannel.m_Caption) || currentChannel.m_Caption == currentChannel.m_Url)
                {
                    if (!String.IsNullOrEmpty(info.m_Name))
                        currentChannel.m_Caption = info.m_Name;
                    else if (!String.IsNullOrEmpty(info.m_Description))
                        currentChannel.m_Caption = info.m_Description;
                }

                // A URL not seen before is recorded. The new network channel prompt is shown when
                // the info is not a clip and the URL appears in neither the channels nor the
                // addition links.
                if (m_NewUrlHisotory.IndexOf(currentChannel.m_Url) < 0)
                {
                    m_NewUrlHisotory.Add(currentChannel.m_Url);
                    if (!info.IsClip() && ChList.ChannelList._m.FindUrlInChannelsAndAdditionsLink(currentChannel.m_Url) == null )
                        PlatformDepended.Dialogs.OnNewNetworkChannel(currentChannel); 
                }
            }
        }
	}

    /// <summary>
    /// Keeps the output streams of engine recordings in a static list keyed by recording ID. The
    /// engine starts a recording, pushes data with ReceiveTRaffic and then stops it, and list
    /// access is done under a lock on the list.
    /// </summary>
    public class UiRecoringStreamsManager
    {
        private class RecordStream
        {
            public int ID;
            public System.IO.Stream Stream;
            public RecordStream(int id, System.IO.Stream s)
            {
                ID = id;
                Stream = s;
            }

            /// <summary>
            /// Disposes the stream and clears the reference, so a closed entry has to leave the
            /// list, as StopRecording does.
            /// </summary>
            public void Close()
            {
                Stream.Dispose();
                Stream = null;
            }
        }

        /// <summary>
        /// Created lazily by the first StartRecording call.
        /// </summary>
        private static List<RecordStream> _List;

        /// <summary>
        /// Opens the record file through the platform file system with the given mime type; returns
        /// false and adds nothing when no stream could be opened.
        /// </summary>
        public static bool StartRecording(int recID, string fname, string mineType)
        {
            if( _List == null )
                _List = new List<RecordStream>();
            var stream = PlatformDepended.FileSystem.OpenStreamForEngineRecord(fname, mineType);
            if (stream == null)
                return false;
            var rec = new RecordStream(recID, stream);

            lock (_List)
                _List.Add(rec);

            return true;
        }

        /// <summary>
        /// Writes the whole buffer to every entry with this ID and returns the buffer length
        /// whether or not any entry matched; e.g. a 100 byte buffer for an unknown ID still returns
        /// 100.
        /// </summary>
        public static int ReceiveTRaffic(int recID, byte[] data)
        {
            lock (_List)
            {
                foreach (var rec in _List)
                {
                    if (rec.ID == recID)
                    {
                        rec.Stream.Write(data, 0, data.Length);
                    }
                }
            }

            return data.Length;
        }

        /// <summary>
        /// Closes and removes only the first entry with this ID; an unknown ID or a list that was
        /// never created does nothing.
        /// </summary>
        public static void StopRecording(int recID)
        {
            if (_List == null)
                return;
            lock (_List)
            {
                for (int i = 0; i < _List.Count; i++)
                {
                    if (_List[i].ID == recID)
                    {
                        _List[i].Close();
                        _List.RemoveAt(i);
                        return;
                    }
                }
            }
        }

    }
}
