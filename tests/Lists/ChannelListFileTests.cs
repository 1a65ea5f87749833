using System;
using System.Collections.Generic;
using System.Linq;
using BaseTypes;
using ChList;
using NoPCLImp;
using Xunit;

namespace Tests.Lists
{
	public class ChannelListFileTests
	{
		const string M3U = "#EXTM3U url-tvg=\"http://127.0.0.1/g.xml\"\n" +
			"#EXTINF:-1 tvg-id=\"one\" tvg-chno=\"5\" tvg-logo=\"http://127.0.0.1/1.png\" group-title=\"News\",One News\nhttp://127.0.0.1/1.ts\n" +
			"#EXTINF:-1 group-title=\"Sport\",Two Sport\nhttp://127.0.0.1/2.ts\n" +
			"#EXTINF:-1,Three\n#EXTGRP:Kids\nhttp://127.0.0.1/3.ts\n";

		[Fact]
		public void ImportedPlaylistIsSavedAndLoadedBack()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/list.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("list.m3u", M3U)), ref err));
			Assert.Equal(3, env.List.GetChannelsCount());
			var tree = env.List.FindTreeForProvider(prov);
			Assert.NotNull(tree);
			env.List.Save(new SaveParameters());

			var back = new ChannelList(env.ChannelsFolder);
			Assert.True(back.Load(null, true, null));
			Assert.Equal(3, back.GetChannelsCount());
			var t2 = back.GetTreesList().Single(t => t.GetType() == typeof(ChannelTree));
			Assert.Equal(tree.GetTreeCaption(), t2.GetTreeCaption());
			var one = t2.Enums_GetUniqueAllChannels().Single(c => c.m_Caption == "One News");
			Assert.Equal("http://127.0.0.1/1.ts", one.m_Url);
			Assert.Equal("News", one.m_FolderName);
			Assert.Equal(5, one.m_ChannelNumber);
			Assert.Equal("http://127.0.0.1/1.png", one.m__LogoUrl);
			Assert.Equal(new[] { "Kids", "News", "Sport" }, t2.RootNode.Nodes.Select(n => n.Text).OrderBy(s => s));
		}

		[Fact]
		public void NewChannelsOfALaterImportGoToTheLastImportedList()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/list.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("list.m3u", M3U)), ref err));
			Assert.Null(TreesManager.GetLastImportedList());
			// the first import was yesterday
			uint yesterday = ImportTimeTools.DateTime2ImportTime(DateTime.UtcNow.AddDays(-1));
			foreach (var c in env.List.GetAllChannels()) c.m_ImportTime = yesterday;

			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("list.m3u", M3U + "#EXTINF:-1 group-title=\"News\",Four\nhttp://127.0.0.1/4.ts\n")), ref err));
			var last = TreesManager.GetLastImportedList();
			Assert.NotNull(last);
			Assert.Equal(new[] { "Four" }, last.Enums_GetUniqueAllChannels().Select(c => c.m_Caption));
			// grouped by the import day
			Assert.Equal(DateTime.Now.ToShortDateString(), last.RootNode.Nodes.Single().Text);
		}

		[Fact]
		public void LocalFilesOfOneLocalDayWestOfUtcShareTheFolderOfThatDay()
		{
			using var env = new ListsEnv();
			string tz = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", "America/New_York");
			TimeZoneInfo.ClearCachedData();
			try
			{
				// 10:00 and 22:00 of 9 January in New York (UTC-5), the second already 10 January in UTC
				var files = new[] { new DateTime(2026, 1, 9, 15, 0, 0, DateTimeKind.Utc), new DateTime(2026, 1, 10, 3, 0, 0, DateTimeKind.Utc) }
					.Select(t => new Channel { m_ImportTime = ImportTimeTools.DateTime2ImportTime(t) }).ToList();
				ChListLastImported.CreateLocalFilesFolders(new ChListLastImported(), files, out var days);
				Assert.Equal(new[] { "2026.01.09" }, days.Values);
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", tz);
				TimeZoneInfo.ClearCachedData();
			}
		}

		[Fact]
		public void ChannelRecordKeepsLongTextsAndTaggedFields()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/list.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("list.m3u", M3U)), ref err));
			var ch = env.List.GetAllChannels().Single(c => c.m_Caption == "Two Sport");
			string caption = new string('c', 120), folder = "Folder " + new string('f', 40), url = "http://127.0.0.1/" + new string('u', 1100);
			ch.m_Caption = caption;
			ch.m_FolderName = folder;
			ch.m_Url = url;
			ch.m_ChannelNumber = 321;
			ch.m_EpgShift = TimeSpan.FromHours(-2);
			(ch.Network ??= new()).m_IptvUserAgent = "UA/1";
			ch.Network.m_CatchupType = ECatchupType.Flussonic;
			ch.SetFavorites(3, true);
			(ch.SubStreams ??= new()).m_AdditionLinks.Add(new AdditionLink { m_ID = 2, m_Caption = "backup", m_Url = "http://127.0.0.1/b" });
			// as the channel properties dialog saves it
			Assert.True(env.List.TrySaveSingleChannelFromBase(ch, ChList.Storage.ChannelsStorage.EQickSaveFields.All));

			var back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			var c2 = back.FindChannel(ch.m_ID);
			Assert.Equal(caption, c2.m_Caption);
			Assert.Equal(folder, c2.m_FolderName);
			Assert.Equal(url, c2.m_Url);
			Assert.Equal(321, c2.m_ChannelNumber);
			Assert.Equal(TimeSpan.FromHours(-2), c2.m_EpgShift);
			Assert.Equal("UA/1", c2.Network.m_IptvUserAgent);
			Assert.Equal(ECatchupType.Flussonic, c2.Network.m_CatchupType);
			Assert.Equal(1u << 3, c2.Favorites);
			Assert.Equal("http://127.0.0.1/b", c2.SubStreams.m_AdditionLinks.Single().m_Url);
			Assert.Equal(ch.m_EpgAlias.PackToString(), c2.m_EpgAlias.PackToString());
			Assert.Equal(ch.m_ID.GetAsString(), c2.m_ID.GetAsString());
		}

		[Fact]
		public void OrderOfTheListsIsKept()
		{
			using var env = new ListsEnv();
			string err = null;
			var a = ListsEnv.NewIptvSource("http://127.0.0.1/a.m3u");
			a.SetCaption("List A");
			Assert.True(a.ImportFile(new PclFileImp(env.WriteFile("a.m3u", M3U)), ref err));
			var b = ListsEnv.NewIptvSource("http://127.0.0.1/b.m3u");
			b.SetCaption("List B");
			Assert.True(b.ImportFile(new PclFileImp(env.WriteFile("b.m3u", "#EXTM3U\n#EXTINF:-1,Other\nhttp://127.0.0.1/o.ts\n")), ref err));
			Assert.Equal(new[] { "List A", "List B" }, env.List.GetTreesList().Select(t => t.GetTreeCaption()));
			env.List.ApplyTreesOrder(new List<ChannelTree> { env.List.FindTreeForProvider(b) });

			var back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			Assert.Equal(new[] { "List B", "List A" }, back.GetTreesList().Where(t => t.GetType() == typeof(ChannelTree)).Select(t => t.GetTreeCaption()));
			Assert.True(back.SelectList("List A", true));
			back.DeleteTree(back.FindTreeForProvider(a));
			back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			Assert.Equal(new[] { "List B" }, back.GetTreesList().Where(t => t.GetType() == typeof(ChannelTree)).Select(t => t.GetTreeCaption()));
		}

		[Fact]
		public void FirstImportOfASourceIsNotNewAfterRestart()
		{
			using var env = new ListsEnv();
			string err = null;
			var one = ListsEnv.NewIptvSource("http://127.0.0.1/one.m3u");
			Assert.True(one.ImportFile(new PclFileImp(env.WriteFile("one.m3u", "#EXTM3U\n#EXTINF:-1,Single\nhttp://127.0.0.1/s.ts\n")), ref err));
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/list.m3u");
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("list.m3u", M3U)), ref err));
			Assert.Null(TreesManager.GetLastImportedList());

			var back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			var last = TreesManager.GetLastImportedList();
			Assert.Empty(last == null ? new List<Channel>() : last.Enums_GetUniqueAllChannels());
		}

		[Fact]
		public void PlaylistChannelStaysTvAfterTwoRestarts()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/list.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("list.m3u", "#EXTM3U\n#EXTINF:-1,Chan\nhttp://127.0.0.1/c.ts\n")), ref err));
			var list = env.List;
			// the import, the first start (the base is saved again at exit), the second start
			for (int start = 0; start < 3; start++)
			{
				if (start > 0)
				{
					list.Save(new SaveParameters());
					list = new ChannelList(env.ChannelsFolder);
					Assert.True(list.Load(null, true, null));
				}
				// what PlaybackChannelTypeDetector reads: ChannelType == Radio plays as radio
				Assert.Equal(EChannelType.Tv, list.GetAllChannels().Single().ChannelType);
			}
		}

		[Fact]
		public void ListFileOfTheOlderFormatIsRead()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/list.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("list.m3u", M3U.Replace("#EXTM3U url-tvg=\"http://127.0.0.1/g.xml\"\n", "#EXTM3U\n#EXTINF:-1,Loose\nhttp://127.0.0.1/l.ts\n"))), ref err));
			var tree = env.List.FindTreeForProvider(prov);
			tree.Creator_Sort(ChList.Tree.ESortType.Caption);
			tree.DeleteSelectedOrList(new List<Node> { tree.Enums_GetAllChannelsNodes().Single(n => n.Text == "Two Sport") }, ChannelTree.EDeleteChannelsMode.ToTrush);
			string Shape(ChannelTree t) { return string.Join(";", t.RootNode.Nodes.Select(n => n.Type == Node.EType.Folder ? n.Text + "[" + string.Join(",", n.Nodes.Select(c => c.Text)) + "]" : n.Text)); }

			// a list written by the older version
			ChList.File.ChannelsTreeReaderOld.Save(tree, env.ChannelsFolder.OpenFileInfo("old.tree"));
			var old = new ChannelTree();
			Assert.True(old.Load("old.tree"));
			Assert.Equal("Kids[Three];News[One News];Sport[];Loose", Shape(tree));
			Assert.Equal(Shape(tree), Shape(old));
			Assert.Equal(tree.GetTreeCaption(), old.GetTreeCaption());
			Assert.Equal(ChList.Tree.ESortType.Caption, old.Parameters.m_SortType);
			Assert.True(old.Parameters.IsScanPointPresent(prov.GetShortProviderID()));
			Assert.Equal(new[] { "Two Sport" }, old.DeletedChannels.GetDeletedChannels().Select(c => c.m_Caption));
		}
}
}
