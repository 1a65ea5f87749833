/*
 * Installs the Windows implementations of the platform-dependent services into static service
 * slots before the rest of the app starts. The default playback engines depend on the configured
 * platform, and the popup menu implementation depends on a flag. PreInit also subscribes three
 * static events. After that, channel or file changes update the playback window caption, and each
 * new app window gets its native window and mouse objects through SetAppWindowApiBase. PreInit
 * must run before any code reads these slots or raises those events, and each extra call adds
 * another subscription to each event.
 */
using TALSALIA.Engines;
using UIC.AppWindows;
using ProgVLC.Windows;
using UIC.PlatformDepended;

namespace PriroRel.UWP.PlatformDependedCode
{
	internal class WinUI3PlatformDependedCodeManager
	{
		public static void PreInit()
		{
			TALSALIA.PlatformDepended.Sync = new WinUI3Windows.PlatformDependedCode.WinUI3Sync();
			// Both UWP platform values, Xbox and desktop, get the first set of three default
			// player ways; every other platform value gets the set in the else branch.
			if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_UWP_XBOX || TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_UWP_Win)
			{
				TALSALIA.PlatformDepended.DefaultPlaybackSettings = new TALSALIA.PlatformDepended.DefImplementation.DefaultPlaybackSettings(BaseTypes.EPlayerWay.FFmpegTvSoftware, BaseTypes.EPlayerWay.MediaPlayer, BaseTypes.EPlayerWay.MediaPlayer);
			}
			else
			{
				TALSALIA.PlatformDepended.DefaultPlaybackSettings = new TALSALIA.PlatformDepended.DefImplementation.DefaultPlaybackSettings(BaseTypes.EPlayerWay.Normal, BaseTypes.EPlayerWay.LibVLC, BaseTypes.EPlayerWay.Normal);
			}
			TALSALIA.PlatformDepended.Application = new WinUI3Windows.PlatformDependedCode.WinUI3ApplicationFunctions();
			TALSALIA.PlatformDepended.SystemFunctions = new WinUI3Windows.PlatformDependedCode.WinUI3SystemFunctions();
			TALSALIA.PlatformDepended.SchedulerPlatformApi = new ProgDVBPlatformDependedCode.Win32SchedulerPlatformApi();
			TALSALIA.PlatformDepended.Dialogs = new PriroRel.PlatformDependedCode.FtvCPCDialogs();
			UIC.PlatformDepended.API.DisplayPlatformApi = new WinUI3Windows.PlatformDependedCode.WinUI3DisplayPlatformApi(); ;
			UIC.PlatformDepended.API.Clipboard  = new PriroRel.PlatformDependedCode.FtvEssentialsClipboardPlatformDepended();
			UIC.PlatformDepended.API.PlatformDialogs= new PriroRel.PlatformDependedCode.FtvEssentialsPlatformDialogs();
			UIC.PlatformDepended.API.FrameworkFunctions = new WinUI3Windows.PlatformDependedCode.WinUI3FrameworkFunctions();
			TALSALIA.PlatformDepended.AppBilling = new UIC.PD.WinLicense.WinLicenseAppBilling();
			FtvPlatformDepended.BatteryLevel = new PriroRel.PlatformDependedCode.FtvEssentialsBatteryPlatformDepended();
			FtvPlatformDepended.PlatformUI = new WinUI3Windows.PlatformDependedCode.WinUI3PlatformUI();
			TALSALIA.PlatformDepended.PlatformDeviceInfo = new Win32PlatformDependedCode.Win32PlatformDeviceInfo();
			TALSALIA.PlatformDepended.FileSystem= new ProgDVBPlatformDependedCode.Win32FileSystem(); 
			TALSALIA.PlatformDepended.AudioPlatformApi = new ProgDVBPlatformDependedCode.Win32AudioPlatformApi();
			UIC.PlatformDepended.API.UiSounds = new ProgDVBPlatformDependedCode.Win32UiSounds();
			// The flag is read only once, here, so changing it after PreInit does not swap the
			// menu implementation that was installed.
			if (FtvPlatformDepended.IsNeedUseMyContextPopupMenus)
				UIC.PlatformDepended.API.Menus = new PriroRel.PlatformDependedCode.MyMenuPopupImplementation(); 
			else
				UIC.PlatformDepended.API.Menus = new WinUI3Windows.PlatformDependedCode.MauiWinUI3Menus();
			UIC.PlatformDepended.API.AppResources = new ProgDVBPlatformDependedCode.Win32AppResources();
			TALSALIA.PlatformDepended.EnginesCreator = new ProgDVBPlatformDependedCode.Win32PlaybackEnginesCreator();
			UIC.PlatformDepended.API.ProgDVB = new ProgDVBPlatformDependedCode.Win32IProgDVB();
			UIC.PlatformDepended.API.AudioVisualizationFactory = new PriroRel.AudioVisualizationItems.AudioVisualizationFactory();
			UIC.PlatformDepended.API.LibVlc = new CommonAllPlayers.LibVlcPlayer.LibVlcPlatformDepended();
			Main.OnSetChannelOrFile += Main_OnPlayback;
			AppWindowsManager.InitWindowBase += SetAppWindowApiBase;
			AppWindowsManager.InitWindowTopMenu += SetAppWindowApiTopMenu;
		}

		/// <summary>
		/// Runs on every channel or file selection, but changes the caption only when a playback
		/// window exists and the mode is Current.
		/// </summary>
		private static void Main_OnPlayback(BaseTypes.Channel channel, string fname, BaseEngine.ESetChildChannelMode mode)
		{
			if (AppWindowsManager.PlaybackWindow != null && mode == BaseEngine.ESetChildChannelMode.Current)
			{
				AppWindowsManager.PlaybackWindow.PlatformDependedWindowApi.IAppMainWindow_SetAppCaption(channel, fname);
			}
		}

		/// <summary>
		/// Runs for each window being initialised; the mouse helper gets the window cast to
		/// AppWindowForms, which is null when the window is of another type.
		/// </summary>
		private static void SetAppWindowApiBase(AppWindow wnd,IAppWindowHandler nativeParam)
		{
			wnd.PlatformDependedWindowApi = new WinUI3Windows.PlatformDependedCode.WinUI3AppMainWindow(nativeParam);
			wnd.PlatformDependedMouseApi = new WinUI3Windows.PlatformDependedCode.WinUI3Mouse(wnd as PriroRel.FtvAppWindows.AppWindowForms);

		}
		private static void SetAppWindowApiTopMenu(AppWindow wnd, object nativeParam)
		{
		}
	}
}
