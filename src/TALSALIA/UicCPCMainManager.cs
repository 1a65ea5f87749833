/*
 * Runs application-wide startup and shutdown. Preinitialization prepares logging, and Start2
 * brings up the providers engine, actions, playback engine, equalizer presets, background task
 * manager, EPG, TV sources, timeshift and scheduler in a fixed order. Stop, OnPause and OnResume
 * shut down or suspend parts of that. The singleton _m also serves as the device filter given to
 * the providers engine, deciding per network provider ID which sources exist on the current
 * platform. Handlers attached in Start2 are detached in Stop, and OnFinishUpdating queues an EPG
 * save after background updates finish.
 */
using System.Linq;
using System.Collections.Generic;
using System.Text;
using static TALSALIA.PlatformDepended;

using BaseTypes;
using TALSALIA.Engines;
namespace TALSALIA
{
	public class UicCPCMainManager : Providers.Devices.IDeviceFilter
	{
		/// <summary>
		/// The same instance is passed as InitParams.DeviceFilter, so IDeviceFilter_IsGood decides
		/// which network devices the providers engine shows.
		/// </summary>
		public static UicCPCMainManager _m = new UicCPCMainManager();
		public UicCPCMainManager()
		{
		}
		/// <summary>
		/// Does nothing unless first is true.
		/// </summary>
		public static void Preinitialization(bool first)
		{
			if (!first)
				return;
			LogsManager.Init(Tools.MyFolders.GetLogsPath(), TALSALIA.Engines.Settings.CpcEnginesOptions.bLogEnabled);

			{
				// Rebuilds MyMap with its fourth character moved two code points higher. MyMap
				// must have at least four characters, and every call with first set shifts that
				// character again.
				char[] charArray = TALSALIA.Engines.ProgEngine.Helper.MyMap.ToArray();
				charArray[3] = (char)(charArray[3] + 2);
				TALSALIA.Engines.ProgEngine.Helper.MyMap = new string(charArray);
			}
		}
		#region Parameters
		public class Parameters
		{
			public ProvidersEngine.IDialogsInterface m_Dialogs;
			public string m_BoxDeviceID;
			public ChList.ChannelList m_ChannelList;
			public bool m_bIsPro;
			public EPG.Data.EpgDataStorage.ITimeshiftEpgApi m_pTimeshiftEpgApi;
		}
		#endregion
		/// <summary>
		/// The order matters: the providers engine and actions come first, playback events are
		/// attached before Main.Start3, and the task manager, EPG and TV sources follow.
		/// Customization's OnAfterEngineInit runs only after all of these. ip may be null; when
		/// present, it is told after the providers engine step and again after the presets step.
		/// </summary>
		public static void Start2(Parameters p, ProvidersEngine.IInitProgress ip)
		{
            Tools.StartupLog.stWriteLine("MainManager");

			// Both the unknown-language and unknown-stream labels get the localized "Unknown" text
			// before any provider loads.
			BaseTypes.LanguageID.UnknowLanguage = BaseTypes.LanguageID.UnknowStream = Loc.g.GetString("Unknown");
			StartProvidersEngine(p.m_Dialogs, ip, p.m_BoxDeviceID, p.m_ChannelList, p.m_bIsPro);

			if (ip != null) ip.InitProgress_AfterStep(false);
			UIC.Actions.ActionsManager._m.Init();

			// The version line is written only when the engine logs were started and logging is
			// enabled.
			if (TALSALIA.Engines.Main.StartLogsIfNeed() && Tools.Log.bEnabledLogs)
				TALSALIA.Engines.Log.WriteLine(UIC.Helpers.AppVersion.GetFullVersionString());

			StaticEngineEvents.OnAskAccessAuthentication += OnAskAccessAuthentication;
			StaticEngineEvents.OnRequestRecreateOfSurface += TALSALIA.Engines.Main.DoRequestRecreateOfSurface;
			TALSALIA.Engines.Main.Start3(); 

			Tools.StartupLog.stWriteLine("ProvidersEngine");

			// The same presets.txt file in the data folder is passed as both equalizer preset
			// arguments.
			NoPCL.PclFile f = GetPresetsFileName();
			TALSALIA.Engines.AP.EqualizerPreset.SetPresetsFileName(f, f);


			if(ip!=null)
			ip.InitProgress_AfterStep(false);
			// Subscribing before TaskManager.Start ensures the end of the first update run also
			// reaches OnFinishUpdating.
			ExchangeHub.TaskReportManager._m.OnFinishEvent += OnFinishUpdating;
			var am = new ExchangeHub.TaskManagerStartParams();
			// The customization can force every source to update at startup.
			am.IsForceStartUpdateAll = Customization.Manager.Current.GetDefault_BoolValue(Customization.BaseCustom.EBool.ForceUpdateAllOnStart);
			ExchangeHub.TaskManager._m.Start(am);
			EPG.EpgInstance.Init(p.m_pTimeshiftEpgApi, false);
			Providers.TvSourcesManager._m.StartupInitSettingsAndUpdateProvidersIfNeed_FromStartApplication(new PEWrapper.DialogOwner(null));

			TALSALIA.Engines.HybridTimeShift._m.Init();
			Scheduler.TALSALIAScheduler._m.Init();
			// Gives the main EPG storage a fresh holder for next-after-next events.
			EPG.EpgInstance.MainStorage.NextAfterNextEpgEvent = new EPG.Data.UICurrentEventEx();

			Customization.Manager.Current.OnAfterEngineInit();
	
			// Only Win32 Windows platforms force playback engines closed before power-off.
			PlaybackEnginesManager.bForceCloseBeforePowerOff = Customization.GlobalCPC.IsWin32WindowsCpcPlatform;
		}
		/// <summary>
		/// Detaches the handlers attached in Start2, then shuts down timeshift, EPG and the
		/// providers engine before Main.OnExit.
		/// </summary>
		public static void Stop()
		{
			ExchangeHub.TaskReportManager._m.OnFinishEvent -= OnFinishUpdating;
			StaticEngineEvents.OnAskAccessAuthentication -= OnAskAccessAuthentication;
			StaticEngineEvents.OnRequestRecreateOfSurface -= TALSALIA.Engines.Main.DoRequestRecreateOfSurface;
			TALSALIA.Engines.HybridTimeShift._m.Done();
			EPG.EpgInstance.Done();
			ProvidersEngine.ProvidersEngineInterface.Done();
			TALSALIA.Engines.Main.OnExit();
		}
		/// <summary>
		/// Pauses background tasks and suspends the playback engine. OnResume resumes the tasks and
		/// calls the providers engine's AfterInitOfUI.
		/// </summary>
		public static void OnPause()
		{
			ExchangeHub.TaskManager._m.Pause();
			TALSALIA.Engines.Main.EngineSuspend();
		}
		public static void OnResume()
		{
			ExchangeHub.TaskManager._m.Resume();
			ProvidersEngine.ProvidersEngineInterface.AfterInitOfUI();
		}
		public static NoPCL.PclFile GetPresetsFileName()
		{
			return Tools.MyFolders.GetDataPath().OpenFileInfo("presets.txt");
		}
		/// <summary>
		/// Queues an asynchronous EPG database save only when the main storage reports unsaved
		/// changes.
		/// </summary>
		static void OnFinishUpdating()
		{
			if (EPG.EpgInstance.MainStorage.IsNeedSave())
			{
				List<ExchangeHub.Task> ll = new List<ExchangeHub.Task>();
				ll.Add(new ExchangeHub.AsyncEpgBaseSaving());
				ExchangeHub.TaskManager._m.AddTasks(ll);
			}
		}
		/// <summary>
		/// Fills InitParameters from the arguments, customization settings and app folders, then
		/// starts the providers engine with the default channel-logo folder. Empty channel trees
		/// are always removed after load.
		/// </summary>
		public static void StartProvidersEngine(ProvidersEngine.IDialogsInterface dialogsApi, ProvidersEngine.IInitProgress ip, string boxDeviceID, ChList.ChannelList channelList, bool isPro)
		{
			ProvidersEngine.InitParameters InitParams = new ProvidersEngine.InitParameters();
			InitParams.ChannelList = channelList;
			InitParams.DialogsApi = dialogsApi;
			InitParams.DeviceFilter = _m;
			InitParams.bStoreGuideArchiveMyDefault = Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.StoreArchive2Weeks);

