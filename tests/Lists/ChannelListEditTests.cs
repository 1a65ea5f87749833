using System.Collections.Generic;
using System.Linq;
using BaseTypes;
using ChList;
using ChList.Tree;
using NoPCLImp;
using Xunit;

namespace Tests.Lists
{
	public class ChannelListEditTests
	{
		const string M3U = "#EXTM3U\n" +
			"#EXTINF:-1 group-title=\"News\",Alpha\nhttp://127.0.0.1/a.ts\n" +
			"#EXTINF:-1 group-title=\"News\",Bravo\nhttp://127.0.0.1/b.ts\n" +
			"#EXTINF:-1 group-title=\"Kids\",Charlie\nhttp://127.0.0.1/c.ts\n";

		static ChannelTree Import(ListsEnv env, out global::Providers.IptvProvider prov)
		{
			prov = ListsEnv.NewIptvSource("http://127.0.0.1/e.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("e.m3u", M3U)), ref err));
			return env.List.FindTreeForProvider(prov);
		}

		static Node Ch(ChannelTree t, string caption) { return t.Enums_GetAllChannelsNodes().Single(n => n.Text == caption); }
		static string[] Captions(ChannelTree t) { return t.Enums_GetAllChannelsNodes().Select(n => n.Text).ToArray(); }

		[Fact]
		public void DeletedChannelStaysOutOnReimportUntilUndeleted()
		{
			using var env = new ListsEnv();
			var tree = Import(env, out var prov);
			tree.DeleteSelectedOrList(new List<Node> { Ch(tree, "Bravo") }, ChannelTree.EDeleteChannelsMode.ToTrush);
			Assert.DoesNotContain("Bravo", Captions(tree));
			Assert.Equal(new[] { "Bravo" }, tree.DeletedChannels.GetDeletedChannels().Select(c => c.m_Caption));

			// the source is read again: the trash keeps the channel out, also after a restart
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("e.m3u", M3U)), ref err));
			Assert.DoesNotContain("Bravo", Captions(tree));
			var back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			var tree2 = back.FindTreeForProvider(prov);
			Assert.DoesNotContain("Bravo", Captions(tree2));

