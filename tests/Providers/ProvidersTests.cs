using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BaseTypes;
using NoPCLImp;
using Providers;
using Providers.Devices;
using Providers.IPTV;
using Providers.OTTBase;
using Xunit;
using MusicFolder = Providers.LocalFiles.MyMusicFolderProvider;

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
					if (p is MusicFolder)
					{
						((MusicFolder)p).SetUserCaption(Tag(p), false);
						((MusicFolder)p).m_Folder = "/media/" + Tag(p);
					}
					(p.GetProviderType() as StalkerProviderType)?.IMacProperties_Set("00:1A:79:" + Tag(p).Substring(7));
					p.ProviderParams.m_UserAgent = "UA " + Tag(p);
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
					if (env.Dialogs.Shown.Contains(kv.Value) && q.ProviderParams.m_UserAgent != "UA " + Tag(q)) missing.Add(q.GetType().Name + " user agent " + q.ProviderParams.m_UserAgent);
					if (q is MusicFolder && (((MusicFolder)q).m_Folder != "/media/" + Tag(q) || q.GetCaption() != Tag(q))) missing.Add(q.GetType().Name + " folder " + ((MusicFolder)q).m_Folder);
					if (q.GetProviderType() is StalkerProviderType && ((StalkerProviderType)q.GetProviderType()).IMacProperties_Get() != "00:1A:79:" + Tag(q).Substring(7)) missing.Add("Stalker mac " + ((StalkerProviderType)q.GetProviderType()).IMacProperties_Get());
					var ott = q.GetProviderType() as OTTBaseProviderType;
					if (ott != null && ott.GetTvProvider() == q && (ott.m_Login != Tag(q) || ott.ApiServerUrl != "http://127.0.0.1:9/" + Tag(q))) missing.Add(q.GetType().Name + " account " + ott.m_Login + " " + ott.ApiServerUrl);
					if (q is CustomListProvider && ((CustomListProvider)kv.Value).m_Url.Length > 0 && ((CustomListProvider)q).m_Url != ((CustomListProvider)kv.Value).m_Url) missing.Add(q.GetType().Name + " url " + ((CustomListProvider)q).m_Url);
				}
				Assert.Empty(missing);
				Assert.True(before.Count >= offered.Count, before.Count + " sources of " + offered.Count);
			}
		}

		[Fact]
		public void TheSourcesListKeepsOfferingKindsThatMayBeAddedMoreThanOnce()
		{
			using (var env = new ProvidersEnv())
			{
				env.Dialogs.Fill = p => ((CustomListProvider)p).SetUrl("http://127.0.0.1:9/" + env.Dialogs.Shown.Count + ".m3u");
				for (int i = 0; i < 2; i++)
				{
					var offer = DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.extCanBeEmpty, true).SingleOrDefault(w => w.m_ID.m_ID.NetProviderID == ENetProvID.IPTV && !w.Enabled);
					Assert.NotNull(offer);
					ProvidersManager.ShowDialogForAddNewProvider(null, offer, null, null);
				}
				var iptv = ProvidersManager._m.GetProviders().Where(p => p.GetDeviceID().NetProviderID == ENetProvID.IPTV).ToList();
				Assert.Equal(2, iptv.Select(p => p.GetDeviceID().All).Distinct().Count());
				// The list shows both as switched on (and still one to add).
				Assert.Equal(2, DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.extCanBeEmpty, true).Count(w => w.m_ID.m_ID.NetProviderID == ENetProvID.IPTV && w.Enabled));
			}
		}

		[Fact]
		public void ASourceSwitchedOffAndOnAgainComesBackWithItsSettings()
		{
			using (var env = new ProvidersEnv())
			{
				env.Dialogs.Fill = p =>
				{
					var t = (XtreamCodesProviderType)p.GetProviderType();
					if (env.Dialogs.Shown.Count == 1)
					{
						t.m_Login = "user";
						t.SetApiServerUrl("http://127.0.0.1:9/");
					}
				};
				Func<bool, DeviceInfoWrapper> xtream = on => DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.extCanBeEmpty, true).First(w => w.m_ID.m_ID.NetProviderID == ENetProvID.XtreamCodes && w.Enabled == on);
				ProvidersManager.ShowDialogForAddNewProvider(null, xtream(false), null, null);

				// Switched off in the TV sources list (as TvSourcesDialogState.DisableDevice / SyncDevicesWithEngine do).
				var list = DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.extCanBeEmpty, true);
				list.First(w => w.m_ID.m_ID.NetProviderID == ENetProvID.XtreamCodes && w.Enabled).Enabled = false;
				DeviceInfoWrapper.Set(list);
				TvSourcesManager._m.LoadTree(null, null, true);
				Assert.DoesNotContain(ProvidersManager._m.GetProviders(), p => p.GetDeviceID().NetProviderID == ENetProvID.XtreamCodes);

				ProvidersManager.ShowDialogForAddNewProvider(null, xtream(false), null, null);
				var back = (XtreamCodesProviderType)env.Dialogs.Shown.Last().GetProviderType();
				Assert.Equal("user", back.m_Login);
				Assert.Equal("http://127.0.0.1:9/", back.ApiServerUrl);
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
			using (var srv = new ServedFolder("tv.m3u", "#EXTM3U url-tvg=\"{ROOT}/guide.xml\"\n#EXTINF:-1 group-title=\"News\",One\n{ROOT}/s/1.ts\n#EXTINF:-1,Two\n{ROOT}/s/2.ts\n"))
			{
				string url = srv.Root + "/tv.m3u";
				Assert.True(ProvidersManager._m.SetIptvUrlOrNewIptvProvider(null, url));
				var p = (CustomListProvider)ProvidersManager._m.FindTvSourceNodeForUrlOrEmpty(url);
				Assert.NotNull(p);

				var results = TaskRunner.Update(p);
				Assert.Equal(ExchangeHub.Task.EResult.Success, results[0]);
				Assert.Contains("GET /tv.m3u", srv.Requests);
				Assert.Equal(new[] { "One|" + srv.Root + "/s/1.ts", "Two|" + srv.Root + "/s/2.ts" }, TreeChannels(p));
				Assert.Contains(p.m_XmlTvLinks, x => x.Url == srv.Root + "/guide.xml");

				// The host fails: the update reports the error and the channels stay.
				File.Move(Path.Combine(srv.Dir, "tv.m3u"), Path.Combine(srv.Dir, "gone.m3u"));
				Assert.Equal(ExchangeHub.Task.EResult.Error, TaskRunner.Update(p)[0]);
				Assert.Equal(2, TreeChannels(p).Count);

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
				Assert.Equal(new[] { ExchangeHub.Task.EResult.Success }, TaskRunner.Update(p).Take(1));
				Assert.Equal(new[] { "Local One|http://127.0.0.1:9/a.ts" }, TreeChannels(p));
			}
		}
	}

	public class PlaylistArchiveTests
	{
		[Fact]
		public void APastEventOfAPlaylistChannelPlaysTheArchiveUrlOfItsCatchupAndLiveStaysLive()
		{
			using (var env = new ProvidersEnv())
			{
				string file = Path.Combine(env.Dir, "archive.m3u");
				File.WriteAllText(file, "#EXTM3U\n" +
					"#EXTINF:-1 catchup=\"shift\" catchup-days=\"3\",Shift\nhttp://127.0.0.1:9/s.ts\n" +
					"#EXTINF:-1 catchup=\"default\" catchup-source=\"http://127.0.0.1:9/arc/{Y}{m}{d}/${start}.ts\",Source\nhttp://127.0.0.1:9/l.ts\n" +
					"#EXTINF:-1,None\nhttp://127.0.0.1:9/n.ts\n");
				ProvidersManager._m.SetIptvUrlOrNewIptvProvider(null, file);
				var p = (CustomListProvider)ProvidersManager._m.FindTvSourceNodeForUrlOrEmpty(file);
				TaskRunner.Update(p);
				var chs = ChList.ChannelList._m.FindTreeForProvider(p).Enums_GetUniqueAllChannels().ToDictionary(c => c.m_Caption);

				var start = DateTime.UtcNow.AddHours(-2);
				start = new DateTime(start.Year, start.Month, start.Day, start.Hour, 0, 0, DateTimeKind.Utc);
				long unix = (long)(start - DateTime.UnixEpoch).TotalSeconds;
				Assert.StartsWith("http://127.0.0.1:9/s.ts?utc=" + unix + "&lutc=", UrlReceiver.Get(p, chs["Shift"], start));
				Assert.Equal("http://127.0.0.1:9/arc/" + start.ToString("yyyyMMdd") + "/" + unix + ".ts", UrlReceiver.Get(p, chs["Source"], start));
				// the guide offers the archive only where the channel keeps one
				Assert.Equal(TimeSpan.FromDays(3), chs["Shift"].ArchiveRecordTime);
				Assert.Equal(TimeSpan.Zero, chs["None"].ArchiveRecordTime);
				// live (no start time), and a channel with no archive: the source gives no other URL
				foreach (var (ch, utc) in new[] { (chs["Shift"], DateTime.MinValue), (chs["None"], start) })
				{
					var prms = new GetUrlBaseParams(new BaseEngine.GraphID(), ch, ch.CloneMe(), utc, EPlayerWay.Normal);
					Assert.False(p.UpdateDynamicUrlBeforeOpenChannel(prms, null, false));
					Assert.Equal(ch.m_Url, prms.CopyOfChannel.m_Url);
				}

				// a channel with no catchup of its own: the source's Archive API
				p.m_CatchupType = ECatchupType.Planeta_tc;
				Assert.Equal("http://127.0.0.1:9/n.ts?timeshift=" + unix, UrlReceiver.Get(p, chs["None"], start));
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
				env.Dialogs.Fill = p => ((MusicFolder)p).m_Folder = music;
				var offer = ProvidersEnv.Offer(ENetProvID.LocalFiles_MyMusicFolder);
				ProvidersManager.ShowDialogForAddNewProvider(null, offer, null, null);
				var p = (MusicFolder)Assert.Single(env.Dialogs.Shown);

				Assert.Equal(ExchangeHub.Task.EResult.Success, TaskRunner.Update(p)[0]);
				var channels = ChList.ChannelList._m.FindTreeForProvider(p).Enums_GetUniqueAllChannels().OrderBy(c => c.m_Caption).ToList();
				Assert.Equal(new[] { "a||a.mp3", "b|Live|Live/b.flac" }, channels.Select(c => c.m_Caption + "|" + c.m_FolderName + "|" + c.m_Url));
				Assert.Equal(Path.Combine(music, "Live", "b.flac"), p.RestoreFileName(channels[1]));
				Assert.All(channels, c => Assert.Equal(EChannelType.Radio, c.ChannelType));
			}
		}

		[Fact]
		public void FilesOpenedFromSiblingFoldersWhoseNamesShareABeginningKeepTheirOwnFolders()
		{
			using (var env = new ProvidersEnv())
			{
				string music = Path.Combine(env.Dir, "music");
				Directory.CreateDirectory(Path.Combine(music, "Live"));
				Directory.CreateDirectory(Path.Combine(music, "Live2"));
				File.WriteAllText(Path.Combine(music, "Live", "a.mp3"), "x");
				File.WriteAllText(Path.Combine(music, "Live2", "b.mp3"), "x");
				// the files opened together (OpenFilesManager), then their list's update run
				global::Providers.LocalFiles.FilesPlaybackListProvider.CreatePlaylistAndOpenFirst(null, new[] { Path.Combine(music, "Live", "a.mp3"), Path.Combine(music, "Live2", "b.mp3") });
				var p = ProvidersManager._m.FindProviderForDeviceID(NetProviders.g_LocalFiles_PlaybackList.m_BaseDeviceID.m_ID);

				Assert.Equal(ExchangeHub.Task.EResult.Success, TaskRunner.Update(p)[0]);
				var channels = ChList.ChannelList._m.FindTreeForProvider(p).Enums_GetUniqueAllChannels().OrderBy(c => c.m_Caption).ToList();
				Assert.Equal(new[] { "a|Live", "b|Live2" }, channels.Select(c => c.m_Caption + "|" + c.m_FolderName));
			}
		}
	}

	public class MediaClientTests
	{
		[Fact]
		public void TheMediaServerClientSendsItsPasswordAndKeepsItsListCopyAmongTheCopies()
		{
			using (var env = new ProvidersEnv())
			// the server's list at its address, behind its password
			using (var srv = new ServedFolder("password.txt", "secret", "index.m3u", "#EXTM3U\n#EXTINF:-1,Server One\nhttp://127.0.0.1:9/one.ts\n"))
			{
				var uri = new Uri(srv.Root);
				env.Dialogs.Fill = p =>
				{
					var m = (ProgMediaClientProvider)p;
					m.m_Url = uri.Host;
					m.m_Port = uri.Port;
					m.m_Password = "secret";
				};
				var offer = ProvidersEnv.Offer(ENetProvID.MediaClient);
				ProvidersManager.ShowDialogForAddNewProvider(null, offer, null, null);
				var client = (ProgMediaClientProvider)Assert.Single(env.Dialogs.Shown);

				Assert.Equal(ExchangeHub.Task.EResult.Success, TaskRunner.Update(client)[0]);
				Assert.Equal(new[] { "Server One" }, ChList.ChannelList._m.FindTreeForProvider(client).Enums_GetUniqueAllChannels().Select(c => c.m_Caption));
				// the copy of the list is kept among the copies, not as a file named as the host in the working folder
				string copy = client.IAutoUpdateInterface_GetLocalFileName().GetLongFileName();
				Assert.True(global::Providers.IPTV.M3uLocalCopes.IsLocalCopy(Path.GetFileName(copy)), copy);
				Assert.True(File.Exists(copy));
				Assert.False(File.Exists(uri.Host));
			}
		}
	}

	public class OttSourceTests
	{

		static T AddThroughDialog<T>(ProvidersEnv env, ENetProvID kind, Action<OTTBaseProviderType> fill) where T : OTTBaseProviderType
		{
			env.Dialogs.Fill = p => fill((OTTBaseProviderType)p.GetProviderType());
			var offer = ProvidersEnv.Offer(kind);
			ProvidersManager.ShowDialogForAddNewProvider(null, offer, null, null);
			return (T)env.Dialogs.Shown.Last().GetProviderType();
		}

		/// <summary>
		/// The folder of an Xtream-like panel: two accounts, a live channel of the News category with
		/// catch-up and one without category, a film of Comedy (with its details) and one of Drama.
		/// </summary>
		internal static ServedFolder XtreamPanel() => new ServedFolder(
			"accounts.txt", "user p&w\nvod pw\n",
			"tv.m3u", "#EXTM3U\n#EXTINF:-1 tvg-id=\"one.tv\" group-title=\"News\" catchup-days=\"3\",One\n{ROOT}/one.ts\n#EXTINF:-1,Two\n{ROOT}/two.ts\n",
			"vod/Comedy/Film A.mkv", "", "vod/Comedy/Film A.txt", "plot=About A\nyear=2001\nduration=5400\n", "vod/Drama/Film B.mp4", "",
			"series/Sitcoms/Serial One/1/Pilot.mkv", "", "series/Sitcoms/Serial One/1/Pilot.txt", "cast=Cast X\n",
			"series/Sitcoms/Serial One/1/Second.mkv", "", "series/Sitcoms/Serial One/2/Return.mp4", "");

		/// <summary>The VOD screen as the processor sees it: keeps the lists and details that arrive.</summary>
		sealed class VodUi : VOD.VodProcessor.IVodProcessorUIOwner
		{
			public readonly List<VOD.FilmsReceiverParams> Received = new List<VOD.FilmsReceiverParams>();
			public readonly SemaphoreSlim Got = new SemaphoreSlim(0), Details = new SemaphoreSlim(0);
			public void IVodProcessorOwner_AfterStarted(string err) { }
			public void IVodProcessorOwner_BeforeNewRequest(bool beforeNewChannels) { }
			public void IVodProcessorOwner_FilesReceived(VOD.FilmsReceiverParams p, bool IsFirst) { lock (Received) Received.Add(p); Got.Release(); }
			public void IVodProcessorOwner_Progress(string progress) { }
			public void IVodProcessorOwner_FileDetailsReceived(VOD.VodNode vn, ExchangeHub.ApiCommandErrorArgs args, VOD.ERequestDetailsTag tag) { Details.Release(); }

			public List<VOD.VodNode> Next()
			{
				Assert.True(Got.Wait(20000), "no list");
				lock (Received) return Received[Received.Count - 1].SubList;
			}

			/// <summary>
			/// Opens the category Sitcoms, then its one serial, Serial One: its details arrive, and the page
			/// then opens it again (UicVodPage.IVodProcessorOwner_FileDetailsReceived). The serial and its seasons.
			/// </summary>
			public (VOD.VodNode Serial, List<VOD.VodNode> Seasons) OpenTheSerial(VOD.VodProcessor vp)
			{
				Assert.True(vp.DoItem(Next().Single(n => n.GetCaption() == "Sitcoms")));
				var serial = Assert.Single(Next());
				Assert.Equal("Serial One", serial.GetCaption());
				Assert.True(vp.DoItem(serial));
				Assert.True(Details.Wait(20000), "no serial details");
				Assert.True(vp.DoItem(serial));
				return (serial, Next());
			}
		}

		[Fact]
		public void XtreamCodesFilmsComeByCategoryWithTheirDetailsAndPlayLinks()
		{
			using (var env = new ProvidersEnv())
			using (var srv = XtreamPanel())
			{
				var pt = AddThroughDialog<XtreamCodesProviderType>(env, ENetProvID.XtreamCodes, t =>
				{
					t.SetApiServerUrl(srv.Root + "/");
					t.m_Login = "vod";
					t.m_Password = "pw";
				});
				var source = ProvidersManager._m.GetVodSourceList(false).First();
				var vp = new VOD.VodProcessor();
				var ui = new VodUi();
				vp.ConnectUI(ui, source);
				try
				{
					Assert.Equal(new[] { "Comedy", "Drama" }, ui.Next().Select(n => ((VOD.VodGenreFolder2)n.Item).Genre).Where(g => !g.IsAll).Select(g => g.Caption));
					var genres = source.IVodSource_GetGenres(VOD.VodGenre.ELevel.Category);
					Assert.Equal(new[] { "Comedy", "Drama" }, genres.Where(g => !g.IsAll).Select(g => g.Caption));
					vp.DoSelectGenre(genres.Single(g => g.Caption == "Comedy"));
					var film = Assert.Single(ui.Next());
					Assert.Equal("Film A", film.GetCaption());
					Assert.Equal(srv.Root + "/movie/vod/pw/1.mkv", ((VOD.VodFilm)film.Item).SingleFile.Url);

					Assert.True(vp.RequestDetails(film, VOD.ERequestDetailsTag.ForDescription, TimeSpan.Zero));
					Assert.True(ui.Details.Wait(20000), "no details");
					var info = ((VOD.VodFilm)film.Item).FilmInfo;
					Assert.Equal("About A", info.LongDescription);
					Assert.Equal(2001, info.Year);
					Assert.Equal(5400, info.DurationSec);
				}
				finally
				{
					vp.Stop();
				}
			}
		}

		/// <summary>
		/// The account's series catalogue stands beside its films in the VOD sources; a serial opens its
		/// seasons (one request for its info), a season its episodes, each with its play link.
		/// </summary>
		[Fact]
		public void XtreamCodesSeriesShowTheirSeasonsAndEpisodes()
		{
			using (var env = new ProvidersEnv())
			using (var srv = XtreamPanel())
			{
				AddThroughDialog<XtreamCodesProviderType>(env, ENetProvID.XtreamCodes, t =>
				{
					t.SetApiServerUrl(srv.Root + "/");
					t.m_Login = "vod";
					t.m_Password = "pw";
				});
				var sources = ProvidersManager._m.GetVodSourceList(false);
				Assert.Equal(2, sources.Count);
				var vp = new VOD.VodProcessor();
				var ui = new VodUi();
				vp.ConnectUI(ui, sources[1]);
				try
				{
					// the serial's info arrives as its details
					var (serial, seasons) = ui.OpenTheSerial(vp);
					Assert.Equal(new[] { "1", "2" }, seasons.Select(n => n.GetCaption()));
					Assert.Equal("Cast X", serial.FilmInfo_Get().Actors);
					Assert.True(vp.DoItem(seasons[0]));
					var episodes = ui.Next();
					Assert.Equal(new[] { "Pilot", "Second" }, episodes.Select(n => n.GetCaption()));
					Assert.EndsWith("/series/vod/pw/2.mkv", ((VOD.VodFilm)episodes[1].Item).SingleFile.Url);
					Assert.Single(srv.Requests, q => q.Contains("action=get_series_info"));
				}
				finally
				{
					vp.Stop();
				}
			}
		}

		[Fact]
		public void XtreamCodesLiveListAndStreamUrlsComeFromThePanelOfTheServerSetting()
		{
			using (var env = new ProvidersEnv())
			using (var srv = XtreamPanel())
			{
				var pt = AddThroughDialog<XtreamCodesProviderType>(env, ENetProvID.XtreamCodes, t =>
				{
					t.SetApiServerUrl(srv.Root + "/");
					t.m_Login = "user";
					t.m_Password = "p&w";
				});
				Provider tv = pt.GetTvProvider();
				Assert.All(TaskRunner.Update(tv), r => Assert.Equal(ExchangeHub.Task.EResult.Success, r));
				Assert.Contains("GET /player_api.php?username=user&password=p%26w&action=get_live_streams", srv.Requests);

				var channels = ChList.ChannelList._m.FindTreeForProvider(tv).Enums_GetUniqueAllChannels().OrderBy(c => c.m_Caption).ToList();
				Assert.Equal(new[] { "One|News", "Two|" }, channels.Select(c => c.m_Caption + "|" + c.m_FolderName));
				Assert.Equal(srv.Root + "/live/user/p&w/1.ts", UrlReceiver.Get(tv, channels[0], DateTime.MinValue));
				var start = new DateTime(2024, 5, 6, 7, 8, 0, DateTimeKind.Utc);
				Assert.StartsWith(srv.Root + "/timeshift/user/p&w/", UrlReceiver.Get(tv, channels[0], start));

				// A refused account gives no list: the channels stay as they were, and its page shows the
				// refusal, the panel's answer (auth 0) or the web server's (HTTP 401, under private/).
				// The user confirms that page as it stands (the filling above would put the account back).
				env.Dialogs.Fill = null;
				pt.m_Password = "old";
				TaskRunner.Update(tv);
				Assert.Contains("GET /player_api.php?username=user&password=old&action=get_live_categories", srv.Requests);
				Assert.Equal(2, ChList.ChannelList._m.FindTreeForProvider(tv).Enums_GetUniqueAllChannels().Count);
				SpinWait.SpinUntil(() => env.Dialogs.Errors.Count >= 1, 20000);
				pt.SetApiServerUrl(srv.Root + "/private/");
				TaskRunner.Update(tv);
				// (the web server's refusal reaches the page from the API's thread, after the update's task)
				Assert.True(SpinWait.SpinUntil(() => env.Dialogs.Errors.Count >= 2, 20000), string.Join("\n", srv.Requests));
				Assert.Equal(new[] { "Login refused (auth 0)", "HTTP 401 Unauthorized" }, env.Dialogs.Errors);
			}
		}

		/// <summary>
		/// The folder of a Stalker-like portal at /stalker_portal/ (its script: server/load.php, or
		/// portal.php for an older one): one box registered, channels One (News, with a guide of two
		/// events from half an hour ago) and Two, films 501 and 502 of Action, the serial Serial One of
		/// Sitcoms (two episodes in season 1, one in season 2).
		/// </summary>
		internal static ServedFolder StalkerPortal(string script = "server/load.php") => StalkerPortal(script, GuideStart());

		static DateTime GuideStart()
		{
			var t = DateTime.UtcNow.AddMinutes(-30);
			return t.AddTicks(-(t.Ticks % TimeSpan.TicksPerSecond));
		}

		static ServedFolder StalkerPortal(string script, DateTime t0)
		{
			string T(DateTime t) => t.ToString("yyyyMMddHHmmss") + " +0000";
			return new ServedFolder("stalker_portal/" + script, "", "accounts.txt", "00:1A:79:00:00:01\n",
				"tv.m3u", "#EXTM3U\n#EXTINF:-1 tvg-id=\"one\" group-title=\"News\",One\n{ROOT}/one.ts\n#EXTINF:-1,Two\n{ROOT}/two.ts\n",
				"guide.xml", "<tv><programme start=\"" + T(t0) + "\" stop=\"" + T(t0.AddHours(1)) + "\" channel=\"one\"><title>Morning</title><desc>d1</desc></programme>" +
					"<programme start=\"" + T(t0.AddHours(1)) + "\" stop=\"" + T(t0.AddHours(2)) + "\" channel=\"one\"><title>Noon</title><desc>d2</desc></programme></tv>",
				"vod/Action/Film501.mpg", "", "vod/Action/Film502.mpg", "", "vod/Action/Film502.txt", "plot=About 502\nyear=1999\n",
				"series/Sitcoms/Serial One/1/Pilot.mpg", "", "series/Sitcoms/Serial One/1/Second.mpg", "", "series/Sitcoms/Serial One/2/Return.mpg", "");
		}

		[Fact]
		public void AStalkerBoxThePortalRefusesEndsItsUpdatesWithoutChannels()
		{
			using (var env = new ProvidersEnv())
			using (var srv = StalkerPortal())
			{
				var pt = AddThroughDialog<StalkerProviderType>(env, ENetProvID.Stalker, t =>
				{
					t.SetApiServerUrl(srv.Root + "/stalker_portal/c/");
					((StalkerProviderType)t).IMacProperties_Set("00:1a:79:00:00:02");
				});
				Provider tv = pt.GetTvProvider();
				// The update tasks end (the TaskManager would otherwise wait for them for ever).
				TaskRunner.Update(tv);
				Assert.Contains(srv.Requests, q => q.Contains("action=get_profile"));
				Assert.DoesNotContain(srv.Requests, q => q.Contains("action=get_all_channels"));
				Assert.Null(ChList.ChannelList._m.FindTreeForProvider(tv));
				// The next update asks the portal again.
				int n = srv.Requests.Count(q => q.Contains("action=handshake"));
				TaskRunner.Update(tv);
				Assert.True(srv.Requests.Count(q => q.Contains("action=handshake")) > n);
			}
		}

		[Fact]
		public void AnOlderPortalIsReachedThroughPortalPhpAndAnAddressWithNoPortalEndsTheUpdate()
		{
			using (var env = new ProvidersEnv())
			using (var srv = StalkerPortal("portal.php"))
			{
				var pt = AddThroughDialog<StalkerProviderType>(env, ENetProvID.Stalker, t =>
				{
					t.SetApiServerUrl(srv.Root + "/stalker_portal/c/");
					((StalkerProviderType)t).IMacProperties_Set("00:1a:79:00:00:01");
				});
				TaskRunner.Update(pt.GetTvProvider());
				Assert.Contains("GET /stalker_portal/server/load.php?type=stb&action=handshake&prehash=&token&JsHttpRequest=1-xml", srv.Requests);
				Assert.Equal(2, ChList.ChannelList._m.FindTreeForProvider(pt.GetTvProvider()).Enums_GetUniqueAllChannels().Count);

				var lost = AddThroughDialog<StalkerProviderType>(env, ENetProvID.Stalker, t => t.SetApiServerUrl(srv.Root + "/nothing/c/"));
				TaskRunner.Update(lost.GetTvProvider());
				Assert.Contains(srv.Requests, q => q.StartsWith("GET /nothing/portal.php?type=stb&action=handshake"));
				Assert.Null(ChList.ChannelList._m.FindTreeForProvider(lost.GetTvProvider()));
			}
		}

		[Fact]
		public void StalkerFilmsComeWithTheirDetailsAndPlayThroughTheirLink()
		{
			using (var env = new ProvidersEnv())
			using (var srv = StalkerPortal())
			{
				var pt = AddThroughDialog<StalkerProviderType>(env, ENetProvID.Stalker, t =>
				{
					t.SetApiServerUrl(srv.Root + "/stalker_portal/c/");
					((StalkerProviderType)t).IMacProperties_Set("00:1a:79:00:00:01");
				});
				var source = ProvidersManager._m.GetVodSourceList(false).First();
				var vp = new VOD.VodProcessor();
				var ui = new VodUi();
				vp.ConnectUI(ui, source);
				try
				{
					Assert.True(vp.DoItem(ui.Next().Single(n => n.GetCaption() == "Action")));
					// the category's genres (here only "all"), which list its films
					Assert.True(vp.DoItem(ui.Next().Single()));
					var films = ui.Next();
					Assert.Equal(new[] { "Film501", "Film502" }, films.Select(n => n.GetCaption()));
					Assert.Equal("About 502", ((VOD.VodFilm)films[1].Item).FilmInfo.LongDescription);
					Assert.Equal(new[] { "Action" }, source.IVodSource_GetGenres(VOD.VodGenre.ELevel.Category).Where(g => !g.IsAll).Select(g => g.Caption));
					var film = films[0];
					Assert.Equal("Film501", film.GetCaption());
					var ch = ((VOD.VodFilm)film.Item).GetAsEngineChannel2(VOD.VodProcessor.CurrentSourceDeviceID, film, null);
					Provider p = ProvidersManager._m.FindProviderForDeviceID(ch.m_ID.m_DevID);
					Assert.Equal(srv.Root + "/vod/Action/Film501.mpg?play_token=T001A79000001", UrlReceiver.Get(p, ch, DateTime.MinValue));
				}
				finally
				{
					vp.Stop();
				}
			}
		}

		/// <summary>
		/// The portal's series source: a serial opens its seasons (its details, asked by its movie_id),
		/// a season its episodes, and an episode plays through the season's link.
		/// </summary>
		[Fact]
		public void StalkerSeriesOpenTheirSeasonsAndEpisodesWhichPlayThroughTheSeasonsLink()
		{
			using (var env = new ProvidersEnv())
			using (var srv = StalkerPortal())
			{
				AddThroughDialog<StalkerProviderType>(env, ENetProvID.Stalker, t =>
				{
					t.SetApiServerUrl(srv.Root + "/stalker_portal/c/");
					((StalkerProviderType)t).IMacProperties_Set("00:1a:79:00:00:01");
				});
				var vp = new VOD.VodProcessor();
				var ui = new VodUi();
				vp.ConnectUI(ui, ProvidersManager._m.GetVodSourceList(false)[1]);
				try
				{
					// the seasons arrive as the serial's details
					var seasons = ui.OpenTheSerial(vp).Seasons;
					Assert.Equal(new[] { "Season 1", "Season 2" }, seasons.Select(n => n.GetCaption()));
					Assert.True(vp.DoItem(seasons[0]));
					var episodes = ui.Next();
					Assert.Equal(new[] { "1", "2" }, episodes.Select(n => n.GetCaption()));
					var ch = ((VOD.VodFilm)episodes[1].Item).GetAsEngineChannel2(VOD.VodProcessor.CurrentSourceDeviceID, episodes[1], null);
					Provider p = ProvidersManager._m.FindProviderForDeviceID(ch.m_ID.m_DevID);
					Assert.Equal(srv.Root + "/series/Sitcoms/Serial%20One/1/Second.mpg?play_token=T001A79000001", UrlReceiver.Get(p, ch, DateTime.MinValue));
				}
				finally
				{
					vp.Stop();
				}
			}
		}

		[Fact]
		public void StalkerPortalGivesChannelsGuideAndStreamLinksForTheBoxOfTheSource()
		{
			var t0 = GuideStart();
			using (var env = new ProvidersEnv())
			using (var srv = StalkerPortal("server/load.php", t0))
			{
				EPG.EpgInstance.Init(null, false);
				EPG.EpgInstance.MainStorage.ResetBase(null);
				var pt = AddThroughDialog<StalkerProviderType>(env, ENetProvID.Stalker, t =>
				{
					t.SetApiServerUrl(srv.Root + "/stalker_portal/c/");
					((StalkerProviderType)t).IMacProperties_Set("00:1a:79:00:00:01");
				});
				Provider tv = pt.GetTvProvider();
				Assert.All(TaskRunner.Update(tv), r => Assert.Equal(ExchangeHub.Task.EResult.Success, r));

				var channels = ChList.ChannelList._m.FindTreeForProvider(tv).Enums_GetUniqueAllChannels().OrderBy(c => c.m_Caption).ToList();
				Assert.Equal(new[] { "One|News", "Two|" }, channels.Select(c => c.m_Caption + "|" + c.m_FolderName));
				Assert.Equal(srv.Root + "/one.ts?play_token=T001A79000001", UrlReceiver.Get(tv, channels[0], DateTime.MinValue));

				var st = EPG.EpgInstance.MainStorage;
				var at = t0.AddMinutes(30);
				st.GetCurrentAndNextEvents(st.FindGlobal(channels[0].m_ID), at, out var cur, out var next, out var after);
				Assert.Equal("Morning", cur.GetDefaultCaption(st.MainBaseDefaultLanguage));
				Assert.Equal("Noon", next.GetDefaultCaption(st.MainBaseDefaultLanguage));
				Assert.Equal(at.AddMinutes(30), next.UtcTimeAsDT);
			}
		}

		static SessionSettings RequestSettings(OTTBaseProviderType pt)
		{
			SessionSettings got = null;
			using (var done = new System.Threading.ManualResetEventSlim())
			{
				Assert.True(pt.GetProviderExtApi().ProviderExtApi_RequestSettings(ss => { got = ss; done.Set(); }));
				Assert.True(done.Wait(20000), "no settings");
			}
			return got;
		}

		[Fact]
		public void AWrongSovokPasswordOpensTheSourcePageWithTheServicesMessage()
		{
			using (var env = new ProvidersEnv())
			using (var srv = new ServedFolder("accounts.txt", "u1 pw\n"))
			{
				var pt = AddThroughDialog<SovokTvProviderType>(env, ENetProvID.SovokTV, t =>
				{
					t.SetApiServerUrl(srv.Root + "/api");
					t.m_Login = "u1";
					t.m_Password = "wrong";
				});
				bool received = false;
				// the page's Login: the service has a settings request, which waits for the login
				Assert.True(pt.GetProviderExtApi().ProviderExtApi_RequestSettings(ss => received = true));
				Assert.True(SpinWait.SpinUntil(() => env.Dialogs.Errors.Contains("Incorrect login or password"), 20000), string.Join("\n", srv.Requests));
				UiThread.It.UIRunSyncAndWait(() => { });
				// no settings come over the message
				Assert.False(received);
				Assert.DoesNotContain(srv.Requests, q => q.Contains("/api/xml/settings"));
			}
		}

		[Fact]
		public void SovokAccountSettingsAreReadAndTheChosenServerIsSent()
		{
			using (var env = new ProvidersEnv())
			// the account, its settings and the streaming servers to choose from
			using (var srv = new ServedFolder("accounts.txt", "u1 pw\n", "settings.txt", "streamer=2\ntimezone=3\nbuffer=5000\n", "streamers.txt", "1 EU\n2 US\n"))
			{
				var pt = AddThroughDialog<SovokTvProviderType>(env, ENetProvID.SovokTV, t =>
				{
					t.SetApiServerUrl(srv.Root + "/api");
					t.m_Login = "u1";
					t.m_Password = "pw";
				});
				var ss = RequestSettings(pt);
				Assert.NotNull(ss);
				Assert.Equal("2", ss.m_SourceServer);
				Assert.Equal(new[] { "1|EU", "2|US" }, ss.m_SourceServerValues.Select(x => x.ID + "|" + x.Caption));
				Assert.Equal(TimeSpan.FromHours(3), ss.m_TimeZone);
				Assert.Equal(5000, ss.m_HttpCaching);

				// The settings panel's OK with another server chosen.
				var temp = new SessionSettings();
				temp.SetSettingsFrom(ss);
				temp.m_SourceServer = "1";
				Assert.True(pt.GetProviderExtApi().ProviderExtApi_ChangeServerSettingsIfNeed(temp));
				Assert.True(SpinWait.SpinUntil(() => pt.Api.m_SessionSettings.m_SourceServer == "1", 20000));
				Assert.Contains(srv.Requests, q => q.StartsWith("GET /api/xml/settings_set?MW_SSID=") && q.EndsWith("&query=set_settings&streamer=1"));
				Assert.Equal("1", RequestSettings(pt).m_SourceServer);
			}
		}

		[Fact]
		public void SyneNiaSettingsGiveTheTimeShiftCachingAndBitrateChoicesOnEveryRequest()
		{
			using (var env = new ProvidersEnv())
			using (var srv = new ServedFolder("api/login", "<response><sid>s1</sid></response>",
				"api/get_settings", "<response><settings><media_servers><item><id>m1</id><title>EU</title></item></media_servers><media_server_id>m1</media_server_id>" +
					"<timeshift><list><item>0</item><item>3</item></list></timeshift><http_caching><list><item>1000</item><item>3000</item></list></http_caching>" +
					"<bitrate><list><item><id>1500</id><title>SD</title></item><item><id>3000</id><title>HD</title></item></list></bitrate></settings></response>"))
			{
				var pt = AddThroughDialog<SyneNiaProviderType>(env, ENetProvID.SyneNia, t =>
				{
					t.SetApiServerUrl(srv.Root + "/api");
					t.m_Login = "u1";
					t.m_Password = "pw";
				});
				RequestSettings(pt);
				// the source's page opened again asks again: the same choices, none twice
				var ss = RequestSettings(pt);
				Assert.Equal(new[] { "m1|EU" }, ss.m_SourceServerValues.Select(x => x.ID + "|" + x.Caption));
				Assert.Equal(new[] { TimeSpan.Zero, TimeSpan.FromHours(3) }, ss.m_TimeZoneValues);
				Assert.Equal(new[] { 1000, 3000 }, ss.m_HttpCachingValues);
				Assert.Equal(new[] { "1500|SD", "3000|HD" }, ss.m_Bitrates.Select(x => x.ID + "|" + x.Caption));
			}
		}
	}
}
