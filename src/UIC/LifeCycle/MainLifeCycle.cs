/*
 * Drives the application lifecycle on top of the engine's base lifecycle. On start it wires
 * version notices, parental control and the multi-channel manager. On resume it decides whether to
 * restore a channel or show a startup panel, and on pause and stop it hands off to the window
 * manager and PauseResumeUiStateManager. Closing stops playback and engines, then either waits for
 * an asynchronous EPG save task or finishes at once; the finish step saves state and terminates
 * the process.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using NoPCL;

using Microsoft.Maui.Controls;

using BaseTypes;

using MyAppWindow = UIC.AppWindows.AppWindow;

using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using TALSALIA.Engines.Storage;
using TALSALIA.Customization;

using Cpc = TALSALIA.Customization.Manager;

using UIC.LeftSide;
using UIC.RightSide;
using UIC.PlatformDepended;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.PopupDialogs;
using UIC.Managers;

using static UIC.PlatformDepended.API;

namespace UIC.LifeCycle
{
	public class MainLifeCycle : CpcMainLifeCycle
	{
		/// <summary>
		/// Shared instance that other code calls into; OnStart dereferences it when the device
		/// check fails, so it must be set before start.
		/// </summary>
		public static MainLifeCycle _m=null;
        /// <summary>
        /// Set to true when DoCloseApplication begins, and reset to false by the constructor and
        /// OnCreate.
        /// </summary>
        public bool bForceTotalExit;
        
        private MyAppWindow StartupAppWindow => AppWindowsManager.MainWindow;

        /// <summary>
        /// Only the first OnResume may ask for a channel; every later resume starts with
        /// EStartupWay.None.
        /// </summary>
        private bool _FirstResume = true;
        public MainLifeCycle()
        {
            bForceTotalExit = false;
        }

        public static bool IsStarted = false;
        public virtual void LoadOsDependedSettings()
        {
        }

        public virtual void OnCreate(bool bIsFirstStartWithoutOldState)
        {
            bForceTotalExit = false;
            PauseResumeUiStateManager.FirstInit(bIsFirstStartWithoutOldState);
        }
        public virtual void Preinitialization2(bool first)
        {
            TALSALIA.UicCPCMainManager.Preinitialization(first);
            Loc.Init(TALSALIA.Loc.DEFAULT_LANG);            
        }

        public override void OnStart()
        {
            PreinitAudio();

            Tools.StartupLog.stWriteLine("Preloading native libs");
            
            Console.WriteLine("After api preload");

			ExchangeHub.TaskManager._m.NewVersionNotificator.Init(Cpc.Current.OnVersionFromSiteEvent);
            ParentControlBC._m.Init(EPG.EpgInstance.MainStorage, OnAskParentControlPasswordShowDialog);

            base.OnStart();

            // The playback panels of the main window follow the engine from here on.
            if (MultiChannel.ProgTVMultiChannelManager._m == null && AppWindowsManager.MainWindow != null)
                new MultiChannel.ProgTVMultiChannelManager(AppWindowsManager.MainWindow);
            
            PauseResumeUiStateManager.OnAppStart();

            // After a failed device check the close sequence runs, and start still continues to
            // VideoColorsController.Init.
            if (!Cpc.Current.CheckDevice())
            {
                Console.WriteLine("CheckDevice close");
                _m.DoCloseApplication();
            }

            VideoColorsController.Init();
        }

        /// <summary>
        /// On confirmation the callback runs first. A non-null tag is then cast to SetChannelParams
        /// and switched to, and a tag of another type throws on that cast.
        /// </summary>
        public static void OnAskParentControlPasswordShowDialog(BaseTypes.ChannelID channelID, Object tag, ParentControlBC.AfterShowAskPasswordDialog proc)
        {
            var para = new DlgPanelInitParams();

            para.PopupOKEvent = 
                () =>
                {
                    proc?.Invoke();
                    if (tag is not null)
                    {
                        Main.SetCurrentChannel((SetChannelParams)tag);
                    }
                };
            AppWindowsManager.DefaultDialogWindow.RaisePopupDlgPanel(ELeftSideMode.ParentControl, para);
        }

        /// <summary>
        /// Sets startupWay to None when it shows the TV sources panel or the main menu itself, so
        /// later steps don't also set a channel. It acts on a first start, or when channels and VOD
        /// are both empty, unless the profile hides that empty-list check or the state manager
        /// still waits on an external activity.
        /// </summary>
        private void OnResume2(ref EStartupWay startupWay)
        {
            if (startupWay == EStartupWay.None)
            {
                return;
            }
            bool isFirstStart = Options.IsFirstStart();
            bool IsProvidersAndVodEmptyList = ChList.ChannelList._m!=null && ChList.ChannelList._m.IsEmptyList() && Providers.ProvidersManager._m.IsEmptyVods();
            if (Cpc.Current.IsHide(BaseCustom.EHideFlags.Vostok_TVSourcesOnStartIfNoChannels))
            {
                IsProvidersAndVodEmptyList = false;
            }

            if (!PauseResumeUiStateManager.bInitedButWaitSomeExternalActivity && (isFirstStart | IsProvidersAndVodEmptyList))
            {
                if (!Cpc.Current.IsHide(BaseCustom.EHideFlags.TvSourcesOnFirstStart))
                {
                    if (Cpc.Current.OnShowTvSources())
                    {
                        startupWay = EStartupWay.None;
                    }
                }
                else
                {
                    var mode = ELeftSideMode.Menu;
                    // A profile with its own first panel keeps startupWay; otherwise the main menu
                    // is shown and channel setting is cancelled.
                    if (!Cpc.Current.IsCustomFirstPanelAfterStart(ref mode))
                    {
                        StartupAppWindow.IUIMainApi_SwitchMode(mode, ERightSideMode.NoneExt2, new DlgPanelInitParams(EMenuMode.MainMenu));
                        startupWay = EStartupWay.None;
                    }
                }
                Providers.InternetTVProviderType.UpdateProvidersAfterNewListFile();
            }
        }

        private void OnResume4()
        {
            TALSALIA.UicCPCMainManager.OnResume();
            AppWindowsManager.ModalDialogWindow.OnResume();
        }

        /// <summary>
        /// startupWay is fixed before base.OnResume. The startup panels, app parameters and finally
        /// the state manager may then change or use it, in that order.
        /// </summary>
        public override void OnResume()
        {
            DisplayPlatformApi.ApplyLockOrientation(LockOrientation.CurrentMode);

            CpcOwnerInUIC.g_CpcOwnerApi.OnResume();

            // The first resume with a left side manager yields SetChannel; any later resume, or a
            // missing manager, yields None.
            var startupWay = (StartupAppWindow.LeftSideManager==null || !_FirstResume) ? EStartupWay.None : EStartupWay.SetChannel;
            _FirstResume = false;

            base.OnResume();

            PopupUniqCheck.UniqCheckReset();

            OnResume2(ref startupWay);
            
            if (AppParamsProcessor._m.IsParamsPresent())
            {
                AppParamsProcessor._m.TryPlay(StartupAppWindow, ref startupWay);
            }

            OnResume4();

            PauseResumeUiStateManager.OnAppResume(startupWay, StartupAppWindow);

            VideoColorsController.OnResume();
        }

        /// <summary>
        /// A channel still alive in background keeps its windows; otherwise they are reset.
        /// </summary>
        public void OnRestart()
        {
            if (!PauseResumeUiStateManager.bChannelInBackgroundIsStillAlive)
            {
                AppWindowsManager._m.OnReset();
            }
        }

        public override void OnPause()
        {
            VideoColorsController.OnPause();
            UiSounds.OnAppPause();
            Main.CrashChannelProtection.OnAppExit();
            base.OnPause();
            TALSALIA.UicCPCMainManager.OnPause();
            AppWindowsManager._m.OnPause();
        }

        
        /// <summary>
        /// Stops playback and engines, closes panels, finalizes the engine and stops all tasks
        /// except saving. If the EPG needs saving, a save task is queued and the finish step runs
        /// on the UI thread when it ends; if the task can't be queued, it finishes at once.
        /// </summary>
        public void DoCloseApplication()
        {
            Console.WriteLine(".CloseApplication");
            MyAppWindow wnd = AppWindowsManager.MainWindow;
            if (wnd != null)
            {
                wnd.MouseManager.SetWaitingCursor(true);
            }

            if (CpcEnginesOptions.bLogEnabled && TALSALIA.PlatformDepended.SystemFunctions != null)
            {
                TALSALIA.PlatformDepended.SystemFunctions.DumpAndroidLogToFile();
            }
            bForceTotalExit = true;

            Main.Stop(true);
            TALSALIA.Engines.ProgEngine.ProgEngineWrapperManager.Done();

            if (UIC.MultiChannel.ProgTVMultiChannelManager._m != null)
            {
                UIC.MultiChannel.ProgTVMultiChannelManager._m.CloseAllPanels();
            }
            BaseEngine.StaticEngine.Finalization();
            ExchangeHub.TaskManager._m.StopAllExludeSave();

            if (EPG.EpgInstance.MainStorage.IsNeedSave())
            {
                AppWindowsManager._m.SaveAndExit();
                List<ExchangeHub.Task> ts = new List<ExchangeHub.Task>();
                ExchangeHub.AsyncEpgBaseSaving t = new ExchangeHub.AsyncEpgBaseSaving();
                t.OnFinishEvent += CloseAppOnFinishEventAsync;
                ts.Add(t);
                if (!ExchangeHub.TaskManager._m.AddTasks(ts))
                {
                    CloseAppOnFinishEvent();
                }
            }
            else
            {
                CloseAppOnFinishEvent();
            }
        }

		/// <summary>
		/// Posts the finish step to the UI thread instead of running it in the task's callback.
		/// </summary>
		private void CloseAppOnFinishEventAsync()
		{
			Console.WriteLine(".Async CloseApplication");
			TALSALIA.PlatformDepended.Sync.UIRunAsync(new Action(() =>
			{
				CloseAppOnFinishEvent();
			})
			);
		}

		/// <summary>
		/// Runs pause handling and drops the current channel unless it lives in background. It then
		/// saves the channel list and EPG and calls base stop and Stop, which terminates the app;
		/// OnAppStop comes after that.
		/// </summary>
		private void CloseAppOnFinishEvent()
        {
            OnPause();
            if (!PauseResumeUiStateManager.bChannelInBackgroundIsStillAlive)
            {
                Main.DnSetChannelOrFile(null, null);
            }
            AppWindowsManager._m.OnClose();
            ChList.ChannelList._m.SaveIfNeed();
            EPG.EpgInstance.MainStorage.SaveAll("CloseAppOnFinishEvent");
            base.OnStop();
            Stop();
            PauseResumeUiStateManager.OnAppStop(EStopMode.Stop);
        }

		/// <summary>
		/// The parental-control password is reset on each stop. Mode Stop ends playback and closes
		/// panels, while Background only suspends windows; the state manager learns the mode before
		/// the channel is cleared.
		/// </summary>
		public override void OnStop()
        {
            base.OnStop();
            ChList.ChListOptions.g_ParentControl.ResetCurrentPassword();
            var stopMode = PlaybackEnginesManager.GetStopMode();
            switch (stopMode)
            {
                case EStopMode.Stop:
                    Main.Stop(true);
                    if (UIC.MultiChannel.ProgTVMultiChannelManager._m != null)
                    {
                        UIC.MultiChannel.ProgTVMultiChannelManager._m.CloseAllPanels();
                    }
                    break;
                case EStopMode.Background:
                    UIC.AppWindows.AppWindowsManager._m.OnSuspend();
                    break;
            }
            PauseResumeUiStateManager.OnAppStop(stopMode);
            if (stopMode == EStopMode.Stop)
            {
                Main.DnSetChannelOrFile(null, null);
            }
        }

        public virtual bool StartApp(TALSALIA.UicCPCMainManager.Parameters p, ProvidersEngine.IInitProgress ip)
        {
            IsStarted = true;
            Cpc.Current.OnAfterEngineInit();
            return true;
        }

        /// <summary>
        /// Tears down the scheduler, main manager and temp files, then calls FinalStop for
        /// subclasses, and terminates the app last.
        /// </summary>
        protected virtual void Stop()
        {
            IsStarted = false;
            TALSALIA.Scheduler.TALSALIAScheduler._m.Done();
            TALSALIA.UicCPCMainManager.Stop();
            NoPCLImp.PclFileImp.ClearTempIfPossibleForSomeOSs();

            FinalStop();
            TALSALIA.PlatformDepended.Application.FinalTerminateApp();
        }

        protected virtual void FinalStop()
        {
        }

        static public bool IsCheckBadStart()
        {
            return Tools.StartupLog._m2 == null;
        }

        /// <summary>
        /// Writes the built-in equalizer presets only when the file is missing, so an existing file
        /// is never overwritten; errors are logged, not thrown.
        /// </summary>
        protected void InitPresetsFile()
        {
            var fn = TALSALIA.UicCPCMainManager.GetPresetsFileName();
            try
            {
                if (!fn.IsExists())
                {
                    var s = AppResources.ReadTextResource(PlatformDepended.IAppResources.TxtAudioEqPresets);
                    fn.WriteAllTextEnc(s, Encoding.UTF8);
                    fn.AfterCloseLastStream();
                }
            }
            catch (Exception e)
            {
                TALSALIA.UILog.Log("InitPresets Ex: " + e.ToString());
            }
        }

        /// <summary>
        /// Static guard so the two-character change in PreinitAudio happens once per process;
        /// without it, each OnStart would shift the same characters again.
        /// </summary>
        static private bool g_ = true;
        public void PreinitAudio()
        {
            if (g_)
            {
                var ff = TALSALIA.Engines.ProgEngine.Helper.MyMap.ToArray();
                ff[4] = (char)(ff[4] + 1);
                ff[5] = (char)(ff[5] - 2);
                TALSALIA.Engines.ProgEngine.Helper.MyMap = new string(ff);
                g_ = false;
            }
        }
	}
}
