using System.IO;
using System.Linq;
using BaseTypes;
using ChList;
using ChList.Import;
using NoPCLImp;
using Xunit;

namespace Tests.Lists
{
	public class PlaylistImportTests
	{
		/// <summary>An XSPF playlist "My list" of tracks http://127.0.0.1/1.ts, 2.ts, ... with the given titles (vlc ids from 0), and the given vlc:node tree.</summary>
		static string Xspf(string nodes, params string[] titles) =>
			"<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<playlist xmlns=\"http://xspf.org/ns/0/\" xmlns:vlc=\"http://www.videolan.org/vlc/playlist/ns/0/\" version=\"1\">\n" +
			"<title>My list</title><trackList>" +
			string.Concat(titles.Select((t, i) => $"<track><location>http://127.0.0.1/{i + 1}.ts</location><title>{t}</title><extension application=\"http://www.videolan.org/vlc/playlist/0\"><vlc:id>{i}</vlc:id></extension></track>")) +
			"</trackList><extension application=\"http://www.videolan.org/vlc/playlist/0\">" + nodes + "</extension></playlist>\n";

		[Fact]
		public void SameNamesInOneGroupStayTwoChannels()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/d.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("d.m3u",
				"#EXTM3U\n#EXTINF:-1 group-title=\"G\",Same\nhttp://127.0.0.1/a.ts\n#EXTINF:-1 group-title=\"G\",Same\nhttp://127.0.0.1/b.ts\n")), ref err));
			var all = env.List.GetAllChannels();
			Assert.Equal(2, all.Count);
			Assert.Equal(new[] { "http://127.0.0.1/a.ts", "http://127.0.0.1/b.ts" }, all.Select(c => c.m_Url).OrderBy(u => u));
		}

		[Fact]
		public void XspfTracksAndFoldersBecomeChannels()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/p.xspf");
			string xspf = Xspf("<vlc:node title=\"Films\"><vlc:item tid=\"1\"/><vlc:item tid=\"2\"/></vlc:node>", "One", "Two", "Three");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("p.xspf", xspf)), ref err));
			var all = env.List.GetAllChannels().OrderBy(c => c.m_IndexInSourceList).ToList();
			Assert.Equal(new[] { "Two", "Three", "One" }, all.Select(c => c.m_Caption));
			Assert.Equal(new[] { "Films", "Films", "" }, all.Select(c => c.m_FolderName));
			Assert.Equal("My list", prov.GetCaption());
			// the tree file stores these generated IDs without SIDs: they are found again after a restart
			var back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			Assert.Equal(new[] { "One", "Three", "Two" }, back.FindTreeForProvider(prov).Enums_GetUniqueAllChannels().Select(c => c.m_Caption).OrderBy(c => c));
		}

		[Fact]
		public void XspfEmptyFolderLeavesLaterFoldersAtTop()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/e.xspf");
			string xspf = Xspf("<vlc:node title=\"Empty\"/><vlc:node title=\"Films\"><vlc:item tid=\"1\"/></vlc:node>", "One", "Two");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("e.xspf", xspf)), ref err));
			var all = env.List.GetAllChannels().OrderBy(c => c.m_IndexInSourceList).ToList();
			Assert.Equal(new[] { "Two", "One" }, all.Select(c => c.m_Caption));
			Assert.Equal(new[] { "Films", "" }, all.Select(c => c.m_FolderName));
		}

		[Fact]
		public void XspfTrackOfANestedFolderIsALinkOfTheChannelBefore()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/n.xspf");
			string xspf = Xspf("<vlc:node title=\"Films\"><vlc:item tid=\"0\"/><vlc:node title=\"HD\"><vlc:item tid=\"1\"/></vlc:node></vlc:node>", "One", "Two");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("n.xspf", xspf)), ref err));
			var one = Assert.Single(env.List.GetAllChannels());
			Assert.Equal(("One", "Films"), (one.m_Caption, one.m_FolderName));
			Assert.NotNull(one.SubStreams);
			var link = Assert.Single(one.SubStreams.m_AdditionLinks);
			Assert.Equal(("Films\\HD\\Two", "http://127.0.0.1/2.ts"), (link.m_Caption, link.m_Url));
		}

		[Fact]
		public void W3uStationsGetGroupAndHeaders()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/s.w3u");
			string w3u = "{\"name\":\"Radio\",\"author\":\"me\",\"groups\":[{\"name\":\"Music\",\"stations\":[" +
				"{\"name\":\"Jazz\",\"url\":\"http://127.0.0.1/jazz\",\"image\":\"http://127.0.0.1/j.png\",\"userAgent\":\"UA1\",\"referer\":\"http://127.0.0.1/\"}," +
				"{\"name\":\"Rock\",\"url\":\"http://127.0.0.1/rock\"}]}]}";
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("s.w3u", w3u)), ref err));
			var all = env.List.GetAllChannels().OrderBy(c => c.m_Caption).ToList();
			Assert.Equal(new[] { "Jazz", "Rock" }, all.Select(c => c.m_Caption));
			Assert.All(all, c => Assert.Equal("Music", c.m_FolderName));
			Assert.Equal("UA1", all[0].Network.m_IptvUserAgent);
			Assert.Equal("http://127.0.0.1/j.png", all[0].m__LogoUrl);
		}

		[Fact]
		public void W3uEachGroupKeepsItsOwnStations()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/g.w3u");
			string w3u = "{\"name\":\"Radio\",\"groups\":[" +
				"{\"name\":\"Music\",\"stations\":[{\"name\":\"Jazz\",\"url\":\"http://127.0.0.1/jazz\"}]}," +
				"{\"name\":\"News\",\"stations\":[{\"name\":\"World\",\"url\":\"http://127.0.0.1/world\"}]}]}";
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("g.w3u", w3u)), ref err));
			var all = env.List.GetAllChannels().OrderBy(c => c.m_Caption).ToList();
			Assert.Equal(new[] { "Jazz", "World" }, all.Select(c => c.m_Caption));
			Assert.Equal(new[] { "Music", "News" }, all.Select(c => c.m_FolderName));
		}

		[Fact]
		public void ExportedPlaylistReadsBackWithGroupsNumbersAndLogos()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/e.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("e.m3u",
				"#EXTM3U\n#EXTINF:-1 tvg-chno=\"7\" tvg-logo=\"http://127.0.0.1/n.png\" group-title=\"News\",Daily \"News\", late\nhttp://127.0.0.1/n.ts\n" +
				"#EXTINF:-1 group-title=\"Kids\",Cartoons\nhttp://127.0.0.1/k.ts\n")), ref err));
			var tree = env.List.FindTreeForProvider(prov);
			Assert.True(M3uFormat.IsGoodForExportToM3u(tree));
			string outName = Path.Combine(env.Dir, "out.m3u");
			Assert.True(M3uFormat.ExportToM3u(tree, outName));

			var list = new System.Collections.Generic.List<BaseImportedChannel>();
			M3uFormat.Parse(File.ReadAllText(outName), list, new M3uFormat.M3uFileInfo());
			var n = list.Single(c => c.Url == "http://127.0.0.1/n.ts");
			Assert.Equal("Daily \"News\", late", n.Name);
			Assert.Equal("News", n.Group.Name);
			Assert.Equal(7, n.ChannelNumber);
			Assert.Equal("http://127.0.0.1/n.png", n.IconUrl);
			Assert.Equal("Kids", list.Single(c => c.Url == "http://127.0.0.1/k.ts").Group.Name);
			Assert.False(M3uFormat.IsGoodForExportToM3u(new ChannelTree()));
		}

		[Fact]
		public void HeaderGuideLinkIsTakenAlsoAfterABom()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/bom.m3u");
			string path = Path.Combine(env.Dir, "bom.m3u");
			File.WriteAllText(path, "#EXTM3U x-tvg-url=\"http://127.0.0.1/epg.xml.gz\"\r\n#EXTINF:-1 tvg-name=\"Named\",\r\nhttp://127.0.0.1/n.ts\r\n", new System.Text.UTF8Encoding(true));
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(path), ref err));
			Assert.Equal(new[] { "http://127.0.0.1/epg.xml.gz" }, prov.m_XmlTvLinks.Select(x => x.Url));
			Assert.Equal("Named", env.List.GetAllChannels().Single().m_Caption);
		}
}
}
