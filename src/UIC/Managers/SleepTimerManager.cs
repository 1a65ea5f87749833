/*
 * Implements an inactivity sleep timer and a UI self-test. SleepTimerManager is driven by periodic
 * OnTimer calls and by OnAnyEvent. After the configured idle time it raises a countdown popup, and
 * if no event arrives within DELAY_TIME seconds it exits the app. The popup, SleepTimerMessageBox,
 * reads the static FinishMessageBoxTime to show the seconds left, and closes itself through the
 * static OnCloseDialog event when OnAnyEvent cancels the countdown. UicSelfTestManager builds all
 * menus, then cycles through the options pages from a background task.
 */
using System;
using static TALSALIA.Loc;
using static TALSALIA.PlatformDepended;
using NoPCL;
using Tools;
using UIC.Actions;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.PopupDialogs;
using UIC.UIElementModels;

namespace UIC.Managers
{
    public class SleepTimerMessageBox : BaseDlgPanel
    {
        private LabelModel _Text;
        private string _FormatText;
        private DlgPanelInitParams _Params;

        /// <summary>
        /// Redraws the countdown twice a second. Elapsed runs off the UI thread.
        /// </summary>
        private System.Timers.Timer _Timer = new System.Timers.Timer(500);

        public SleepTimerMessageBox(ContextParams p, DlgPanelInitParams pip) : base(p)
        {
            _Params = pip;

            // On each update, the {0} in this text is replaced with the remaining seconds.
            _FormatText = _Params.DialogText;

            _Text = new LabelModel(this, Creator.RootGroup, "", true, true, false);
            UpdateText();
            // Clicking the text closes the popup.
            _Text.AddOnClick(() =>
            {
                if (pip.PopupDoCloseOnwer2 != null)
                    pip.PopupDoCloseOnwer2();
            });
        }

        public override string GetCaption()
        {
            return "";
        }

        public override string? GetOKButtonCaptionOrNull()
        {
            return null;
        }

        public override string? GetCancelCaption()
        {
            return _Params.PopupOKEvent == null ? null : g.GetString("Button_Cancel");
        }

        public override string? GetCustomButtonCaptionOrNull()
        {
            return _Params.PopupCustomText;
        }

        private void UpdateText()
        {
            // Adding half a second before truncating rounds to the nearest second: 9.6 s left
            // shows 10, and 9.4 s shows 9.
            int n = (int)((SleepTimerManager.FinishMessageBoxTime - DateTime.UtcNow + TimeSpan.FromSeconds(0.5)).TotalMilliseconds / 1000);
            // Past the finish time the count stays at 0.
            if (n < 0)
                n = 0;

            _Text.SetText(_FormatText.Replace("{0}", n.ToString()));
        }

        private void OnManagerClose()
        {
            if (_Params.PopupDoCloseOnwer2 != null)
             _Params.PopupDoCloseOnwer2();
        }

        private void ElapsedTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            Sync.UIRunAsync(() =>
            {
                try
                {
                    // BeforeDestroy sets _Timer to null, so an update queued before destruction is
                    // skipped. Any exception in the update is swallowed.
                    if (_Timer != null)
                        UpdateText();
                }
                catch { }
            });
        }

        public override void AfterCreateLeftPanel()
        {
            _Timer.Elapsed += ElapsedTimer;
            _Timer.Enabled = true;

            // Lets the manager close this popup. BeforeDestroy removes both handlers; otherwise
            // the static event would keep calling a destroyed panel.
            SleepTimerManager.OnCloseDialog += OnManagerClose;
        }

