/*
 * Drives a pause/play toggle button whose state follows the HybridTimeShift engine. It starts from
 * the engine's last paused state and listens to PauseStateChanged, so a pause started elsewhere
 * still changes the icon. It also registers itself with an optional timeshift manager. _bPause
 * selects both the icon and the tooltip. OnDestroy must remove the engine subscription.
 */
using BaseTypes;
using TALSALIA.Engines;
using static TALSALIA.Loc;
using static TALSALIA.PlatformDepended;
using TALSALIA.Customization;
using UIC.OptionsElements;

namespace UIC.OSD.ChannelInfo.Indicators
{
    // ===============================================================================
    /// <summary>
    /// Кнопка Пауза.
    /// </summary>
    // ===============================================================================
    class IndicatorPause : IndicatorBase, IIndicatorPause
    {
        /// <summary>
        /// May be null; inside the channel-info OSD a null manager keeps the button hidden.
        /// </summary>
        IIndicatorPause_OSDChannelInfo_Timeshift _TSManager;
        /// <summary>
        /// True while playback is paused, so the button then offers play instead of pause.
        /// </summary>
        public bool _bPause;
        bool _isInOsdChannelInfo;

        // ---------------------------------------------------------------------------
        /// <summary>
        /// Конструктор.
        /// </summary>
        // ---------------------------------------------------------------------------
        public IndicatorPause(object parent, IIndicatorButtonFactory f, IIndicatorPause_OSDChannelInfo_Timeshift ts, bool isInOsdChannelInfo)
            : base(parent, f)
        {
            // Seeding from the engine makes the first icon correct before any change event
            // arrives.
            _bPause = HybridTimeShift._m.IsLastPausedState;

            _isInOsdChannelInfo = isInOsdChannelInfo;
            // The engine singleton holds this handler and so keeps the instance alive until
            // OnDestroy unsubscribes.
            HybridTimeShift._m.PauseStateChanged += UpdateImage;

            _TSManager = ts;
            if (_TSManager != null) _TSManager.SetIndicatorPause(this);
        }

        public override void OnDestroy()
        {
            HybridTimeShift._m.PauseStateChanged -= UpdateImage;
            base.OnDestroy();
        }

        public void Update()
        {
            UpdateVisibleParams p = new UpdateVisibleParams();
            p.Channel = CurrentChannelStore.UI_GetCurrent_Channel();

            // Visibility is evaluated with only the current channel filled in.
            UpdateVisible2(p);
            if (_Button != null) _Button.UpdateLogoImageAndVisible();
        }

        public void UpdateImage(bool pause)
        {
            // Repeated notifications of the same state queue no redraw, so the engine event
            // arriving after a click's local flip is ignored.
            if (_bPause == pause) return;

            _bPause = pause;

            Sync.UIRunAsync(() => //> Use UI-Thread, because of a stack overflow otherwise after starting a record.
                {
                    try
                    {
                        if (_Button != null) _Button.UpdateLogoImageAndVisible();
                    }
                    catch { }
                });
        }

        public override string GetResourceID()
        {
            if (!_bPause)
                return UIImages.control_pause;

            return UIImages.control_play;
        }

        public override string GetToolTip()
        {
            if (!_bPause)
                return g.GetString("Action_Pause");

            return g.GetString("PlayFile");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            bool bRes = false;

            // Inside the channel-info OSD the button also needs a timeshift manager that is not
            // reporting a pause in timeshift, plus a right side manager.
            if (_isInOsdChannelInfo)
            {
                if (_TSManager == null) return false;

                if (_TSManager.IsPauseInTimeShift()) return false;

                bRes = HybridTimeShift._m.IsPausePossible &&
                        OwnerAppWindow.RightSideManager != null;
            }
            else
                bRes = HybridTimeShift._m.IsPausePossible;

            if (bRes)
            {
                // Each visible evaluation resynchronises the icon with the engine's last paused
                // state.
                UpdateImage(HybridTimeShift._m.IsLastPausedState);
            }

            return bRes;
        }

        public override void OnClick()
        {
            if (!IsVisible2)
                return;

            // Flipping locally first changes the icon at once, before TogglePause runs.
            UpdateImage(!_bPause);
            Actions.ActionsManager._m.Execute(Actions.EAction.TogglePause);
        }
    }
}
