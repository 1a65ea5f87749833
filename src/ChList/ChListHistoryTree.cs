/*
 * Builds a read-only channel list from the playback history. GetCurrentItems walks
 * ChannelsHistory's back list, resolves each entry to a channel node in the tree named by its list
 * ID, and wraps it in HistoryChannelItem, which supplies the entry's last playback time and a
 * history-based description. TotalRecreate2 replaces the root's children under _csNodes, then asks
 * the on-screen tree to rebuild if this tree is current. The static helpers decide from
 * customization, platform, history size and options whether the list should exist, and then
 * create, rebuild or delete it. Save is left empty here.
 */
using System;
using System.Collections.Generic;
using TALSALIA;
using static TALSALIA.Loc;
using Tools;
using ChList.Helpers;
using TALSALIA.Customization;
using BaseTypes;
using TALSALIA.Engines;
using TALSALIA.Engines.Storage;
using static TALSALIA.Engines.Storage.ChannelsHistory;
using System.Runtime.Versioning;

namespace ChList
{
	[SupportedOSPlatform("windows7.0")]
	public class ChListHistoryTree : ChannelTree
	{
		public static string FILE_NAME = "history.tree";

		// вообще-то тут надо хранить HistoryItem-ы, если вдруг их нету в историии.
		private class HistoryChannelItem : Node
		{
			/// <summary>
			/// Static, so every item shares it: it is set on the first description request and then
			/// keeps that UTC date for the life of the process.
			/// </summary>
			static DateTime g_Today = DateTime.MinValue;

			HistoryItem HistoryItem;
			public HistoryChannelItem(HistoryItem item, Node node) : base("", EType.Channel, node)
			{
				// A node found in the linked tree supplies channel and caption. Otherwise the
				// channel is looked up globally by ID, and it may stay null, which makes
				// GetCurrentItems drop the entry.
				if (node != null)
				{
					Channel = node.Channel;
					_Text = node.Text;
				}
				else
				{
					Channel = ChannelList._m.FindChannel(item.m_ChannelID);
					if (Channel != null)
						_Text = Channel.m_Caption;
				}
				HistoryItem = item;
			}

			public override bool IsHaveCustomDescription(ref bool present)
			{
				present = true; // just use ChannelDescription
				return true;
			}

			public override string GetCustomDescription()
			{
				if (Channel == null)
					return "";
				// Start
				// Duration
				// EPG short description
				// ParentalRate
				try
				{
					// Any exception while building the description is swallowed and gives an empty
					// string, just as a null channel or an empty description does.
					if (g_Today == DateTime.MinValue)
						g_Today = DateTime.UtcNow.Date;
					string channel_description = HistoryItem.GetChannelDescription(Channel, g_Today);
					if (!string.IsNullOrEmpty(channel_description))
					{
						return channel_description;
					}
				}
				catch
				{
				}
				return "";
			}

			// Because record may be still running:
			public override DateTime GetCustomUtcTime()
			{
				return HistoryItem.m_UtcLastPlaybackTime;
			}
		}

		public ChListHistoryTree()
		{
			// AsInSource keeps the order of the history back list. The file name also identifies
			// the tree for IsSelected and Select.
			Parameters.m_SortType = ChList.Tree.ESortType.AsInSource;
			Parameters.m_TreeFlags = ChList.Tree.ETreeFlags.None;
			Parameters.m_FileName = FILE_NAME;
			m_NameForSave3 = Parameters.m_FileName;
		}


		public override string GetTreeCaption()
		{
			return PredefindedTreeCaptions._m.GetHistoryCaption();
		}

		public override void OnSelectOfList()
		{
			TotalRecreate2();
		}

		public override EListCaps Info_GetCaps(Node n, bool isMask, out ChList.Tree.EGroupType[] groups)
		{
			EListCaps listCaps = base.Info_GetCaps(n, isMask, out groups);
			groups = null;
			// Groups is nulled and sorting, grouping, renumbering, renaming and the tree and
			// favorites menus are removed, because the content is rebuilt from history and not
			// edited.
			listCaps &= ~(EListCaps.Sortable | EListCaps.GroupBy | EListCaps.Renumber | EListCaps.RecordList | EListCaps.GuideDatesList | EListCaps.AddTreeMenu | EListCaps.RenameChannel | EListCaps.FavoritesMenu);
			return listCaps;
		}

