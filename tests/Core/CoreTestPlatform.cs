using System;
using System.Collections.Generic;
using System.IO;
using NoPCLImp;
using TALSALIA;

namespace Tests.Core
{
	/// <summary>
	/// The platform side the core calls into, as the tests see it: UI calls run at once, the dialogs
	/// keep what they were asked to show, folders are under a fresh temp folder. Dispose puts back
	/// what it replaced.
	/// </summary>
	sealed class CoreTestPlatform : PlatformDepended.ISync, PlatformDepended.IDialogs, IDisposable
	{
		public readonly List<string> Shown = new List<string>();
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "core-" + Path.GetRandomFileName());
		static readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "core-data-" + Path.GetRandomFileName())).FullName;
		readonly PlatformDepended.ISync _Sync = PlatformDepended.Sync;
		readonly PlatformDepended.IDialogs _Dialogs = PlatformDepended.Dialogs;
		readonly PlatformDepended.IFileSystem _Files = PlatformDepended.FileSystem;
		readonly PlatformDepended.IPlaybackEnginesCreator _Creator = PlatformDepended.EnginesCreator;
		readonly PlatformDepended.IDefaultPlaybackSettings _Playback = PlatformDepended.DefaultPlaybackSettings;
		readonly PlatformDepended.IPlatformDeviceInfo _Device = PlatformDepended.PlatformDeviceInfo;

		readonly PlatformDepended.IAudioPlatformApi _Audio = PlatformDepended.AudioPlatformApi;

		sealed class Files : PlatformDepended.IFileSystem
		{
			public string Dir;
			public override string[] GetRootFolders() => new[] { Dir };
			public override string GetDefaultFolder(EFolderType t) => Dir;
			public override string GetDefaultLogsFolder() => Root;
			// the program keeps the data folder it is first given (MyFolders): one for the run
			public override NoPCL.PclFolder GetDefaultAppDataFolder() => new PclFolderImp(Root);
			public override string GetRecordDirectoryAndAsk() => Dir;
		}

		public CoreTestPlatform()
		{
			Directory.CreateDirectory(Dir);
			if (NoPCL.API.Owner == null)
				NoPCLImplementation.Init(null);
			PlatformDepended.Sync = this;
			PlatformDepended.Dialogs = this;
			PlatformDepended.FileSystem = new Files { Dir = Dir };
			// the desktop platform's own engine factory, device and audio (as the Linux host installs them)
			PlatformDepended.EnginesCreator = new ProgDVBPlatformDependedCode.Win32PlaybackEnginesCreator();
			PlatformDepended.PlatformDeviceInfo = new Win32PlatformDependedCode.Win32PlatformDeviceInfo();
			PlatformDepended.AudioPlatformApi = new ProgDVBPlatformDependedCode.Win32AudioPlatformApi();
			PlatformDepended.DefaultPlaybackSettings = new PlatformDepended.DefImplementation.DefaultPlaybackSettings(
				global::BaseTypes.EPlayerWay.Normal, global::BaseTypes.EPlayerWay.Normal, global::BaseTypes.EPlayerWay.Normal, false);
		}

		public void Dispose()
		{
			PlatformDepended.Sync = _Sync;
			PlatformDepended.Dialogs = _Dialogs;
			PlatformDepended.FileSystem = _Files;
			PlatformDepended.EnginesCreator = _Creator;
			PlatformDepended.DefaultPlaybackSettings = _Playback;
			PlatformDepended.PlatformDeviceInfo = _Device;
			PlatformDepended.AudioPlatformApi = _Audio;
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}

		/// <summary>The engine settings from the two ini files of the folder, as Options.LoadSettingsIfFirstTime loads them.</summary>
		public void LoadSettings()
		{
			var os = new Tools.NetIniFile(new PclFileImp(Path.Combine(Dir, "ProgTV.test.ini")), true, null);
			var common = new Tools.NetIniFile(new PclFileImp(Path.Combine(Dir, "ProgTV.ini")), true, null);
			TALSALIA.Engines.Settings.CpcEnginesOptions.LoadSettingsIfFirstTime(os, common);
			TALSALIA.Engines.Settings.EnginesSettings.Load2(os, common, "en");
		}

		public void UIRunAsync(Action action) => action();
		public void UIRunSyncAndWait(Action action) => action();

		public void MessageBox(string caption, string text, NoPCL.SimpleEventHandler ev) => Shown.Add("msg:" + text);
		public void ErrorMessageBox(string error) => Shown.Add("error:" + error);
		public void ShowPromptDialog(string txt) => Shown.Add("prompt:" + txt);
		public void ShowRecordErrorMessage(BaseEngine.ERecordResult rr, string fname) => Shown.Add("record:" + rr);
		public void ShowNotSupportError(bool ac3, string typeOrNull) => Shown.Add("notsupported:" + typeOrNull);
		public void ShowOptionsAfterError(PlatformDepended.EOptionsPages page) { }
		public void ShowSpeedResult(int frames, int durationMS, int scale100ms) { }
		public void ShowReminder(TALSALIA.Scheduler.SReminderParams p) => Shown.Add("reminder:" + p.m_Text);
		public void OnNewNetworkChannel(global::BaseTypes.Channel channel) { }
		public void OnClipDownload(string url) { }
		public void ShowNewVersionNotificator(ExchangeHub.AppUpdate.VersionParams vp) { }
	}
}
