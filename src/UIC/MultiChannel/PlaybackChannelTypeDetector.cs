/*
 * Works out whether the current playback is nothing, an audio file, a video file, a radio channel
 * or a TV channel, and reports it through OnChannelTypePlaybackModeChange together with a flag
 * that says whether the UI may change. The constructor subscribes to the engine and to the
 * manager's current-graph and picture-in-picture events, and Done must remove the same handlers.
 * The last graph ID, type and channel are kept so that a repeated report for the same playback is
 * dropped. The static IsCurrentChannelInRadioMode is updated before a channel is set, on each new
 * playback and when media properties show a video stream appearing or vanishing.
 */
using TALSALIA.Engines.MultiChannel;
using BaseEngine;
using BaseTypes;
using TALSALIA.Customization;


namespace UIC.MultiChannel
{
    public class PlaybackChannelTypeDetector
    {
        private AppWindows.AppWindow OwnerAppWindow;
        private MultiChannelManagerBase Owner;

        /// <summary>
        /// Shared by all instances; true for radio channels and audio files.
        /// </summary>
        public static bool IsCurrentChannelInRadioMode = false;

        public delegate void OnChannelTypePlaybackModeChangeHandler(EChannelTypePlaybackMode mode, bool notChangeUI, GraphID graphID);
        public OnChannelTypePlaybackModeChangeHandler OnChannelTypePlaybackModeChange;

        /// <summary>
        /// When set, the layout forecast is skipped and every reported mode change asks the UI not
        /// to change.
        /// </summary>
        public static bool bSkipSwitchMode = false;

        /// <summary>
        /// Graph, type and channel of the last reported playback, used to drop duplicate reports
        /// and to filter media property events to the current graph.
        /// </summary>
        private GraphID _PrevGraphID = GraphID.Invalid();
        private GraphDescription.EType _PrevGraphType;
        private ChannelID _PrevChannelID;

        public PlaybackChannelTypeDetector(AppWindows.AppWindow ownerAppWindow, MultiChannelManagerBase owner)
        {
            OwnerAppWindow = ownerAppWindow;
            Owner = owner;

            TALSALIA.Engines.Main.TryForecastVideoWindowBeforeSetChannel += TryForecastVideoWindowBeforeSetChannel;

            owner.OnUpdateCurrentGraph1 += UpdateCurrentPlayback;
            owner.VideoPipPage.OnAddGraph += UpdateCurrentPlayback;
            owner.VideoPipPage.OnRemoveGraph += OnRemoveGraph;
            TALSALIA.Engines.StaticEngineEvents.MediaPropertiesChanged += StaticEngineEvents_MediaPropertiesChanged;
        }
        public void Done()
        {
            TALSALIA.Engines.StaticEngineEvents.MediaPropertiesChanged-= StaticEngineEvents_MediaPropertiesChanged;
            Owner.VideoPipPage.OnRemoveGraph -= OnRemoveGraph;
            Owner.VideoPipPage.OnAddGraph -= UpdateCurrentPlayback;
            Owner.OnUpdateCurrentGraph1 -= UpdateCurrentPlayback;
            TALSALIA.Engines.Main.TryForecastVideoWindowBeforeSetChannel -= TryForecastVideoWindowBeforeSetChannel;
        }

        /// <summary>
        /// The left and right panels are switched only when the video panel is in one of the three
        /// None modes; a radio layout goes to the bottom in portrait and to the right otherwise.
        /// </summary>
        private void TryForecastVideoWindowBeforeSetChannel(bool isRadio)
        {
            if (bSkipSwitchMode)
            {
                return;
            }

            IsCurrentChannelInRadioMode = isRadio;

            UIC.RightSide.ERightSideMode panelMode = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();
            if ((panelMode == RightSide.ERightSideMode.NoneExt2) || (panelMode == RightSide.ERightSideMode.NoneNone) || (panelMode == RightSide.ERightSideMode.NoneDemo))
            {
                OwnerAppWindow.IUIMainApi_SwitchMode(
                    isRadio ? LeftSide.ELeftSideMode.RadioChannels_teletext_zero : LeftSide.ELeftSideMode.TvChannels_teletext_zero,
                    isRadio ? (OwnerAppWindow.DisplayState.IsPortrait ? RightSide.ERightSideMode.RadioOnBottom : RightSide.ERightSideMode.RadioOnRight) : RightSide.ERightSideMode.Video2,
                    new UIC.DialogPanels.DlgPanelInitParams());
            }
        }

        /// <summary>
        /// Clearing the remembered channel makes the next report for this graph ID count as new
        /// instead of a duplicate.
        /// </summary>
        public void OnRemoveGraph(GraphID id)
        {
            if (_PrevGraphID.UnsafeID == id.UnsafeID)
            {
                _PrevChannelID = new ChannelID();
            }
        }

