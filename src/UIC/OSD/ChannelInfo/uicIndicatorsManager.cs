/*
 * Decides which channel-info toolbar buttons exist and which of them are shown.
 * TimeShiftVisibleState turns window layout, options, input devices and timeshift buffer state
 * into a visibility verdict for the timeshift bar. UICIndicatorsManager builds, in Init, one
 * ordered list of indicator buttons separated by divider objects, and subscribes to timeshift,
 * playback and media-property events. Each of those events reruns UpdateVisibleOfButtons, which
 * gives width to buttons in priority order and then shows only the dividers that close a group
 * holding a visible button. IndicatorBase defines the per-button visibility contract; derived
 * classes decide when to show and what a click does, and OnDestroy detaches the handlers Init
 * attaches.
 */
using BaseEngine;

using TALSALIA;
using TALSALIA.Customization;
using TALSALIA.Engines;
using static TALSALIA.Loc;
using static TALSALIA.PlatformDepended;

using System;
using System.Collections.Generic;

using UIC.AppWindows;
using UIC.LeftSide;
using UIC.Managers;
using UIC.OSD;
using UIC.OSD.ChannelInfo.Indicators;
using static UIC.Options;
using UIC.PlatformDepended;
using UIC.RightSide;


namespace UIC.OSD.ChannelInfo
{
    /// <summary>
    /// Holds one flag; when it is set, every query answers Visible without looking at window or
    /// playback state.
    /// </summary>
    public class TimeShiftVisibleState
    {
        private bool _ForceVisible;

        public TimeShiftVisibleState(bool force)
        {
            _ForceVisible = force;
        }

        /// <summary>
        /// GetTimeShiftBarVisibility never returns Unknow or Invisible; VisibleWithoutKeys is
        /// chosen when a remote control is detected.
        /// </summary>
        public enum EVisibleState { Unknow, Visible, Invisible, VisibleWithoutKeys, OnlyPauseButton, Gone }
        /// <summary>
        /// Checks run in a fixed order and the first match wins, so the forced flag and an external
        /// player outrank every layout and option test.
        /// </summary>
        public EVisibleState GetTimeShiftBarVisibility(AppWindow ownerAppWindow)
        {
            if (_ForceVisible)
                return EVisibleState.Visible;

            if (TALSALIA.Engines.Main.IsExternalPlayer)
                return EVisibleState.Gone;

            var rsmode = ownerAppWindow.RightSideManager.RightSideMode;
            switch (rsmode)
            {
                // In the video layout the bar needs touch input and a closed left panel. The
                // Enabled option then shows it outright, while Auto falls through to the screen,
                // channel and timeshift tests below.
                case ERightSideMode.Video2:
                    {
                        if (!InputTypeManager.bTouchPressent)
                            return EVisibleState.Gone;
                        if (ownerAppWindow.LeftSideManager.LeftSideMode != ELeftSideMode.None)
                            return EVisibleState.Gone;

                        if (Options.ShowTimeshiftForTV == Options.EEnabledOrAuto.Disabled)
                            return EVisibleState.Gone;
                        if (Options.ShowTimeshiftForTV == Options.EEnabledOrAuto.Enabled)
                            return EVisibleState.Visible;

                        // In Auto mode the bar is hidden on small screens: a window 480 dip wide,
                        // or 800 by 360, yields Gone even with a full buffer.
                        if (ownerAppWindow.DisplayState.ScreenWidthDip < 500 || ownerAppWindow.DisplayState.ScreenHeightDip < 400)
                            return EVisibleState.Gone;

                        // Local files always get the full bar in Auto mode, before any buffer or
                        // graph status is consulted.
                        BaseTypes.Channel current = CurrentChannelStore.UI_GetCurrent_Channel();
                        if ((current != null) && (current.m_TunerType == BaseTypes.ETunerType.LocalFiles))
                            return EVisibleState.Visible;

                        // This test comes before the graph status check, so a buffer of, say, 1.5
                        // seconds yields OnlyPauseButton even when the status is null or in error.
                        if (HybridTimeShift._m.UtcEndTime - HybridTimeShift._m.UtcBeginTime < TimeSpan.FromSeconds(2))
                            return EVisibleState.OnlyPauseButton; // within 2 sec background record - show only pause button

                        GraphStatus status = GraphStatus.g_CurrentStatus;
                        if (status == null || status.IsError)
                            return EVisibleState.Gone;

                        // At least one of these must hold: an old timeshift file, VOD playback, or
                        // a playing, buffering or idle graph. Otherwise the bar is hidden.
                        if (!(HybridTimeShift._m.IsFileOld || CurrentChannelStore.IsVodPlaybackMode || status.IsPlaybackOrBufferingOrNone))
                            return EVisibleState.Gone;

                        // With timeshift off, only pausing is left to offer, so the result depends
                        // on whether pause is possible.
                        if (!HybridTimeShift._m.Enabled)
                        {
                            if (!HybridTimeShift._m.IsPausePossible)
                                return EVisibleState.Gone;
                            else
                                return EVisibleState.OnlyPauseButton;
                        }
                        if (InputTypeManager.bRcPressent)
                            return EVisibleState.VisibleWithoutKeys;
                        return EVisibleState.Visible;
                    }
                // Radio layouts ignore input devices and buffer state; the single radio option
                // decides.
                case ERightSideMode.RadioOnRight:
                case ERightSideMode.RadioOnTop2:
                    {
                        if (Options.bShowTimeshiftForRadio)
                            return EVisibleState.Visible;
                        else
                            return EVisibleState.Gone;
                    }


                // Every other right-side mode, including VideoBigPlus, hides the bar.
                case ERightSideMode.VideoBigPlus:
                default:
                    return EVisibleState.Gone;
            }
        }
    }

