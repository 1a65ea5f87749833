using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BaseTypes;
using ExchangeHub;
using Providers;
using Providers.Devices;
using VOD;
using VOD.VodSources.VODList;
using Xunit;

namespace Tests.Lists
{
	public class VodTests
	{
		/// <summary>The VOD screen as the processor sees it: keeps the lists that arrive.</summary>
		sealed class Ui : VodProcessor.IVodProcessorUIOwner
		{
			public readonly List<FilmsReceiverParams> Received = new();
			public readonly SemaphoreSlim Got = new(0);
			public string StartError = "none";
			public void IVodProcessorOwner_AfterStarted(string err) { StartError = err; }
			public void IVodProcessorOwner_BeforeNewRequest(bool beforeNewChannels) { }
			public void IVodProcessorOwner_FilesReceived(FilmsReceiverParams p, bool IsFirst) { lock (Received) Received.Add(p); Got.Release(); }
			public void IVodProcessorOwner_Progress(string progress) { }
			public void IVodProcessorOwner_FileDetailsReceived(VodNode vn, ApiCommandErrorArgs args, ERequestDetailsTag tag) { }

			public FilmsReceiverParams Next()
			{
				Assert.True(Got.Wait(TimeSpan.FromSeconds(10)));
				lock (Received) return Received[^1];
			}
		}

		/// <summary>A film-list source for the list file, added as the TV sources dialog adds one, opened in the VOD screen.</summary>
		static VodProcessor Start(string list, out Ui ui) { return Open(AddSource(list), out ui); }

		static IVodSource AddSource(string list)
		{
			DeviceIDWT dev = VirtualDevID.GetUniqDeviceID(NetProviders.g_VodList.m_BaseDeviceID);
			ProviderType pt = NetProviders.CreateProviderTypeDeviceID(dev);
			pt.DeviceInfo = new DeviceInfoWrapper(NetProviders.g_VodList, true) { m_ID = dev, Enabled = true };
			var prov = (VodListProvider)pt.GetProvidersOfTuner(EGetProvidersType.All)[0];
			prov.SetUrl(list);
			TvSourcesManager._m.AddNewNetProviderTuner(pt);
			return prov.ProviderExtApi_GetVodSource();
		}

		/// <summary>The VOD screen opened on that source (UicVodManager.StartUsing).</summary>
		static VodProcessor Open(IVodSource src, out Ui ui)
		{
			var vp = new VodProcessor();
			vp.ConnectUI(ui = new Ui(), src);
			return vp;
		}

		[Fact]
		public void FilmListSourceDeliversGenresAndFilms()
		{
			using var env = new ListsEnv();
			string list = env.WriteFile("films.m3u", "#EXTM3U\n" +
				"#EXTINF:-1 tvg-logo=\"http://127.0.0.1/a.jpg\" group-title=\"Comedy\",Film A\nhttp://127.0.0.1/a.mp4\n" +
				"#EXTINF:-1 group-title=\"Drama\",Film B\nhttp://127.0.0.1/b.mkv?t=1\n" +
				"#EXTINF:-1 group-title=\"Comedy\",Film C\nhttp://127.0.0.1/c.mp4\n");
			var vp = Start(list, out var ui);
			try
			{
				var root = ui.Next();
				Assert.Null(ui.StartError);
				Assert.Null(root.Error);
				Assert.Equal(new[] { "Comedy", "Drama" }, root.SubList.Select(n => n.GetCaption()));
				Assert.All(root.SubList, n => Assert.IsType<VodGenreFolder2>(n.Item));

				Assert.True(vp.DoItem(root.SubList[0]));
				var comedy = ui.Next();
				Assert.Equal(new[] { "Film A", "Film C" }, comedy.SubList.Select(n => n.GetCaption()));
				var a = (VodFilm)comedy.SubList[0].Item;
				Assert.Equal("http://127.0.0.1/a.mp4", a.SingleFile.Url);
				Assert.Equal("http://127.0.0.1/a.jpg", a.GetSmallCoverUrl());
				Assert.True(comedy.SubList[0].IsDataReady2());
				Assert.Same(root.SubList[0], comedy.SubList[0].Parent);

				Assert.True(vp.DoBack());
				Assert.True(vp.DoItem(ui.Next().SubList.Single(n => n.GetCaption() == "Drama")));
				Assert.Equal("mkv", ((VodFilm)ui.Next().SubList.Single().Item).SingleFile.Format);
			}
			finally
			{
				vp.Stop();
			}
		}

		/// <summary>A list whose address failed is not kept as the source's films: opened again once the address answers, it loads.</summary>
		[Fact]
		public void AFailedListLoadsOnceItsAddressAnswers()
		{
			using var env = new ListsEnv();
			var src = AddSource(Path.Combine(env.Dir, "later.m3u"));
			var vp = Open(src, out var ui);
			Assert.NotNull(ui.Next().Error);
			vp.Stop();

			env.WriteFile("later.m3u", "#EXTM3U\n#EXTINF:-1,Film A\nhttp://127.0.0.1/a.mp4\n");
			vp = Open(src, out ui);
			try
			{
				Assert.Equal("Film A", ui.Next().SubList.Single().GetCaption());
			}
			finally
			{
				vp.Stop();
			}
		}

