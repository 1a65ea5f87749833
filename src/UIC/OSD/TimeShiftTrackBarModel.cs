/*
 * Drives an on-screen timeshift track bar. The model converts between times in the engine's buffer
 * and horizontal pixel positions, turns key, drag and touch input into a chosen playback time, and
 * builds hover tooltips from the current EPG channel. TimeShiftTimeWindow, reached through the
 * owner window's OSD, holds the shared state: begin, end and chosen times copied from
 * HybridTimeShift._m under _csTime, the buffer fill fraction, and a Normal, Touch or RemoteControl
 * state. Input changes only the chosen time, and the engine is told through NavChangePosition when
 * a touch ends or two seconds after the last step key. The constructor's InitView call must come
 * before input, and OnDestroy2 unhooks the engine event and drops the view.
 */
using System;
using UIC.Actions;
using TALSALIA.Engines;
using static TALSALIA.PlatformDepended;
using CrossPlatformCpp;
using EPG;
using EPG.Data;
using UIC.Helpers;
using UIC.OSD.ChannelInfo;
using static UIC.PlatformDepended.API;
using Tools;
using BaseEngine;
using UIC.AppWindows;
using UIC.OSD.Timeshift;

namespace UIC.OSD
{
    /// <summary>
    /// Pixel/time mapping and input routing for one track bar view. Every method reads times
    /// through the owner window's TimeShiftTimeWindow, so it depends on the InitView call made in
    /// the constructor.
    /// </summary>
    public class TimeShiftTrackBarModel
    {
        /// <summary>
        /// Half a second in ticks (5,000,000). The mapping methods treat a buffer span shorter than
        /// this as too small to draw.
        /// </summary>
        static long _HalfSecondsTick = TimeSpan.FromMilliseconds(500).Ticks;

        public bool bEnabled;
        /// <summary>
        /// Horizontal padding is subtracted from both ends of the bar before mapping, so the usable
        /// width is Width - 2 * _HorPadding.
        /// </summary>
        public float _HorPadding, _VertPadding;
        private ITimeShiftTrackBarView _View;
        public KeyRepeatsHelper KeyRepeatsHelper;

        /// <summary>
        /// Cache key for GetToolTipText. A new time within one second of this reuses
        /// _LastToolTipString rather than repeating the EPG lookup.
        /// </summary>
        private DateTime _LastToolTipTime = DateTime.MinValue;
        private string _LastToolTipString = "";
        public AppWindow OwnerAppWindow;
        private bool _bChannelInfoMode;

        /// <summary>
        /// Builds the repeat helper with this model, then InitView binds the view to the shared
        /// time window, copies the engine times into it and subscribes to engine state changes.
        /// </summary>
        public TimeShiftTrackBarModel(ITimeShiftTrackBarView v,
            AppWindow w,
            bool bChannelInfoMode)
        {
            this._bChannelInfoMode = bChannelInfoMode;
            this._View = v;
            this.KeyRepeatsHelper = new KeyRepeatsHelper(this);
            this.OwnerAppWindow = w;
            w.OSD.TimeShiftTimeWindow.InitView(v);
        }

        /// <summary>
        /// Lets the view's periodic tick refresh engine times. OnTimer does nothing while the user
        /// is picking a position or when no view is bound.
        /// </summary>
        public void UpdateTime()
        {
            OwnerAppWindow.OSD.TimeShiftTimeWindow.OnTimer();
        }