    /// <summary>
    /// Owns the indicator buttons and dividers of one toolbar and lays them out to fit a width.
    /// Init is protected, so a derived class supplies the button factory and calls it.
    /// </summary>
    public class UICIndicatorsManager
    {
        /// <summary>
        /// All is the bitwise union of Playback and Options. Init tests Options with a mask but
        /// tests Playback and All by equality.
        /// </summary>
        [Flags]
        public enum EButtons { Playback = 0x1, Options=0x2, All=0x3};

        private object _Parent= null;
        private MediaPropertiesState _MediaPropertiesState = null;

        private Indicators.IndicatorOpenFiles _IndicatorOpenFiles = null;
        private Indicators.IndicatorVideoPlus _IndicatorVideoPlus = null;
        private Indicators.IndicatorAudioPlus _IndicatorAudioPlus = null;
        private Indicators.IndicatorSubtitles _IndicatorSubtitles = null;
        private Indicators.IndicatorTeletext _IndicatorTeletext = null;
        private Indicators.IndicatorEqualizer _IndicatorEqualizer = null;
        private Indicators.IndicatorToggleSpectr _IndicatorToggleSpectr = null;
        private Indicators.IndicatorPause _IndicatorPause = null;
        private Indicators.IndicatorFavorites _IndicatorFavorites = null;
        private Indicators.IndicatorDislike   _IndicatorDislike = null;
        private Indicators.IndicatorAdult     _IndicatorAdult = null;
        private Indicators.IndicatorCrypted   _IndicatorCrypted = null;

        private Indicators.PlayPrevItem        _PlayPrevItem = null;
        private Indicators.PlayNextItem        _PlayNextItem = null;
        private Indicators.PlayPlus30SecondsItem  _PlayPlus30SecondsItem = null;
        private Indicators.PlayMinus30SecondsItem _PlayMinus30SecondsItem = null;