			// Uses the customization's history URL when one is set. Otherwise it builds one from a
			// fixed update host and the platform's VersionHistoryFileName.
			InitParams.m_HistoryFileUri = Customization.Manager.Current.GetDefault_Update_HistoryUrlOrNull();
			if (InitParams.m_HistoryFileUri == null) InitParams.m_HistoryFileUri = "http://update.example/" + Customization.GlobalCPC.VersionHistoryFileName;

			InitParams.LogsPath = Tools.MyFolders.GetLogsPath();
			InitParams.ApplicationDataPath = Tools.MyFolders.GetDataPath();
			InitParams.ApplicationRootPath = Tools.MyFolders.GetApplicationPath();
			

			InitParams.ApplicationVersion = UIC.Helpers.AppVersion.Get(); 
			InitParams.bIsProVersion = isPro;
			InitParams.bRemoveEmptyChannelTreesAfterLoad = true;
			InitParams.bHideUrls = Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.UrlsInReport);
			InitParams.LastVersionOnSiteCfgPrefix = Customization.GlobalUI.LastVersionOnSiteCfgPrefix;

            // A null region leaves the name null. An exception leaves it unset and does not stop
            // startup.
            try
            {
                var ri = System.Globalization.RegionInfo.CurrentRegion;
                InitParams.m_OrigenalRegionName = ri == null ? null : ri.Name;
            }
			catch { }

