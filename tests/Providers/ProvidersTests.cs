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

				// The host fails: the update reports the error and the channels stay.
				var answer = srv.Answer;
				srv.Answer = r => null;
				Assert.Equal(ExchangeHub.Task.EResult.Error, TaskRunner.Run(Update(p))[0]);
				Assert.Equal(2, TreeChannels(p).Count);
				srv.Answer = answer;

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
				// An IPTV source the user added without a playlist takes it.
				ProvidersManager.ShowDialogForAddNewProvider(null, new DeviceInfoWrapper(NetProviders.g_Iptv, false), null, null);
				var empty = Assert.Single(env.Dialogs.Shown);
				int n = ProvidersManager._m.GetProviders().Count;
				Assert.True(ProvidersManager._m.SetIptvUrlOrNewIptvProvider(null, file));
				var p = (CustomListProvider)ProvidersManager._m.FindTvSourceNodeForUrlOrEmpty(file);
				Assert.Same(empty, p);
				Assert.Equal(n, ProvidersManager._m.GetProviders().Count);
				Assert.Equal(new[] { ExchangeHub.Task.EResult.Success }, TaskRunner.Run(Update(p)).Take(1));
				Assert.Equal(new[] { "Local One|http://127.0.0.1:9/a.ts" }, TreeChannels(p));
			}
		}
	}

	public class TvSourcesTemplateTests
	{
		[Fact]
		public void InstalledTemplateIsOfferedAddedAndRestoredWithItsPlaylists()
		{
			using (var env = new ProvidersEnv())
			{
				string file = Path.Combine(env.Dir, "pack.tvst");
				File.WriteAllText(file, "[Template]\r\nID=32529\r\nCaption=Pack\r\nGrouped=0\r\n\r\n[Url0]\r\nCaption=Films\r\nUrl=http://127.0.0.1:9/films.m3u\r\nGuideUrl1=http://127.0.0.1:9/g.xml\r\n\r\n[Url1]\r\nCaption=Radio\r\nUrl=http://127.0.0.1:9/radio.m3u\r\nRadio=1\r\n");
				Assert.True(global::Providers.TvSourcesTemplates.TvSourcesTemplateManager.Install(new PclFileImp(file), null, out var templ));
				Assert.True(File.Exists(Path.Combine(env.Dir, "TvSourcesTemplates", "pack.tvst")));

				var offer = DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.extCanBeEmpty, true).Single(w => w.m_ID.m_ID.Compare(templ.GetDeviceID().m_ID) == 0);
				Assert.Equal("Pack", offer.Name);
				ProvidersManager.ShowDialogForAddNewProvider(null, offer, null, null);
				var pt = (TemplateM3uListProviderType)TvSourcesManager._m.GetTunerForDevice(templ.GetDeviceID().m_ID);
				var items = pt.GetProvidersOfTuner(EGetProvidersType.All).Cast<TemplateM3uListProvider>().ToList();
				Assert.Equal(new[] { "Films|http://127.0.0.1:9/films.m3u|False", "Radio|http://127.0.0.1:9/radio.m3u|True" },
					items.Select(x => x.GetCaption() + "|" + x.GetChannelListM3uUrl() + "|" + x.m_bImportChannelsAsRadio));
				Assert.Contains(items[0].m_XmlTvLinks, x => x.Url == "http://127.0.0.1:9/g.xml");

				// The user switches the radio list off; after a restart (templates read from their folder) it stays off.
				items[1].TemplateItem.Enabled2 = false;
				TvSourcesManager._m.SaveTree();
				env.Reload();
				pt = (TemplateM3uListProviderType)TvSourcesManager._m.GetTunerForDevice(templ.GetDeviceID().m_ID);
				Assert.NotNull(pt);
				Assert.Equal(new[] { "Films" }, pt.GetProvidersOfTuner(EGetProvidersType.ScanAndUpdateProviderOnly).Select(x => x.GetCaption()));
				Assert.Equal(2, pt.GetProvidersOfTuner(EGetProvidersType.All).Count);
			}
		}
	}

	public class LocalFolderSourceTests
	{
		[Fact]
		public void MusicFolderSourceListsTheAudioFilesOfItsFolderAndSubfolders()
		{
			using (var env = new ProvidersEnv())
			{
				string music = Path.Combine(env.Dir, "music");
				Directory.CreateDirectory(Path.Combine(music, "Live"));
				File.WriteAllText(Path.Combine(music, "a.mp3"), "x");
				File.WriteAllText(Path.Combine(music, "Live", "b.flac"), "x");
				File.WriteAllText(Path.Combine(music, "notes.txt"), "x");
				env.Dialogs.Fill = p => ((global::Providers.LocalFiles.MyMusicFolderProvider)p).m_Folder = music;
				var offer = DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.extCanBeEmpty, true).First(w => w.m_ID.m_ID.NetProviderID == ENetProvID.LocalFiles_MyMusicFolder);
				ProvidersManager.ShowDialogForAddNewProvider(null, offer, null, null);
				var p = (global::Providers.LocalFiles.MyMusicFolderProvider)Assert.Single(env.Dialogs.Shown);

				var tasks = new List<ExchangeHub.Task>();
				p.ScanOrUpdate(null, tasks, false);
				Assert.Equal(ExchangeHub.Task.EResult.Success, TaskRunner.Run(tasks)[0]);
				var channels = ChList.ChannelList._m.FindTreeForProvider(p).Enums_GetUniqueAllChannels().OrderBy(c => c.m_Caption).ToList();
				Assert.Equal(new[] { "a||a.mp3", "b|Live|Live/b.flac" }, channels.Select(c => c.m_Caption + "|" + c.m_FolderName + "|" + c.m_Url));
				Assert.Equal(Path.Combine(music, "Live", "b.flac"), p.RestoreFileName(channels[1]));
				Assert.All(channels, c => Assert.Equal(EChannelType.Radio, c.ChannelType));
			}
		}
	}

	public class OttSourceTests
	{
		static string Q(System.Net.HttpListenerRequest r, string k) { return r.QueryString[k] ?? ""; }

		static T AddThroughDialog<T>(ProvidersEnv env, ENetProvID kind, Action<OTTBaseProviderType> fill) where T : OTTBaseProviderType
		{
			env.Dialogs.Fill = p => fill((OTTBaseProviderType)p.GetProviderType());
			var offer = DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.extCanBeEmpty, true).First(w => w.m_ID.m_ID.NetProviderID == kind);
			ProvidersManager.ShowDialogForAddNewProvider(null, offer, null, null);
			return (T)Assert.Single(env.Dialogs.Shown).GetProviderType();
		}

		static List<ExchangeHub.Task.EResult> Update(Provider p)
		{
			var tasks = new List<ExchangeHub.Task>();
			p.ScanOrUpdate(null, tasks, false);
			return TaskRunner.Run(tasks);
		}

		/// <summary>
		/// Stand-in of an Xtream Codes panel: player_api.php with one account, live categories and
		/// streams.
		/// </summary>
		static string XtreamPanel(System.Net.HttpListenerRequest r)
		{
			if (r.Url.AbsolutePath != "/player_api.php")
				return null;
			if (Q(r, "username") != "user" || Q(r, "password") != "p&w")
				return "{\"user_info\":{\"auth\":0}}";
			switch (Q(r, "action"))
			{
				case "get_live_categories":
					return "[{\"category_id\":\"3\",\"category_name\":\"News\",\"parent_id\":0}]";
				case "get_live_streams":
					return "[{\"num\":1,\"name\":\"One\",\"stream_id\":71,\"stream_icon\":\"\",\"epg_channel_id\":\"one.tv\",\"category_id\":\"3\",\"tv_archive\":1,\"tv_archive_duration\":3},"
						+ "{\"num\":2,\"name\":\"Two\",\"stream_id\":72,\"category_id\":\"9\",\"tv_archive\":0}]";
			}
			return "[]";
		}

		[Fact]
		public void XtreamCodesLiveListAndStreamUrlsComeFromThePanelOfTheServerSetting()
		{
			using (var env = new ProvidersEnv())
			using (var srv = new LoopbackServer(XtreamPanel))
			{
				var pt = AddThroughDialog<XtreamCodesProviderType>(env, ENetProvID.XtreamCodes, t =>
				{
					t.SetApiServerUrl(srv.Root + "/");
					t.m_Login = "user";
					t.m_Password = "p&w";
				});
				Provider tv = pt.GetTvProvider();
				Assert.All(Update(tv), r => Assert.Equal(ExchangeHub.Task.EResult.Success, r));
				Assert.Contains("GET /player_api.php?username=user&password=p%26w&action=get_live_streams", srv.Requests);

				var channels = ChList.ChannelList._m.FindTreeForProvider(tv).Enums_GetUniqueAllChannels().OrderBy(c => c.m_Caption).ToList();
				Assert.Equal(new[] { "One|News", "Two|" }, channels.Select(c => c.m_Caption + "|" + c.m_FolderName));
				Assert.Equal(srv.Root + "/live/user/p&w/71.ts", UrlReceiver.Get(tv, channels[0], DateTime.MinValue));
				var start = new DateTime(2024, 5, 6, 7, 8, 0, DateTimeKind.Utc);
				Assert.StartsWith(srv.Root + "/timeshift/user/p&w/", UrlReceiver.Get(tv, channels[0], start));

				// A refused account gives no list: the channels stay as they were.
				pt.m_Password = "old";
				Update(tv);
				Assert.Contains("GET /player_api.php?username=user&password=old&action=get_live_streams", srv.Requests);
				Assert.Equal(2, ChList.ChannelList._m.FindTreeForProvider(tv).Enums_GetUniqueAllChannels().Count);
			}
		}

		/// <summary>
		/// Stand-in of a Ministra portal at /stalker_portal/: a handshake gives a token made from the
		/// box's MAC (cookie), every other request must bring it as bearer; genres, channels,
		/// guide and stream links (made from the cmd the request carries).
		/// </summary>
		static string StalkerPortal(System.Net.HttpListenerRequest r, string root)
		{
			if (r.Url.AbsolutePath != "/stalker_portal/server/load.php")
				return null;
			string cookie = r.Headers["Cookie"] ?? "";
			int m = cookie.IndexOf("mac=");
			string token = "T" + (m < 0 ? "" : Uri.UnescapeDataString(cookie.Substring(m + 4).Split(';')[0]).Replace(":", ""));
			if (Q(r, "action") == "handshake")
				return "{\"js\":{\"token\":\"" + token + "\"}}";
			if (r.Headers["Authorization"] != "Bearer " + token)
				return "{\"js\":{\"error\":\"Authorization failed.\"}}";
			long t0 = (long)(new DateTime(2024, 5, 6, 7, 0, 0, DateTimeKind.Utc) - DateTime.UnixEpoch).TotalSeconds;
			switch (Q(r, "type") + "." + Q(r, "action"))
			{
				case "stb.get_profile":
					return "{\"js\":{\"id\":\"5\",\"name\":\"box\",\"status\":0}}";
				case "itv.get_genres":
					return "{\"js\":[{\"id\":\"*\",\"title\":\"All\"},{\"id\":\"2\",\"title\":\"News\",\"censored\":0}]}";
				case "itv.get_all_channels":
					return "{\"js\":{\"total_items\":2,\"data\":[" +
						"{\"id\":\"11\",\"name\":\"One\",\"number\":\"1\",\"tv_genre_id\":\"2\",\"logo\":\"\",\"cmds\":[{\"id\":\"91\",\"url\":\"ffmpeg http://localhost/ch/11\"}]}," +
						"{\"id\":\"12\",\"name\":\"Two\",\"number\":\"2\",\"tv_genre_id\":\"7\",\"logo\":\"\",\"cmds\":[{\"id\":\"92\",\"url\":\"ffmpeg http://localhost/ch/12\"}]}]}}";
				case "itv.get_epg_info":
					return "{\"js\":{\"data\":{\"11\":[" +
						"{\"id\":\"1\",\"ch_id\":\"11\",\"name\":\"Morning\",\"descr\":\"d1\",\"start_timestamp\":" + t0 + ",\"stop_timestamp\":" + (t0 + 3600) + "}," +
						"{\"id\":\"2\",\"ch_id\":\"11\",\"name\":\"Noon\",\"descr\":\"d2\",\"start_timestamp\":" + (t0 + 3600) + ",\"stop_timestamp\":" + (t0 + 7200) + "}]}}}";
				case "itv.create_link":
					string cmd = Q(r, "cmd");
					return cmd.StartsWith("ffmpeg http://localhost/") ? "{\"js\":{\"id\":\"9\",\"cmd\":\"ffmpeg " + root + "/live/" + cmd.Substring(24) + "?play_token=" + token + "\"}}" : "{\"js\":{\"error\":\"bad cmd\"}}";
			}
			return "{\"js\":[]}";
		}

		[Fact]
		public void StalkerPortalGivesChannelsGuideAndStreamLinksForTheBoxOfTheSource()
		{
			using (var env = new ProvidersEnv())
			using (var srv = new LoopbackServer(null))
			{
				srv.Answer = r => StalkerPortal(r, srv.Root);
				TALSALIA.Engines.Settings.CpcEnginesOptions.LoadSettingsIfFirstTime(
					new Tools.NetIniFile(new PclFileImp(Path.Combine(env.Dir, "os.ini")), true, null),
					new Tools.NetIniFile(new PclFileImp(Path.Combine(env.Dir, "common.ini")), true, null));
				EPG.EpgInstance.Init(null, false);
				EPG.EpgInstance.MainStorage.ResetBase(null);
				var pt = AddThroughDialog<StalkerProviderType>(env, ENetProvID.Stalker, t =>
				{
					t.SetApiServerUrl(srv.Root + "/stalker_portal/c/");
					((StalkerProviderType)t).IMacProperties_Set("00:1a:79:00:00:01");
				});
				Provider tv = pt.GetTvProvider();
				Assert.All(Update(tv), r => Assert.Equal(ExchangeHub.Task.EResult.Success, r));

				var channels = ChList.ChannelList._m.FindTreeForProvider(tv).Enums_GetUniqueAllChannels().OrderBy(c => c.m_Caption).ToList();
				Assert.Equal(new[] { "One|News", "Two|" }, channels.Select(c => c.m_Caption + "|" + c.m_FolderName));
				Assert.Equal(srv.Root + "/live/ch/11?play_token=T001A79000001", UrlReceiver.Get(tv, channels[0], DateTime.MinValue));

				var st = EPG.EpgInstance.MainStorage;
				var at = new DateTime(2024, 5, 6, 7, 30, 0, DateTimeKind.Utc);
				st.GetCurrentAndNextEvents(st.FindGlobal(channels[0].m_ID), at, out var cur, out var next, out var after);
				Assert.Equal("Morning", cur.GetDefaultCaption(st.MainBaseDefaultLanguage));
				Assert.Equal("Noon", next.GetDefaultCaption(st.MainBaseDefaultLanguage));
				Assert.Equal(at.AddMinutes(30), next.UtcTimeAsDT);
			}
		}
	}
}