        /// <summary>
        /// Typed as the base class because Init stores either the video or the radio timeshift
        /// indicator here, depending on the right-side mode.
        /// </summary>
        private Indicators.IndicatorBase          _IndicatorTimeShift = null;
        private Indicators.IndicatorArchive       _IndicatorArchive = null;
        private Indicators.IndicatorGuideButton   _IndicatorGuideButton = null;
        private Indicators.IndicatorToLive        _IndicatorToLive = null;
        private Indicators.IndicatorStartStopRecord _IndicatorStartStopRecord = null;

        protected bool _SmallButtonsMode;
        /// <summary>
        /// Added to each button's own width when UpdateVisibleOfButtons reserves space for it.
        /// </summary>
        private double _ParentSpacing;

        /// <summary>
        /// Indicators and dividers in on-screen order. GetDivWidth walks this order to decide which
        /// dividers separate visible groups, and OnDestroy walks it to destroy the indicators.
        /// </summary>
        protected List<Indicators.IBaseForButtonAndDiv> _AllButtons = new List<Indicators.IBaseForButtonAndDiv>();
        /// <summary>
        /// Set by OnSetChannel and cleared by the first Playing status after it, so only that first
        /// transition per channel triggers a relayout.
        /// </summary>
        private bool m_bWaitingPlayback = true;