        /// <summary>
        /// Key filter for the bar. Back, left/right and media keys are passed on only while the
        /// window is in Touch or RemoteControl state, Enter is always passed on, and any other key
        /// is left unhandled. The media keys reach OsdOnKeypressU but match none of its cases, so
        /// they come back unhandled.
        /// </summary>
        public void MyKeyPressEventProc(object sender, UICKeyEventArgs args, ref bool handled)
        {
            switch (args.UpdatedKey)
            {
                case MyKeycode.Back:
                case MyKeycode.DpadLeft:
                case MyKeycode.DpadRight:
                case MyKeycode.MediaNext:
                case MyKeycode.MediaPrevious:
                case MyKeycode.MediaRewind:
                case MyKeycode.MediaFastForward:
                    {
                        if (OwnerAppWindow.OSD.TimeShiftTimeWindow.IsTrakingMode)
                        {
                            if (OsdOnKeypressU(args, _bChannelInfoMode))
                            {
                                handled = true;
                                break;
                            }
                        }
                    }
                    break;
                default:
                    {
                        switch (args.UpdatedKey)
                        {
                            case MyKeycode.Enter:
                                {
                                    if (OsdOnKeypressU(args, _bChannelInfoMode))
                                    {
                                        handled = true;
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Unhooks the engine event and clears the shared window's view first, so a late engine
        /// notification or timer tick sees no view, then destroys this view and disposes the repeat
        /// timer.
        /// </summary>
        public void OnDestroy2()
        {
            OwnerAppWindow.OSD.TimeShiftTimeWindow.OnDestroyView();
            if (_View != null)
                _View.OnDestroy();
            KeyRepeatsHelper.OnDestroy();
        }

        /// <summary>
        /// Maps a key to a timeshift action and returns whether it was consumed. Up and down events
        /// both return true for a handled key, but actions run only on key down, so the release
        /// cannot fall through to other handlers.
        /// </summary>
        public bool OsdOnKeypressU(UICKeyEventArgs args, bool fromChannelInfo)
        {
            switch (args.UpdatedKey)
            {
                case MyKeycode.DpadLeft:
                    {
                        if (args.bIsDown)
                            ActionsManager._m.Execute(EAction.TimeShiftLeft);
                    }
                    return true;

                case MyKeycode.DpadRight:
                    {
                        if (args.bIsDown)
                            ActionsManager._m.Execute(EAction.TimeShiftRight);
                    }
                    return true;

                // Down and up step with an ExecuteParam of "1"; from the channel-info panel they
                // are not consumed and fall through to return false.
                case MyKeycode.DpadDown:
                    if (!fromChannelInfo)
                    {
                        if (args.bIsDown)
                            ActionsManager._m.FintByID(EAction.TimeShiftLeft).Execute(new BaseAction.ExecuteParam("1"));
                        return true;
                    }
                    break;

                case MyKeycode.DpadUp:
                    if (!fromChannelInfo)
                    {
                        if (args.bIsDown)
                            ActionsManager._m.FintByID(EAction.TimeShiftRight).Execute(new BaseAction.ExecuteParam("1"));
                        return true;
                    }
                    break;

                // Back only leaves Touch or RemoteControl state, which drops the chosen time
                // without sending it to the engine. In Normal state Back is left for other
                // handlers.
                case MyKeycode.Back:
                    {
                        if (OwnerAppWindow.OSD.TimeShiftTimeWindow.IsTrakingMode)
                        {
                            if (args.bIsDown)
                            {
                                OwnerAppWindow.OSD.TimeShiftTimeWindow.IsTrakingMode = false;
                                _View.InvalidateFromModel();
                            }
                            return true;
                        }
                    }
                    break;

                // In RemoteControl state Enter sends the chosen time at once instead of waiting
                // for the delay timer. Otherwise, outside the channel-info panel, it toggles
                // pause.
                case MyKeycode.Enter:
                    {
                        if (OwnerAppWindow.OSD.TimeShiftTimeWindow.IsRemoteMode)
                        {
                            if (args.bIsDown)
                            {
                                OwnerAppWindow.OSD.TimeShiftTimeWindow.ApplyCurrentTimeToEngine();
                            }
                            return true;
                        }
                        else
                        {
                            if (!fromChannelInfo)
                            {
                                if (args.bIsDown)
                                    ActionsManager._m.Execute(EAction.TogglePause);
                                return true;
                            }
                        }

                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Pixel x of a time marker, or -1 when the marker should not be drawn: at or before the
        /// buffer start, beyond either padded edge, or when the padded width is not positive.
        /// </summary>
        public float TimeToIntMarker(DateTime t, double Width)
        {
            float r = -1f;
            var times = OwnerAppWindow.OSD.TimeShiftTimeWindow.GetTimes();
            if (t <= times.UtcBeginTime)
                return -1f;
            // Usable width inside the padding. With Width 400 and _HorPadding 10 this is 380.
            double iWidth = (float)(Width - this._HorPadding * 2.0f);
            if (iWidth <= 0.0f)
                return -1f;

            double diff = times.UtcEndTime.Ticks - times.UtcBeginTime.Ticks;
            // While the buffer is only partly filled, the recorded span is divided by the fill
            // fraction, so the bar's full width stands for the whole buffer capacity. A 10-minute
            // span at level 0.5 becomes 20 minutes, and a time 5 minutes after begin maps to 10 +
            // 5/20 * 380 = 105.
            if (times.BufferLevel > 0.0001f && times.BufferLevel < 0.999f)
            {
                diff = (float)(diff / times.BufferLevel);
            }

            // A span under half a second gives position 0, so the division below never uses a
            // near-zero span.
            if (diff < _HalfSecondsTick)
            {
                return 0;
            }

            r = (float)(this._HorPadding + (t - times.UtcBeginTime).Ticks * iWidth / diff);

            if (r < this._HorPadding)
                return -1f;
            if (r > Width - this._HorPadding)
                return -1f;
            return r;
        }

        /// <summary>
        /// Same mapping as TimeToIntMarker, but out-of-range results are clamped to the padded
        /// edges, so the cursor is always drawn. A span under half a second still returns 0, not
        /// the left padding.
        /// </summary>
        public double TimeToIntCursor(DateTime t, double Width)
        {
            float r = 0;
            var times = OwnerAppWindow.OSD.TimeShiftTimeWindow.GetTimes();
            if (t <= times.UtcBeginTime)
                return this._HorPadding;
            double iWidth = (float)(Width - this._HorPadding * 2.0f);
            if (iWidth <= 0.0f)
                return this._HorPadding;

            double diff = times.UtcEndTime.Ticks - times.UtcBeginTime.Ticks;
            if (times.BufferLevel > 0.0001f && times.BufferLevel < 0.999f)
            {
                diff = (float)(diff / times.BufferLevel);
            }

            if (diff < _HalfSecondsTick)
            {
                return 0;
            }

            r = (float)(this._HorPadding + (t - times.UtcBeginTime).Ticks * iWidth / diff);

            if (r < this._HorPadding)
                return this._HorPadding;
            if (r > Width - this._HorPadding)
                return Width - this._HorPadding;
            return r;
        }

        /// <summary>
        /// Inverse of the cursor mapping: turns a pixel x into a UTC time. Positions at or left of
        /// the padding give UtcBeginTime, and positions at or past the usable width give
        /// UtcEndTime.
        /// </summary>
        public DateTime IntToTime(float left, float Width)
        {
            var times = OwnerAppWindow.OSD.TimeShiftTimeWindow.GetTimes();

            left -= this._HorPadding;
            if (left <= 0)
                return times.UtcBeginTime;

            // The usable width is truncated to whole pixels. left has already had the padding
            // removed, so both are measured from the bar's inner left edge.
            int w = (int)((float)Width - this._HorPadding * 2.0f);
            if (left >= w)
                return times.UtcEndTime;

            if (w <= 0)
                return times.UtcBeginTime;

            DateTime timeEnd;
            // Recreates the virtual end of a partly filled buffer, span / level, so the result
            // matches the pixel scale used by TimeToIntCursor. Near-empty or near-full levels use
            // the recorded end as it is.
            if (times.BufferLevel < 0.001f)
            {
                timeEnd = times.UtcEndTime;
            }
            else if (times.BufferLevel < 0.99f)
            {
                timeEnd = times.UtcBeginTime + TimeSpan.FromTicks((long)((times.UtcEndTime.Ticks - times.UtcBeginTime.Ticks) / times.BufferLevel));
            }
            else
            {
                timeEnd = times.UtcEndTime;
            }

            // Linear interpolation. With a 20-minute virtual span, left 95 and w 380, the result
            // is begin + 5 minutes.
            DateTime r = times.UtcBeginTime + TimeSpan.FromTicks((long)((timeEnd - times.UtcBeginTime).Ticks * left / w));

            return r;
        }

        /// <summary>
        /// Tooltip for a hover position v. It names the EPG event at that time when one is found,
        /// otherwise it shows the local clock time. Any exception yields an empty string.
        /// </summary>
        public string GetToolTipText(double v, double Width)
        {
            try
            {
                DateTime t = IntToTime((float)v, (float)Width);
                if (t == DateTime.MinValue)
                    return "";

                // Hovering within one second of the last computed time returns the cached text.
                // This keeps small mouse moves from locking the EPG event list each time.
                if (Math.Abs((t - _LastToolTipTime).TotalSeconds) <= 1)
                    return _LastToolTipString;

                string r = "";
                var ch = EpgInstance.MainStorage.CurrentEpgChannel;
                if (ch != null)
                {
                    // Events are read under csEvents because the index from
                    // unsafeFindFirstGoodEvent2 is only valid while the list cannot change.
                    lock (ch.Events.csEvents)
                    {
                        int iEvent = ch.unsafeFindFirstGoodEvent2(t);
                        if (iEvent >= 0)
                        {
                            var e = ch.Events.Events[iEvent];
                            var caption = e == null ? "" : e.GetDefaultCaption(EpgInstance.MainStorage.MainBaseDefaultLanguage);
                            bool isTimeUnknown = false;
                            r = ChannelInfoFunctions.GetEpgText(
                                t,
                                e == null ? DateTime.MinValue : e.UtcTimeAsDT,
                                caption,
                                ref isTimeUnknown
                            );
                        }
                    }
                }
                // Fallback when there is no channel, no event or empty EPG text. VOD playback
                // shows the time of day as a duration, and live playback shows the local time with
                // the date appended when it is not today.
                if (string.IsNullOrEmpty(r))
                {
                    var localTime = t.ToLocalTime();
                    if (CurrentChannelStore.IsVodPlaybackMode)
                        r = Tools.TimeFormat.Duration2String3(localTime.TimeOfDay);
                    else
                    {
                        r = Tools.TimeFormat.LongTimeStringLocal(localTime.TimeOfDay);
                        if (localTime.Date != DateTime.Now.Date)
                            r += ", " + localTime.Date.ToShortDateString();
                    }
                }

                // The cache is updated only on success, so an exception leaves the previous entry
                // in place.
                _LastToolTipTime = t;
                _LastToolTipString = r;
                return r;
            }
            catch { return ""; }
        }

        /// <summary>
        /// Drag handler. It clamps the pointer to the cursor position of the recorded end, so
        /// dragging cannot select a time past the buffer. It redraws only when the new time moved
        /// more than half a second and the cursor lands on a different pixel.
        /// </summary>
        public void View_OnMove(double v, double Width)
        {
            var times = OwnerAppWindow.OSD.TimeShiftTimeWindow.GetTimes();

            double narrowCurrent = TimeToIntCursor(times.UtcCurrentTime, Width);
            double narrowEnd = TimeToIntCursor(times.UtcEndTime, Width);

            if (v > narrowEnd)
                v = narrowEnd;

            if (OwnerAppWindow.OSD.TimeShiftTimeWindow.UpdateCurrentTime(IntToTime((float)v, (float)Width)))        
            {
                times = OwnerAppWindow.OSD.TimeShiftTimeWindow.GetTimes();

                if (TimeToIntCursor(times.UtcCurrentTime, Width) != narrowCurrent)
                {
                    _View.InvalidateFromModel();
                }
            }
        }

        /// <summary>
        /// End of a touch or drag. It acts only if a Touch state began with View_OnMouseDown. It
        /// returns the window to Normal and redraws, then asks the engine to jump to the released
        /// position.
        /// </summary>
        public void View_OnMouseUp(double x, double Width, double Height)
        {
            if (!OwnerAppWindow.OSD.TimeShiftTimeWindow.IsTouch)
                return;
            OwnerAppWindow.OSD.TimeShiftTimeWindow.IsTouch = false;
            _View.InvalidateFromModel();

            {
                var vh = Height;
                var vw = Width;
                // A release up to half the bar's height beyond either end still counts, and a
                // negative x is moved to 0 so it maps to the buffer start. A release further away
                // plays the error sound and moves nothing.
                if (x > -Height / 2 && x < Width + vh / 2)
                {
                    if (x < 0)
                        x = 0;
                    if (x > vw)
                        vw--;
                    DateTime dt = IntToTime((float)x, (float)Width);
                    // TryMoveToNewTime stops the pending delay timer and moves the engine only if
                    // the target is at least MinStep from the channel's current time.
                    OwnerAppWindow.OSD.TimeShiftTimeWindow.TryMoveToNewTime(dt);
                }
                else
                {
                    UiSounds.PlayError();
                }
            }
        }

        /// <summary>
        /// Start of a touch or drag. It cancels any pending step-key commit, then enters Touch
        /// state and moves the chosen time under the pointer. The condition holds when there is no
        /// current graph or the graph reports no recording; during a recording the error sound
        /// plays and nothing moves.
        /// </summary>
        public void View_OnMouseDown(double x, double Width)
        {
            OwnerAppWindow.OSD.TimeShiftTimeWindow.StopDelayTimer();

            if (Main.GetCurrentGraph()?.IsAnyRecordingInGraph() == null)
            {
                OwnerAppWindow.OSD.TimeShiftTimeWindow.IsTouch = true;

                var vtimes = OwnerAppWindow.OSD.TimeShiftTimeWindow.GetTimes();
                double narrowCurrent = TimeToIntCursor(vtimes.UtcCurrentTime, Width);
                if (OwnerAppWindow.OSD.TimeShiftTimeWindow.UpdateCurrentTime(IntToTime((float)x, (float)Width)))
                {
                    vtimes = OwnerAppWindow.OSD.TimeShiftTimeWindow.GetTimes();
                    if (TimeToIntCursor(vtimes.UtcCurrentTime, Width) != narrowCurrent)
                    {
                        _View.InvalidateFromModel();
                        return;
                    }
                }
            }
            else
            {
                UiSounds.PlayError();
            }
        }
    }
}


namespace UIC.OSD.Timeshift
{
    /// <summary>
    /// One-shot two-second debounce for step keys. Each OnKey restarts the countdown, and when it
    /// expires the owner's chosen time is sent to the engine.
    /// </summary>
    class DelayActionTimer : IDisposable
    {
        const int DELAY_INTERVAL = 2000;

        System.Threading.Timer _KeyTimer = null;
        IDelayActionTimerOwner _Owner;
        /// <summary>
        /// Boxed int used only as a lock object. Each instance boxes its own value, so instances do
        /// not share the lock.
        /// </summary>
        object _csKeyTimer = 1;

        public DelayActionTimer(IDelayActionTimerOwner owner)
        {
            _Owner = owner;
        }

        /// <summary>
        /// The first key creates the timer, and later keys push its due time back to a full two
        /// seconds. The period 0 makes the timer fire once.
        /// </summary>
        internal void OnKey()
        {
            lock (_csKeyTimer)
            {
                if (_KeyTimer == null)
                {
                    _KeyTimer = new System.Threading.Timer(TimerProc, this, DELAY_INTERVAL, 0);
                }
                else
                {
                    _KeyTimer.Change(DELAY_INTERVAL, 0);
                }
            }
        }

        internal void Stop()
        {
            lock (_csKeyTimer)
            {
                if (_KeyTimer != null)
                {
                    _KeyTimer.Dispose();
                    _KeyTimer = null;
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It disposes the timer before committing, so a later OnKey
        /// creates a fresh one.
        /// </summary>
        void TimerProc(object state)
        {
            Stop();
            _Owner.ApplyCurrentTimeToEngine();
        }

        public void Dispose()
        {
            lock (_csKeyTimer)
            {
                if (_KeyTimer != null)
                {
                    _KeyTimer.Dispose();
                }
                _KeyTimer = null;
            }
        }
    }
}

namespace UIC.OSD.Timeshift
{
    /// <summary>
    /// Auto-repeat for a held step button. The press steps once at once, and after one second the
    /// timer steps again every 150 ms until the button is released.
    /// </summary>
    public class KeyRepeatsHelper
    {
        System.Threading.Timer _KeyRepeatsTimer = null;
        bool _LastKeyIsNext = false;
        object _csKeyRepeatsTimer = 1;
        TimeShiftTrackBarModel _TimeShiftTrackBarModel;

        public KeyRepeatsHelper(TimeShiftTrackBarModel m)
        {
            _TimeShiftTrackBarModel = m;
        }

        /// <summary>
        /// Release parks the timer: it pushes the due time far into the future and sets the period
        /// to -1, which disables repeats. The timer object is kept so the next press can restart it
        /// with Change.
        /// </summary>
        public void RepeatKeyTimer_OnButtonUp(bool isNext)
        {
            lock (_csKeyRepeatsTimer)
            {
                if (_KeyRepeatsTimer != null)
                {
                    _KeyRepeatsTimer.Change(uint.MaxValue - 1, -1);
                }
            }
        }

        /// <summary>
        /// The first step runs synchronously on the caller's thread. Only the repeats go through
        /// the timer. _LastKeyIsNext is written under the lock so the timer callback sees the last
        /// pressed direction.
        /// </summary>
        public void RepeatKeyTimer_OnButtonDown(bool isNext)
        {
            if (isNext)
                ActionsManager._m.Execute(EAction.TimeShiftRight);
            else
                ActionsManager._m.Execute(EAction.TimeShiftLeft);
            lock (_csKeyRepeatsTimer)
            {
                _LastKeyIsNext = isNext;
                if (_KeyRepeatsTimer == null)
                {
                    _KeyRepeatsTimer = new System.Threading.Timer(OnKeyRepeatsTimer, this, 1000, 150);
                }
                else
                {
                    _KeyRepeatsTimer.Change(1000, 150);
                }
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. It skips work once the view is gone and stops
        /// the commit timer so the engine is not moved mid-repeat. The step itself runs on the UI
        /// thread, which checks bInited again because the view may be destroyed before the queued
        /// work runs.
        /// </summary>
        void OnKeyRepeatsTimer(object o)
        {
            var tsWnd = _TimeShiftTrackBarModel.OwnerAppWindow.OSD.TimeShiftTimeWindow;
            if (!tsWnd.bInited)
                return;
            tsWnd.StopDelayTimer();

            Sync.UIRunAsync(() =>
            {
                if (!tsWnd.bInited)
                    return;
                _TimeShiftTrackBarModel.OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
                if (_LastKeyIsNext)
                   ActionsManager._m.Execute(EAction.TimeShiftRight);
                else
                    ActionsManager._m.Execute(EAction.TimeShiftLeft);
            });
        }

        /// <summary>
        /// Disposes the repeat timer. A callback already queued to the UI thread can still run, but
        /// it will stop at the bInited check once the view is cleared.
        /// </summary>
        public void OnDestroy()
        {
            lock (_csKeyRepeatsTimer)
            {
                if (_KeyRepeatsTimer != null)
                {
                    _KeyRepeatsTimer.Dispose();
                }
                _KeyRepeatsTimer = null;
            }
        }
    }
}


namespace UIC.OSD.Timeshift
{
    /// <summary>
    /// Shared timeshift window state for the owner AppWindow. It mirrors the engine's buffer bounds
    /// and view time, keeps a separate chosen time that input can move, and sends that time to the
    /// engine through NavChangePosition.
    /// </summary>
    public class TimeShiftTimeWindow : IDelayActionTimerOwner
    {
        /// <summary>
        /// Normal follows the engine. Touch and RemoteControl mean the user is choosing a position,
        /// and engine refreshes are then ignored.
        /// </summary>
        enum EState
        {
            Normal,
            Touch,
            RemoteControl
        }

        /// <summary>
        /// Copy of the times taken under _csTime, so callers work from one consistent set even if
        /// the engine refresh changes the fields.
        /// </summary>
        public class TimesSpanshot
        {
            public DateTime UtcBeginTime;
            public DateTime UtcEndTime;
            public DateTime UtcCurrentTime;
            public float BufferLevel;
        }

        DateTime _UtcBeginTime;
        DateTime _UtcEndTime;

        DateTime _UtcCurrentTime;
        DateTime _UtcLastViewTime;

        /// <summary>
        /// Engine buffer usage as a fraction from 0 to 1, made from a percentage in
        /// TakeCurrentTimeShiftValues.
        /// </summary>
        float _BufferLevel;
        EState _State;
        ITimeShiftTrackBarView _View;
        public object _csTime = 1;
        DelayActionTimer _DelayActionTimer;
        public static TimeSpan MinStep = TimeSpan.FromSeconds(3);
        private AppWindow OwnerAppWindow;
        /// <summary>
        /// Engine generation this window follows. -1 means none yet, and the next engine
        /// notification's generation is adopted.
        /// </summary>
        int _TimeShiftGeneration = -1;

        /// <summary>
        /// Setting true is ignored. Only false has an effect, and it returns to Normal from either
        /// Touch or RemoteControl.
        /// </summary>
        public bool IsTrakingMode
        {
            get
            {
                return _State != EState.Normal;
            }
            set
            {
                if (!value)
                {
                    _State = EState.Normal;
                }
            }
        }

        public bool IsRemoteMode
        {
            get
            {
                return _State == EState.RemoteControl;
            }
        }

        public bool IsTouch
        {
            get
            {
                return _State == EState.Touch;
            }
            // Setting false resets to Normal even from RemoteControl.
            set
            {
                _State = value ? EState.Touch : EState.Normal;
            }
        }

        /// <summary>
        /// True when the buffer is over 0.1% used and its span is longer than twice MinStep (6
        /// seconds).
        /// </summary>
        public bool IsTimeshiftPressent
        {
            get
            {
                return _BufferLevel > 0.001f && _UtcEndTime - _UtcBeginTime > MinStep + MinStep;
            }
        }

        public delegate void OnChangedCurrentEpgEventByTimeshiftMovingHandler(DateTime utcTime, EpgEvent ev);
        public event OnChangedCurrentEpgEventByTimeshiftMovingHandler OnChangedCurrentEpgEventByTimeshiftMoving;

        public bool bInited
        {
            get
            {
                return _View != null;
            }
        }

        public TimeShiftTimeWindow(AppWindow wnd)
        {
            OwnerAppWindow = wnd;
        }

        public event OSDManager.ClockViewSetCustomTimeHandler ClockViewSetCustomTime;

        /// <summary>
        /// The view is assigned first, so bInited is true while the engine values are copied and
        /// the chosen time is set to the engine's view time. The engine event is subscribed last,
        /// once the delay timer exists.
        /// </summary>
        internal void InitView(ITimeShiftTrackBarView view)
        {
            _View = view;
            TakeCurrentTimeShiftValues();
            UpdateCurrentTime(_UtcLastViewTime);
            _DelayActionTimer = new DelayActionTimer(this);
            lock (HybridTimeShift._m)
            {
                HybridTimeShift._m.AfterTimeShiftStateChanged += ( AfterTimeShiftStateChanged);
            }
        }

        /// <summary>
        /// Unsubscribes before clearing the view. lock(this) keeps the clearing from interleaving
        /// with SafeInvalidateFromModel, TryMoveToNewTime or StopDelayTimer.
        /// </summary>
        internal void OnDestroyView()
        {
            lock (HybridTimeShift._m)
            {
                HybridTimeShift._m.AfterTimeShiftStateChanged -= (AfterTimeShiftStateChanged);
            }

            lock (this)
            {
                if (_DelayActionTimer != null)
                    _DelayActionTimer.Dispose();
                _DelayActionTimer = null;
                _State = EState.Normal;
                _View = null;
            }
        }

        public TimesSpanshot GetTimes()
        {
            var r = new TimesSpanshot();
            lock (_csTime)
            {
                r.UtcCurrentTime = _UtcLastViewTime;
                r.UtcEndTime = _UtcEndTime;
                r.UtcBeginTime = _UtcBeginTime;
                r.UtcCurrentTime = _UtcCurrentTime;
                r.BufferLevel = _BufferLevel;
            }
            return r;
        }

        /// <summary>
        /// A channel change drops any user choice and forgets the generation, so the next engine
        /// notification is adopted as the new baseline.
        /// </summary>
        public void OnSetChannel()
        {
            _State = EState.Normal;
            _TimeShiftGeneration = -1;
            SafeInvalidateFromModel();
        }

        /// <summary>
        /// Takes the same lock as OnDestroyView, so the view cannot be cleared between the null
        /// check and the call.
        /// </summary>
        void SafeInvalidateFromModel()
        {
            lock(this)
            {
                if (_View != null)
                {
                    _View.InvalidateFromModel();
                }
            }
        }

        /// <summary>
        /// Periodic refresh. It is skipped while the user is choosing a position, so the engine's
        /// view time does not overwrite the chosen time.
        /// </summary>
        public void OnTimer()
        {
            if (IsTrakingMode)
                return;
            if (_View == null)
                return;

            TakeCurrentTimeShiftValues();
            if (UpdateCurrentTime(_UtcLastViewTime))
            {
                SafeInvalidateFromModel();
            }
        }


        /// <summary>
        /// Engine callback, possibly off the UI thread. Notifications are acted on only in Normal
        /// state and only for the generation this window follows; that generation is adopted from
        /// the first notification or advanced by a successful NavChangePosition.
        /// </summary>
        private void AfterTimeShiftStateChanged( int generation)
        {
            if (_View == null)
                return;
            //for fist generation
            bool isTaken = false;
            if (_TimeShiftGeneration == -1)
            {
                isTaken = true;
                _TimeShiftGeneration = generation;
            }

            if (_State == EState.Normal && _TimeShiftGeneration == generation)
            {
                bool wasModif;
                var eng = HybridTimeShift._m;
                {
                    // Compares the stored values with the engine's before OnTimer copies them, so
                    // a redraw is requested only when something changed or the generation was just
                    // adopted.
                    wasModif =
                    (_UtcBeginTime != eng.UtcBeginTime)
                    || (_UtcEndTime != eng.UtcEndTime)
                    || (_UtcLastViewTime != eng.UtcViewTime)
                     || isTaken;
                }
                Sync.UIRunAsync(() =>
                {
                    OnTimer();
                });
                if (wasModif)
                    InvalidateFromModel();
            }
        }

        /// <summary>
        /// Copies begin, end, view time and fill level under _csTime. BufferUsedInPecent 50 becomes
        /// 0.5.
        /// </summary>
        void TakeCurrentTimeShiftValues()
        {
            lock (_csTime)
            {
                var i = HybridTimeShift._m;
                _UtcBeginTime = i.UtcBeginTime;
                _UtcEndTime = i.UtcEndTime;
                _BufferLevel = i.BufferUsedInPecent / 100.0f;
                _UtcLastViewTime = i.UtcViewTime;
            }
        }

        EpgEvent FindEpgEvent(DateTime time)
        {
            var ch = EpgInstance.MainStorage.CurrentEpgChannel;
            if (ch == null)
                return null;
            return ch.Events.FindEventForTime(time);
        }

        /// <summary>
        /// Moves the chosen time only when it differs by more than half a second, and returns
        /// whether it moved. In Touch or RemoteControl state a time outside the window recentres
        /// the window on it, keeping its width. With begin 10:00, end 10:20 and time 10:25, the
        /// window becomes 10:15 to 10:35.
        /// </summary>
        internal bool UpdateCurrentTime(DateTime time)
        {
            if (Math.Abs((time - _UtcCurrentTime).TotalSeconds) > 0.5)
            {
                _UtcCurrentTime = time;

                if (IsTrakingMode)
                {
                    if (_UtcCurrentTime < _UtcBeginTime)
                    {
                        var k = (_UtcEndTime - _UtcBeginTime);
                        _UtcBeginTime = _UtcCurrentTime - TimeSpan.FromTicks(k.Ticks / 2);
                        _UtcEndTime = _UtcBeginTime + k;
                    }
                    if (_UtcCurrentTime > _UtcEndTime)
                    {
                        var k = (_UtcEndTime - _UtcBeginTime);
                        _UtcBeginTime = _UtcCurrentTime - TimeSpan.FromTicks(k.Ticks / 2);
                        _UtcEndTime = _UtcBeginTime + k;
                    }
                }

                // The clock view gets DateTime.MinValue in Normal state and the chosen time
                // otherwise. A subscriber to ClockViewSetCustomTime takes the place of the OSD's
                // own handler.
                if (ClockViewSetCustomTime != null)
                {
                    ClockViewSetCustomTime(_State == EState.Normal ? DateTime.MinValue : time, HybridTimeShift._m.IsFileTimeShiftMode);
                }
                else
                {
                    OwnerAppWindow.OSD.DoClockViewSetCustomTime(_State == EState.Normal ? DateTime.MinValue : time, HybridTimeShift._m.IsFileTimeShiftMode);
                }

                var ev = FindEpgEvent(time);
                if (OnChangedCurrentEpgEventByTimeshiftMoving != null)
                {
                    // The EPG event is looked up now, but the time passed to handlers is read from
                    // _UtcCurrentTime when the queued UI work runs. Handler exceptions are
                    // swallowed.
                    Sync.UIRunAsync(() =>
                    {
                        try { if (OnChangedCurrentEpgEventByTimeshiftMoving != null) OnChangedCurrentEpgEventByTimeshiftMoving(IsTrakingMode ? _UtcCurrentTime : DateTime.MinValue, ev); }
                        catch { }
                    }
                    );
                }

                return true;
            }
            return false;
        }
        /// <summary>
        /// Queues the redraw to the UI thread when a view exists. SafeInvalidateFromModel checks
        /// the view again there.
        /// </summary>
        private void InvalidateFromModel()
        {
            if (_View != null)
            {
                Sync.UIRunAsync(() =>
                {
                    SafeInvalidateFromModel();
                });
            }
        }

        /// <summary>
        /// Steps the chosen time back by the normal or large step, stopping at the provider buffer
        /// start. It enters RemoteControl and restarts the two-second commit timer. It returns
        /// false if the time did not move by more than half a second, for example when already at
        /// the start.
        /// </summary>
        public bool DoLeft(bool largeStep = false)
        {
            if (_View == null)
            {
                // Shows the timeshift OSD when no view is bound, then continues with the times
                // already held.
                OwnerAppWindow.OSD.ShowTimeshift(true);
            }
            if (_UtcCurrentTime != DateTime.MinValue)
            {
                _State = EState.RemoteControl;
                DateTime newDate;
                lock (_csTime)
                {
                    newDate = _UtcCurrentTime - (largeStep ? HybridTimeShift.m_TimeshiftLargeStep : HybridTimeShift.m_TimeshiftStep);
                    var ps = HybridTimeShift._m.ProviderBufferStartOrBegin;
                    if (newDate < ps)
                        newDate = ps;
                }
                if (UpdateCurrentTime(newDate))
                {
                    if (_DelayActionTimer != null)
                        _DelayActionTimer.OnKey();

                    InvalidateFromModel();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of DoLeft that steps forward and stops at the buffer end, _UtcEndTime.
        /// </summary>
        public bool DoRight(bool largeStep = false)
        {
            if (_View == null)
            {
                OwnerAppWindow.OSD.ShowTimeshift(true);
            }
            if (_UtcCurrentTime != DateTime.MinValue)
            {
                {
                    _State = EState.RemoteControl;
                    DateTime newDate;
                    lock (_csTime)
                    {
                        _State = EState.RemoteControl;
                        newDate = _UtcCurrentTime + (largeStep ? HybridTimeShift.m_TimeshiftLargeStep : HybridTimeShift.m_TimeshiftStep);
                        var ps = _UtcEndTime;
                        if (newDate > ps)
                            newDate = ps;
                    }
                    if (UpdateCurrentTime(newDate))
                    {
                        if (_DelayActionTimer != null)
                            _DelayActionTimer.OnKey();
                        InvalidateFromModel();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Jumps back to the start of the EPG event at the chosen time. If the chosen time is
        /// already exactly that start, it jumps to the previous event's start. The result is
        /// clamped to the provider buffer start, and with no channel or event it falls back to
        /// _UtcBeginTime.
        /// </summary>
        public bool DoStart()
        {
            if (_View == null)
            {
                OwnerAppWindow.OSD.ShowTimeshift(true);
            }
            if (_UtcCurrentTime != DateTime.MinValue)
            {
                _State = EState.RemoteControl;
                {
                    var newDate = _UtcBeginTime;
                    var ch = EpgInstance.MainStorage.CurrentEpgChannel;
                    if (ch != null)
                    {
                        lock (ch.Events.csEvents)
                        {
                            var ev = ch.Events.unsafeFindEventForTime(_UtcCurrentTime);
                            if (ev >= 0)
                            {
                                if (_UtcCurrentTime == ch.Events.Events[ev].UtcTimeAsDT && ev > 0)
                                {
                                    newDate = ch.Events.Events[ev - 1].UtcTimeAsDT;
                                }
                                else
                                {
                                    newDate = ch.Events.Events[ev].UtcTimeAsDT;
                                }
                            }
                        }
                    }

                    var ps = HybridTimeShift._m.ProviderBufferStartOrBegin;
                    if (newDate < ps)
                        newDate = ps;

                    // Returns true whenever a different target was found, even if it was within
                    // half a second and UpdateCurrentTime left the time unchanged.
                    if (newDate != _UtcCurrentTime)
                    {
                        if (UpdateCurrentTime(newDate))
                        {
                            if (_DelayActionTimer != null)
                                _DelayActionTimer.OnKey();
                            InvalidateFromModel();
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Jumps to the next EPG event's start, or to _UtcEndTime when there is no next event, in
        /// both cases capped at the current UTC time.
        /// </summary>
        public bool DoEnd()
        {
            if (_View == null)
            {
                OwnerAppWindow.OSD.ShowTimeshift(true);
            }
            if (_UtcCurrentTime != DateTime.MinValue)
            {
                _State = EState.RemoteControl;
                {
                    var newDate = _UtcEndTime;
                    var ch = EpgInstance.MainStorage.CurrentEpgChannel;
                    if (ch != null)
                    {
                        lock (ch.Events.csEvents)
                        {
                            var ev = ch.Events.unsafeFindEventForTime(_UtcCurrentTime);
                            if (ev >= 0 && ev + 1 < ch.Events.Events.Count)
                            {
                                newDate = ch.Events.Events[ev + 1].UtcTimeAsDT;
                                if (DateTime.UtcNow < newDate) newDate = DateTime.UtcNow;
                            }
                        }
                    }

                    var n = DateTime.UtcNow;
                    if (newDate > n)
                        newDate = n;
                    if (newDate != _UtcCurrentTime)
                    {
                        if (UpdateCurrentTime(newDate))
                        {
                            if (_DelayActionTimer != null)
                                _DelayActionTimer.OnKey();
                            InvalidateFromModel();
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        bool IsRecording
        {
            get
            {
                var g = Main.GetCurrentGraph();
                return g != null && g.IsAnyRecordingInGraph() != null;
            }
        }

        /// <summary>
        /// Touch gesture input. A value of 0 or more moves the chosen time by that fraction of the
        /// buffer span. A negative value ends the gesture, committing on isOK and playing the error
        /// sound otherwise. Nothing moves while a recording is running.
        /// </summary>
        public void OnTimeshiftTouchPosition(bool isOK, double valueOrMinus)
        {
            if (valueOrMinus >= 0)
            {
                if (_UtcCurrentTime != DateTime.MinValue)
                {
                    if (!IsRecording)
                    {
                        if (_DelayActionTimer != null)
                            _DelayActionTimer.Stop();
                        _State = EState.Touch;
                        {
                            var e = _UtcEndTime;
                            var b = _UtcBeginTime;
                            if (e > b)
                            {
                                var s = e - b;

                                // A partly filled buffer is scaled to its full span. A 30-minute
                                // span at level 0.5 becomes 60 minutes, so 0.25 moves the chosen
                                // time 15 minutes forward before it is clamped to begin and end.
                                if (_BufferLevel > 0.05 && _BufferLevel < 0.9)
                                {
                                    s = TimeSpan.FromSeconds(s.TotalSeconds / _BufferLevel);
                                }

                                var nt = _UtcCurrentTime + TimeSpan.FromSeconds(s.TotalSeconds * valueOrMinus);
                                if (nt > e) nt = e;
                                if (nt < b) nt = b;
                                if (UpdateCurrentTime(nt))
                                {
                                    SafeInvalidateFromModel();
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (isOK)
                {
                    ApplyCurrentTimeToEngine();
                }
                else
                {
                    UiSounds.PlayError();
                }
            }
        }

        /// <summary>
        /// Commits the chosen time and returns to Normal. Nothing is sent if the chosen time is
        /// within five seconds of the channel's current time.
        /// </summary>
        public void ApplyCurrentTimeToEngine()
        {
            if (_State != EState.Normal)
            {
                _State = EState.Normal;
                if (_UtcCurrentTime != DateTime.MinValue)
                {
                    var newTime = _UtcCurrentTime;
                    if (Math.Abs((newTime - ChannelTime.UtcNow()).TotalSeconds) > 5)
                    {
                        Sync.UIRunAsync(() =>
                        {
                            {
                                // Requests the move with the next generation number, and on
                                // success follows it. Engine notifications for the older
                                // generation are then ignored by AfterTimeShiftStateChanged.
                                // unchecked lets the counter wrap.
                                if (HybridTimeShift._m.NavChangePosition(newTime, unchecked(_TimeShiftGeneration + 1)))
                                {
                                    _TimeShiftGeneration++;
                                }
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Used when a touch ends. It proceeds only if a delay timer exists, that is while a view
        /// is bound, and stops it first so an older key-step commit cannot follow this move.
        /// </summary>
        internal void TryMoveToNewTime(DateTime utcNewTime)
        {
            bool isTimerStopped = false;
            lock (this)
            {
                if (_DelayActionTimer != null)
                {
                    _DelayActionTimer.Stop();
                    isTimerStopped = true;
                }
            }
            if (!isTimerStopped)
                return;
            
            // Targets closer than MinStep (3 seconds) to the channel's current time are ignored.
            if (Math.Abs((utcNewTime - ChannelTime.UtcNow()).Ticks) >= MinStep.Ticks)
            {
                Sync.UIRunAsync(() =>
                {
                    if (HybridTimeShift._m.NavChangePosition(utcNewTime, unchecked(_TimeShiftGeneration + 1)))
                    {
                        _TimeShiftGeneration++;
                    }
                });
            }
        }

        /// <summary>
        /// Cancels a pending key-step commit without applying it. It locks this so it cannot
        /// overlap with OnDestroyView disposing the timer.
        /// </summary>
        internal void StopDelayTimer()
        {
            lock (this)
            {
                if (_DelayActionTimer != null)
                {
                    _DelayActionTimer.Stop();
                }
            }
        }
    }
}
