/*
 * Keeps one current overlay mode for the video screen and turns it into a bottom info panel plus a
 * top panel (toolbar or indicator bar). Engine events (playback status, graph changes, recordings,
 * volume, brightness) and user actions (keys, back, channel list selection, pause) request a mode
 * through SetMode. SetMode records the mode under a lock, raises OnChangeMode and calls
 * CreateAndSetPanels, which hides the old panel, has the subclass build a new bottom view and
 * picks the top panel mode. A 500 ms timer, or an outside caller of OnTimer, forwards ticks to
 * both panels and hides timed modes once the time since the last key event exceeds a delay that
 * depends on the mode. OnInitParentPanel must run before any mode change can take effect;
 * OnDoneParentPanel unsubscribes and destroys the panels, and OnAppPause and OnResume suspend and
 * restore the manager.
 */
using System;
using System.Diagnostics;
using System.Timers;
using UIC.LeftSide;
using UIC.Managers;
using UIC.AppWindows;
using BaseTypes;
using UIC;

namespace UIC.OSD
{

    /// <summary>
    /// Subclasses supply the real views through the abstract members and the empty virtual hooks;
    /// this base class only decides which mode is active and when it changes.
    /// </summary>
    public abstract class OSDManager
    {
        /// <summary>
        /// Exactly one of these is current at a time, held in __Mode. Channel info, info text,
        /// transient slider and guide modes each build their own bottom view in CreateAndSetPanels.
        /// </summary>
        protected enum EMode
        { 

            None,
            /// <summary>
            /// Counts as "nothing shown" in IsNoneOrSubtitles just like None, so callers treat the
            /// two alike.
            /// </summary>
            NoneButHideAnimation,
            TvChannelInfo_Only,
            TvChannelInfo_WithToolbar,
            OnlyToolbar,
            RadioChannelInfo2,
            RadioChannelInfoOnlyToolBar,


            Buffering,
            InfoTextNetStatus,
            InfoTextMsg,
            InfoTextStartRecord,

            Zoom_auto,
            Zoom_Manual,
            Timeshift_Auto,
            Timeshift_Manual,
            Volume,
            Brightness,

            Equalizer,

            Ads,
            GuideInfoForChannelList,
        }
        /// <summary>
        /// Category stored in the static g_TextInfoType next to the last info text.
        /// </summary>
        public enum ETextInfoType
        {
            Downloading, Recording, ScreenShot, Subtitles, Audio, Ratio, LetterBox, Other, None, NetInfo
        }        

        /// <summary>
        /// The owner window, used for auto-hide activity reports, display state, header visibility
        /// and right-side panel queries.
        /// </summary>
        public AppWindow OwnerAppWindow;
        public Timeshift.TimeShiftTimeWindow TimeShiftTimeWindow;

        /// <summary>
        /// Cleared by OnAppPause and set again by OnResume. Callbacks queued to the UI thread check
        /// it again when they run, because the app can pause between queueing and running.
        /// </summary>
        bool _bApplicationNotStopped = true;

        /// <summary>
        /// Prefix put in front of the file name in recording info texts.
        /// </summary>
        public const string RECORD_TEXT_ID = "[REC*]";

        /// <summary>
        /// Backing field for the _Mode property; a few paths assign it directly and skip SetMode,
        /// so OnChangeMode is not raised for them.
        /// </summary>
        protected EMode __Mode = EMode.None;
        protected ETopPanelMode _TopPanelMode = ETopPanelMode.Unknow;

        protected IBaseOSDPanel _TopPanel = null;
        protected IBaseBottomPanel _BottomPanel = null;

        /// <summary>
        /// Last playback status seen. The default branch of OnPlaybackStatusChanged uses it to open
        /// the info panel once per distinct error status.
        /// </summary>
        BaseEngine.ENetworkConnectionStatus _lastError = BaseEngine.ENetworkConnectionStatus.Connecting;

        /// <summary>
        /// Only stores the window and builds the timeshift window; event subscriptions wait for
        /// OnInitParentPanel.
        /// </summary>
        public OSDManager(AppWindow wnd)
        {
            OwnerAppWindow = wnd;

            TimeShiftTimeWindow = new Timeshift.TimeShiftTimeWindow(wnd);
        }
        #region abstract methods

        /// <summary>
        /// Called at the end of CreateAndSetPanels only when a new bottom panel was built, with the
        /// effect already adjusted for the mode and for portrait mode.
        /// </summary>
        protected abstract void AfterCreateAndSetPanelsIfCreateNewPanel(AnimationManager.EEffect effect);
        /// <summary>
        /// Builds the bottom view for the given mode; isManual comes from SetModeParams.IsManual.
        /// </summary>
        protected abstract void CreateBottomPanelView(EMode m, bool isManual);

        #endregion