		[Fact]
		public void JsonListGivesFilmsAndSerialsWithSeasons()
		{
			using var env = new ListsEnv();
			string list = env.WriteFile("films.json", "{\"films\":[" +
				"{\"id\":\"f1\",\"name\":\"Film\",\"url\":\"http://127.0.0.1/f.mp4\",\"poster\":\"http://127.0.0.1/f.jpg\",\"year\":2001,\"description\":\"About\"}," +
				"{\"name\":\"Serial\",\"seasons\":[{\"name\":\"Season 1\",\"series\":[{\"name\":\"E1\",\"url\":\"http://127.0.0.1/e1.mp4\"},{\"name\":\"E2\",\"url\":\"http://127.0.0.1/e2.mp4\"}]}," +
				"{\"name\":\"Season 2\",\"series\":[{\"name\":\"E3\",\"url\":\"http://127.0.0.1/e3.mp4\"}]}]}]}");
			var vp = Start(list, out var ui);
			try
			{
				var root = ui.Next().SubList;
				Assert.Equal(new[] { "Film", "Serial" }, root.Select(n => n.GetCaption()));
				var fi = root[0].FilmInfo_Get();
				Assert.Equal(2001, fi.Year);
				Assert.Equal("About", fi.ShortDescription);
				Assert.Equal("http://127.0.0.1/f.mp4", ((VodFilm)root[0].Item).SingleFile.Url);

				Assert.True(vp.DoItem(root[1]));
				var seasons = ui.Next().SubList;
				Assert.Equal(new[] { "Season 1", "Season 2" }, seasons.Select(n => n.GetCaption()));
				Assert.True(vp.DoItem(seasons[0]));
				Assert.Equal(new[] { "E1", "E2" }, ui.Next().SubList.Select(n => n.GetCaption()));
			}
			finally
			{
				vp.Stop();
			}
		}

		[Fact]
		public void FavouriteFilmsAreKeptPerSource()
		{
			using var env = new ListsEnv();
			var a = AddSource(env.WriteFile("a.m3u", "#EXTM3U\n#EXTINF:-1,Film A\nhttp://127.0.0.1/a.mp4\n#EXTINF:-1,Film Z\nhttp://127.0.0.1/z.mp4\n"));
			var b = AddSource(env.WriteFile("b.m3u", "#EXTM3U\n#EXTINF:-1,Film B\nhttp://127.0.0.1/b.mp4\n"));
			var vp = Open(a, out var ui);
			vp.GetVodFavoritesList().Add(ui.Next().SubList[0]);
			vp.Stop();

			vp = Open(b, out ui);
			ui.Next();
			vp.SelectFavoritesList(true);
			Assert.Empty(ui.Next().SubList);
			vp.Stop();

			vp = Open(a, out ui);
			ui.Next();
			vp.SelectFavoritesList(true);
			var fav = ui.Next().SubList.Single();
			Assert.Equal("Film A", fav.GetCaption());
			Assert.Equal("http://127.0.0.1/a.mp4", ((VodFilm)fav.Item).SingleFile.Url);
			vp.Stop();
		}

		sealed class SourceOwner : IVodSourceOwner
		{
			public FilmsReceiverParams Films;
			public void IVodSourceOwner_InitDataReceived(string err) { }
			public void IVodSourceOwner_Request(List<VodNode> path) { }
			public void IVodSourceOwner_FilesReceived(FilmsReceiverParams p) { Films = p; }
			public void IVodSourceOwner_FileDetailsReceived(VodNode vn, ApiCommandErrorArgs args, ERequestDetailsTag tag) { }
			public void IVodSourceOwner_Progress(VodPath path, string progress) { }
		}

		/// <summary>A channel list saved in the VOD path (by the ID the source gives it, as VodRequestParams.Load reads it back) opens again in that list.</summary>
		[Fact]
		public void ChannelListRestoredByRawIdIsListedAgain()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/r.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new NoPCLImp.PclFileImp(env.WriteFile("r.m3u", "#EXTM3U\n#EXTINF:-1,One\nhttp://127.0.0.1/1.ts\n")), ref err));
			var req = new VodRequestParams();
			var src = new VOD.VodSources.ChListVodSource();
			var owner = new SourceOwner();
			src.IVodSource_RequestInitData(owner, req);
			// the list's folder as the source lists it, its ID as Save writes it
			src.IVodSource_RequestFilms(req, new VodAdditionRequestParams());
			string id = owner.Films.SubList.Single(n => n.GetCaption() == env.List.FindTreeForProvider(prov).RootNode.Text).ID;
			VOD.VodSources.ChListVodSource.DoRawPathIfNeed(req, new List<string> { id });
			src.IVodSource_RequestFilms(req, new VodAdditionRequestParams());
			src.IVodSource_BeforeDestroy();
			Assert.Equal(new[] { "One" }, owner.Films.SubList.Select(n => n.GetCaption()));
		}
}
}
