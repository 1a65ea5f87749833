using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseTypes;
using NoPCLImp;
using Providers;
using Providers.Devices;
using Providers.IPTV;
using Providers.OTTBase;
using Xunit;

namespace Tests.Providers
{
	public class ProvidersConfigFileTests
	{
		[Fact]
		public void SavedSourceSettingsAreReadBack()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
			try
			{
				var ini = new ProvidersConfigFile(new PclFileImp(path));
				Assert.True(ini.IsEmptyFile());
				ini.WriteInt("Main", "TunerCount", 2);
				ini.WriteString("Tuner_0", "Url", "http://host/list.m3u?a=b");
				ini.WriteBool("Tuner_0", "ProxyEnable", true);
				ini.Save();

				var back = new ProvidersConfigFile(new PclFileImp(path));
				Assert.False(back.IsEmptyFile());
				Assert.Equal(2, back.ReadInt("main", "tunercount", 0));
				Assert.Equal("http://host/list.m3u?a=b", back.ReadString("Tuner_0", "Url", ""));
				Assert.True(back.ReadBool("Tuner_0", "ProxyEnable", false));
				Assert.True(back.IsSectionPresent("Tuner_0"));
				Assert.False(back.IsSectionPresent("Tuner_1"));

				back.TotalClearOfData();
				back.Save();
				Assert.True(new ProvidersConfigFile(new PclFileImp(path)).IsEmptyFile());
			}
			finally
			{
				File.Delete(path);
			}
		}
	}

	public class CatchupUrlGeneratorTests
	{
		[Fact]
		public void ArchiveUrlsFollowTheSourceKind()
		{
			var start = new DateTime(2024, 1, 2, 3, 4, 0, DateTimeKind.Utc);
			long unix = (long)(start - DateTime.UnixEpoch).TotalSeconds;

			Assert.Equal("http://h/ch/timeshift_abs/" + unix + ".ts",
				CatchupUrlGenerator.Gen("http://h/ch/mpegts", null, ECatchupType.Flussonic_TS, start, TimeSpan.FromHours(1)));
			Assert.Equal("http://h/timeshift/u/p/60/2024-01-02:03-04/7.ts",
				CatchupUrlGenerator.Gen("http://h/live/u/p/7.ts", null, ECatchupType.XtreamCodes, start, TimeSpan.FromHours(1)));
			Assert.Equal("http://h/ch/index-" + unix + "-3600.m3u8",
				CatchupUrlGenerator.Gen("http://h/ch/index.m3u8", null, ECatchupType.Flussonic, start, TimeSpan.FromHours(1)));
			// Live (no start time) keeps the URL.
			Assert.Equal("http://h/x", CatchupUrlGenerator.Gen("http://h/x", null, ECatchupType.Shift, DateTime.MinValue, null));
		}
	}

	public class TvSourcesTests
	{
		static string Tag(Provider p) { return "S" + p.GetDeviceID().All.ToString("X8"); }

		[Fact]
		public void EverySourceTypeAddedThroughItsDialogComesBackAfterRestart()
		{
			using (var env = new ProvidersEnv())
			{
				env.Dialogs.Fill = p =>
				{
					(p as BaseNetProvider)?.SetUserCaption(Tag(p));
					(p as CustomListProvider)?.SetUrl("http://127.0.0.1:9/" + Tag(p) + ".m3u");
					var ott = p.GetProviderType() as OTTBaseProviderType;
					if (ott != null)
					{
						ott.m_Login = Tag(p);
						ott.SetApiServerUrl("http://127.0.0.1:9/" + Tag(p));
					}
				};
				var offered = DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.extCanBeEmpty, true).Where(w => w.IsNetProvider && !w.Enabled).ToList();
				Assert.NotEmpty(offered);
				foreach (var w in offered)
					ProvidersManager.ShowDialogForAddNewProvider(null, w, null, null);

				var before = new Dictionary<uint, Provider>();
				foreach (Provider p in TvSourcesManager._m.PublicGetProviders(EGetProvidersType.All))
					before[p.GetDeviceID().All] = p;
				env.Reload();
				var after = TvSourcesManager._m.PublicGetProviders(EGetProvidersType.All);
				var missing = new List<string>();
				foreach (var kv in before)
				{
					Provider q = after.FirstOrDefault(x => x.GetDeviceID().All == kv.Key);
					if (q == null || q == kv.Value) { missing.Add(kv.Value.GetType().Name + " lost"); continue; }
					if (q.GetType() != kv.Value.GetType()) missing.Add(kv.Value.GetType().Name + " became " + q.GetType().Name);
					if (kv.Value is BaseNetProvider && ((BaseNetProvider)kv.Value).HasUserCaption() && q.GetCaption() != Tag(q)) missing.Add(q.GetType().Name + " caption " + q.GetCaption());
					var ott = q.GetProviderType() as OTTBaseProviderType;
					if (ott != null && ott.GetTvProvider() == q && (ott.m_Login != Tag(q) || ott.ApiServerUrl != "http://127.0.0.1:9/" + Tag(q))) missing.Add(q.GetType().Name + " account " + ott.m_Login + " " + ott.ApiServerUrl);
					if (q is CustomListProvider && ((CustomListProvider)kv.Value).m_Url.Length > 0 && ((CustomListProvider)q).m_Url != ((CustomListProvider)kv.Value).m_Url) missing.Add(q.GetType().Name + " url " + ((CustomListProvider)q).m_Url);
				}
				Assert.Empty(missing);
				Assert.True(before.Count >= offered.Count, before.Count + " sources of " + offered.Count);
			}
		}

		[Fact]
		public void SettingsCopiedInFromAnotherInstallationAreTakenOnReload()
		{
			using (var from = new ProvidersEnv())
			{
				Assert.True(ProvidersManager._m.SetIptvUrlOrNewIptvProvider(null, "http://127.0.0.1:9/imported.m3u"));
				using (var to = new ProvidersEnv())
				{
					Assert.Null(ProvidersManager._m.FindTvSourceNodeForUrlOrEmpty("http://127.0.0.1:9/imported.m3u"));
					foreach (string f in new[] { TvSourcesManager.DefaultShortName, "EnabledDevices.ini" })
						File.Copy(Path.Combine(from.Dir, f), Path.Combine(to.Dir, f), true);
					to.Reload();
					var p = ProvidersManager._m.FindTvSourceNodeForUrlOrEmpty("http://127.0.0.1:9/imported.m3u") as CustomListProvider;
					Assert.NotNull(p);
					Assert.Equal("http://127.0.0.1:9/imported.m3u", p.GetChannelListM3uUrl());
					Assert.Contains(p, ProvidersManager._m.GetProviders());
				}
			}
		}
	}

	public class IptvSourceTests
	{
		static List<ExchangeHub.Task> Update(Provider p)
		{
			var tasks = new List<ExchangeHub.Task>();
			p.ScanOrUpdate(null, tasks, false);
			return tasks;
		}

		static List<string> TreeChannels(Provider p)
		{
			var tree = ChList.ChannelList._m.FindTreeForProvider(p);
			Assert.NotNull(tree);
			return tree.Enums_GetUniqueAllChannels().Select(c => c.m_Caption + "|" + c.m_Url).OrderBy(x => x).ToList();
		}

		[Fact]
		public void PlaylistIsDownloadedOverHttpIntoTheChannelTreeOfItsSource()
		{
			using (var env = new ProvidersEnv())
			using (var srv = new LoopbackServer(null))
			{
				srv.Answer = r => r.Url.AbsolutePath != "/tv.m3u" ? null :
					"#EXTM3U url-tvg=\"" + srv.Root + "/guide.xml\"\n#EXTINF:-1 group-title=\"News\",One\n" + srv.Root + "/s/1.ts\n#EXTINF:-1,Two\n" + srv.Root + "/s/2.ts\n";
				string url = srv.Root + "/tv.m3u";
				Assert.True(ProvidersManager._m.SetIptvUrlOrNewIptvProvider(null, url));
				var p = (CustomListProvider)ProvidersManager._m.FindTvSourceNodeForUrlOrEmpty(url);
				Assert.NotNull(p);

				var results = TaskRunner.Run(Update(p));
				Assert.Equal(ExchangeHub.Task.EResult.Success, results[0]);
				Assert.Contains("GET /tv.m3u", srv.Requests);
				Assert.Equal(new[] { "One|" + srv.Root + "/s/1.ts", "Two|" + srv.Root + "/s/2.ts" }, TreeChannels(p));
				Assert.Contains(p.m_XmlTvLinks, x => x.Url == srv.Root + "/guide.xml");

				// The same playlist again gives the same source, not a second one.
				int n = ProvidersManager._m.GetProviders().Count;
				Assert.True(ProvidersManager._m.SetIptvUrlOrNewIptvProvider(null, url));
				Assert.Equal(n, ProvidersManager._m.GetProviders().Count);
			}
		}

		[Fact]
		public void LocalPlaylistFileIsReadIntoTheChannelTree()
		{
			using (var env = new ProvidersEnv())
			{
				string file = Path.Combine(env.Dir, "my list.m3u");
				File.WriteAllText(file, "#EXTM3U\n#EXTINF:-1,Local One\nhttp://127.0.0.1:9/a.ts\n");
				Assert.True(ProvidersManager._m.SetIptvUrlOrNewIptvProvider(null, file));
				var p = (CustomListProvider)ProvidersManager._m.FindTvSourceNodeForUrlOrEmpty(file);
				Assert.Equal(new[] { ExchangeHub.Task.EResult.Success }, TaskRunner.Run(Update(p)).Take(1));
				Assert.Equal(new[] { "Local One|http://127.0.0.1:9/a.ts" }, TreeChannels(p));
			}
		}
	}
}