        /// <summary>
        /// Last status seen by OnPlaybackStatusChanged, used to drop repeated notifications of the
        /// same status.
        /// </summary>
        private ENetworkConnectionStatus _PrevStatus;
        /// <summary>
        /// Cleared by OnDestroy; while false, UpdateVisibleOfButtons returns at once.
        /// </summary>
        private bool _bInited = true;
        /// <summary>
        /// Creates each button at most once and appends it to _AllButtons. A button that is not
        /// created stays null and is skipped by the layout. Group order here is the on-screen
        /// order, separate from the priority order used to share out width.
        /// </summary>
        protected void Init(IIndicatorButtonFactory factory, object parent,
                            Indicators.IIndicatorPause_OSDChannelInfo_Timeshift ts,
                            UICChannelInfoModel chinfoModel, bool   inOsdChannelInfo,
                            bool   smallButtons, double parentSpacing, EButtons   eButtons)
        {
            _ParentSpacing = parentSpacing;
            _MediaPropertiesState = chinfoModel.MediaPropertiesState;
            _Parent = parent;
            _SmallButtonsMode = smallButtons;

            // The ProgDVB Windows platform counts as touch-capable, so its touch-only buttons are
            // always created there.
            bool touchPresent = InputTypeManager.bTouchPressent || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB;
            // A window without a right-side manager counts as None, which later selects the radio
            // timeshift indicator.
            var rsmode = factory.GetOwnerUicWindow().RightSideManager?.RightSideMode ?? ERightSideMode.None;

            bool opt = (eButtons == (EButtons.Options));
            // True for Options and for All, since All includes the Options bit.
            if (opt || ((eButtons & EButtons.Options) != 0))
            {
                if (touchPresent)
                {
                    // With Options alone, or on a platform without the seek group, Pause heads the
                    // options group; otherwise with All, it is added between the seek buttons
                    // instead, so exactly one Pause is ever created.
                    if (eButtons == EButtons.Options || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
                        _AllButtons.Add(_IndicatorPause = new Indicators.IndicatorPause(_Parent, factory, ts, inOsdChannelInfo));
                    _AllButtons.Add(_IndicatorOpenFiles = new Indicators.IndicatorOpenFiles(_Parent, factory));
                    _AllButtons.Add(factory.CreateButtonsDiv(_Parent));
                    _AllButtons.Add(_IndicatorFavorites = new Indicators.IndicatorFavorites(_Parent, factory));
                    if (!Manager.Current.IsHide(BaseCustom.EHideFlags.Dislike))
                        _AllButtons.Add(_IndicatorDislike = new Indicators.IndicatorDislike(_Parent, factory));
                }
                // Adult and crypted indicators are created whenever the options group is, with or
                // without touch.
                _AllButtons.Add(_IndicatorAdult =   new Indicators.IndicatorAdult(_Parent, factory));
                _AllButtons.Add(_IndicatorCrypted = new Indicators.IndicatorCrypted(_Parent, factory));
                _AllButtons.Add(factory.CreateButtonsDiv(_Parent));
            }


            // The seek and previous/next group exists only for touch input on platforms other than
            // ProgDVB, and only when eButtons is exactly Playback or All.
            if (touchPresent && GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
            {
                if (eButtons == EButtons.Playback || eButtons == EButtons.All)
                {
                    _AllButtons.Add(_PlayPrevItem = new Indicators.PlayPrevItem(_Parent, factory));
                    _AllButtons.Add(_PlayMinus30SecondsItem = new Indicators.PlayMinus30SecondsItem(_Parent, factory));
                    if (eButtons == EButtons.All)
                    {
                        _AllButtons.Add(_IndicatorPause = new Indicators.IndicatorPause(_Parent, factory, ts, inOsdChannelInfo));
                    }

                    _AllButtons.Add(_PlayPlus30SecondsItem = new Indicators.PlayPlus30SecondsItem(_Parent, factory));
                    _AllButtons.Add(_PlayNextItem = new Indicators.PlayNextItem(_Parent, factory));
                }

            }

            if (opt || ((eButtons & EButtons.Options) != 0))
            {
                _AllButtons.Add(factory.CreateButtonsDiv(_Parent));
                _AllButtons.Add(_IndicatorVideoPlus = new Indicators.IndicatorVideoPlus(_Parent, factory));
                _AllButtons.Add(_IndicatorAudioPlus = new Indicators.IndicatorAudioPlus(_Parent, factory));
                _AllButtons.Add(_IndicatorSubtitles = new Indicators.IndicatorSubtitles(_Parent, factory));
                _AllButtons.Add(_IndicatorTeletext = new Indicators.IndicatorTeletext(_Parent, factory));

                // The archive indicator is created before the timeshift indicator, so the video
                // variant receives a non-null reference to it.
                _AllButtons.Add(_IndicatorArchive = new Indicators.IndicatorArchive(_Parent, factory));
                _AllButtons.Add(_IndicatorGuideButton = new Indicators.IndicatorGuideButton(_Parent, factory));

                _AllButtons.Add(factory.CreateButtonsDiv(_Parent));
                if (touchPresent)
                    _AllButtons.Add(_IndicatorStartStopRecord = new Indicators.IndicatorStartStopRecord(_Parent, factory));
                if (rsmode == ERightSideMode.Video2)
                    _AllButtons.Add(_IndicatorTimeShift = new Indicators.IndicatorTimeShift(_Parent, factory, _IndicatorArchive));
                else
                    _AllButtons.Add(_IndicatorTimeShift = new Indicators.IndicatorRadioTimeShift(_Parent, factory));

                // Equalizer and spectrum toggle are left out when the toolbar sits inside the OSD
                // channel info.
                if (!inOsdChannelInfo)
                {
                    _AllButtons.Add(_IndicatorEqualizer = new Indicators.IndicatorEqualizer(_Parent, factory));
                    _AllButtons.Add(_IndicatorToggleSpectr = new Indicators.IndicatorToggleSpectr(_Parent, factory));
                }
                _AllButtons.Add(_IndicatorToLive = new Indicators.IndicatorToLive(_Parent, factory));
            }

            // These are static sources, so the handlers stay attached, and keep this manager
            // reachable, until OnDestroy removes them.
            HybridTimeShift._m.PauseStateChanged += new HybridTimeShift.OnPauseStateHandler(_m_PauseStateChanged);
            HybridTimeShift._m.OnLimitedDurationChanged += new HybridTimeShift.OnLimitedDurationChangedHandler(_m_OnLimitedDurationChanged);
            GraphStatus.OnPlaybackStatusChanged += new GraphStatus.PlaybackStatusChangedHandler(OnPlaybackStatusChanged);

            // Without a media-properties state no handler is attached, and UpdateVisibleOfButtons
            // then returns without laying anything out.
            if (_MediaPropertiesState != null)
                _MediaPropertiesState.MediaPropertiesChanged += OnMediaPropertiesChanged;
        }
        /// <summary>
        /// Always returns false, whatever window is passed.
        /// </summary>
        public static bool IsNeedSplitMode(AppWindow wnd)
        {
            return false;
        }
        /// <summary>
        /// Builds the order in which buttons compete for width: earlier entries are placed first,
        /// so on a narrow toolbar the tail is dropped first. Each field appears at most once per
        /// call. For files the seek, open and favorites buttons move forward and channel-only
        /// buttons move to the end; for channels the reverse holds. Null fields stay in the list
        /// and are skipped by the caller.
        /// </summary>
        List<Indicators.IndicatorBase> UpdatePriorityList(bool isFile)
        {
            var PriorityList = new List<Indicators.IndicatorBase>();
            PriorityList.Add(_IndicatorPause);
            PriorityList.Add(_PlayNextItem);
            PriorityList.Add(_PlayPrevItem);
            if (isFile)
            {
                PriorityList.Add(_PlayPlus30SecondsItem);
                PriorityList.Add(_PlayMinus30SecondsItem);
            }
            PriorityList.Add(_IndicatorStartStopRecord);

            if (!isFile)
            {
                PriorityList.Add(_IndicatorOpenFiles);
                PriorityList.Add(_IndicatorFavorites);
                PriorityList.Add(_IndicatorAdult);
                PriorityList.Add(_IndicatorArchive);
                PriorityList.Add(_IndicatorCrypted);
                PriorityList.Add(_IndicatorGuideButton);
            }

            PriorityList.Add(_IndicatorEqualizer);
            PriorityList.Add(_IndicatorVideoPlus);
            PriorityList.Add(_IndicatorAudioPlus);
            PriorityList.Add(_IndicatorSubtitles);
            PriorityList.Add(_IndicatorTeletext);

            PriorityList.Add(_IndicatorTimeShift);
            if (!isFile)
            {
                PriorityList.Add(_PlayPlus30SecondsItem);
                PriorityList.Add(_PlayMinus30SecondsItem);
            }

            if (isFile)
            {
                PriorityList.Add(_IndicatorOpenFiles);
                PriorityList.Add(_IndicatorFavorites);
            }

            PriorityList.Add(_IndicatorDislike);            
            PriorityList.Add(_IndicatorToggleSpectr);            

            if (isFile)
            {
                PriorityList.Add(_IndicatorAdult);
                PriorityList.Add(_IndicatorArchive);
                PriorityList.Add(_IndicatorGuideButton);
              PriorityList.Add(_IndicatorCrypted);
            }
            else
            {
              // To-live is listed only for channels, so a pass for a local file does not
              // re-evaluate its visibility.
              PriorityList.Add(_IndicatorToLive);
            }


            return PriorityList;
        }

        /// <summary>
        /// Re-arms the wait for playback so the next Playing status lays the toolbar out again, and
        /// relays it out now at the last known width.
        /// </summary>
        public void OnSetChannel()
        {
            m_bWaitingPlayback = true;
            UpdateVisibleOfButtons(-1);
        }
        void _m_OnLimitedDurationChanged(bool limited)
        {
            UpdateVisibleOfButtons(-1);
        }
        /// <summary>
        /// The comparison and store run on whichever thread raises the status; the layout is
        /// marshalled to the UI thread. Example: Buffering then Playing after OnSetChannel relays
        /// out once; a later Stopped then Playing does nothing until the next OnSetChannel.
        /// </summary>
        void OnPlaybackStatusChanged(ENetworkConnectionStatus status)
        {
            if (status == _PrevStatus)
                return;
            _PrevStatus = status;
            Sync.UIRunAsync(() =>
            {
                if (m_bWaitingPlayback && status == ENetworkConnectionStatus.Playing)
                {
                    m_bWaitingPlayback = false;
                    UpdateVisibleOfButtons(-1);
                }
            });
        }
        

        void OnMediaPropertiesChanged(MediaProperties mp)
        {
            UpdateVisibleOfButtons(-1);
        }

        /// <summary>
        /// Redraws the pause button only when pausing is possible and the reported state differs
        /// from what the button shows; the image update runs on the UI thread with the captured
        /// state.
        /// </summary>
        void _m_PauseStateChanged(bool pause)
        {
            if (_IndicatorPause != null)
            {
                if (HybridTimeShift._m.IsPausePossible && pause != _IndicatorPause._bPause)
                {
                    Sync.UIRunAsync(() =>
                    {
                        _IndicatorPause.UpdateImage(pause);
                    });
                }
            }
        }
        /// <summary>
        /// Clears _bInited first, so a layout requested during teardown returns early. Dividers in
        /// _AllButtons have no destroy step and are skipped.
        /// </summary>
        public void OnDestroy()
        {
            _bInited = false;
            foreach (var ind in _AllButtons)
            {
                if (ind is IndicatorBase)
                    ((IndicatorBase)ind).OnDestroy();
            }

            if (_MediaPropertiesState != null)
                _MediaPropertiesState.MediaPropertiesChanged -= OnMediaPropertiesChanged;

            HybridTimeShift._m.PauseStateChanged -= _m_PauseStateChanged;
            HybridTimeShift._m.OnLimitedDurationChanged -= _m_OnLimitedDurationChanged;
            GraphStatus.OnPlaybackStatusChanged -= OnPlaybackStatusChanged;
        }

        /// <summary>
        /// Cached after the first non-null answer and not refreshed for the life of this manager.
        /// While no graph exists it stays null, and the graph is queried again on the next call.
        /// </summary>
        RecordPossibility _LastRecordPossibility = null;
        public RecordPossibility GetRecordPossibility()
        {
            if (_LastRecordPossibility == null)
            {
                Graph graph = Main.GetCurrentGraph();
                _LastRecordPossibility = graph?.GetRecordPossibility();
            }
            return _LastRecordPossibility;
        }
        double _LastWidth;
        /// <summary>
        /// Greedy fit: walks the priority list and grants each required indicator its width plus
        /// spacing while that still fits in what is left after the dividers of groups shown so far.
        /// A width of zero or less reuses the last width, which is how handlers pass -1. Example:
        /// width 300, spacing 4, 40-wide buttons, one 10-wide divider: the first needs 44 &lt;= 290
        /// and leaves 256; the second needs 44 &lt;= 246 and leaves 212.
        /// </summary>
        public void UpdateVisibleOfButtons(double width)
        {
            if (width <= 0)
                width = _LastWidth;
            _LastWidth = width;
            try
            {
                // Serialises layout passes on this instance.
                lock (this)
                {
                    if (!_bInited || _MediaPropertiesState == null) // during destroy prevent call after timer change
                        return;
                    var p = new Indicators.IndicatorBase.UpdateVisibleParams();

                    p.MP = _MediaPropertiesState == null ? null : _MediaPropertiesState.GetMediaInfo();
                    p.RP = GetRecordPossibility();
                    p.Channel = CurrentChannelStore.UI_GetCurrent_Channel();
                    p.bSmallButtonLayout = _SmallButtonsMode;
                    bool isFile = p.Channel != null && p.Channel.m_TunerType == BaseTypes.ETunerType.LocalFiles;

                    var PriorityList = UpdatePriorityList(isFile);


                    // Every candidate is withdrawn first, so GetDivWidth counts only the dividers
                    // of groups already granted a visible button.
                    foreach (var ind in PriorityList)
                        if (ind != null)
                            ind.bAllowForVisible = false;

                    foreach (var ind in PriorityList)
                    {
                        if (ind != null)
                        {
                            // Briefly marking the candidate as shown lets GetDivWidth include the
                            // divider that would close its group, so the fit test reserves room
                            // for it.
                            ind.bAllowForVisible = true;
                            ind.IsVisible2 = true;
                            double DivsWidth = GetDivWidth(false);
                            double ButtonWidth = ind.GetWidth() + _ParentSpacing;
                            // DivsWidth is the total of all counted dividers, while width has
                            // already been reduced by the buttons placed so far.
                            ind.bAllowForVisible = ButtonWidth <= (width - DivsWidth);
                            // UpdateVisible2 overwrites IsVisible2, so a button that fits but is
                            // not required ends up hidden and uses no width.
                            ind.UpdateVisible2(p);
                            if (ind.IsVisible2)
                                width -= ButtonWidth;
                        }
                    }
                    // A final pass over the settled visibility shows or hides each divider.
                    GetDivWidth(true);
                }
            }
            catch(Exception e)
            {
                // Errors are logged and swallowed, leaving buttons and dividers as the failed pass
                // left them.
                UILog.Log("UpdateVisibleOfButtons "+e.ToString());
            }
        }
        /// <summary>
        /// A divider counts, and with needSetVisible is shown, only when at least one allowed and
        /// visible indicator lies between it and the previous divider or the start of the list.
        /// Example: Pause visible, OpenFiles hidden, divider A, then only hidden buttons, divider
        /// B: A is shown and counted, B is hidden. Indicators after the last divider never make a
        /// divider visible.
        /// </summary>
        private double GetDivWidth(bool needSetVisible)
        {
            double Width = 0;
            bool LastButtonsOrFinished = false;
            foreach (var div in _AllButtons)
            {
                if (div is Indicators.IndicatorBase)
                {
                    Indicators.IndicatorBase ind = (Indicators.IndicatorBase)div;
                    if (ind.bAllowForVisible && ind.IsVisible2)
                        LastButtonsOrFinished = true;
                }
                else if (div is Indicators.IButtonsDiv)
                {
                    Indicators.IButtonsDiv div2 = (Indicators.IButtonsDiv)div;

                    if (LastButtonsOrFinished)
                    {
                        Width += div2.GetWidth();
                    }
                    if (needSetVisible)
                        div2.SetVisible(LastButtonsOrFinished);
                    LastButtonsOrFinished = false;
                }
            }
            return Width;
        }
    }
}


namespace UIC.OSD.ChannelInfo.Indicators
{
    /// <summary>
    /// Base of every toolbar indicator: pairs one factory-made button with the rules for when it is
    /// shown and what a click does.
    /// </summary>
    public abstract class IndicatorBase : IBaseForButtonAndDiv
    {
        private IIndicatorButtonFactory _Factory;
        /// <summary>
        /// The factory is stored before Create runs because Create needs it. Create is virtual, so
        /// an override runs before the derived constructor's body.
        /// </summary>
        public IndicatorBase(object parent, IIndicatorButtonFactory factory)
        {
            _Factory = factory;
            Create(parent);
        }