        public override void BeforeDestroy()
        {
            if (_Timer!=null)
                _Timer.Dispose();
            _Timer = null;

            SleepTimerManager.OnCloseDialog -= OnManagerClose;

            base.BeforeDestroy();
        }

    }

    public class SleepTimerManager
    {
        /// <summary>
        /// WaitTime becomes Message when the popup opens. Message returns to WaitTime on any event,
        /// or becomes Closing when the countdown ends. Nothing here leaves Closing.
        /// </summary>
        private enum EState
        {
            WaitTime,
            Message,
            Closing
        }

        private EState _State = EState.WaitTime;
        private DateTime _StartMessageTime;
        /// <summary>
        /// Static because the popup is a separate object that reads these to count down and to
        /// close.
        /// </summary>
        internal static SimpleEventHandler OnCloseDialog;
        internal static DateTime FinishMessageBoxTime;

        public static bool bEnabledForInctanseOfApp;
        /// <summary>
        /// Countdown length in seconds, used for both the popup's finish time and the exit check.
        /// </summary>
        internal const int DELAY_TIME = 10;

        public void OnTimer(DateTime lastEvent, DateTime now)
        {
            if (_State== EState.WaitTime)
            {
                // A delay of zero minutes turns the timer off.
                var t = TimeSpan.FromMinutes(Options.SleepTimerDelay);

                // Needs all four: enabled for this app instance, a positive delay, idle time
                // strictly longer than the delay, and no recording running. Example: with a
                // 30-minute delay, 30 min 1 s since lastEvent opens the popup.
                if (bEnabledForInctanseOfApp && t.Ticks > 0 && t < (now - lastEvent) && !BaseEngine.RecordProcessID.IsAnyRecording())
                {
                    _State = EState.Message;
                    _StartMessageTime = now;
                    DlgPanelInitParams ip = new DlgPanelInitParams();
                    // The popup counts down to this time. The exit happens on the first tick more
                    // than 10 s after now.
                    FinishMessageBoxTime = now + TimeSpan.FromSeconds(DELAY_TIME);
                    ip.DialogText = g.GetString("SleeptimerDlg1") + "\n" + g.GetString("SleeptimerDlg2");
                    AppWindowsManager.DefaultDialogWindow.RaisePopupDlgPanel(ELeftSideMode.SleepTimer, ip);
                }
                return;
            }

            if (_State == EState.Message)
            {
                if (now - _StartMessageTime > TimeSpan.FromSeconds(DELAY_TIME))
                {
                    _State = EState.Closing;
                    MessageBox._bForceCloseWithoutDialog = true;

                    // The exit action runs on the UI thread. In Closing, later ticks do nothing.
                    Sync.UIRunAsync(() => { ActionsManager._m.Execute(EAction.Exit); });
                }
                return;
            }
        }

        public void OnAnyEvent()
        {
            // Outside the countdown an event changes nothing. During it, an event resets the timer
            // and closes the popup.
            if (_State == EState.Message)
            {
                _State = EState.WaitTime;

                if (OnCloseDialog != null)
                    OnCloseDialog();
            }
        }
    }

    public class UicSelfTestManager
    {
        public static void DoTest()
        {
            // Menus are created on the calling thread. The option pages are then opened from a
            // background task, so the one-second pauses do not block the UI.
            new MenuModels.MenusTest().CreateAll();

            System.Threading.Tasks.Task.Run(() =>
            {
                TestOptionsDialog();

                Sync.UIRunAsync(() => 
                {
                    // Shown after the last page switch is posted, whatever the pages did.
                    PopupDialogs.MessageBox.ShowMessageBox("Self test", "OK", null, AppWindows.AppWindowsManager.CurrentWindow);
                });
            });
        }

        private static void TestOptionsDialog()
        {
            var menus = new LeftSide.ELeftSideMode[] 
            {
                LeftSide.ELeftSideMode.Options_UI,
                LeftSide.ELeftSideMode.Options_ChannelList,
                LeftSide.ELeftSideMode.Options_Controls,
                LeftSide.ELeftSideMode.Options_Controls_Bind,
                LeftSide.ELeftSideMode.Options_AudioParams,
                LeftSide.ELeftSideMode.Options_AudioCodecs,
                LeftSide.ELeftSideMode.Options_Subtitles,
                LeftSide.ELeftSideMode.Options_VideoGeo,
                LeftSide.ELeftSideMode.Options_VideoColor,
                LeftSide.ELeftSideMode.Options_VideoCodecs,
                LeftSide.ELeftSideMode.Options_Video3D,
                LeftSide.ELeftSideMode.Options_Debug,
                LeftSide.ELeftSideMode.Options_Player,
                LeftSide.ELeftSideMode.Options_Codecs,
                LeftSide.ELeftSideMode.Options_Timeshift,
                LeftSide.ELeftSideMode.Options_Record,
                LeftSide.ELeftSideMode.Options_Scanner,
                LeftSide.ELeftSideMode.Options_Scheduler,
                
                LeftSide.ELeftSideMode.Options_Debug_MediaCodecs,
                LeftSide.ELeftSideMode.Options_ProgDvbOsdOptions,
                LeftSide.ELeftSideMode.Options_ProgDvbGuide,

                LeftSide.ELeftSideMode.Options_ResetAppConfics,

                LeftSide.ELeftSideMode.Options_Network,
                LeftSide.ELeftSideMode.Options_AppData,
                LeftSide.ELeftSideMode.Options_ParentControl,
            };

            // The user's AdvancedMode is saved here and restored after both passes over the pages.
            bool bMode = Options.AdvancedMode;

            Options.AdvancedMode = false;
            foreach (var m in menus)
            {
                // Each page stays for one second before the next switch is posted to the UI
                // thread. foreach gives each lambda its own m.
                System.Threading.Thread.Sleep(1000);
                Sync.UIRunAsync(() =>
                {
                    AppWindowsManager.CurrentWindow.IUIMainApi_SwitchMode(m, RightSide.ERightSideMode.NoneNone, new DialogPanels.DlgPanelInitParams());
                });
            }

            Options.AdvancedMode = true;
            foreach (var m in menus)
            {
                System.Threading.Thread.Sleep(1000);
                Sync.UIRunAsync(() =>
                {
                    AppWindowsManager.CurrentWindow.IUIMainApi_SwitchMode(m, RightSide.ERightSideMode.NoneNone, new DialogPanels.DlgPanelInitParams());
                });
            }

            Options.AdvancedMode = bMode;
        }
    }
}