			tree2.UndeleteChannels(tree2.DeletedChannels.GetDeletedChannels());
			Assert.Contains("Bravo", Captions(tree2));
			Assert.Empty(tree2.DeletedChannels.GetDeletedChannels());
		}

		[Fact]
		public void DeleteFromBaseRemovesTheChannelEverywhere()
		{
			using var env = new ListsEnv();
			var tree = Import(env, out _);
			var alpha = Ch(tree, "Alpha").Channel;
			alpha.SetFavorites(0, true);
			FavoritesTree.stAfterChangeAttr(new List<Node> { Ch(tree, "Alpha") }, 0);
			tree.DeleteSelectedOrList(new List<Node> { Ch(tree, "Alpha") }, ChannelTree.EDeleteChannelsMode.FromBase);
			Assert.Null(env.List.FindChannel(alpha.m_ID));
			Assert.DoesNotContain("Alpha", Captions(tree));
			Assert.All(env.List.GetTreesList(), t => Assert.Null(t.FindChannel(alpha)));
			var back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			Assert.Equal(2, back.GetChannelsCount());
		}

		[Fact]
		public void FavouritesListFollowsTheChannelsFlagsAndIsKept()
		{
			using var env = new ListsEnv();
			var tree = Import(env, out _);
			foreach (var name in new[] { "Charlie", "Alpha" })
			{
				// as the FavoriteStateSwitch action does
				var n = Ch(tree, name);
				n.Channel.SetFavorites(2, true);
				FavoritesTree.stAfterChangeAttr(new List<Node> { n }, 2);
			}
			var fav = TreesManager.GetFavoritesTree().Single();
			Assert.Equal(new[] { "Charlie", "Alpha" }, Captions(fav));

			var back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			var fav2 = TreesManager.GetFavoritesTree().Single();
			Assert.Equal(new[] { "Charlie", "Alpha" }, Captions(fav2));
			fav2.SetTreeCaption("Evening");
			back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			fav2 = TreesManager.GetFavoritesTree().Single();
			Assert.Equal("Evening", fav2.GetTreeCaption());

			foreach (var n in fav2.Enums_GetAllChannelsNodes())
			{
				n.Channel.SetFavorites(2, false);
				FavoritesTree.stAfterChangeAttr(new List<Node> { n }, 2);
			}
			Assert.Empty(TreesManager.GetFavoritesTree());
		}

		[Fact]
		public void CopyToFolderAndClipboardTextInsertTheChannel()
		{
			using var env = new ListsEnv();
			var tree = Import(env, out _);
			var kids = tree.RootNode.Nodes.Single(n => n.Text == "Kids");
			var alpha = Ch(tree, "Alpha").Channel;
			// the "Copy to" menu
			Assert.True(tree.InsertFromText(alpha.m_ID.GetAsString(), kids, true));
			Assert.Equal(new[] { "Charlie", "Alpha" }, kids.Nodes.Select(n => n.Text));
			// a folder line then a channel: the folder goes to the top level, the channel into it
			Assert.True(tree.InsertFromText(">Mine\n" + alpha.m_ID.GetAsString() + "\n", null, true));
			var mine = tree.RootNode.Nodes.Single(n => n.Text == "Mine");
			Assert.Equal(new[] { "Alpha" }, mine.Nodes.Select(n => n.Text));

			var back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			var t2 = back.GetTreesList().Single(t => t.GetType() == typeof(ChannelTree));
			Assert.Equal(new[] { "Charlie", "Alpha" }, t2.RootNode.Nodes.Single(n => n.Text == "Kids").Nodes.Select(n => n.Text));
			Assert.Equal(new[] { "Alpha" }, t2.RootNode.Nodes.Single(n => n.Text == "Mine").Nodes.Select(n => n.Text));
		}

		[Fact]
		public void RegroupSortAndUndoRedo()
		{
			using var env = new ListsEnv();
			var tree = Import(env, out _);
			var before = Captions(tree);
			Assert.Equal(2, tree.RootNode.Nodes.Count(n => n.Type == Node.EType.Folder));

			tree.Creator_Regroup(EGroupType.None);
			tree.Creator_Sort(ESortType.Caption);
			Assert.All(tree.RootNode.Nodes, n => Assert.Equal(Node.EType.Channel, n.Type));
			Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, Captions(tree));

			Assert.True(tree.m_History.IsPossibleUndo());
			tree.m_History.Undo();
			tree.m_History.Undo();
			Assert.Equal(2, tree.RootNode.Nodes.Count(n => n.Type == Node.EType.Folder));
			Assert.Equal(before, Captions(tree));
			Assert.True(tree.m_History.IsPossibleRedo());
			tree.m_History.Redo();
			Assert.All(tree.RootNode.Nodes, n => Assert.Equal(Node.EType.Channel, n.Type));
		}

		/// <summary>The adult mark is one state: the parental list and the channel's flag change together.</summary>
		[Fact]
		public void AdultMarkSetsTheParentalListAndTheChannelsFlag()
		{
			using var env = new ListsEnv();
			var ch = Ch(Import(env, out _), "Alpha").Channel;
			var pc = new ParentControl();
			pc.SetChannelAdultChannelState(ch, true, false);
			Assert.True(pc.IsAdultChannel(ch.m_ID) && ch.IsFlag(EChFlags.AdultChannel));
			pc.SetChannelAdultChannelState(ch, false, false);
			Assert.False(pc.IsAdultChannel(ch.m_ID) || ch.IsFlag(EChFlags.AdultChannel));
		}

		/// <summary>Undo and Redo keep the node of a folder that stays (the one a list shows) and put the restored channels in it.</summary>
		[Fact]
		public void UndoKeepsTheShownFolderNode()
		{
			using var env = new ListsEnv();
			var tree = Import(env, out _);
			var news = tree.RootNode.Nodes.Single(n => n.Text == "News");
			tree.DeleteSelectedOrList(new List<Node> { Ch(tree, "Bravo") }, ChannelTree.EDeleteChannelsMode.ToTrush);
			Assert.Equal(new[] { "Alpha" }, news.Nodes.Select(n => n.Text));
			tree.m_History.Undo();
			Assert.Same(news, tree.RootNode.Nodes.Single(n => n.Text == "News"));
			Assert.Equal(new[] { "Alpha", "Bravo" }, news.Nodes.Select(n => n.Text));
			tree.m_History.Redo();
			Assert.Equal(new[] { "Alpha" }, news.Nodes.Select(n => n.Text));
		}

		/// <summary>A selection whose folder was rebuilt since (a regroup, an update) is no longer in the tree: its delete throws nothing.</summary>
		[Fact]
		public void DeleteOfASelectionWhoseFolderWasRebuilt()
		{
			using var env = new ListsEnv();
			var tree = Import(env, out _);
			var selected = tree.RootNode.Nodes.Single(n => n.Text == "News").Nodes.ToList();
			tree.Creator_Regroup(tree.Parameters.m_GroupType);
			tree.DeleteSelectedOrList(selected, ChannelTree.EDeleteChannelsMode.ToTrush);
			Assert.Equal(3, Captions(tree).Length);
		}

		[Fact]
		public void RenameAndRenumberSurviveAnUpdateOfTheSource()
		{
			using var env = new ListsEnv();
			var tree = Import(env, out var prov);
			Assert.True(tree.OnRename(Ch(tree, "Alpha"), "My Alpha"));
			tree.RenumberChannels(ChannelTree.ERenumberMode.ByIndex);
			var numbers = tree.Enums_GetAllChannelsNodes().Select(n => n.Text + "=" + n.Channel.m_ChannelNumber).ToArray();
			Assert.Equal(new[] { 1, 2, 3 }, tree.Enums_GetAllChannelsNodes().Select(n => n.Channel.m_ChannelNumber).OrderBy(x => x));

			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("e.m3u", M3U)), ref err));
			Assert.Equal(3, env.List.GetChannelsCount());
			var back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			Assert.Equal(numbers, back.FindTreeForProvider(prov).Enums_GetAllChannelsNodes().Select(n => n.Text + "=" + n.Channel.m_ChannelNumber));
			Assert.Contains("My Alpha=", string.Join(";", numbers));
		}

		[Fact]
		public void ChannelsOfAChosenSourceAreRemovedFromTheBase()
		{
			using var env = new ListsEnv();
			var tree = Import(env, out var prov);
			var other = ListsEnv.NewIptvSource("http://127.0.0.1/o.m3u");
			string err = null;
			Assert.True(other.ImportFile(new PclFileImp(env.WriteFile("o.m3u", "#EXTM3U\n#EXTINF:-1,Other\nhttp://127.0.0.1/o.ts\n")), ref err));

			// the "Remove channels from base" dialog: sources with their channel counts, then the chosen ones go
			var sources = InfoFunctions.GetScanPointsAndCount(env.List.GetSubChannelListProc(ChList.Storage.ESubListType.All));
			Assert.Equal(new[] { 3, 1 }, sources.Select(x => x.Counter));
			env.List.RemoveScanPointsFromBase(new List<ShortProviderID> { sources[0].ID });
			Assert.Equal(new[] { "Other" }, env.List.GetAllChannels().Select(c => c.m_Caption));
			Assert.Empty(tree.Enums_GetAllChannelsNodes());

			var back = new ChannelList(env.ChannelsFolder);
			back.Load(null, true, null);
			Assert.Equal(new[] { "Other" }, back.GetAllChannels().Select(c => c.m_Caption));
			Assert.Null(back.FindTreeForProvider(prov));
		}
}
}