        public AppWindows.AppWindow OwnerAppWindow
        {
            get
            {
                return _Factory.GetOwnerUicWindow();
            }
        }


        /// <summary>
        /// Snapshot of media, record, channel and layout state, gathered once per layout pass and
        /// handed to every indicator.
        /// </summary>
        public class UpdateVisibleParams
        {
            public BaseEngine.MediaProperties MP;
            public BaseEngine.RecordPossibility RP;
            public BaseTypes.Channel Channel;
            public bool bSmallButtonLayout;
        }
        public  virtual void Create(object parent)
        {
            _Button = _Factory.CreateIndicatorButton(parent, this);
        }
        public virtual void OnDestroy()
        {
        }
        protected IIndicatorButton _Button;
        /// <summary>
        /// Set by UICIndicatorsManager from the width fit; while false the indicator is hidden
        /// whatever IsItRequiredToShow says.
        /// </summary>
        public bool bAllowForVisible = true;
        /// <summary>
        /// Result of the last UpdateVisible2; the layout also sets it to true briefly to probe
        /// divider width.
        /// </summary>
        public bool IsVisible2 = false;
        /// <summary>
        /// Last state pushed to the button. It starts false, so a button that begins hidden gets no
        /// update until it is first shown.
        /// </summary>
        protected bool _bLastVisibleState;

