using System;
using System.Collections.Generic;
using BaseTypes;

namespace ChList.Tree
{
	/// <summary>Read-only queries over the nodes of one tree (finds, enumerations, statistics, caps).</summary>
	public class ChListTreeInfo
	{
		readonly ChannelTree m_Tree;
		EListCaps m_CachedCaps = (EListCaps)(-1L);
		EGroupType[] m_CachedGroups;

		public ChListTreeInfo(ChannelTree tree) { m_Tree = tree; }

		/// <summary>Drops cached results after the nodes changed.</summary>
		public void ResetAfterUpdate()
		{
			m_CachedCaps = (EListCaps)(-1L);
			m_CachedGroups = null;
		}

		public static void Enums_GetAllChannelsNotUnique(List<Channel> list, NodesCollection nodes)
		{
			foreach (Node n in nodes)
				if (n.Type == Node.EType.Folder)
					Enums_GetAllChannelsNotUnique(list, n.Nodes);
				else if (n.Type == Node.EType.Channel && n.Channel != null)
					list.Add(n.Channel);
		}

		public static void Enums_GetAllUniqueChannels(List<Channel> list, NodesCollection nodes)
		{
			HashSet<Channel> set = new(list);
			List<Channel> all = new();
			Enums_GetAllChannelsNotUnique(all, nodes);
			foreach (var c in all)
				if (set.Add(c))
					list.Add(c);
		}

		public void Enums_GetAllChannelsNodes(List<Node> list, NodesCollection nodes)
		{
			foreach (Node n in nodes)
				if (n.Type == Node.EType.Folder)
					Enums_GetAllChannelsNodes(list, n.Nodes);
				else if (n.Type == Node.EType.Channel)
					list.Add(n);
		}

		public void Enums_GetDislikedChannelsNodes(List<Node> list, NodesCollection nodes)
		{
			List<Node> all = new();
			Enums_GetAllChannelsNodes(all, nodes);
			foreach (var n in all)
				if (n.Channel != null && TALSALIA.Engines.Storage.ChannelsCountersManager.IsDislikeChannel(n.Channel))
					list.Add(n);
		}

		/// <summary>Collects the channels of the folder path given by folders (empty: the whole tree).</summary>
		public void Enums_GetSubChannelListProc(List<string> folders, List<Channel> result, NodesCollection nodes, string path)
		{
			if (folders == null || folders.Count == 0)
			{
				Enums_GetAllUniqueChannels(result, nodes);
				return;
			}
			foreach (Node n in nodes)
				if (n.Type == Node.EType.Folder)
				{
					string p = path.Length == 0 ? n.Text : path + ChannelTree.TREE_FOLDER_DIV_CHAR + n.Text;
					if (folders.Contains(p) || folders.Contains(n.Text))
						Enums_GetAllUniqueChannels(result, n.Nodes);
					else
						Enums_GetSubChannelListProc(folders, result, n.Nodes, p);
				}
		}

		public void Enums_GetFoldersListForCopyTo(List<Node> folders, NodesCollection nodes)
		{
			foreach (Node n in nodes)
				if (n.Type == Node.EType.Folder)
				{
					folders.Add(n);
					Enums_GetFoldersListForCopyTo(folders, n.Nodes);
				}
		}

		Node Find(NodesCollection nodes, Predicate<Node> match)
		{
			foreach (Node n in nodes)
			{
				if (n.Type == Node.EType.Channel && n.Channel != null && match(n))
					return n;
				if (n.Type == Node.EType.Folder)
				{
					var r = Find(n.Nodes, match);
					if (r != null) return r;
				}
			}
			return null;
		}

		public Node FindChannel(Channel channel, NodesCollection nodes)
		{
			return Find(nodes, n => n.Channel == channel) ?? Find(nodes, n => n.Channel.m_ID.CompareIDes(channel.m_ID) == 0);
		}

		public Node FindNodeByID(ChannelID id, NodesCollection nodes)
		{
			return Find(nodes, n => n.Channel.m_ID.CompareIDes(id) == 0);
		}

		/// <summary>By number when it is above 0, else by lowercase caption.</summary>
		public Node FindBy(int number, string captionLow, NodesCollection nodes)
		{
			if (number > 0)
				return Find(nodes, n => n.Channel.m_ChannelNumber == number);
			return Find(nodes, n => n.Channel.m_Caption != null && n.Channel.m_Caption.ToLower() == captionLow);
		}

		public bool IsPresent(Node node, NodesCollection nodes)
		{
			foreach (Node n in nodes)
				if (n == node || (n.Type == Node.EType.Folder && IsPresent(node, n.Nodes)))
					return true;
			return false;
		}

		public bool IsOneOfDeviceIsPresent(SortedDictionary<uint, bool> map, NodesCollection nodes)
		{
			return Find(nodes, n => map.ContainsKey(n.Channel.m_ID.m_DevID.All)) != null;
		}

		public bool IsChannelNumberPresent(NodesCollection nodes)
		{
			return Find(nodes, n => n.Channel.m_ChannelNumber > 0) != null;
		}

		public bool IsLocalFilesPresent(NodesCollection nodes)
		{
			return Find(nodes, n => n.Channel.m_TunerType == ETunerType.LocalFiles) != null;
		}

