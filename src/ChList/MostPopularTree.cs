using System.Collections.Generic;
using BaseTypes;
using ChList.Helpers;

namespace ChList
{
	/// <summary>The predefined list of the most watched channels (by their play counter).</summary>
	public class MostPopularTree : ChannelTree
	{
		public static string FILE_NAME = "MostPopular.tree";

		public MostPopularTree()
		{
			Parameters.m_SortType = Tree.ESortType.Popularity;
			Parameters.m_GroupType = Tree.EGroupType.None;
			Parameters.m_FileName = FILE_NAME;
			m_NameForSave3 = FILE_NAME;
		}

		public override string GetTreeCaption() { return PredefindedTreeCaptions._m.GetMostPopularCaption(); }
		public override void SetTreeCaption(string s) { PredefindedTreeCaptions._m.SetMostPopularCaption(s); }

		public override EListCaps Info_GetCaps(Node n, bool isMask, out Tree.EGroupType[] groups)
		{
			EListCaps caps = base.Info_GetCaps(n, isMask, out groups);
			groups = null;
			return caps & ~(EListCaps.Sortable | EListCaps.SortBy | EListCaps.GroupBy | EListCaps.Renumber | EListCaps.NewFolderChannel | EListCaps.AddTreeMenu | EListCaps.Paste | EListCaps.Cut | EListCaps.MoveTo);
		}

		/// <summary>Refills the list with the channels played most, up to the configured count.</summary>
		public void TotalRecreate2()
		{
			List<Channel> all = ChannelList._m.GetSubChannelListProc(Storage.ESubListType.All);
			all.RemoveAll(c => c.m_ChCounter == 0);
			all.Sort((a, b) => b.m_ChCounter.CompareTo(a.m_ChCounter));
			if (all.Count > ChListOptions._m.m_MostPopularSettings.m_Count)
				all.RemoveRange(ChListOptions._m.m_MostPopularSettings.m_Count, all.Count - ChListOptions._m.m_MostPopularSettings.m_Count);
			lock (_csNodes)
			{
				RootNode.Nodes.Clear();
				foreach (var c in all)
					RootNode.Nodes.Add(new Node(c));
			}
			Save(null);
			ChannelList._m.GetUiChannelTreeIfCurrent(this)?.TotalRecreate();
		}

		/// <summary>Creates or removes the list as the option says, and keeps the option.</summary>
		public static void RefreshMostPopularListState()
		{
			ChListOptions._m.Save();
			var tree = TreesManager.GetMostPopularList();
			if (!ChListOptions._m.m_bShowMostPopularChannels)
			{
				if (tree != null) ChannelList._m.DeleteTree(tree);
				return;
			}
			if (tree == null)
			{
				tree = new MostPopularTree();
				ChannelList._m.AddNewTree(tree, tree.GetTreeCaption(), true);
			}
			tree.TotalRecreate2();
		}

		/// <summary>Resets the play counters of all channels.</summary>
		public static void ClearMostPopular()
		{
			List<uint> devs = new();
			foreach (var c in ChannelList._m.GetSubChannelListProc(Storage.ESubListType.All))
				if (c.m_ChCounter != 0)
				{
					c.m_ChCounter = 0;
					if (!devs.Contains(c.m_ID.m_DevID.All)) devs.Add(c.m_ID.m_DevID.All);
				}
			if (devs.Count > 0)
				ChannelList._m.Save(new SaveParameters { bIncludeTrees = false, DevIDList = devs });
			TreesManager.GetMostPopularList()?.TotalRecreate2();
		}

		public static void stAfterChannelClick(Channel ch)
		{
			TreesManager.GetMostPopularList()?.TotalRecreate2();
		}
	}
}