        /// <summary>
        /// Computes the combined visibility and updates the button only when it differs from the
        /// last pushed state, so repeated layout passes cause no redundant button updates.
        /// </summary>
        public virtual void UpdateVisible2(UpdateVisibleParams p)
        {
            IsVisible2 = bAllowForVisible && IsItRequiredToShow(p);
            bool bNewVisible = IsVisible2;
            if (bNewVisible != _bLastVisibleState)
            {
                _bLastVisibleState = bNewVisible;
                _Button.UpdateLogoImageAndVisible();
            }
        }

        protected abstract bool IsItRequiredToShow(UpdateVisibleParams p);
        public abstract void OnClick();

        public double GetWidth()
        {
            return _Button.GetWidth();
        }
        public void OnResize(bool smallButton, bool needDiv)
        {
            _Button.OnResize(smallButton, needDiv);
        }
        public abstract string GetResourceID();
        public abstract string GetToolTip();
    }

    /// <summary>
    /// Shown when the current media reports subtitles.
    /// </summary>
    class IndicatorSubtitles : IndicatorBase
    {
        public IndicatorSubtitles(object parent, IIndicatorButtonFactory factory)
            : base(parent,factory)
        {
        }
        public override string GetResourceID()
        {
            return "toolbar_subtitles";
        }
        public override string GetToolTip()
        {
            return g.GetString("Subtitles");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            return (p.MP != null && p.MP.m_IsSubtitlesPresent);
        }
        /// <summary>
        /// Opens the subtitle stream list only when the engine allows subtitles and the indicator
        /// is currently shown.
        /// </summary>
        public override void OnClick()
        {
            if (TALSALIA.Engines.Main.Engine_IsSubtitlesPossible())
            {
                if (IsVisible2)
                {
                    PopupDialogs.PopupStreamsSelectionDlg.ShowsubtitlesListDialog();
                }
            }
        }
    }