		public override void Info_GetStatistic(out int count, out int files)
		{
			base.Info_GetStatistic(out count, out files);
			// For a non-empty list, files are folded into the count: count 5 and files 2 become
			// count 7 and files 0. When count is 0, files is left as it is.
			if (count > 0)
			{
				count += files;
				files = 0;
			}
		}
		protected List<Node> GetCurrentItems()
		{
			var cur_channel = CurrentChannelStore.UI_GetCurrent_ChannelID(BaseEngine.GraphID.Current());

			List<HistoryItem> backList = ChannelsHistory._m.GetBackList(true);
			List<Node> nodes = new List<Node>(backList.Count);
			foreach (HistoryItem item in backList)
			{
				Node node = null;
				// Entries with an empty channel ID, or whose list ID names no tree, produce no
				// node and are skipped.
				if (!item.m_ChannelID.IsEmpty())
				{
					ChannelTree linkTree = ChannelList._m.FindTreeForListID(item.m_ListID);
					if (linkTree != null)
					{
						// FindNodeByID may give null, and HistoryChannelItem then falls back to
						// the global channel lookup.
						node = linkTree.FindNodeByID(item.m_ChannelID);
						node = new HistoryChannelItem(item, node);
						if (node.Channel == null)
						{
							continue; // бывает до открытия списков каналов
						}
					}
				}
				if (node != null)
				{
					nodes.Add(node);
				}
			}
			return nodes;
		}

		public void TotalRecreate2()
		{
			// Clearing and refilling happen under the same lock, so other code locking _csNodes
			// never sees a half-built list. The UI rebuild runs after the lock is released.
			lock (_csNodes)
			{
				RootNode.Nodes.Clear();
				RootNode.Nodes.AddRange(GetCurrentItems());
			}

			IUIChannelTree uiTree = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			if (uiTree != null)
				uiTree.TotalRecreate();
		}

		public override void Save(SortedDictionary<uint, bool> mapDevIDListOrNull = null)
		{
			// ignore (Lets controll by ChannelsHistory.cs)
		}

		// ============================================================================================
		//        ОТДЕЛЬНОЕ ПОВЕДЕНИЕ В ГЛАВНОЕ ОКНЕ:
		// ============================================================================================

		public static bool IsNeedHistoryTree()
		{
			bool bHideHistoryList = CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.HideHistoryList);
			// On this platform the list is always hidden, whatever the customization default says.
			if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
			{
				bHideHistoryList = true;
			}

			// All three must hold: the list is not hidden, the history is non-empty, and the
			// history option is on.
			if (!bHideHistoryList && ChannelsHistory._m.GetHistorySize() > 0 && ChListOptions.bChannelsHistory)
			{
				return true;
			}
			return false;
		}

		public static bool IsSelected()
		{
			ChannelTree tree = ChannelList._m.GetCurrentTree();
			if (tree == null || tree.Parameters == null || tree.Parameters.m_FileName == null)
				return false;

			return tree.Parameters.m_FileName == ChListHistoryTree.FILE_NAME;
		}

		public static void Select()
		{
			ChannelList._m.SelectList(ChListHistoryTree.FILE_NAME, false);
		}

		public static void ClearHistory()
		{
			ChannelsHistory._m.Clear();
			ChannelList._m.DeleteTree(TreesManager.GetHistoryTree());
		}

		public static void RefreshHistoryListState()
		{
			if (ChListHistoryTree.IsNeedHistoryTree())
			{
				ChListHistoryTree.CreateHistoryIfNeed();
			}
			else
			{
				ChannelList._m.DeleteTree(TreesManager.GetHistoryTree());
			}
		}

		// один раз займет некоторое время, пусть будет.
		public static bool CreateHistoryIfNeed()
		{
			if (!IsNeedHistoryTree())
				return false;

			// An existing tree is only rebuilt and gives false. True means a new tree was added,
			// filled and the channel list saved.
			ChListHistoryTree tree = TreesManager.GetHistoryTree();
			if (tree != null)
			{
				tree.TotalRecreate2();
				return false;
			}

			ChListHistoryTree histTree = new ChListHistoryTree();
			ChannelList._m.AddNewTree(histTree, histTree.GetTreeCaption(), false);
			histTree.TotalRecreate2();

			SaveParameters sp = new SaveParameters();
			ChannelList._m.Save(sp);
			return true;
		}
	}
}