        /// <summary>
        /// Modes listed here are hidden through DoHideWithAnimation instead of switching straight
        /// to None; HideOrAnimation and the timer's auto-hide both ask this.
        /// </summary>
        protected virtual bool IsGoodModeForAnimation(EMode m)
        {
            switch (m)
            {
                case EMode.TvChannelInfo_Only:
                case EMode.TvChannelInfo_WithToolbar:
                case EMode.InfoTextMsg:
                case EMode.InfoTextStartRecord:
                case EMode.Timeshift_Auto:
                case EMode.Timeshift_Manual:
                case EMode.Equalizer:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Plain wrapper over __Mode; reads and writes have no side effects.
        /// </summary>
        protected EMode _Mode
        {
            get { return __Mode; }
            set { __Mode = value; }
        }
        /// <summary>
        /// True for both kinds of None. It gates info text, buffering messages and back-key
        /// handling.
        /// </summary>
        public bool IsNoneOrSubtitles { get { return _Mode == EMode.NoneButHideAnimation || _Mode == EMode.None; } }
        /// <summary>
        /// A missing global graph status counts as no error.
        /// </summary>
        public bool IsErrorMode
        {
            get
            {
                var s = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
                return s != null && s.IsError;
            }
        }
        /// <summary>
        /// Raised only from SetMode when the mode really changes. It runs inside the lock after
        /// _Mode is set and before the panels are rebuilt.
        /// </summary>
        public event NoPCL.SimpleEventHandler OnChangeMode = null;

        /// <summary>
        /// Only TV info with toolbar, both radio modes and equalizer map to an OSD tap mode, and
        /// that becomes OsdError while the graph reports an error. Every other mode maps to None.
        /// </summary>
        public Managers.VideoTapMode.EVideoTapModeOSD GetCurrentTapMode()
        {
            switch (_Mode)
            {
                case EMode.TvChannelInfo_WithToolbar:
                case EMode.RadioChannelInfo2:
                case EMode.RadioChannelInfoOnlyToolBar:
                case EMode.Equalizer:
                    return IsErrorMode ? Managers.VideoTapMode.EVideoTapModeOSD.OsdError : Managers.VideoTapMode.EVideoTapModeOSD.OSD;
            }
            return Managers.VideoTapMode.EVideoTapModeOSD.None;
        }

        /// <summary>
        /// Reverse of GetCurrentTapMode. A request for None is refused (false) in error mode or on
        /// a radio channel, so the panel stays up; OSD and OsdError open the info panel, with
        /// isManual set true only for OsdError. Any other value returns false.
        /// </summary>
        public bool SwitchTapMode(Managers.VideoTapMode.EVideoTapModeOSD mode)
        {
            switch (mode)
            {
                case Managers.VideoTapMode.EVideoTapModeOSD.None:
                    if (IsErrorMode || UIC.MultiChannel.PlaybackChannelTypeDetector.IsCurrentChannelInRadioMode) return false;
                    HideOrAnimation(AnimationManager.EEffect.Normal);
                    return true;
                case Managers.VideoTapMode.EVideoTapModeOSD.OSD:
                    OnManualShowInfoPanel(false);
                    return true;
                case Managers.VideoTapMode.EVideoTapModeOSD.OsdError:
                    OnManualShowInfoPanel(true);
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True only for the plain ToolBar2 mode, not for the app-header variant.
        /// </summary>
        public bool IsToolBarForAdditionButtons { get { return _TopPanelMode == ETopPanelMode.ToolBar2; } }

        /// <summary>
        /// Either toolbar variant counts; the indicator bar does not.
        /// </summary>
        protected virtual bool IsToolBarPresent
        {
            get
            {
                return _TopPanelMode == ETopPanelMode.ToolBar2 || _TopPanelMode == ETopPanelMode.ToolBarForAppHeader;
            }
        }
        /// <summary>
        /// Set by OnInitParentPanel and cleared by OnDoneParentPanel. SetMode and most public show
        /// methods do nothing while it is false.
        /// </summary>
        public bool IsInited { get { return m_bInited; } }

        public bool IsZoom()
        {
            return _Mode == EMode.Zoom_auto || _Mode == EMode.Zoom_Manual;
        }

        /// <summary>
        /// Entering picture-in-picture forces None without animation. Leaving it does nothing here;
        /// SetMode itself forces None for as long as the OS reports PiP.
        /// </summary>
        public virtual void OnPictureInPictureModeChanged(bool pipmode)
        {
            if (pipmode)
            {
                SetMode(new SetModeParams(EMode.None, "pip", AnimationManager.EEffect.NoAnimation));
            }
        }

        /// <summary>
        /// Acts as a toggle. When TV channel info is already up it hides with NoneButHideAnimation,
        /// but only if a bottom panel exists. Otherwise it opens TV info with toolbar. It returns
        /// false only when not inited or in a radio mode, and true even when nothing changed.
        /// </summary>
        public bool OnManualShowInfoPanel(bool isManualMode = true)
        {
            if (!IsInited) return false;
            if (_Mode == EMode.RadioChannelInfo2 || _Mode == EMode.RadioChannelInfoOnlyToolBar) return false;
            if (_Mode == EMode.TvChannelInfo_WithToolbar || _Mode == EMode.TvChannelInfo_Only)
            {
                if (_BottomPanel != null)
                {
                    SetMode(new SetModeParams(EMode.NoneButHideAnimation, "OnManualShowInfoPanel"));
                    OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
                }
            }
            else
            {
                var compactmode = OwnerAppWindow.DisplayState.bAllScreenMode && InputTypeManager.bTouchPressent;
                if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF)
                {
                    compactmode = false;
                }

                SetMode(new SetModeParams(compactmode ? EMode.TvChannelInfo_WithToolbar : EMode.TvChannelInfo_WithToolbar,
                    "OnManualShowInfoPanel",
                    AnimationManager.EEffect.Normal) { IsManual = isManualMode });
                // Reports activity to the auto-hide helper, whose LastEventTime the timer compares
                // with the show delay, so the panel just shown is not hidden at the next tick.
                OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
            }
            return true;
        }
        /// <summary>
        /// Shows text only when nothing is shown, an info text or net status is already up, or
        /// force is set. Empty text hides an active info mode without animation. Empty text in None
        /// falls through and sets InfoTextMsg with an empty line, and in InfoTextStartRecord the
        /// gate passes only with force.
        /// </summary>
        public void ShowMsgInfoTextIfPossible(string text, ETextInfoType infoType, bool needAnimation, bool force)
        {
            if (IsNoneOrSubtitles || _Mode == EMode.InfoTextMsg || _Mode == EMode.InfoTextNetStatus || force)
            {
                if (string.IsNullOrEmpty(text))
                {
                    if (_Mode == EMode.InfoTextNetStatus || _Mode == EMode.InfoTextMsg || _Mode == EMode.InfoTextStartRecord)
                    {
                        HideOrAnimation(AnimationManager.EEffect.NoAnimation);
                        return;
                    }
                }
                // Stored in the static fields before SetMode. If the mode is already InfoTextMsg,
                // SetMode only calls UpdateInformation(null) on the existing bottom panel.
                g_LastTextInfoLine = text;
                g_TextInfoType = infoType;
                OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
                SetMode(new SetModeParams(EMode.InfoTextMsg, "ShowMsgInfoTextIfPossible", needAnimation ? AnimationManager.EEffect.Normal : AnimationManager.EEffect.NoAnimation));

            }
        }

        /// <summary>
        /// Same as ShowMsgInfoTextIfPossible without the gate for non-empty text. For empty text in
        /// InfoTextStartRecord the inner check fails, so it returns without hiding; in InfoTextMsg
        /// or InfoTextNetStatus it hides.
        /// </summary>
        public void ShowMsgInfoText(string text, ETextInfoType infoType, bool needAnimation)
        {
            if (string.IsNullOrEmpty(text))
            {
                if (_Mode == EMode.InfoTextNetStatus || _Mode == EMode.InfoTextMsg || _Mode == EMode.InfoTextStartRecord)
                {
                    if (IsNoneOrSubtitles || _Mode == EMode.InfoTextMsg || _Mode == EMode.InfoTextNetStatus)
                    {
                        HideOrAnimation(AnimationManager.EEffect.NoAnimation);
                    }
                    return;
                }
            }
            g_LastTextInfoLine = text;
            g_TextInfoType = infoType;
            OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
            SetMode(new SetModeParams(EMode.InfoTextMsg, "ShowMsgInfoTextIfPossible", needAnimation ? AnimationManager.EEffect.Normal : AnimationManager.EEffect.NoAnimation));

        }

        /// <summary>
        /// Opens the brightness overlay as manual with a fade, then closes the left side without
        /// animation and leaves the right side as it is.
        /// </summary>
        public void ShowBrightnessPanel()
        {
            if (!IsInited) return;
            SetMode(new SetModeParams(EMode.Brightness, "ShowBrightnessPanel", AnimationManager.EEffect.Fade) { IsManual = true });
            OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
            OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.None, RightSide.ERightSideMode.NoChange, new DialogPanels.DlgPanelInitParams(AnimationManager.EEffect.NoAnimation));
        }

        /// <summary>
        /// Manual and auto zoom differ later: only Zoom_auto gets the one-second cap in
        /// GetShowTimeForOSD and no entrance animation.
        /// </summary>
        public void ShowZoomInfoPanel(bool manual)
        {
            if (!IsInited) return;
            SetMode(new SetModeParams(manual ? EMode.Zoom_Manual : EMode.Zoom_auto, "ShowZoomInfoPanel"));
            OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
            OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.None, RightSide.ERightSideMode.NoChange, new DialogPanels.DlgPanelInitParams(AnimationManager.EEffect.NoAnimation));
        }

        /// <summary>
        /// Unlike the brightness and zoom versions, this passes null dialog init params to the
        /// left-side switch.
        /// </summary>
        public void ShowEqualizarPanel()
        {
            if (!IsInited) return;
            SetMode(new SetModeParams(EMode.Equalizer, "ShowEqualizarPanel"));
            OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
            OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.None, RightSide.ERightSideMode.NoChange, null);
        }