        public void UpdateCurrentPlayback(GraphDescription descr)
        {
            
            if (descr == null)
            {
                return;
            }
            // A report is dropped only if graph, type and channel all match the last one, and an
            // engine exists that is not asking for a total recreate.
            if (descr.m_GraphID.UnsafeID == _PrevGraphID.UnsafeID &&
                _PrevGraphType == descr.m_Type &&
                _PrevChannelID.CompareIDes(descr.m_ChannelID) == 0 &&
                TALSALIA.Engines.Main.Engines.Current != null && !TALSALIA.Engines.Main.Engines.Current.Engine_IsRequestTotalRecreate())
            {
                return;
            }
            _PrevGraphID = descr.m_GraphID;
            _PrevGraphType = descr.m_Type;
            _PrevChannelID = descr.m_ChannelID;

            // The UI is held still in EPG mode, in lock mode, for background recording, or while
            // switching is being skipped.
            bool notChangeUI = bSkipSwitchMode || OwnerAppWindow.ChannelListState.bEpgMode || (descr.m_Type == GraphDescription.EType.BackgroundRecord) || OwnerAppWindow.AutoHideLeftSide.bLockMode;

            EChannelTypePlaybackMode currType = BaseEngine.EChannelTypePlaybackMode.None;
            switch (descr.m_Type)
            {
                case GraphDescription.EType.Blank:
                    currType = EChannelTypePlaybackMode.None;
                    break;

                case GraphDescription.EType.FileAudio:
                    currType = EChannelTypePlaybackMode.AudioFile;
                    break;
                case GraphDescription.EType.FileVideo:
                    currType = EChannelTypePlaybackMode.VideoFile;
                    break;
                default:
                    // The channel comes from the channel list, with the graph's own current
                    // channel as a fallback; if neither is found the playback counts as TV.
                    Channel0 ch0 = ChList.ChannelList._m.FindChannel(descr.m_ChannelID);
                    if (ch0 == null)
                    {
                        Graph graph = TALSALIA.Engines.Main.GetGraph(descr.m_GraphID);
                        if (graph != null)
                        {
                            ch0 = graph.GetCurrentChannel();
                        }
                    }

                    bool bRadio = ( (ch0 != null) && (ch0.ChannelType == EChannelType.Radio ));
                    // This hide flag forces radio mode whatever the channel type is.
                    if (Manager.Current.IsHide(BaseCustom.EHideFlags.HideTvModeOnlyRadio))
                    {
                        bRadio = true;
                    }

                    currType = bRadio ? EChannelTypePlaybackMode.RadioChannel : EChannelTypePlaybackMode.TvChannel;
                    break;
            }

            IsCurrentChannelInRadioMode = (currType == EChannelTypePlaybackMode.RadioChannel) || (currType == EChannelTypePlaybackMode.AudioFile);


            if (OnChannelTypePlaybackModeChange != null)
            {
                OnChannelTypePlaybackModeChange.Invoke(currType, notChangeUI, descr.m_GraphID);
            }
        }

        /// <summary>
        /// TV playback gives Video2, any other playback gives RadioOnRight regardless of
        /// orientation, and no playback gives NoneExt2.
        /// </summary>
        public static UIC.RightSide.ERightSideMode GetPlaybackVideoPanelModeOrNone()
        {
            if (ProgTVMultiChannelManager._m.IsTvPlayback)
            {
                return RightSide.ERightSideMode.Video2;
            }
            if (ProgTVMultiChannelManager._m.IsPlayback)
            {
                return RightSide.ERightSideMode.RadioOnRight;
            }
            return RightSide.ERightSideMode.NoneExt2;
        }

        private void StaticEngineEvents_MediaPropertiesChanged(GraphID graphID, MediaProperties mp)
        {
            if ((_PrevGraphID.Equals(graphID)))
            {
                // A missing video PID counts as radio; for example, audio PID 100 with video PID 0
                // is radio.
                bool isRadio = mp.m_VideoPid <= 0;
                if ( isRadio != IsCurrentChannelInRadioMode)
                {
                    // When both PIDs are zero or below, nothing changes; for example, audio 0 and
                    // video 0 is ignored.
                    if ((mp.m_AudioPid > 0) || (mp.m_VideoPid > 0))
                    {
                        IsCurrentChannelInRadioMode = isRadio;
                        if (OnChannelTypePlaybackModeChange != null)
                        {
                            BaseEngine.EChannelTypePlaybackMode mode = isRadio ? BaseEngine.EChannelTypePlaybackMode.RadioChannel : BaseEngine.EChannelTypePlaybackMode.TvChannel;
                            // Always sent with notChangeUI set, and the radio on-screen notice is
                            // shown only when a handler is attached.
                            OnChannelTypePlaybackModeChange.Invoke(mode, true, graphID);
                            if (isRadio)
                            { 
                                OwnerAppWindow.OSD.OnSwitchToRadioChannel();
                            }
                        }

                    }
                }
            }
        }

    }
}
