using System;
using System.IO;
using BaseTypes;
using ChList;
using NoPCLImp;
using Providers;
using Providers.Devices;
using Tools;

namespace Tests.Lists
{
	/// <summary>
	/// What the start gives the list code: the OS/common ini files and a channel base folder
	/// (a fresh temp folder per test), and IPTV sources made the way ProvidersManager makes them.
	/// </summary>
	sealed class ListsEnv : IDisposable
	{
		/// <summary>The data folder of the providers engine, one for the run (its ini files are cached in statics).</summary>
		static readonly string Root = MakeRoot();
		public readonly string Dir;
		public readonly ChannelList List;

		/// <summary>The platform's folders: everything under the run's data folder.</summary>
		sealed class TestFileSystem : TALSALIA.PlatformDepended.IFileSystem
		{
			public override string[] GetRootFolders() { return new[] { Root }; }
			public override string GetDefaultFolder(EFolderType t) { return Root; }
			public override string GetDefaultLogsFolder() { return Path.Combine(Root, "Logs"); }
			public override NoPCL.PclFolder GetDefaultAppDataFolder() { return new PclFolderImp(Root); }
		}

		static string MakeRoot()
		{
			string root = Path.Combine(Path.GetTempPath(), "lists-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Path.Combine(root, "Logs"));
			// a start after the first: the enabled-sources list exists (see requests.md, EnabledNetDevicesList)
			File.WriteAllText(Path.Combine(root, "EnabledDevices.ini"), "[NetDevices]\nCount=0\n");
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(root, true); } catch { } };
			return root;
		}

		public ListsEnv()
		{
			if (NoPCL.API.Owner == null)
				NoPCLImplementation.Init(null);
			TALSALIA.PlatformDepended.FileSystem ??= new TestFileSystem();
			Dir = Path.Combine(Root, Path.GetRandomFileName());
			Directory.CreateDirectory(Path.Combine(Dir, "Channels"));
			TALSALIA.Engines.Settings.CpcEnginesOptions.LoadSettingsIfFirstTime(
				new NetIniFile(new PclFileImp(Path.Combine(Dir, "os.ini")), true, null),
				new NetIniFile(new PclFileImp(Path.Combine(Dir, "common.ini")), true, null));
			TALSALIA.Loc.InitWithoutUIC("", null);
			// the guide (events, EpgAliases.txt) lives in the data folder of the run: each test starts with none
			try { Directory.Delete(Path.Combine(Tools.MyFolders.GetDataPath().GetPath(), "EPG"), true); } catch (DirectoryNotFoundException) { }
			List = new ChannelList(ChannelsFolder);
			var data = new PclFolderImp(Root);
			TvSourcesManager._m.OnResetConfigs();
			// as UicCPCMainManager.StartProvidersEngine starts it: TV sources, then the channel base
			ProvidersEngine.ProvidersEngineInterface.Init(new ProvidersEngine.InitParameters
			{
				ChannelList = List, ApplicationDataPath = data, ApplicationRootPath = data, LogsPath = data,
				bRemoveEmptyChannelTreesAfterLoad = true
			}, null, Dir);
		}

		public PclFolderImp ChannelsFolder { get { return new PclFolderImp(Path.Combine(Dir, "Channels")); } }

		public string WriteFile(string name, string text)
		{
			string p = Path.Combine(Dir, name);
			File.WriteAllText(p, text);
			return p;
		}

		/// <summary>A new IPTV source, as ProvidersManager.SetIptvUrlOrNewIptvProvider makes it.</summary>
		public static IptvProvider NewIptvSource(string url)
		{
			DeviceIDWT dev = VirtualDevID.GetUniqDeviceID(NetProviders.g_Iptv.m_BaseDeviceID);
			ProviderType pt = NetProviders.CreateProviderTypeDeviceID(dev);
			var di = new DeviceInfoWrapper(NetProviders.g_Iptv, true);
			di.m_ID = dev;
			di.Enabled = true;
			pt.DeviceInfo = di;
			var prov = (IptvProvider)pt.GetProvidersOfTuner(EGetProvidersType.All)[0];
			prov.SetUrl(url);
			TvSourcesManager._m.AddNewNetProviderTuner(pt);
			return prov;
		}

		public void Dispose()
		{
			// the folders go at the end of the run: some statics of the program keep the first folders they saw
			StopBackgroundWork();
		}

		/// <summary>
		/// No source of the test is left for a later update round (TaskManager.Start/CheckAll), and no task
		/// of it still runs into the next test.
		/// </summary>
		public static void StopBackgroundWork()
		{
			ProvidersManager._m.InitFromTvSources(new System.Collections.Generic.List<Provider>());
			ExchangeHub.TaskManager._m.StopAllExludeSave();
			Xunit.Assert.True(System.Threading.SpinWait.SpinUntil(() => !ExchangeHub.TaskManager._m.bAnyProcessesPresent, 20000), "a background task did not end");
			// The tag reader's worker ends with its queue: a file of this test read during the next would look its
			// source up among the next test's sources and keep that answer (none) for the device.
			global::Providers.LocalFiles.FileMetaDataReaderManager.Done();
			global::Providers.LocalFiles.FileMetaDataReaderManager.Init();
		}
	}
}