        /// <summary>
        /// Consumes back only when the channel is not radio, something is shown or a toolbar is
        /// present, and the status is playback or buffering. With an external player it still
        /// returns true but leaves the panels. Info, buffering, zoom and timeshift overlays fade;
        /// others use the Normal effect, which may still become Fade in HideOrAnimation.
        /// </summary>
        public bool OnBackPressed()
        {
            if (!UIC.MultiChannel.PlaybackChannelTypeDetector.IsCurrentChannelInRadioMode 
                && (!IsNoneOrSubtitles || IsToolBarPresent))
            {
                var st = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
                if (st != null)
                {
                    if (st.IsPlaybackOrNone || st.IsBuffering)
                    {
                        if (!TALSALIA.Engines.Main.IsExternalPlayer)
                        {
                            AnimationManager.EEffect effect = AnimationManager.EEffect.Normal;
                            switch (_Mode)
                            {
                                case EMode.Buffering:
                                case EMode.InfoTextNetStatus:
                                case EMode.InfoTextMsg:
                                case EMode.InfoTextStartRecord:
                                case EMode.Zoom_auto:
                                case EMode.Zoom_Manual:
                                case EMode.Timeshift_Auto:
                                case EMode.Timeshift_Manual:
                                    effect = AnimationManager.EEffect.Fade;
                                    break;
                            }
                            HideOrAnimation(effect);
                        }
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Keys go to the bottom panel first; a key it handles counts as activity and postpones
        /// auto-hide. Without a bottom panel nothing is handled.
        /// </summary>
        public bool OsdOnKeypress(Helpers.UICKeyEventArgs args, ref bool ProcessByGui)
        {
            if (_BottomPanel != null)
            {
                var res = _BottomPanel.OsdOnKeypress(args, ref ProcessByGui);
                if (res)
                {
                    OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
                }
                return res;
            }
            return false;
        }
        /// <summary>
        /// After a swipe every mode except TV channel info is closed.
        /// </summary>
        public void AfterSwipe()
        {
            if (_Mode != EMode.TvChannelInfo_Only && _Mode != EMode.TvChannelInfo_WithToolbar) SetMode(new SetModeParams(EMode.None, "afterswipe"));
        }
        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void ApplySafeArea()
        {
        }
        /// <summary>
        /// Selecting the channel that is already playing while TV info is up is ignored. Otherwise
        /// it shows guide info with the Normal effect when nothing was shown and with Fade when
        /// replacing another overlay.
        /// </summary>
        public virtual void OnSelectChannelInChannelList(ChList.Node node)
        {
            if (_Mode == EMode.RadioChannelInfo2) return;
            if ((_Mode == EMode.TvChannelInfo_WithToolbar || _Mode == EMode.TvChannelInfo_Only))
            {
                Channel c = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
                if (c != null && node != null && node.Type == ChList.Node.EType.Channel && node.Channel.m_ID.CompareIDes(c.m_ID) == 0)
                {
                    return;
                }
            }
            // Lets a later OnDestroyChannelList close the guide info; OnUpdateCurrentGraph sets
            // the flag again.
            _bSkipOnDestroyChannelList = false;
            bool useanim = _Mode == EMode.None || _Mode == EMode.NoneButHideAnimation;
            SetMode(new SetModeParams(EMode.GuideInfoForChannelList,
                "OnSelect", useanim ? AnimationManager.EEffect.Normal : AnimationManager.EEffect.Fade
                )
            { Param = node });
            // When the mode was already GuideInfoForChannelList, SetMode has already passed the
            // node to UpdateInformation, so this second call repeats it.
            if (_bApplicationNotStopped)
            {
                if (_BottomPanel != null)
                {
                    _BottomPanel.UpdateInformation(node);
                }
            }
        }

        /// <summary>
        /// Set by OnUpdateCurrentGraph, so closing the channel list after starting a channel does
        /// not reset the channel info shown for it.
        /// </summary>
        private bool _bSkipOnDestroyChannelList = false;
        public virtual void OnDestroyChannelList()
        {
            if (!_bSkipOnDestroyChannelList)
            {
                if (_Mode == EMode.GuideInfoForChannelList)
                {
                    SetMode(new SetModeParams(EMode.None, "OnDestroyChannelList"));
                }
            }
        }
        /// <summary>
        /// A video panel in Video2 means TV info; anything else means radio info, and the
        /// toolbar-only radio variant is kept if it is current.
        /// </summary>
        public void OnFilePlayback()
        {
            if (!IsInited) return;
            EMode m = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode() == RightSide.ERightSideMode.Video2
                   ? EMode.TvChannelInfo_Only
                   : EMode.RadioChannelInfo2;
            if (m == EMode.RadioChannelInfo2 && _Mode == EMode.RadioChannelInfoOnlyToolBar) m = EMode.RadioChannelInfoOnlyToolBar;
            SetMode(new SetModeParams(m, "OnFilePlayback", AnimationManager.EEffect.Fade));
            OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
        }
        /// <summary>
        /// Set when the timer queues an auto-hide and cleared when the queued callback starts, so
        /// ticks in between cannot queue a second hide.
        /// </summary>
        private bool _bWaitingSetMode = false;
        /// <summary>
        /// Last channel and file seen, used to ignore repeated graph updates for the same source
        /// while timeshift is shown.
        /// </summary>
        Channel _LastChannel = null;
        private string _LastFileName = null;
        /// <summary>
        /// Set when init uses an external timer and by OnDoneParentPanel; OnInitParentPanel then
        /// replays a graph update so the OSD matches what is already playing.
        /// </summary>
        private bool m_bNeedSetChannelAfterInit = false;
        /// <summary>
        /// Runs on graph changes, and from init and resume with null. It sets the skip flag even
        /// when not inited.
        /// </summary>
        private void OnUpdateCurrentGraph(BaseEngine.GraphDescription graphDescr2)
        {
            _bSkipOnDestroyChannelList = true;

            if (!IsInited) return;

            var Channel = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
            var fileName = TALSALIA.Engines.CurrentChannelStore.GetUriIfUriMode();
            // With neither a channel nor a URI the OSD is cleared and the remembered channel
            // forgotten.
            if (Channel == null && string.IsNullOrEmpty(fileName))
            {
                _LastChannel = null;
                SetMode(new SetModeParams(EMode.None, "OnSetChannel none"));
                return;
            }
            // While timeshift is shown, an update for the same channel ID (CompareIDes equals 0)
            // or the same file returns early, so the timeshift panel stays and the last values are
            // not overwritten.
            if (_Mode == EMode.Timeshift_Auto || _Mode == EMode.Timeshift_Manual)
            {
                if (Channel != null)
                {
                    if (_LastChannel != null && _LastChannel.m_ID.CompareIDes(Channel.m_ID) == 0) return;
                }
                else if (!string.IsNullOrEmpty(fileName))
                {
                    if (_LastFileName != null && _LastFileName == fileName) return;
                }
            }

            _LastFileName = fileName;
            _LastChannel = Channel;

            // Radio is first judged by the video panel mode. Without a right side manager it comes
            // from the channel type, falling back to the current graph's channel for URI playback.
            bool isRadio = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode() != RightSide.ERightSideMode.Video2;

            if (OwnerAppWindow.RightSideManager == null)
            {
                BaseTypes.Channel0 Channel2 = Channel;

                if (Channel == null && !string.IsNullOrEmpty(fileName) && TALSALIA.Engines.Main.GetCurrentGraph() != null) Channel2 = TALSALIA.Engines.Main.GetCurrentGraph().GetCurrentChannel();

                if (Channel2 != null)
                    isRadio = Channel2.ChannelType == EChannelType.Radio;
            }
            // Channel info appears for radio, after a forced request such as OnResume, or when the
            // option asks for it after list selection.
            if (isRadio || TALSALIA.Engines.Main.bForceShowChannelInfoModeInLastSetChannel || Options.bShowChannelInfoAfterSelectFromList)
            {
                // The auto-hide lock mode suppresses TV info but never radio info.
                if (!OwnerAppWindow.AutoHideLeftSide.bLockMode || isRadio)
                {
                    // Example: video in app with the top panel not ToolBar2 gives
                    // TvChannelInfo_Only; with ToolBar2 already up it gives
                    // TvChannelInfo_WithToolbar.
                    EMode mod = isRadio ? EMode.RadioChannelInfo2 : (TALSALIA.Engines.Main.IsVideoInApp && _TopPanelMode != ETopPanelMode.ToolBar2 ? EMode.TvChannelInfo_Only : EMode.TvChannelInfo_WithToolbar);
                    if (mod == EMode.RadioChannelInfo2 && _Mode == EMode.RadioChannelInfoOnlyToolBar) mod = EMode.RadioChannelInfoOnlyToolBar;
                    // The mode is set synchronously on the UI thread, so it is in place before the
                    // activity report and before the forced flag is cleared below.
                    TALSALIA.PlatformDepended.Sync.UIRunSyncAndWait(() =>
                    {
                        SetMode(new SetModeParams(mod, "OnSetChannel ch", AnimationManager.EEffect.Fade));
                    });
                    OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
                    
                }
            }
            else if (_bApplicationNotStopped)
            {
                // If TV info is already visible its content is refreshed for the new channel
                // instead of being rebuilt.
                if (_Mode == EMode.TvChannelInfo_Only || _Mode == EMode.TvChannelInfo_WithToolbar)
                {
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(() => {
                        if (_bApplicationNotStopped)
                        {
                            if (_BottomPanel != null)
                            {
                                _BottomPanel.UpdateInformation(null);
                            }
                        }

                });
                }
                else if (Options.bShowChannelInfoAfterSelectFromList)
                {
                    SetMode(new SetModeParams(EMode.TvChannelInfo_Only, "OnSetChannel ch2", AnimationManager.EEffect.Fade));
                }
            }
            // The forced flag is single-use and is cleared even on the early-return-free paths
            // above that showed nothing.
            TALSALIA.Engines.Main.bForceShowChannelInfoModeInLastSetChannel = false;
        }
        /// <summary>
        /// Queued to the UI thread; only TV info without toolbar is upgraded to the toolbar
        /// variant.
        /// </summary>
        public void OnSwitchToRadioChannel()
        {
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                if (_Mode == EMode.TvChannelInfo_Only)
                {
                    SetMode(new SetModeParams(EMode.TvChannelInfo_WithToolbar, "ToRadio", AnimationManager.EEffect.Fade));
                }
            });
        }
        /// <summary>
        /// Arrives from the engine. Each case checks IsNoneOrSubtitles here and again inside the UI
        /// callback under the lock, because the mode may change before the callback runs.
        /// </summary>
        private void OnPlaybackStatusChanged(BaseEngine.ENetworkConnectionStatus status)
        {
            if (_bApplicationNotStopped)
            {
                switch (status)
                {
                    case BaseEngine.ENetworkConnectionStatus.Buffering:
                        // The buffering overlay appears only over an empty screen and can be
                        // turned off by option.
                        if (IsNoneOrSubtitles && !Options.bDisableOfBufferingOSDMessage)
                        {
                            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                            {
                                lock (this)
                                {
                                    if (_bApplicationNotStopped)
                                    {
                                        if (IsNoneOrSubtitles)
                                        {
                                            SetMode(new SetModeParams(EMode.Buffering, "OnPlaybackStatusB2"));
                                        }
                                    }
                                }
                            });
                        }
                        break;
                    case BaseEngine.ENetworkConnectionStatus.LinkUpdating:
                    case BaseEngine.ENetworkConnectionStatus.PreparingTooLong:
                        if (IsNoneOrSubtitles)
                        {
                            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                            {
                                lock (this)
                                {
                                    if (_bApplicationNotStopped)
                                    {
                                        if (IsNoneOrSubtitles)
                                        {

                                            SetMode(new SetModeParams(EMode.Buffering, "OnPlaybackStatusW2"));
                                        }
                                    }
                                }
                            });
                        }
                        break;
                    // Because of the IsNoneOrSubtitles check this only turns NoneButHideAnimation
                    // into None. A Buffering overlay is left to OnTimer, which gives it a zero
                    // delay once playback starts.
                    case BaseEngine.ENetworkConnectionStatus.Offline:
                    case BaseEngine.ENetworkConnectionStatus.Playing:
                        if (IsNoneOrSubtitles)
                        {
                            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                            {
                                lock (this)
                                {
                                    if (_bApplicationNotStopped)
                                    {
                                        if (IsNoneOrSubtitles)
                                        {
                                            SetMode(new SetModeParams(EMode.None, "OnPlaybackStatusPO2"));
                                        }
                                    }
                                }
                            });
                        }
                        break;
                    case BaseEngine.ENetworkConnectionStatus.Preparing:
                        if (IsNoneOrSubtitles)
                        {
                            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                            {
                                lock (this)
                                {
                                    if (_bApplicationNotStopped)
                                    {
                                        if (IsNoneOrSubtitles)
                                        {
                                            SetMode(new SetModeParams(EMode.Buffering, "OnPlaybackStatusA2"));
                                        }
                                    }
                                }
                            });
                        }
                        break;
                    default:

                        // Negative status values are treated as errors, and only a change of error
                        // opens the info panel. Because _lastError is also updated for every
                        // status below, the sequence A, A fires once, while A, Playing, A fires
                        // twice.
                        if ((int)status < 0 && _lastError != status)
                        {
                            _lastError = status;
                            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                            {
                                if (_bApplicationNotStopped)
                                {
                                    if (_Mode != EMode.TvChannelInfo_Only && _Mode != EMode.TvChannelInfo_WithToolbar)
                                    {
                                        OnManualShowInfoPanel(true);
                                    }
                                }
                            });
                        }
                        break;
                }
                _lastError = status;
            }
        }

        /// <summary>
        /// Hook that removes the bottom view; the base does nothing and leaves _Mode alone.
        /// </summary>
        protected virtual void HideInfoPanel()
        {
        }

        /// <summary>
        /// Running it twice does nothing after the first call. With an external timer, ticks are
        /// expected to come from outside and the current graph is replayed at the end.
        /// </summary>
        public virtual void OnInitParentPanel(bool externalTimer)
        {
            TALSALIA.UILog.Log("OSD: Init");

            if (m_bInited) return;

            m_bInited = true;

            if (!externalTimer)
            {
                // System.Timers.Timer fires on a thread-pool thread, which is why OnTimer locks
                // and queues mode changes to the UI thread.
                _Timer = new System.Timers.Timer();
                _Timer.Interval = 500;
                _Timer.Elapsed += OnTimer;
                _Timer.Start();
            }
            else
            {
                this.m_bNeedSetChannelAfterInit = true;
            }
            TALSALIA.Engines.GraphStatus.OnPlaybackStatusChanged += OnPlaybackStatusChanged;
            MultiChannel.MultiChannelManagerBase._mBase.OnUpdateCurrentGraph0 += OnUpdateCurrentGraph;
            TALSALIA.Engines.Audio._m.VolumeManualChanging += Audio_VolumeManualChanging;
            TALSALIA.Engines.StaticEngineEvents.UpdateRecordState += BackAPI_OnRecordUpdate;


            // The brightness parameter may be missing, in which case brightness changes never open
            // the overlay.
            var c = VideoColorsController.GetBrightnessColorParameter();
            if (c != null) c.OnChanged += OnBrightnessChanged;

            // The flag is cleared before the replay so a nested init path cannot repeat it.
            if (m_bNeedSetChannelAfterInit)
            {
                m_bNeedSetChannelAfterInit = false;
                OnUpdateCurrentGraph(null);
            }
        }
        /// <summary>
        /// A recording on another graph (or with no current graph) only shows a started or finished
        /// message. A recording on the current graph shows the REC text on start and clears info
        /// text on update.
        /// </summary>
        private void BackAPI_OnRecordUpdate(BaseEngine.RecordProcessID recID, 
            BaseEngine.ERecordUpdateType state, string fname, TALSALIA.Scheduler.ESchedulerCommand finishComand)
        {
            var gr = TALSALIA.Engines.Main.GetCurrentGraph();
            // No current graph is handled like a recording on another graph.
            if (gr == null || !gr.ID.Equals(recID.GetGraphID()))
            {
                switch (state)
                {
                    case BaseEngine.ERecordUpdateType.Started:
                    case BaseEngine.ERecordUpdateType.RecordStopedFromEngine:
                        TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                        {
                            // Any failure while reading the record status or building the message
                            // is swallowed so the UI callback cannot throw.
                            try
                            {
                                BaseEngine.RecordStatus recinfo = recID.GetStatus();
                                if (_Mode == EMode.TvChannelInfo_Only || _Mode == EMode.TvChannelInfo_WithToolbar)
                                {
                                    // TV info is dropped first because ShowMsgInfoTextIfPossible
                                    // shows nothing while channel info is up.
                                    SetMode(new SetModeParams(EMode.None, "before rec", AnimationManager.EEffect.NoAnimation));
                                }
                                string FileName = Tools.MyFolders.RemoveRecordPathIfNeed(recinfo.m_FileName);
                                if (state == BaseEngine.ERecordUpdateType.Started)
                                {
                                    ShowMsgInfoTextIfPossible(RECORD_TEXT_ID + FileName, ETextInfoType.Recording, true, false);
                                }
                                else
                                {
                                    ShowMsgInfoTextIfPossible(FileName + " " + TALSALIA.Loc.g.GetString("Completed"), ETextInfoType.None, true, false);
                                }
                            }
                            catch
                            {

                            }
                        });
                        break;
                }
                return;
            }
            // Only Started and Update do anything on the current graph; other states fall through
            // with en false.
            bool en = state == BaseEngine.ERecordUpdateType.Started || state == BaseEngine.ERecordUpdateType.Update;

            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                if (_bApplicationNotStopped)
                {
                    if (en && !string.IsNullOrEmpty(fname))
                    {
                        if (state == BaseEngine.ERecordUpdateType.Started)
                        {
                            string FileName = Tools.MyFolders.RemoveRecordPathIfNeed(fname);
                            ShowMsgInfoTextIfPossible(RECORD_TEXT_ID + RECORD_TEXT_ID + FileName, ETextInfoType.Recording, true, false);
                        }
                        else
                        {
                            if (_Mode == EMode.InfoTextMsg || _Mode == EMode.InfoTextNetStatus || _Mode == EMode.InfoTextStartRecord)
                            {
                                // An empty text makes ShowMsgInfoTextIfPossible hide the active
                                // info mode without animation.
                                ShowMsgInfoTextIfPossible("", ETextInfoType.None, false, false);
                            }
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Volume changes from setup are ignored. Other sources show the volume overlay unless a
        /// toolbar is up or the channel is radio, and always count as activity.
        /// </summary>
        protected void Audio_VolumeManualChanging(TALSALIA.Engines.Audio.EVolumeChangingSource vcs)
        {
            if (OwnerAppWindow.RightSideManager != null)
            {
                var mode = OwnerAppWindow.RightSideManager.RightSideMode;
            }

            if (vcs != TALSALIA.Engines.Audio.EVolumeChangingSource.Setup)
            {
                if (!IsToolBarPresent && !UIC.MultiChannel.PlaybackChannelTypeDetector.IsCurrentChannelInRadioMode)
                {
                    SetMode(new SetModeParams(EMode.Volume, "VolumeManualChanging"));
                }
                OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
            }
        }
        /// <summary>
        /// The flag is cleared first so queued callbacks become no-ops. The mode is reset directly,
        /// so OnChangeMode is not raised; the timer is stopped but kept for OnResume.
        /// </summary>
        public void OnAppPause()
        {
            _bApplicationNotStopped = false;
            _Mode = EMode.None;
            HideInfoPanel();
            HideTopPanel();
            if (_Timer != null) _Timer.Stop();
        }

        /// <summary>
        /// The forced flag makes the replayed graph update show channel info once after resume.
        /// </summary>
        public void OnResume()
        {
            _bApplicationNotStopped = true;
            TALSALIA.Engines.Main.bForceShowChannelInfoModeInLastSetChannel = true;
            OnUpdateCurrentGraph(null);

            if (_Timer != null) _Timer.Start();
        }
        public void OnRotate()
        {
        }
        /// <summary>
        /// Runs under the same lock as SetMode and OnTimer. Panels are destroyed and modes reset
        /// even when not inited, and the flag set here makes the next init replay the current
        /// graph.
        /// </summary>
        public virtual void OnDoneParentPanel()
        {
            lock (this)
            {
                TALSALIA.UILog.Log("OSD: Done");
                this.m_bNeedSetChannelAfterInit = true;
                if (m_bInited)
                {
                    m_bInited = false;
                    if (_Timer != null)
                    {
                        _Timer.Stop(); _Timer.Dispose(); _Timer = null;
                    }
                    var c = VideoColorsController.GetBrightnessColorParameter();
                    if (c != null) c.OnChanged -= OnBrightnessChanged;
                    TALSALIA.Engines.Audio._m.VolumeManualChanging -= Audio_VolumeManualChanging;
                    TALSALIA.Engines.GraphStatus.OnPlaybackStatusChanged -= OnPlaybackStatusChanged;
                    UIC.MultiChannel.MultiChannelManagerBase._mBase.OnUpdateCurrentGraph0 -= OnUpdateCurrentGraph;
                    TALSALIA.Engines.StaticEngineEvents.UpdateRecordState -= BackAPI_OnRecordUpdate;
                }
                DisposeAnimationPanels();

                if (_TopPanel != null) { _TopPanel.OnDestroy(); _TopPanel = null; }
                if (_BottomPanel != null) { _BottomPanel.OnDestroy(); _BottomPanel = null; }

                _TopPanelMode = ETopPanelMode.Unknow;
                _Mode = EMode.None;
            }
        }
        /// <summary>
        /// Hook for subclasses to release animation resources before the panels are destroyed.
        /// </summary>
        protected virtual void DisposeAnimationPanels()
        {
        }
        /// <summary>
        /// Unlike ShowZoomInfoPanel this does not check IsInited here; SetMode still ignores it
        /// when not inited.
        /// </summary>
        public void OnZoomChanged()
        {
            SetMode(new SetModeParams(EMode.Zoom_auto, "OnZoomChanged"));
            OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
        }

        /// <summary>
        /// While the brightness overlay is up only its content is refreshed; otherwise the overlay
        /// is opened.
        /// </summary>
        private void OnBrightnessChanged()
        {

            if (_Mode == EMode.Brightness)
            {
                if (_BottomPanel != null)
                {
                    _BottomPanel.UpdateInformation(null);
                }
            }
            else
            {
                SetMode(new SetModeParams(EMode.Brightness, "OnBrightnessChanged"));
            }
            OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
        }

        /// <summary>
        /// The pause button opens auto timeshift unless TV channel info is showing.
        /// </summary>
        public void OnPauseButton()
        {
            if (_Mode == EMode.TvChannelInfo_Only || _Mode == EMode.TvChannelInfo_WithToolbar)
            {
                return;
            }
            ShowTimeshift(false);
            return;
        }

        /// <summary>
        /// Needs the video panel in Video2 when a right side manager exists. A visible timeshift
        /// view is just refreshed; with a limited-duration timeshift, TV info is shown instead.
        /// </summary>
        public void ShowTimeshift(bool manual)
        {
            if (OwnerAppWindow.RightSideManager != null)
            {
                if (OwnerAppWindow.RightSideManager.RightSideMode != RightSide.ERightSideMode.Video2)
                {
                    return;
                }
            }
            OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
            lock (this)
            {
                if (_BottomPanel != null && _BottomPanel.IsTimeShiftVisible())
                {
                    _BottomPanel.UpdateInformation(null);
                    return;
                }
            }
            if (TALSALIA.Engines.HybridTimeShift._m.IsLimitedDuration)
            {
                SetMode(new SetModeParams(EMode.TvChannelInfo_Only, "ShowTimeshift"));
                return;
            }
            SetMode(new SetModeParams(manual ? EMode.Timeshift_Manual : EMode.Timeshift_Auto,
                "ShowTimeshift"));
        }
        #region Timer
        /// <summary>
        /// Effect defaults to the enum's zero value and IsManual to false when the short
        /// constructor is used.
        /// </summary>
        protected class SetModeParams
        {
            public EMode Mode;
            /// <summary>
            /// Only written to the log when the mode changes.
            /// </summary>
            public string Debug;
            public AnimationManager.EEffect Effect;
            public bool IsManual;
            /// <summary>
            /// Passed to UpdateInformation only when the requested mode equals the current one.
            /// </summary>
            public Object Param;

            public SetModeParams(EMode mode, string debug)
            {
                this.Mode = mode;
                this.Debug = debug;
            }

            public SetModeParams(EMode mode, string debug, AnimationManager.EEffect effect)
            {
                this.Mode = mode;
                this.Debug = debug;
                this.Effect = effect;
            }
        }

        /// <summary>
        /// Created by OnInitParentPanel unless an external timer is used, and disposed by
        /// OnDoneParentPanel.
        /// </summary>
        System.Timers.Timer _Timer = null;
        bool m_bInited = false;
        /// <summary>
        /// Starts from the option delay. Buffering becomes zero once playback starts; Zoom_auto and
        /// Volume are capped at one second; timeshift never hides (MaxValue) until playback, then
        /// gets double the delay, e.g. 5 s becomes 10 s.
        /// </summary>
        private TimeSpan GetShowTimeForOSD()
        {
            TimeSpan delay = Options.ChannelInfoAutoHideDelay;
            switch (_Mode)
            {
                case EMode.Buffering:
                    var st = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
                    if (st != null && st.IsPlaybackOrNone)
                    {
                        delay = TimeSpan.Zero;
                    }
                    break;
                case EMode.Zoom_auto:
                case EMode.Volume:
                    if (delay > TimeSpan.FromSeconds(1))
                        delay = TimeSpan.FromSeconds(1);
                    break;
                case EMode.Timeshift_Auto:
                case EMode.Timeshift_Manual:
                    var st2 = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
                    if (st2 == null || !st2.IsPlaybackOrNone)
                    {
                        delay = TimeSpan.MaxValue;
                    }
                    else
                    {
                        delay = delay + delay;
                    }
                    break;
                case EMode.Brightness:
                    break;
            }
            return delay;
        }
        /// <summary>
        /// Modes not listed below (None, radio, guide info, equalizer, ads, OnlyToolbar) are never
        /// auto-hidden here.
        /// </summary>
        public void OnTimer(Object source, System.EventArgs e)
        {
            lock (this)
            {
                if (_TopPanel != null)
                {
                    _TopPanel.OnTimer();
                }
                if (_BottomPanel != null)
                {
                    _BottomPanel.OnTimer();
                }
                // A hide already queued for the UI thread must run before another is considered.
                if (_bWaitingSetMode) return;
                switch (_Mode)
                {
                    case EMode.TvChannelInfo_Only:
                    case EMode.TvChannelInfo_WithToolbar:


                    case EMode.Buffering:
                    case EMode.InfoTextNetStatus:
                    case EMode.InfoTextMsg:
                    case EMode.InfoTextStartRecord:

                    case EMode.Zoom_auto:
                    case EMode.Zoom_Manual:
                    case EMode.Timeshift_Auto:
                    case EMode.Timeshift_Manual:
                    case EMode.Volume:
                    case EMode.Brightness:

                        if (_BottomPanel != null)
                        {
                            // A bottom panel that refuses auto-hide gets an activity report, so
                            // the idle time does not pile up while it refuses.
                            if (!_BottomPanel.IsPossibleForAutoHide())
                            {
                                OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
                                return;
                            }
                        }

                        // With the auto-hide lock active nothing is hidden and the idle clock is
                        // not touched.
                        if (!OwnerAppWindow.AutoHideLeftSide.bLockMode)
                        {
                            var graph = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
                            if (graph != null && (graph.IsPlaybackOrNone || graph.IsBuffering)
                                && !UIC.MultiChannel.PlaybackChannelTypeDetector.IsCurrentChannelInRadioMode)
                            {
                                {
                                    // On the first tick after playback or buffering starts the
                                    // idle clock is restarted, so the countdown runs from that
                                    // moment rather than from the last key.
                                    if (!_PlayInLastTime)
                                    {
                                        _PlayInLastTime = true;
                                        OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
                                        return;
                                    }
                                    DateTime time = OwnerAppWindow.AutoHideLeftSide.LastEventTime;
                                    // MinValue means no activity was ever recorded, so nothing is
                                    // hidden; video must also be inside the app.
                                    if (time != DateTime.MinValue && TALSALIA.Engines.Main.IsVideoInApp)
                                    {
                                        if (DateTime.UtcNow - time >= GetShowTimeForOSD())
                                        {
                                            // Set before queueing and cleared at the start of the
                                            // callback, so the flag spans only the wait for the UI
                                            // thread.
                                            _bWaitingSetMode = true;
                                            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                                                {
                                                    _bWaitingSetMode = false;
                                                    if (_bApplicationNotStopped)
                                                    {
                                                        // The mode is read again on the UI thread, so the
                                                        // choice follows what is current when the callback
                                                        // runs.
                                                        if (IsGoodModeForAnimation(_Mode))
                                                        {
                                                            DoHideWithAnimation(AnimationManager.EEffect.Fade);
                                                        }
                                                        else
                                                        {
                                                            SetMode(new SetModeParams(EMode.None, "OnTimer"));
                                                        }
                                                    }
                                                });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                
                                // While not playing, or on radio, the flag is reset and activity
                                // reported, so the overlay stays until playback resumes.
                                _PlayInLastTime = false;
                                OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Animated modes hide through DoHideWithAnimation, with Normal turned into Fade in mobile
        /// portrait. Other modes go straight to None, and the effect is not used.
        /// </summary>
        private void HideOrAnimation(AnimationManager.EEffect effect)
        {
            if (IsGoodModeForAnimation(_Mode))
            {
                if (effect == AnimationManager.EEffect.Normal && OwnerAppWindow.DisplayState.IsMobilePortraitMode)
                {
                    effect = AnimationManager.EEffect.Fade;
                }
                DoHideWithAnimation(effect);
            }
            else
            {
                SetMode(new SetModeParams(EMode.None, "HideOrAnimation"));
            }
        }
        /// <summary>
        /// The base implementation does nothing and leaves _Mode unchanged.
        /// </summary>
        protected virtual void DoHideWithAnimation(AnimationManager.EEffect effect)
        {
        }
        bool _PlayInLastTime = false;
        /// <summary>
        /// Returns whether something was shown. It hides only the bottom panel and leaves _Mode and
        /// the top panel as they are.
        /// </summary>
        public bool HideInfoPanelIfPresent()
        {
            if (IsNoneOrSubtitles)
            {
                return false;
            }
            else
            {
                HideInfoPanel();
                return true;
            }
        }
        
        #endregion
        /// <summary>
        /// Switches to None through SetMode, so OnChangeMode is raised and the top panel drops to
        /// the indicator bar.
        /// </summary>
        public void ToNoneOrRecordMode()
        {
            SetMode(new SetModeParams(EMode.None, "ToNoneOrRecordMode"));
        }
        /// <summary>
        /// After a panel closes, a TV channel in error with nothing else shown gets its channel
        /// info back, so the error stays visible.
        /// </summary>
        private void CheckErrorAfterHideSomePanel()
        {
            if (IsNoneOrSubtitles && !IsToolBarPresent)
            {
                Channel ch = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
                if (ch != null && ch.ChannelType == EChannelType.Tv && IsErrorMode)
                {
                    SetMode(new SetModeParams(EMode.TvChannelInfo_Only, "CheckErrorAfterHideSomePanel"));
                }
            }
        }
        /// <summary>
        /// Ignored until inited. PiP forces None, and a visible right description panel turns TV
        /// info into OnlyToolbar. Requesting the current mode only refreshes the bottom panel with
        /// p.Param.
        /// </summary>
        protected void SetMode(SetModeParams p)
        {
            if (!IsInited) return;
            if (UIC.PlatformDepended.API.OsPictureInPicture != null && UIC.PlatformDepended.API.OsPictureInPicture.IsPipMode())
            {
                p.Mode = EMode.None;
                p.Effect = AnimationManager.EEffect.Normal;
            }
            if (OwnerAppWindow.ChRightDescriptionPanelManager.IsVisible())
            {
                if (p.Mode == EMode.TvChannelInfo_WithToolbar || p.Mode == EMode.TvChannelInfo_Only)
                {
                    p.Mode = EMode.OnlyToolbar;
                }
            }
            lock (this)
            {
                if (_Mode != p.Mode)
                {
                    var oldmode = _Mode;
                    // _Mode changes before the handlers and panel building, so both see the new
                    // mode. If CreateAndSetPanels throws, the error is logged and the new mode is
                    // kept.
                    _Mode = p.Mode;
                    if (OnChangeMode != null) OnChangeMode();
                    if (TALSALIA.UILog.IsLogEnabled)
                    {
                        TALSALIA.UILog.Log("OSD:" + p.Mode.ToString() + " " + p.Debug);
                    }
                    try
                    {
                        CreateAndSetPanels(p.Mode, p.Effect,oldmode, p.IsManual);
                    }
                    catch (Exception ex)
                    {
                        if (TALSALIA.UILog.IsLogEnabled)
                        {
                            TALSALIA.UILog.Log("OSD: CreateAndSetPanels crash" + ex.ToString());
                        }
                    }

                }
                else
                {
                    if (_BottomPanel != null)
                    {
                        _BottomPanel.UpdateInformation(p.Param);
                    }
                }
            }
        }
        /// <summary>
        /// Each case hides what the new mode replaces, builds the bottom view when needed, sets the
        /// info bar transparency and picks the top panel. new_bottom decides whether the entrance
        /// hook runs.
        /// </summary>
        private void CreateAndSetPanels(EMode m, AnimationManager.EEffect effect,  EMode oldMode, bool isManual)
        {
            bool new_bottom = false;
            if (effect == AnimationManager.EEffect.Normal && OwnerAppWindow.DisplayState.IsMobilePortraitMode)
            {
                effect = AnimationManager.EEffect.Fade;
            }

            switch (m)
            {
                case EMode.None:
                case EMode.NoneButHideAnimation:
                    HideInfoPanel();
                    HideToolBarToRecordingOrNode();
                    break;
                case EMode.RadioChannelInfoOnlyToolBar:
                    HideInfoPanel();
                    ShowToolBar(false);
                    break;
                case EMode.TvChannelInfo_Only:
                case EMode.TvChannelInfo_WithToolbar:
                case EMode.OnlyToolbar:
                case EMode.RadioChannelInfo2:
                    try
                    {
                        // A bottom panel is reused only when moving between radio info and the two
                        // TV info modes; e.g. TvChannelInfo_Only to WithToolbar only calls
                        // UpdateInformation(null) and plays no entrance animation. Coming from
                        // OnlyToolbar rebuilds the panel.
                        if (_BottomPanel == null || (oldMode != EMode.RadioChannelInfo2 && oldMode != EMode.TvChannelInfo_Only && oldMode != EMode.TvChannelInfo_WithToolbar))
                        {
                            HideInfoPanel();

                            CreateBottomPanelView(m,isManual);
                            new_bottom = true;
                            SetInfoBarTranserency(false);
                        }
                        else
                        {
                            _BottomPanel.UpdateInformation(null);
                        }
                        if (m == EMode.TvChannelInfo_Only)
                        {
                            // TV info alone drops the top panel to the indicator bar, queued to
                            // the UI thread.
                            TALSALIA.PlatformDepended.Sync.UIRunAsync(HideToolBarToRecordingOrNode);
                        }
                        else
                        {
                            bool onlyClock = (m == EMode.TvChannelInfo_Only) && !InputTypeManager.bTouchPressent;
                            ShowToolBar(onlyClock);
                        }
                    }
                    catch (Exception ex)
                    {
                        TALSALIA.UILog.Log("OSD: Error! crash2 " + ex.ToString());
                    }                
                    break;
                case EMode.Buffering:
                case EMode.InfoTextNetStatus:
                case EMode.InfoTextMsg:
                case EMode.InfoTextStartRecord:
                    HideInfoPanel();
                    HideToolBarToRecordingOrNode();

                    CreateBottomPanelView(m,isManual);
                    // Info texts and buffering always enter with a fade.
                    effect = AnimationManager.EEffect.Fade;
                    new_bottom = true; SetInfoBarTranserency(false);
                    break;
                case EMode.GuideInfoForChannelList:
                    HideInfoPanel();
                    HideToolBarToRecordingOrNode();

                    CreateBottomPanelView(m,isManual);
                    new_bottom = true; SetInfoBarTranserency(false);
                    break;
                case EMode.Zoom_Manual:
                    HideInfoPanel();
                    HideToolBarToRecordingOrNode();
                    CreateBottomPanelView(m, isManual);
                    new_bottom = true;
                    SetInfoBarTranserency(true);
                    break;
                case EMode.Zoom_auto:
                case EMode.Volume:
                case EMode.Brightness:
                    HideInfoPanel();
                    HideToolBarToRecordingOrNode();

                    CreateBottomPanelView(m, isManual);
                    new_bottom = true;
                    SetInfoBarTranserency(true);
                    // Slider-like overlays appear at once on a transparent info bar.
                    effect = AnimationManager.EEffect.NoAnimation;
                    break;
                case EMode.Timeshift_Auto:
                case EMode.Timeshift_Manual:

                    HideInfoPanel();
                    HideToolBarToRecordingOrNode();
                    CreateBottomPanelView(m, isManual);
                    new_bottom = true;
                    // Auto timeshift appears without animation; manual timeshift keeps the
                    // requested effect.
                    if (m == EMode.Timeshift_Auto)
                    {
                        effect = AnimationManager.EEffect.NoAnimation;

                    }
                    SetInfoBarTranserency(false);
                    break;
                case EMode.Equalizer:
                    HideInfoPanel();
                    HideToolBarToRecordingOrNode();
                    CreateBottomPanelView(m, isManual);
                    new_bottom = true;
                    SetInfoBarTranserency(false);
                    break;
                // Ads hide both panels and build no bottom view, so no entrance hook runs.
                case EMode.Ads:
                    HideInfoPanel();
                    HideToolBarToRecordingOrNode();
                    break;
            }
            // Assigns the same value SetMode already set; the overrides above cannot change it.
            _Mode = m;
            if (new_bottom)
            {
                AfterCreateAndSetPanelsIfCreateNewPanel(effect);
            }
        }

        #region TopPanel
        /// <summary>
        /// Unknow means no top panel has been built yet and is restored by OnDoneParentPanel.
        /// TvIndicatorsBar and ToolBarForAppHeader can switch into each other without rebuilding.
        /// </summary>
        protected enum ETopPanelMode
        {
            Unknow = 0,
            TvIndicatorsBar,
            ToolBar2,
            ToolBarForAppHeader,
            ToolBar1,
        }

        protected virtual void CreateAndSetTopPanel(ETopPanelMode mode)
        {
        }
        /// <summary>
        /// With the channel list on the right side, a toolbar request first tries to show the app
        /// header and becomes ToolBarForAppHeader if accepted. If not accepted, the requested mode
        /// is kept; every other call hides the header.
        /// </summary>
        private void SetTopPanelMode(ETopPanelMode mode)
        {
            if (OwnerAppWindow.RightSideManager != null && OwnerAppWindow.RightSideManager.RightSideMode == RightSide.ERightSideMode.ChannelList
                && (mode == ETopPanelMode.ToolBar2 || mode == ETopPanelMode.ToolBarForAppHeader))
            {
                if (OwnerAppWindow.AppWindowHeaderApi.FromOSD_SetVisible(true))
                {
                    mode = ETopPanelMode.ToolBarForAppHeader;
                }
            }
            else
            {
                OwnerAppWindow.AppWindowHeaderApi.FromOSD_SetVisible(false);
            }


            // From here the current mode is unchanged, or a transition is made. Example: ToolBar2
            // to TvIndicatorsBar hides and rebuilds; TvIndicatorsBar to ToolBarForAppHeader only
            // calls OnChangedToolBarForAppHeader(true).
            if (mode == _TopPanelMode) return;
            if (!(mode == ETopPanelMode.TvIndicatorsBar || mode == ETopPanelMode.ToolBarForAppHeader) 
                || !(_TopPanelMode == ETopPanelMode.TvIndicatorsBar || _TopPanelMode == ETopPanelMode.ToolBarForAppHeader))
            {
                HideTopPanel();
                CreateAndSetTopPanel(mode);
            }
            else
            {
                OnChangedToolBarForAppHeader(mode == ETopPanelMode.ToolBarForAppHeader);
            }
            _TopPanelMode = mode;
        }
        /// <summary>
        /// Called when the top panel switches between the indicator bar and the app-header toolbar;
        /// true means the header variant.
        /// </summary>
        protected virtual void OnChangedToolBarForAppHeader(bool appheader)
        {
        }
        protected virtual void HideTopPanel()
        {
        }
        protected virtual void SetToolBarTranserency(bool transp)
        {
        }
        protected virtual void SetInfoBarTranserency(bool transp)
        {

        }
        /// <summary>
        /// onlyClock picks the indicator bar; otherwise ToolBar2, which SetTopPanelMode may turn
        /// into the header variant.
        /// </summary>
        protected void ShowToolBar(bool onlyClock)
        {
            SetTopPanelMode(onlyClock ? ETopPanelMode.TvIndicatorsBar : ETopPanelMode.ToolBar2);
        }

        /// <summary>
        /// "Hiding" the toolbar means dropping to the indicator bar; the top panel itself is kept.
        /// </summary>
        protected void HideToolBarToRecordingOrNode()
        {
            SetTopPanelMode(ETopPanelMode.TvIndicatorsBar);
        }
        #endregion

        /// <summary>
        /// Radio modes toggle between full info and toolbar-only. Any other mode hides the bottom
        /// panel and sets None directly without OnChangeMode, then checks whether an error must
        /// bring channel info back.
        /// </summary>
        public void IOSDPanelOwner_Close()
        {
            switch (_Mode)
            {
                case EMode.RadioChannelInfo2:
            SetMode(new SetModeParams(EMode.RadioChannelInfoOnlyToolBar,
                "IOSDPanelOwner_Close2"));
                    break;
                case EMode.RadioChannelInfoOnlyToolBar:
                    SetMode(new SetModeParams(EMode.RadioChannelInfo2, "IOSDPanelOwner_Close1"));
                    break;
                default:

                    HideInfoPanel();
                    _Mode = EMode.None;
                    HideToolBarToRecordingOrNode();
                    CheckErrorAfterHideSomePanel();
                    break;
            }
        }
        public event ClockViewSetCustomTimeHandler ClockViewSetCustomTime2 = null;
        public delegate void ClockViewSetCustomTimeHandler(DateTime utcTime, bool isFileTime);

        public event ClockViewSetPercentHandler ClockViewSetPercent = null;
        public delegate void ClockViewSetPercentHandler(int v);

        public event ClockViewSetTrafficValueHandler ClockViewSetTrafficValue = null;
        public delegate void ClockViewSetTrafficValueHandler(long visible);

        /// <summary>
        /// The last time is cached before raising, so it can be read later. Handlers run while
        /// _ClockEventsLock is held, so ResetClockViewEvents cannot clear them mid-call.
        /// </summary>
        public void DoClockViewSetCustomTime(DateTime utcTime, bool isFileTime)
        {
            ClockView_LastCustomTime = utcTime;
            ClockView_LastIsFileTime = isFileTime;
            lock (_ClockEventsLock)
            {
                if (ClockViewSetCustomTime2 != null)
                {
                    ClockViewSetCustomTime2(utcTime, isFileTime);
                }
            }
        }
        public void DoClockViewSetPercent(int v)
        {
            lock (_ClockEventsLock)
            {
                if (ClockViewSetPercent != null)
                {
                    ClockViewSetPercent(v);
                }
            }
        }
        public void DoClockViewSetTrafficValue(long v)
        {
            lock (_ClockEventsLock)
            {
                if (ClockViewSetTrafficValue != null)
                {
                    ClockViewSetTrafficValue(v);
                }
            }
        }
        /// <summary>
        /// Drops every clock subscriber at once under the same lock used for raising.
        /// </summary>
        public void ResetClockViewEvents()
        {
            lock (_ClockEventsLock)
            {
                ClockViewSetCustomTime2 = null;
                ClockViewSetPercent = null;
                ClockViewSetTrafficValue = null;
            }
        }
        /// <summary>
        /// A boxed integer used only as a lock object; its value is irrelevant.
        /// </summary>
        Object _ClockEventsLock = 1;
        public DateTime ClockView_LastCustomTime = DateTime.MinValue;
        public bool ClockView_LastIsFileTime = false;

        /// <summary>
        /// Updated even before init, so the last value is available once the OSD starts.
        /// </summary>
        public bool LeftMenuVisible_LastValue = false;

        /// <summary>
        /// Static, so the category is shared by every OSDManager instance.
        /// </summary>
        public static ETextInfoType g_TextInfoType = ETextInfoType.None;
        public delegate void LeftMenuVisibleChangedHandler(bool visible);
        public event LeftMenuVisibleChangedHandler LeftMenuVisibleChanged = null;
        /// <summary>
        /// A left menu shown over Video2 closes transient overlays by hiding the bottom panel and
        /// setting None directly. OnChangeMode is not raised and the top panel is left untouched.
        /// </summary>
        public void OnLeftMenuVisibleChanged(bool leftMenuVisible)
        {
            LeftMenuVisible_LastValue = leftMenuVisible;
            if (!IsInited) return;
            if (LeftMenuVisibleChanged != null)
            {
                LeftMenuVisibleChanged(leftMenuVisible);
            }
            if (leftMenuVisible && OwnerAppWindow.IUIMainApi_VideoPanel_GetMode() == RightSide.ERightSideMode.Video2)
            {
                switch (_Mode)
                {
                    case EMode.Zoom_auto:
                    case EMode.Zoom_Manual:
                    case EMode.Timeshift_Auto:
                    case EMode.Timeshift_Manual:
                    case EMode.Volume:
                    case EMode.Brightness:
                    case EMode.Equalizer:

                        HideInfoPanel();
                        _Mode = EMode.None;
                        break;
                }
            }
        }

        /// <summary>
        /// Static, shared by all instances, and written before InfoTextMsg is set.
        /// </summary>
        public static String g_LastTextInfoLine = null;
    }
}