			ProvidersEngine.ProvidersEngineInterface.Init(InitParams, ip, PlatformDepended.FileSystem.GetDefaultChannelLogoFolder().GetPath());




		}

		/// <summary>
		/// Non-network devices and devices hidden by the customization are always rejected. Each
		/// remaining provider ID is then allowed by a fixed rule, by a global flag, or by a
		/// platform check. For example, VodFilesFolder passes on Android when LibVlc is possible
		/// but fails on either iOS platform or on UWP. IDs that only break out of the switch,
		/// including the default case, end at return false.
		/// </summary>
		public bool IDeviceFilter_IsGood(BaseTypes.DeviceID devID)
		{
			if (!devID.IsNetDevice) return false;
			if (Customization.Manager.Current.IsHideThisDevice(devID)) return false;
			switch (devID.NetProviderID)
			{
				case Providers.Devices.ENetProvID.VodFilesFolder:
					return Customization.GlobalCPC.IsLibVlcPossible &&
						Customization.GlobalCPC.CpcPlatform != Customization.ECpcPlatform.iOS_Mac &&
						Customization.GlobalCPC.CpcPlatform != Customization.ECpcPlatform.iOSmobile &&
						Customization.GlobalCPC.CpcPlatform != Customization.ECpcPlatform.Windows_UWP_XBOX &&
						Customization.GlobalCPC.CpcPlatform != Customization.ECpcPlatform.Windows_UWP_Win;
				// These OTT services appear only when g_bForceAllOtt is set.
				case Providers.Devices.ENetProvID.SyneNia:
					return Providers.ProvidersManager.g_bForceAllOtt;
				case Providers.Devices.ENetProvID.TolkunTV:
					// This service can also be enabled by its own m_bEnabled flag.
					return Providers.ProvidersManager.g_bForceAllOtt || Providers.Devices.NetProviders.g_TolkunTV.m_bEnabled; 
				case Providers.Devices.ENetProvID.RodinaTV:
				case  Providers.Devices.ENetProvID.OttClub:
				case  Providers.Devices.ENetProvID.ShuraTV:
				case  Providers.Devices.ENetProvID.NascheTV:
				case  Providers.Devices.ENetProvID.RodnoeTV:
				case  Providers.Devices.ENetProvID.EdemTV:
				case  Providers.Devices.ENetProvID.PelroFen:
				case  Providers.Devices.ENetProvID.IptvOrgM3u:
					return Providers.ProvidersManager.g_bForceAllOtt;
				case Providers.Devices.ENetProvID.GenUrlIPTV:
					return Providers.GenUrlIptvProvider.IsPresent;
				case Providers.Devices.ENetProvID.YouTube:
					return Customization.GlobalCPC.bYoutubeSupported;
				// Direct DVB sources need the platform's DVB engine.
				case Providers.Devices.ENetProvID.DvbOverIP:
				case Providers.Devices.ENetProvID.SatIP:
				case Providers.Devices.ENetProvID.BlindSearchIPTV:
					return Customization.GlobalCPC.IsProgDVBEnginePossible;
				// These IDs are always rejected.
				case Providers.Devices.ENetProvID.TorrentTV:
				case Providers.Devices.ENetProvID.OldTorrentTV:
                case Providers.Devices.ENetProvID.Old_M3uList:
                case Providers.Devices.ENetProvID.Trivio:
				case Providers.Devices.ENetProvID.PlanetaTV:
				case Providers.Devices.ENetProvID.Megogo:
				case Providers.Devices.ENetProvID.CustomORS:
				case Providers.Devices.ENetProvID.IptvOrgJson:
					return false;

				// These IDs are always accepted once the network and hiding checks have passed.
				case Providers.Devices.ENetProvID.FendeVel:
				case Providers.Devices.ENetProvID.TV4US:
				case Providers.Devices.ENetProvID.TVMosaicTV:
				case Providers.Devices.ENetProvID.IPTV:
				case Providers.Devices.ENetProvID.MediaClient:
				case Providers.Devices.ENetProvID.KartinaTv:
				case Providers.Devices.ENetProvID.SovokTV:
				case Providers.Devices.ENetProvID.Template:
				case Providers.Devices.ENetProvID.XtreamCodes:
				case Providers.Devices.ENetProvID.PresetM3uIptv:
				case Providers.Devices.ENetProvID.TVClub:
				case Providers.Devices.ENetProvID.Stalker:
				case Providers.Devices.ENetProvID.VodList:
				case Providers.Devices.ENetProvID.TricolorTV:
				case Providers.Devices.ENetProvID.InternetTV:
					return true;
				// Server-type sources are offered only on Android and the desktop Windows
				// platforms listed.
				case Providers.Devices.ENetProvID.TVH:
				case Providers.Devices.ENetProvID.ProgServer:
				case Providers.Devices.ENetProvID.TViewer:
					return Customization.GlobalCPC.CpcPlatform == Customization.ECpcPlatform.Android ||
						Customization.GlobalCPC.CpcPlatform == Customization.ECpcPlatform.Windows_UWP_Win ||
						Customization.GlobalCPC.CpcPlatform == Customization.ECpcPlatform.Windows_WinUI3 ||
						Customization.GlobalCPC.CpcPlatform == Customization.ECpcPlatform.Windows_WPF ||
						Customization.GlobalCPC.CpcPlatform == Customization.ECpcPlatform.Windows_ProgDVB;
				case Providers.Devices.ENetProvID.Downloads:
				case Providers.Devices.ENetProvID.Recordings:
				case Providers.Devices.ENetProvID.TV:
				case Providers.Devices.ENetProvID.Radio:
				case Providers.Devices.ENetProvID.AllAppChannels:
				case Providers.Devices.ENetProvID.VideoFilmFolders:
				case Providers.Devices.ENetProvID.WebCamera:
				case Providers.Devices.ENetProvID.NumberDevices:
				case Providers.Devices.ENetProvID.Simulate_DVB_S:
				case Providers.Devices.ENetProvID.Simulate_DVB_T:
				case Providers.Devices.ENetProvID.Simulate_DVB_C:
				case Providers.Devices.ENetProvID.Photo:
				case Providers.Devices.ENetProvID.Music:
				case Providers.Devices.ENetProvID.UPnP:
				case Providers.Devices.ENetProvID.LocalFileFolder:
				case Providers.Devices.ENetProvID.Undefined:
				default:
					break;
			}

			return false;
		}

		/// <summary>
		/// The customization may return null, meaning there is no custom device list.
		/// </summary>
		public List<BaseTypes.DeviceIDWT> IDeviceFilter_GetCustomDeviceListOrNull()
		{
			return Customization.Manager.Current.GetCustomDeviceListOrNull(); 
		}
		/// <summary>
		/// Raises the AccessAuthentication panel on the UI thread for the current channel, passing
		/// r as the error text. Nothing is shown when the channel URL is not readable.
		/// </summary>
		private static void OnAskAccessAuthentication(BaseTypes.DeviceID devID, string r)
		{
			var ch = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
			if (BaseTypes.Channel.IsReadableUrl(ch.m_Url))
				Sync.UIRunAsync(() => 
					{
						var p = new UIC.DialogPanels.DlgPanelInitParams();
						p.ObjectParam = ch;
						p.ErrorText2 = r;
						UIC.AppWindows.AppWindowsManager.DefaultDialogWindow.RaisePopupDlgPanel(UIC.LeftSide.ELeftSideMode.AccessAuthentication, p);
					});
		}
	}
}
