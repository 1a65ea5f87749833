using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseTypes;
using NoPCL;
using NoPCLImp;
using Providers;
using Providers.Devices;
using Providers.Satellite.Objects;
using ProvidersEngine;

namespace Tests.Providers
{
	/// <summary>
	/// A fresh data folder with the providers engine started on it the way the start does
	/// (ProvidersEngineInterface.Init), and a channel base in its Channels folder.
	/// </summary>
	internal sealed class ProvidersEnv : IDisposable
	{
		/// <summary>The TV sources' offer of a source of this kind, as the add-source page lists it.</summary>
		public static DeviceInfoWrapper Offer(ENetProvID kind) =>
			DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.extCanBeEmpty, true).First(w => w.m_ID.m_ID.NetProviderID == kind);

		public readonly string Dir;
		public readonly PclFolder Data;
		public readonly TestDialogs Dialogs = new TestDialogs();
		private readonly TALSALIA.PlatformDepended.ISync m_OldSync = TALSALIA.PlatformDepended.Sync;

		public ProvidersEnv()
		{
			if (API.Owner == null)
				NoPCLImplementation.Init(null);
			if (TALSALIA.PlatformDepended.FileSystem == null)
				TALSALIA.PlatformDepended.FileSystem = new TestFileSystem();
			TALSALIA.PlatformDepended.Sync = UiThread.It;
			// The engine's platform API as the host installs it (the native engine's stand-in).
			if (TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi == null)
				TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi =
					new TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp(new EngineWrapper.ProgEngine.EmptyDirectEngineAPI());
			if (TALSALIA.Loc.g == null)
				TALSALIA.Loc.g = new TALSALIA.Loc();
			Dir = Path.Combine(Path.GetTempPath(), "prov_" + Path.GetRandomFileName());
			Directory.CreateDirectory(Dir);
			Data = new PclFolderImp(Dir);
			// Another test may have started the TaskManager: it must not run this test's tasks meanwhile.
			ExchangeHub.TaskManager._m.Pause();
			// The settings the start reads first (only the first of the run is taken).
			TALSALIA.Engines.Settings.CpcEnginesOptions.LoadSettingsIfFirstTime(
				new Tools.NetIniFile(new PclFileImp(Path.Combine(Dir, "os.ini")), true, null),
				new Tools.NetIniFile(new PclFileImp(Path.Combine(Dir, "common.ini")), true, null));
			TvSourcesManager._m.OnResetConfigs();
			// It keeps the first data folder of the process (one a run in the program).
			ProvidersManager.DisabledProvidersData = new DisabledProvidersData();
			new ChList.ChannelList(Data.OpenOrCreateFolder("Channels"));
			ProvidersEngineInterface.Init(new InitParameters { ApplicationDataPath = Data, ApplicationRootPath = Data, LogsPath = Data.OpenOrCreateFolder("Logs"), DialogsApi = Dialogs }, null, Path.Combine(Dir, "Logos"));
		}

		/// <summary>
		/// The sources as the next start reads them back from the files.
		/// </summary>
		public void Reload()
		{
			ProvidersEngineInterface.ReloadConfigs();
		}

