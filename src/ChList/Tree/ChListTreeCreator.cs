using System;
using System.Collections.Generic;
using BaseTypes;

namespace ChList.Tree
{
	/// <summary>Builds the nodes of a tree from channels: puts each channel into the folder of its group and sorts.</summary>
	public class ChListTreeCreator
	{
		readonly ChannelTree m_Tree;
		public ChListTreeCreator(ChannelTree tree) { m_Tree = tree; }

		NodesCollection Root { get { return m_Tree.RootNode.Nodes; } }

		public static string GetGroupName(Channel c, EGroupType gt)
		{
			switch (gt)
			{
				case EGroupType.Source: return TALSALIA.Loc.GetTunerTypeCaption(c.m_TunerType);
				case EGroupType.NetworkName2:
				case EGroupType.ProviderName: return c.DVB?.m_NetworkName;
				case EGroupType.Transponder: return Tools.ChannelsInfoExt.GetTransponderCaption(c);
				case EGroupType.ImportedTime: return c.m_ImportTime == 0 ? null : ImportTimeTools.ImportTime2DateTime(c.m_ImportTime).ToLocalTime().ToShortDateString();
				case EGroupType.HostOrIP: return Uri.TryCreate(c.m_Url, UriKind.Absolute, out Uri u) ? u.Host : null;
				case EGroupType.Genre: return c.FileMetaData?.m_Genres ?? c.m_FolderName;
				case EGroupType.Folder: return c.m_FolderName;
				case EGroupType.Performers: return c.FileMetaData?.m_Performers;
				case EGroupType.Album: return c.FileMetaData?.m_Album;
				default: return null;
			}
		}

		/// <summary>Without append the tree is rebuilt from list; with append only channels not yet in the tree are added.</summary>
		public void FillGroupAndSoftFromList(List<Channel> list, bool append)
		{
			HashSet<Channel> present = new();
			if (append)
			{
				List<Channel> cur = new();
				ChListTreeInfo.Enums_GetAllChannelsNotUnique(cur, Root);
				present.UnionWith(cur);
			}
			else
				Root.Clear();
			Dictionary<string, Node> folders = new();
			foreach (Node n in Root)
				if (n.Type == Node.EType.Folder && n.Text != null)
					folders[n.Text] = n;
			EGroupType gt = m_Tree.Parameters.m_GroupType;
			foreach (var c in list)
			{
				if (!present.Add(c))
					continue;
				string g = GetGroupName(c, gt);
				if (string.IsNullOrEmpty(g))
				{
					Root.Add(new Node(c));
					continue;
				}
				if (!folders.TryGetValue(g, out Node f))
				{
					f = new Node(g, new NodesCollection());
					folders[g] = f;
					Root.Add(f);
				}
				f.Nodes.Add(new Node(c));
			}
			if (m_Tree.Parameters.m_SortType != ESortType.Unsort)
				SortNodesCollection(Root);
		}

		public void SortNodesCollection(NodesCollection nodes)
		{
			var arr = nodes.ToArray();
			// a stable sort keeps the source order of equal entries
			var sorted = new List<Node>(System.Linq.Enumerable.OrderBy(arr, x => x, m_Tree.SortComparer));
			nodes.Clear();
			nodes.AddRange(sorted);
			foreach (Node n in nodes)
				if (n.Type == Node.EType.Folder)
					SortNodesCollection(n.Nodes);
		}

		/// <summary>Rebuilds the tree from the channel base (the channels this tree accepts). True when the channels changed.</summary>
		public bool RecreateDynamicTreeWithoutSave(List<Channel> allChannelsInBase)
		{
			List<Channel> old = new();
			ChListTreeInfo.Enums_GetAllChannelsNotUnique(old, Root);
			List<Channel> list = allChannelsInBase.FindAll(m_Tree.IsFilteredForList);
			FillGroupAndSoftFromList(list, false);
			List<Channel> now = new();
			ChListTreeInfo.Enums_GetAllChannelsNotUnique(now, Root);
			if (old.Count != now.Count) return true;
			for (int i = 0; i < old.Count; i++)
				if (old[i] != now[i]) return true;
			return false;
		}

		/// <summary>Removes the channel nodes whose channel is no longer in the channel base (and the folders left empty by that).</summary>
		public bool DeleteLostChannels(NodesCollection nodes)
		{
			bool changed = false;
			for (int i = 0; i < nodes.Count; i++)
			{
				Node n = nodes[i];
				if (n.Type == Node.EType.Folder)
				{
					if (DeleteLostChannels(n.Nodes))
					{
						changed = true;
						if (n.Nodes.Count == 0) nodes.RemoveAt(i--);
					}
				}
				else if (n.Type == Node.EType.Channel && (n.Channel == null || ChannelList._m.FindChannel(n.Channel.m_ID) != n.Channel))
				{
					nodes.RemoveAt(i--);
					changed = true;
				}
			}
			return changed;
		}
	}
}
