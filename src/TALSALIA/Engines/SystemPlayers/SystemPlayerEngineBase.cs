/*
 * Presents a single player implementation, held in _PlayerImp, as a one-graph engine and graph.
 * Engine_SetChannel and Engine_PlaybackFile turn a channel or a file into play parameters for
 * _PlayerImp. Surface callbacks, pause, seek, tracks, volume and equalizer calls are forwarded to
 * the player, most of them under a lock on this instance. Player state, provider errors and the
 * first frame are written to the global GraphStatus only when it belongs to the current graph or
 * to this graph. Time-shift status is cached in _LastResult, so a nested request during an update
 * gets the last values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BaseEngine;
using BaseEngine.VideoSurface;
using TALSALIA.Customization;
using TALSALIA.Customization;
using BaseTypes;
using TALSALIA.Engines;
using TALSALIA.Engines.ProgEngine;

namespace TALSALIA.Engines.SystemPlayers
{   
    public abstract class SystemPlayerEngineBase : Graph, IBaseEngine, IVideoSurfaceEvents, BaseUIPlayerImplementation.ISystemPlayerImpOwner
    {
        /// <summary>
        /// Not assigned in this class, and most members use it without a check, so it must be set
        /// before they run. Only Engine_SetChannel tests it for null.
        /// </summary>
        protected BaseUIPlayerImplementation _PlayerImp;     
        private DateTime _UtcStartTime;

        /// <summary>
        /// Generation number of the last seek. It is reset to 0 on each channel set and copied into
        /// every fresh time-shift status.
        /// </summary>
        private int _Generation;

        protected Channel _LastSetChannel;

        /// <summary>
        /// True while a channel or file is starting, so the graph description counts as active
        /// before the player reports that it is initialized.
        /// </summary>
        private bool  _bWaitSetChannel;

        /// <summary>
        /// Set while intUpdateTimeShiftStatus is running, so that a nested status request takes the
        /// cached path.
        /// </summary>
        private bool _bInUpdating;

        private TimeShiftStatus _LastResult;
        
        public abstract bool Engine_IsEqualizerPossible(out bool isSpectrPossible);

        public SystemPlayerEngineBase(GraphID id) : base(id)
        {

        }

        public void ISystemPlayerImpOwner_SetState(bool sameThread , ENetworkConnectionStatus state , int buffering) 
        {
            // In TV screenshot mode, a not-supported network error is reported as Playing instead.
            if (GlobalCPC.ScreenShortMode == GlobalCPC.EScreenShotMode.TV && state == ENetworkConnectionStatus.NetError_NotSupported)
            {
                state = ENetworkConnectionStatus.Playing;
            }

            GraphStatus gs = GraphStatus.g_CurrentStatus;
            if (gs.GraphID.IsCurrent || gs.GraphID.Equals(base.ID))
            {
                if (sameThread)
                {
                    gs.SetState(state, buffering);
                }
                else
                {
                    PlatformDepended.Sync.UIRunAsync(() => gs.SetState(state, buffering));
                }                
            }
        }
        public void ISystemPlayerImpOwner_SetErrorFromProvider(TextErrorMsg extra) 
        {
            GraphStatus gs = GraphStatus.g_CurrentStatus;
            if (gs.GraphID.IsCurrent || gs.GraphID.Equals(base.ID))
            {
                gs.SetErrorFromProvider(extra);
            }
        }
        public IVideoSurfaceEvents ISystemPlayerImpOwner_GetVideoPanelOfPlayer() 
        {
            return this;
        }
        public GraphID ISystemPlayerImpOwner_GetGraphID() 
        {
            // Reports the shared media player graph id, not base.ID.
            return GraphID.MediaPlayerGraphID();
        }

        public override bool Close()
        {
            _LastSetChannel = null;
            // Closing goes through the main set-channel path with stop-all parameters rather than
            // stopping the player directly.
            Main.SetCurrentChannel(SetChannelParams.ParamsForStopAll());
            return true;
        }

        public void StopPlayer()
        {
            _PlayerImp.DestroyMediaPlayer("StopPlayer", false);

            ResetGlobalStatus();
        }

        void ResetGlobalStatus()
        {
            //Состояние
            GraphStatus gs = GraphStatus.g_CurrentStatus;
            if (gs.GraphID.IsCurrent || gs.GraphID.Equals(base.ID))
            {
               
                // Uses _LastSetChannel as it is at the time of the call.
                gs.ResetStatusBefore(_LastSetChannel);
            }
        }

        public void DestroyUIPartOfEngineWithoutAPI(bool isStillWorkingInBackground)
        {
            ResetGlobalStatus();
        }
    
        #region IVideoSurfaceEvents

        public void ISourceEvents_Init(VideoSurfaceWrapper s , string dbg)
        {
            Log.WriteLine("MP.SurfaceCreated " + dbg);
            
            lock (this)
            {
                _PlayerImp.SetSurface(s, false, dbg);
            }
        }

        /// <summary>
        /// Always true for this engine.
        /// </summary>
        public bool ISourceEvents_IsRecreateSurfaceEveryTime()
        {
            return true;
        }

        public void ISourceEvents_Changed(VideoSurfaceWrapper s, int format , int width , int height) 
        {
            // Ignored once the player has terminated; this is checked before taking the lock.
            if (_PlayerImp.bTerminated)
                return;

            lock (this)
            {
                if (!_PlayerImp.intIsInited())
                {
                    Log.WriteLine("MP.Error! ISurfaceHolderCallback not disconnected!!!");
                    return;
                }
                if (Tools.Log.bEnabledLogs)
                    Log.WriteLine("MP.SurfaceChanged " + string.Format("{0}x{1}", width, height));

                // The second argument is true only for a width over 10. For example, 1920 gives
                // true and 1 gives false.
                _PlayerImp.SetSurface(s, width > 10 ? true : false, "SurfaceChanged");
            }
        }

        public void ISourceEvents_Destroy() 
        {
            lock (this)
            {
                _PlayerImp.OnDestroySurface();
            }
            Log.WriteLine("MP.SurfaceDestroyed");
        }

        public void ISourceEvents_PossibleFirstFrame()
        {
            GraphStatus gs = GraphStatus.g_CurrentStatus;
            if (gs.GraphID.IsCurrent || gs.GraphID.Equals(base.ID))
            {
                // Only a status that is still preparing is moved to Playing; any other status is
                // left alone.
                if (gs.IsPreparing)
                {
                    Log.WriteLine("sur: Play status by Width");
                    gs.SetState(ENetworkConnectionStatus.Playing, 0);
                }
            }
        }

        #endregion

        public bool Engine_Init(EngineInitParams p, ref string err, bool notBeforeSetChannel)
        {
            return true;
        }

        public override IBaseEngine XtvGraph_GetEngine() 
        {
            return this;
        }

        public virtual void Engine_Stop() 
        {
            // The graph's before-stop hook runs first, then the player is destroyed and all graph
            // descriptions are cleared.
            XtvGraph_BeforeStop();
            
            _PlayerImp.DestroyMediaPlayer("Engine_Stop", false);

            MultiChannel.GraphDescriptionListStorage._m.ClearAllGraphs();
          
            ResetGlobalStatus();
        }

        public void Engine_OnResume()
        {
        }

        public void Engine_OnSuspend(bool isBackgroudRadio)
        {
        }

        public bool Engine_PlaybackFile(string fname, bool isTest, TimeSpan startTime, TimeSpan chapterStart, TimeSpan chapterDuration)
        {
            // The flag stays raised for the duration of Play2, and the last channel is cleared
            // because a file has no channel.
            _bWaitSetChannel = true;

            _LastSetChannel = null;
            bool b = _PlayerImp.Play2(new BaseUIPlayerImplementation.PlayParams(fname, ""));

            _bWaitSetChannel = false;

            return b;
        }

        public virtual GraphID Engine_SetChannel(BaseEngineSetChannelParams p) 
        {
            // Always reports a channel change to the caller.
            p.IsChannelChanged = true;

            _LastSetChannel = p.Channel;
            _UtcStartTime = p.UtcStartTime;
            _Generation = 0;

            // A test-only request records the channel and start time but starts nothing and
            // returns an invalid id.
            if (p.Mode == ESetChildChannelMode.OnlyTestForChild)
            {
                return GraphID.Invalid();
            }

            lock (this)
            {
                XtvGraph_BeforeSetChannel(p.Channel);
                _bWaitSetChannel = true;
            }

            lock (this)
            {
                if (_PlayerImp != null)
                {
                    if (p.Channel == null)
                    {
                        // A null channel stops playback without destroying the player.
                        _PlayerImp.MPStop();
                    }
                    else
                    {
                        // The user agent comes from the first provider params, or is empty when
                        // there are none. A non-empty IPTV user agent on the channel's network
                        // overrides it.
                        string useragent = p.ProviderParams.Count > 0 ? p.ProviderParams[0].m_UserAgent : "";
                        if (p.Channel.Network != null && !string.IsNullOrEmpty(p.Channel.Network.m_IptvUserAgent))
                        {
                            useragent = p.Channel.Network.m_IptvUserAgent;
                        }
                        var pars = new BaseUIPlayerImplementation.PlayParams(p.Channel.m_Url, useragent);
                        pars.Channel = p.Channel;
                        pars.FileStartPosition = p.FileStartPosition;
                        _PlayerImp.Play2(pars);
                    }

                    XtvGraph_AfterSetChannel();
                    _bWaitSetChannel = false;
                }
            }
            // Returns this graph's own id, since this engine has only one graph.
            return this.Engine_GetCurrentGraph2().ID;
        }

        public TimeSpan Engine_SetTransponder(TransponderInfo tr, ProviderParams p, Channel EpgChannel)
        {
            return TimeSpan.Zero;
        }

        public Graph Engine_GetCurrentGraph2() 
        {
            return this;
        }

        public Graph Engine_GetGraph(GraphID grid) 
        {
            // Any other id gives null, whereas Engine_GetGraphOrCurrent always returns this graph.
            if (!base.ID.Equals(grid))
                return null;
            return this;
        }

        public Graph Engine_GetGraphOrCurrent(GraphID grid)
        {
            return this;
        }

        public void OnSelectGraph(GraphID id)
        {
        }

        public void OnCloseGraph(GraphID id)
        {
        }

        public void AddNewGraphsIfNeedAndSelectCurrent(GraphDescription[] list, GraphID current)
        {
        }

        public void AddNewGraph(ProgDvbGraph newgr)
        {
        }

        public bool Engine_IsSubtitlesPossible()
        {
            return true;
        }

        public bool Engine_IsAudioSwitchPossible()
        {
            return true;
        }

        public virtual bool Engine_IsRequestTotalRecreate()
        {
            return false;
        }

        public EngineScannerApi Engine_GetScannerAPI()
        {
            return null;
        }    
    
        public TeletextApi Engine_GetTeletextAPI()
        {
            return null;
        }

        public List<BaseEngine.DeviceInfo.DeviceInfo> Engine_GetNotNetDevices(bool onlyStarted)
        {
            return null;
        }

        public bool Engine_StartDevices(List<BaseEngine.DeviceInfo.DevDllNameID> list)
        {
            return false;
        }

        public void Engine_ApplySettings()
        {
        }

        public GraphDescriptionList Engine_GetGraphDescriptionList()
        {
            // The graph counts as active while the player is initialized or while a start is in
            // progress.
            return MultiChannel.GraphDescriptionListStorage.CreateDescriptionListForOneGraphEngine(this, _PlayerImp.intIsInited() || _bWaitSetChannel);
        }

        override internal GraphPlaybackInfo XtvGraph_GetGraphPlaybackInfo(bool force)
        {
            GraphPlaybackInfo info = base.XtvGraph_GetGraphPlaybackInfo(force);
            if (info != null)
            {
                // The pause state is taken from the player, not from the base graph.
                info.bIsPaused2 = _PlayerImp.IsPaused();
            }

            return info;
        }

        public override Graph.EPauseResult Pause()
        {
            lock (this)
            {
                return _PlayerImp.intPause();
            }
        }

        public override bool IsPaused()
        {
            return _PlayerImp.IsPaused();
        }

        public override DateTime GetUtcStartChannelTime()
        {
            return _UtcStartTime;
        }

        public override void XtvGraph_UpdateTimeShiftStatus(ref TimeShiftStatus tss)
        {
            // During a nested call while an update is running, the last cached result is copied
            // field by field into tss instead of calling the player again. With no cached result,
            // tss is left unchanged.
            if (tss != null && _bInUpdating)
            {
                if (_LastResult != null)
                {
                    tss.m_UtcBeginTime = _LastResult.m_UtcBeginTime;
                    tss.m_UtcEndTime = _LastResult.m_UtcEndTime;
                    tss.m_UtcViewTime = _LastResult.m_UtcViewTime;
                    tss.m_UtcRecordTime = _LastResult.m_UtcRecordTime;
                    tss.m_UtcStartRecordTime = _LastResult.m_UtcStartRecordTime;
                    tss.m_BufferUsedPercent = _LastResult.m_BufferUsedPercent;
                    tss.m_UtcEngineStartTime = _LastResult.m_UtcEngineStartTime;
                    tss.m_UtcProviderStartTime = _LastResult.m_UtcProviderStartTime;
                    tss.m_Type = _LastResult.m_Type;
                    tss.m_Generation = _LastResult.m_Generation;
                }
            }
            else
            {
                // A normal update asks the player, then stamps the generation of the last seek.
                // Exceptions from the player are swallowed, so _bInUpdating is always cleared
                // afterwards.
                lock (this)
                {
                    _bInUpdating = true;
                    try
                    {
                        _PlayerImp.intUpdateTimeShiftStatus(ref tss);

                        tss.m_Generation = _Generation;
                    }
                    catch
                    {
                    }
                    _bInUpdating = false;
                }

                // tss is cached even when the player threw, holding whatever had been filled in by
                // then.
                _LastResult = tss;
            }
        }

        public override bool NavChangePosition(TimeSpan seconds, bool isOffset, int generation)
        {
            bool b;
            lock (this)
            {
                b = _PlayerImp.intNavChangePosition(seconds, isOffset, generation);
            }

            // Stored outside the lock and whether or not the seek succeeded, so the next status
            // reports this generation.
            _Generation = generation;

            return b;
        }

        public override MediaProperties GetMediaProperties(bool isShort)
        {
            lock (this)
            {
                return _PlayerImp.intGetMediaInfo();
            }
        }

        public override Ratio VideoWindow_GetRatio()
        {
            // Read without taking the lock.
            return _PlayerImp.intAutoRatio;
        }

        public override void XtvGraph_SetVideoWindowController(IVideoWindowController ipi)
        {
            lock (this)
            {
                _PlayerImp.intSetVideoWindowController(ipi);
            }
        }

        public override IVideoWindowController XtvGraph_GetVideoWindowController()
        {
            lock (this)
            {
                return _PlayerImp.VideoPanelOfPlayer;
            }
        }

        public override IEqualizerImplementation XtvGraph_GetEqualizer(bool force, out bool isPossibleNow)
        {
            lock (this)
            {
                return _PlayerImp.GetOrCreateEqualizer(force, out isPossibleNow);
            }
        }

        public override void Graph_SetVolume(float volumeLog, float volumeLine)
        {
            lock (this)
            {
                _PlayerImp.SetVolume(volumeLog, volumeLine);
            }
        }

        public override List<StreamItem> Graph_GetAudioStreams(out int current)
        {
            lock (this)
            {
                return _PlayerImp.intGetTracks(null, true, out current);
            }
        }

        public override List<StreamItem> Graph_GetSubtitles(out int current)
        {
            lock (this)
            {
                return _PlayerImp.intGetTracks(null, false, out current);
            }
        }

        public override bool Graph_SetAudioTrack(StreamItem item)
        {
            lock (this)
            {
                return _PlayerImp.SetSubtitlesTrack(item);
            }
        }

        public override bool Graph_SetSubtitlesTrack(StreamItem item)
        {
            lock (this)
            {
                return _PlayerImp.SetSubtitlesTrack(item);
            }
        }

        public override Channel0 GetCurrentChannel()
        {
            return _LastSetChannel;
        }

        public override RecordPossibility GetRecordPossibility()
        {
            RecordPossibility rp = new RecordPossibility();

            // A download is offered only for a non-empty url that ForecastIsUrlGoodForDownload
            // accepts. The url and its extension are then filled in; for example, a url ending in
            // clip.mp4 gives ".mp4".
            string url = _PlayerImp.PossibleDownloadUrl;

            if (!string.IsNullOrEmpty(url))
            {
                rp.m_bPossibleDownload = Tools.MyUrl.ForecastIsUrlGoodForDownload(url);
                if (rp.m_bPossibleDownload)
                {
                    rp.m_ClipExt = Path.GetExtension(url);
                    rp.m_ClipUrl = url;
                }
            }

            return rp;
        }
       
    }
}