		public void Dispose()
		{
			TALSALIA.PlatformDepended.Sync = m_OldSync;
			// No source of this test is left for later update rounds, no task of it runs on.
			Tests.Lists.ListsEnv.StopBackgroundWork();
			ExchangeHub.TaskManager._m.Resume();
			try { Directory.Delete(Dir, true); } catch { }
		}
	}

	/// <summary>
	/// The platform's UI thread: one thread that runs what is posted to it in order.
	/// </summary>
	internal sealed class UiThread : TALSALIA.PlatformDepended.ISync
	{
		public static readonly UiThread It = new UiThread();
		private readonly System.Collections.Concurrent.BlockingCollection<Action> m_Queue = new System.Collections.Concurrent.BlockingCollection<Action>();
		private readonly System.Threading.Thread m_Thread;

		private UiThread()
		{
			m_Thread = new System.Threading.Thread(() => { foreach (Action a in m_Queue.GetConsumingEnumerable()) try { a(); } catch { } }) { IsBackground = true, Name = "test UI" };
			m_Thread.Start();
		}

		public void UIRunAsync(Action action) { m_Queue.Add(action); }

		public void UIRunSyncAndWait(Action action)
		{
			if (System.Threading.Thread.CurrentThread == m_Thread) { action(); return; }
			using (var done = new System.Threading.ManualResetEventSlim())
			{
				m_Queue.Add(() => { try { action(); } finally { done.Set(); } });
				done.Wait();
			}
		}
	}

	/// <summary>
	/// The platform's folders (the host hands one in): all under one temp folder of the test run.
	/// </summary>
	internal sealed class TestFileSystem : TALSALIA.PlatformDepended.IFileSystem
	{
		// one a run: a fixed name would be shared with every other run on the machine
		static readonly string Root = Path.Combine(Path.GetTempPath(), "prov_tests_fs_" + Path.GetRandomFileName());
		static TestFileSystem() { AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(Root, true); } catch { } }; }
		public override string[] GetRootFolders() { return new[] { Root }; }
		public override string GetDefaultFolder(EFolderType t) { return Path.Combine(Root, t.ToString()); }
		public override string GetDefaultLogsFolder() { return Path.Combine(Root, "Logs"); }
		public override PclFolder GetDefaultAppDataFolder() { return new PclFolderImp(Root); }
	}

	/// <summary>
	/// Plays the user in the settings dialog of a source: sets what Fill says, then OK.
	/// </summary>
	internal sealed class TestDialogs : IDialogsInterface
	{
		public Action<Provider> Fill;
		public List<Provider> Shown = new List<Provider>();
		/// <summary>The error texts the pages were opened with.</summary>
		public List<string> Errors = new List<string>();

		public void ProviderPropertiesDlg(ProviderPropertiesDlgParams prms)
		{
			Shown.Add(prms.Provider);
			if (prms.ErrorText != null)
				Errors.Add(prms.ErrorText);
			Fill?.Invoke(prms.Provider);
			prms.ResultAction.Action(true);
		}

		public bool ScannerReportDlg(MyDialogOwner parent, List<Channel> new_channel_list, List<Channel> old_channel_list) { return true; }
		public void LnbSettingDlg(MyDialogOwner owner, Lnb lnb, DialogResultAction result_action) { result_action.Action(false); }
		public void DiseqPositionerDlg(MyDialogOwner owner, Positioner obj, DialogResultAction result_action) { result_action.Action(false); }
		public void SwitchSettingsDlg(MyDialogOwner owner, global::Providers.Satellite.Objects.Switch p, DialogResultAction result_action) { result_action.Action(false); }
		public void AskParentPasswordDlgIfNeed(ProviderType.ShowBasicDialogParams p) { p.ResultAction?.Action(true); }
	}
}

namespace Tests.Providers
{
	/// <summary>
	/// Takes the stream URL a source gives (as the engine's receiver does).
	/// </summary>
	internal sealed class UrlReceiver : global::Providers.OTTBase.IGetUrlBaseCommandResult
	{
		public readonly System.Threading.ManualResetEventSlim Done = new System.Threading.ManualResetEventSlim();
		public string Url;

		public void IGetUrlBaseCommandResult_OnFinish(Provider prov, global::Providers.OTTBase.GetUrlBaseParams prms, string url, global::Providers.OTTBase.EGetUrlBaseCommandResultUpdateFields updateFields)
		{
			Url = url;
			Done.Set();
		}

		/// <summary>
		/// The URL the source gives for the channel (at utc for the archive), waiting for the reply.
		/// </summary>
		public static string Get(Provider p, Channel ch, DateTime utc)
		{
			var r = new UrlReceiver();
			var prms = new global::Providers.OTTBase.GetUrlBaseParams(new BaseEngine.GraphID(), ch, ch.CloneMe(), utc, EPlayerWay.Normal);
			if (p.UpdateDynamicUrlBeforeOpenChannel(prms, r, false) && !r.Done.IsSet)
				return prms.CopyOfChannel.m_Url;
			Xunit.Assert.True(r.Done.Wait(20000), "no stream URL");
			return r.Url;
		}
	}

	internal static class TaskRunner
	{
		/// <summary>The source's update (ScanOrUpdate's tasks), run; the results in order.</summary>
		public static List<ExchangeHub.Task.EResult> Update(Provider p)
		{
			var tasks = new List<ExchangeHub.Task>();
			p.ScanOrUpdate(null, tasks, false);
			return Run(tasks);
		}

		/// <summary>
		/// Runs the tasks one after another as the TaskManager's worker does (Run, OnFinish, then
		/// the tasks they made); the results in order.
		/// </summary>
		public static List<ExchangeHub.Task.EResult> Run(List<ExchangeHub.Task> tasks)
		{
			var run = System.Threading.Tasks.Task.Run(() => RunAll(tasks));
			Xunit.Assert.True(run.Wait(30000), "the tasks did not end");
			return run.Result;
		}

		private static List<ExchangeHub.Task.EResult> RunAll(List<ExchangeHub.Task> tasks)
		{
			var res = new List<ExchangeHub.Task.EResult>();
			var queue = new List<ExchangeHub.Task>(tasks);
			for (int i = 0; i < queue.Count && i < 50; i++)
			{
				var made = new List<ExchangeHub.Task>();
				string error = null;
				var r = queue[i].Run(made, ref error);
				queue[i].OnFinish(r, made);
				res.Add(r);
				queue.AddRange(made);
			}
			return res;
		}
	}
}