    class IndicatorOpenFiles : IndicatorBase
    {
        public IndicatorOpenFiles(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }
        public override string GetResourceID()
        {
            return "list_folder";
        }
        public override string GetToolTip()
        {
            return g.GetString("Open file");
        }
        /// <summary>
        /// Visibility depends only on the platform: on ProgDVB while the main window's fullscreen
        /// mode is anything but Normal, always on WinUI3, on Android only when the
        /// HideTvModeOnlyRadio flag is set, and never elsewhere.
        /// </summary>
        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            switch (GlobalCPC.CpcPlatform)
            {
                case ECpcPlatform.Windows_ProgDVB:
                    return OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_GetFullscreenMode() != EAppMainWindowFullScreenMode.Normal;
                case ECpcPlatform.Windows_WinUI3:
                    return true;
                case ECpcPlatform.Android:
                    return Manager.Current.IsHide(BaseCustom.EHideFlags.HideTvModeOnlyRadio);
                default:
                    return false;
            }
        }
        /// <summary>
        /// Runs the same action as the open-file menu hotkey.
        /// </summary>
        public override void OnClick()
        {
            Actions.ActionsManager._m.FindMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.OpenFile).Execute();
        }
    }


    /// <summary>
    /// Divider between button groups; GetDivWidth reads its width and sets its visibility.
    /// </summary>
    public abstract  class IButtonsDiv : IBaseForButtonAndDiv
    {
        public abstract void SetVisible(bool v);
        public abstract double GetWidth();
        public abstract void OnResize(bool smallButton, bool needDiv);
    };

}