		public void GetStatistic(ref int channels, ref int files, NodesCollection nodes)
		{
			foreach (Node n in nodes)
				if (n.Type == Node.EType.Folder)
					GetStatistic(ref channels, ref files, n.Nodes);
				else if (n.Type == Node.EType.Channel && n.Channel != null)
				{
					if (n.Channel.m_TunerType == ETunerType.LocalFiles) files++;
					else channels++;
				}
		}

		/// <summary>Counts channels but stops at 2; firstChannel gets the first one. Null nodes means the whole tree.</summary>
		public int CountOfChannelsMax2(ref Node firstChannel, NodesCollection nodes)
		{
			nodes ??= m_Tree.RootNode.Nodes;
			int count = 0;
			foreach (Node n in nodes)
			{
				if (n.Type == Node.EType.Folder)
					count += CountOfChannelsMax2(ref firstChannel, n.Nodes);
				else if (n.Type == Node.EType.Channel)
				{
					firstChannel ??= n;
					count++;
				}
				if (count >= 2) return 2;
			}
			return count;
		}

		public void GetLanguageList(Dictionary<uint, int> d, NodesCollection nodes, ref int weight)
		{
			List<Channel> list = new();
			Enums_GetAllChannelsNotUnique(list, nodes);
			foreach (var c in list)
			{
				var streams = c.Mpeg?.m_LngStreams;
				if (streams == null) continue;
				foreach (var s in streams)
				{
					uint id = s.m_LanguageID.UIntValue;
					d.TryGetValue(id, out int v);
					d[id] = v + weight;
				}
			}
		}

		/// <summary>What the list menus may offer for node n (null: for the list), and which groupings fit its channels.</summary>
		public EListCaps GetCaps(Node n, bool isMask, out EGroupType[] groups)
		{
			if (m_CachedCaps == (EListCaps)(-1L))
			{
				List<Channel> list = new();
				Enums_GetAllUniqueChannels(list, m_Tree.RootNode.Nodes);
				EListCaps caps = EListCaps.Open | EListCaps.OpenNewWindow | EListCaps.RecordInBackGround | EListCaps.Rename | EListCaps.Favorites
					| EListCaps.RedoUndo | EListCaps.MoveTo | EListCaps.CopyTo | EListCaps.Delete | EListCaps.Undelete | EListCaps.Copy | EListCaps.Paste
					| EListCaps.Cut | EListCaps.ChannelPropertesDlg | EListCaps.SortBy | EListCaps.Sortable | EListCaps.GroupBy | EListCaps.ListPropertesDlg
					| EListCaps.NewFolderChannel | EListCaps.Renumber | EListCaps.RenameChannel | EListCaps.FavoritesMenu | EListCaps.RecordList
					| EListCaps.ProgramGuide | EListCaps.GuideDatesList | EListCaps.AddTreeMenu | EListCaps.SkipCounter;
				List<EGroupType> gl = new() { EGroupType.None, EGroupType.Source, EGroupType.ImportedTime };
				bool video = false, files = false, sat = false, net = false, dvb = false;
				foreach (var c in list)
				{
					switch (c.m_TunerType)
					{
						case ETunerType.LocalFiles: files = true; break;
						case ETunerType.DVB_S: sat = dvb = true; break;
						case ETunerType.DVB_C: case ETunerType.DVB_T: case ETunerType.ATSC: case ETunerType.ISDB_T: dvb = true; break;
						default: net = true; break;
					}
					if (c.ChannelType == EChannelType.Tv) video = true;
					if (TALSALIA.Engines.Storage.ChannelsCountersManager.IsDislikeChannel(c)) caps |= EListCaps.DislikedPresent;
				}
				if (files)
				{
					caps |= EListCaps.OpenFileByOtherApp | EListCaps.Shuffle | EListCaps.Repeat;
					gl.AddRange(new[] { EGroupType.Folder, EGroupType.Genre, EGroupType.Performers, EGroupType.Album });
				}
				if (net)
				{
					caps |= EListCaps.OpenYoutubeChannel;
					if (!gl.Contains(EGroupType.Folder)) gl.Add(EGroupType.Folder);
					gl.Add(EGroupType.HostOrIP);
				}
				if (dvb)
					gl.AddRange(new[] { EGroupType.NetworkName2, EGroupType.ProviderName, EGroupType.Transponder });
				if (sat) caps |= EListCaps.SatellitePresent;
				if (list.Count > 0 && !video) caps |= EListCaps.NoVideoChannels;
				m_CachedCaps = caps;
				m_CachedGroups = gl.ToArray();
			}
			groups = m_CachedGroups;
			EListCaps res = m_CachedCaps;
			if (isMask)
				res &= ~(EListCaps.MoveTo | EListCaps.Paste | EListCaps.Cut | EListCaps.SortBy | EListCaps.GroupBy | EListCaps.NewFolderChannel | EListCaps.RedoUndo);
			if (n != null && n.Type == Node.EType.Folder)
				res &= ~(EListCaps.ChannelPropertesDlg | EListCaps.RenameChannel | EListCaps.OpenNewWindow | EListCaps.RecordInBackGround);
			return res;
		}
	}
}
