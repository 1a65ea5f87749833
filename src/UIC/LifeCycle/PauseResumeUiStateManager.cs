/*
 * Tracks UI state across pause, resume, background playback and trips to an external player. On
 * resume it decides whether to restore the last channel, reapply saved panels or show the startup
 * menu. MainLifeCycle calls FirstInit, OnAppStart, OnAppResume and OnAppStop. OnAppResume stores
 * the window the other methods use, so it must run before any restore or background stop touches
 * _StartupAppWindow. _bChannelRestored prevents a second full restore, and the external-player
 * flags mark a round trip to another player.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace UIC.LifeCycle
{
    using AppWindow = AppWindows.AppWindow;
    using Cpc = TALSALIA.Customization.Manager;
    using BaseTypes;
    using AppWindows;
    using TALSALIA;
    using TALSALIA.Engines;
    using TALSALIA.Engines.Storage;
    using LeftSide;
    using RightSide;
    using UIC.DialogPanels;

    public class PauseResumeUiStateManager
    {
        /// <summary>
        /// True once OnAppResume completes; cleared when OnPause runs the full stop.
        /// </summary>
        public bool bInitedButWaitSomeExternalActivity => _bInitedButWaitSomeExternalActivity;

        /// <summary>
        /// Set by OnAppStop for any stop mode other than Stop.
        /// </summary>
        public bool bChannelInBackgroundIsStillAlive => _bChannelInBackgroundIsStillAlive;

        AppWindow _StartupAppWindow;

        bool _bInitedButWaitSomeExternalActivity;
        bool _bBeforeExternalPlayerProcessed;
        bool _bChannelRestored;
        bool _bBackAfterExternalPlayer;
        bool _bChannelInBackgroundIsStillAlive;
        bool _bPaused;
        bool _bIsFirstStartWithoutOldState = true;


        /// <summary>
        /// Panel modes captured on a background stop; a later restore puts them back if the video
        /// panel changed meanwhile.
        /// </summary>
        ELeftSideMode _SaveForBackground_LeftPanelMode;
        ERightSideMode _SaveForBackground_VideoPanelMode;

        public void FirstInit(bool bIsFirstStartWithoutOldState)
        {
            _bIsFirstStartWithoutOldState = bIsFirstStartWithoutOldState;
            _bChannelRestored = false;
            _bBackAfterExternalPlayer = false;
        }


        /// <summary>
        /// Only after a completed resume and outside TV-window fullscreen does this run the full
        /// pause and stop and mark itself paused, so OnResume can restart later.
        /// </summary>
        public void OnPause()
        {
            if (_bInitedButWaitSomeExternalActivity && 
                AppWindows.AppWindowsManager.MainWindow.PlatformDependedWindowApi.IAppMainWindow_GetFullscreenMode() != UIC.PlatformDepended.EAppMainWindowFullScreenMode.TvWindow)
            {
                LifeCycle.MainLifeCycle._m.OnPause();
                LifeCycle.MainLifeCycle._m.OnStop();
                
                _bPaused = true;
                _bInitedButWaitSomeExternalActivity = false;
            }
        }

        /// <summary>
        /// Restarts through OnStart and then OnResume, but only after OnPause did the stop and only
        /// outside TV-window fullscreen; in that mode the paused flag is just cleared.
        /// </summary>
        public void OnResume()
        {
            if (_bPaused)
            {
                _bPaused = false;
                if (AppWindows.AppWindowsManager.MainWindow.PlatformDependedWindowApi.IAppMainWindow_GetFullscreenMode() != UIC.PlatformDepended.EAppMainWindowFullScreenMode.TvWindow)
                {
                    LifeCycle.MainLifeCycle._m.OnStart();
                    LifeCycle.MainLifeCycle._m.OnResume();
                }
            }
        }

        public void OnAppStart()
        {
            if (_bChannelInBackgroundIsStillAlive || _bBackAfterExternalPlayer)
            {
                if (_bIsFirstStartWithoutOldState)
                {
                    RestoreLastChannelOrSetMainMenu();
                }
            }
        }

        public void OnAppStop(EStopMode sm)
        {
            // A full stop clears _bChannelRestored so the next start restores the channel in full.
            _bChannelInBackgroundIsStillAlive = sm != EStopMode.Stop;
            if (!_bChannelInBackgroundIsStillAlive)
            {
                _bChannelRestored = false;
                return;
            }
            _SaveForBackground_LeftPanelMode = _StartupAppWindow.IUIMainApi_GetMenuMode();
            _SaveForBackground_VideoPanelMode = _StartupAppWindow.IUIMainApi_VideoPanel_GetMode();
        }

        /// <summary>
        /// After an external player, the channel list is shown unless a menu panel is open, and the
        /// way becomes SetChannel whatever was asked. A menu request also turns into SetChannel
        /// when a menu other than TvSources is already open.
        /// </summary>
        public void OnAppResume(EStartupWay startupWay, AppWindow StartupAppWindow)
        {
            _StartupAppWindow = StartupAppWindow;
            if (_bBeforeExternalPlayerProcessed)
            {
                if (_bInitedButWaitSomeExternalActivity && !IsDisableNeedSetChannelOnResume())
                {
                    StartupAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.ChannelList_TvRadio);
                }
                startupWay = EStartupWay.SetChannel;
            }
            _bBeforeExternalPlayerProcessed = false;

            if (startupWay == EStartupWay.SetOneOfMenus && IsDisableNeedSetChannelOnResume())
            {
                startupWay = EStartupWay.SetChannel;
            }

            switch (startupWay)
            {
                case EStartupWay.SetChannel:
                    RestoreLastChannelOrSetMainMenu();
                    break;
                case EStartupWay.SetOneOfMenus:
                    SetStartupMenu();
                    break;
                case EStartupWay.None:
                    break;
            }
            _bInitedButWaitSomeExternalActivity = true;
        }

        /// <summary>
        /// Makes the next OnAppResume restore a channel.
        /// </summary>
        public void BeforeExternalPlayer()
        {
            _bBeforeExternalPlayerProcessed = true;
        }
        /// <summary>
        /// Also clears _bChannelRestored, so the next restore runs in full instead of only
        /// reapplying panels.
        /// </summary>
        public void OnExternalPlayerActivityResult()
        {
            PlaybackEnginesManager.OnExternalPlayerActivityResult();
            _bBackAfterExternalPlayer = true;
            _bChannelRestored = false;
        }

        /// <summary>
        /// On a repeat call with a background channel alive, only the saved panel modes are
        /// reapplied, and only when the video panel differs. Otherwise it loads the remote-control
        /// position, restores channel-list state and sets the last channel unless the profile has
        /// its own first panel. Exceptions are logged and the restored flag is set anyway, so a
        /// failed restore is not retried.
        /// </summary>
        private void RestoreLastChannelOrSetMainMenu()
        {
            Console.WriteLine("RestoreLastChannelOrSetMainMenu");
            if (_bChannelRestored)
            {
                if (_bChannelInBackgroundIsStillAlive)
                {
                    if (_StartupAppWindow.IUIMainApi_VideoPanel_GetMode() != _SaveForBackground_VideoPanelMode)
                    {
                        _StartupAppWindow.IUIMainApi_SwitchMode(_SaveForBackground_LeftPanelMode, _SaveForBackground_VideoPanelMode);
                    }
                }
                else
                {
                    UILog.Log("Second try to restore channel.");
                }
            }
            else
            {
                try
                {
                    RemoteControlPosition.Load();
                    if (Options.SetLastChannelOnStartMode == Options.ESetLastChannelMode.SetFirstChannelInList)
                    {
                        RemoteControlPosition.SetFirstChannelInList();
                    }

                    _StartupAppWindow.ChannelListState.RestoreState3();

                    var mode = ELeftSideMode.Menu;
                    if (! Cpc.Current.IsCustomFirstPanelAfterStart(ref mode))
                    {
                        TrySetLastChannel(ETrySetLastChannelMode.FromAppStart);
                    }
                }
                catch (Exception e)
                {
                    UILog.Log("Error! RestoreState crash:" + e.ToString());
                }
                _bChannelRestored = true;
            }
        }
        public enum ETrySetLastChannelMode
        {
            FromAppStart,
            AfterOptionsChanges
        }

        /// <summary>
        /// Sets the last channel when no registration is pending and either options just changed or
        /// the start mode is neither RemoteControlPosition nor ChannelList. It also does so when
        /// this is not a fresh start, or after an external player. For example, a fresh start in
        /// ChannelList mode, with no option change and no player return, sets no channel and falls
        /// through to the startup menu.
        /// </summary>
        public void TrySetLastChannel(ETrySetLastChannelMode mode)
        {
            bool bNeedStartUp = true;

            bool bNotUseRestoredChannel = ((Options.SetLastChannelOnStartMode != Options.ESetLastChannelMode.RemoteControlPosition) &&
                (Options.SetLastChannelOnStartMode != Options.ESetLastChannelMode.ChannelList));
            if ((!Options.g_NeedRegistrationAfterStart
                && ((mode == ETrySetLastChannelMode.AfterOptionsChanges) | bNotUseRestoredChannel)) ||
                ((!_bIsFirstStartWithoutOldState) || _bBackAfterExternalPlayer))
            {
                // A crash recorded on the last channel skips setting it, leaving the startup menu
                // to appear.
                var bl = Main.CrashChannelProtection.IsNoCrashOnLastChannel();

                if (bl)
                {
                    bool randomChannelSelected;
                    var n = RemoteControlPosition.GetNode(out randomChannelSelected);
                    if (n != null)
                    {
                        var scp = new SetChannelParams(n, true);
                        scp.Condition = SetChannelParams.ECondition.FirstSetChannel;
                        // A failed set keeps bNeedStartUp true, so the startup menu appears unless
                        // a resume has already completed.
                        bNeedStartUp = !Main.SetCurrentChannel(scp).IsGood;

                        _StartupAppWindow.ChannelListState.SetAllChannelsMode(randomChannelSelected);
                    }
                }
                else
                {
                    UILog.Log("Skip setchannel. Crash in last time.");
                }
            }

            if (bNeedStartUp)
            {
                if (!_bInitedButWaitSomeExternalActivity)
                {
                    SetStartupMenu();
                }
            }

            // The external-player flag is consumed here whichever branch ran.
            _bBackAfterExternalPlayer = false;
        }

        /// <summary>
        /// True when a left menu other than TvSources is open; a Video2 or radio right panel counts
        /// as no menu, so an open menu beside Video2 gives false. A missing window or any exception
        /// also gives false.
        /// </summary>
        public bool IsDisableNeedSetChannelOnResume()
        {
            var ml = ELeftSideMode.None;
            try
            {
                if (_StartupAppWindow != null)
                {
                    ml = _StartupAppWindow.IUIMainApi_GetMenuMode();
                    var vm = _StartupAppWindow.IUIMainApi_VideoPanel_GetMode();
                    var mm = ELeftSideMode.None;
                    if (vm == ERightSideMode.Video2 || vm == ERightSideMode.RadioOnRight || vm == ERightSideMode.RadioOnTop2)
                    {
                        ml = mm;
                    }
                }
            }
            catch
            {
            }
            return ml != ELeftSideMode.None && ml != ELeftSideMode.TvSources;
        }

        /// <summary>
        /// Does nothing without a left side manager or while TV sources are shown. Starting from
        /// the root history item, it chooses the channel list, which then gets focus on its first
        /// item, or the main menu over a VOD dialog, and switches to that item's modes. A pending
        /// registration keeps the root modes and posts the upgrade prompt to the UI thread after
        /// one second.
        /// </summary>
        void SetStartupMenu()
        {
            if (_StartupAppWindow.LeftSideManager == null)
            {
                return;
            }
            var lsm = _StartupAppWindow.LeftSideManager.LeftSideMode;
            if (_StartupAppWindow.LeftSideManager != null && _StartupAppWindow.LeftSideManager.LeftSideMode == ELeftSideMode.TvSources)
            {
                return;
            }

            var startMenu = AppWindows.MenuHistory.Item.Root(_StartupAppWindow);

            if (_StartupAppWindow.RightSideManager != null && (startMenu.RightSideMode == ERightSideMode.NoChange && _StartupAppWindow.RightSideManager.RightSideMode == ERightSideMode.NoneNone))
            {
                startMenu.RightSideMode = ERightSideMode.NoneExt2;
            }

            if (Options.g_NeedRegistrationAfterStart)
            {
                _ = Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(1000);
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(TALSALIA.PlatformDepended.AppBilling.RaiseUpgrateToPro);
                });
            }
            else if (Options.SetLastChannelOnStartMode == Options.ESetLastChannelMode.ChannelList || AppWindows.MenuHistory.Item.IsChannelListPossibleAfterStartup())
            {
                startMenu.MenuPanelMode = ELeftSideMode.ChannelList_TvRadio;
                startMenu.RightSideMode = ERightSideMode.NoChange;
            }
            else if (_StartupAppWindow.LeftSideManager != null && _StartupAppWindow.LeftSideManager.MoviesMode.bIsVODDialog)
            {
                startMenu.MenuPanelMode = ELeftSideMode.Menu;
                startMenu.RightSideMode = ERightSideMode.NoChange;
                startMenu.DlgPanelInitParams = new DlgPanelInitParams() {MenuMode = EMenuMode.MainMenu};
            }
            
            _StartupAppWindow.IUIMainApi_SwitchMode(startMenu.MenuPanelMode, startMenu.RightSideMode, startMenu.DlgPanelInitParams);

            if (startMenu.MenuPanelMode == ELeftSideMode.ChannelList_TvRadio)
            {
                _StartupAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.FocusToFirstItem);
            }
        }
    }
}
