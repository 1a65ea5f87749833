/*
 * Manages up to BIT_COUNT favorites lists, each tied to one bit of a channel's Favorites mask.
 * Tree i holds the channels whose bit i is set, and it is stored as Favorites.tree for index 0 or
 * Favorites{i}.tree otherwise. CreateAllFavoritesIfNeed ORs every channel's mask, creates a tree
 * for each set bit that has none, and deletes the tree of each clear bit. Removing channels from a
 * list only clears its bit. stAfterChangeAttr then patches the matching tree through
 * AfterChangeAttr, deletes that tree if it became empty or saves it, refreshes the UI nodes and
 * stores each changed channel.
 */
using TALSALIA;
using TALSALIA.Customization;
using TALSALIA.Engines;
using static TALSALIA.Loc;
using Tools;
using System;
using System.Collections.Generic;
using ChList.Helpers;
using ChList.Tree;

namespace ChList
{
	public class FavoritesTree : ChannelTree
	{
		/// <summary>
		/// Bits 0 to 8, so at most nine favorites lists; trees or mask bits beyond that are ignored
		/// by CreateAllFavoritesIfNeed.
		/// </summary>
		public const int BIT_COUNT = 9;
		public static string BASE_FILE_NAME = "Favorites.tree";

		/// <summary>
		/// Single-bit mask for this list, e.g. bit index 3 gives 8.
		/// </summary>
		uint m_Mask;
		int m_BitIndex;

		// ============================================================================================
		// ChannelTree:  
		// ============================================================================================
		public static string GetFileName(int index)
		{
			if (index == 0)
				return BASE_FILE_NAME;

			return string.Format("Favorites{0}.tree", index);
		}

		public static int GetIndexByFileName(string low_name)
		{
			// The name must be longer than nine characters and begin with lowercase "favorites";
			// the rest goes to MyStrings.SafeToInt. Any other name gives -1.
			int base_len = 9;
			if (low_name.Length > base_len && low_name.Substring(0, base_len) == "favorites")
				return MyStrings.SafeToInt(low_name.Substring(base_len));
			return -1;
		}


		public FavoritesTree(int bit_index)
		{
			m_Mask = 1u << bit_index;
			m_BitIndex = bit_index;

			Parameters.m_GroupType = ChList.Tree.EGroupType.None;
			Parameters.m_SortType = ChList.Tree.ESortType.Unsort;
			Parameters.m_ChannelNumberMode = ChList.Tree.EChannelNumberMode.Numbers;

			// Index 0 gives Favorites.tree, index 2 gives Favorites2.tree.
			Parameters.m_FileName = FavoritesTree.GetFileName(bit_index);
			m_NameForSave3 = Parameters.m_FileName;
		}

		public string GetCustomLogoID()
		{
			return "list_folder_fav";
		}


		public override string GetTreeCaption()
		{
			return PredefindedTreeCaptions._m.GetFavoritesCaption(m_BitIndex);
		}
		public override void SetTreeCaption(string s)
		{
			PredefindedTreeCaptions._m.SetFavoritesCaption(m_BitIndex, s);
		}

		public override EListCaps Info_GetCaps(Node n, bool isMask, out ChList.Tree.EGroupType[] groups)
		{
			EListCaps listCaps = base.Info_GetCaps(n, isMask, out groups);
			// Properties dialog is always added. Renumber comes back only without local files, and
			// lists with local files get Shuffle and Repeat instead.
			listCaps &= ~(EListCaps.Renumber | EListCaps.RecordList | EListCaps.ProgramGuide | EListCaps.GuideDatesList | EListCaps.AddTreeMenu | EListCaps.RenameChannel | EListCaps.FavoritesMenu);
			listCaps |= EListCaps.ListPropertesDlg;
			// ПОКА только не LocalFiles:
			if (!Info_IsLocalFilesPresent())
				listCaps |= EListCaps.Renumber;
			else
				listCaps |= (EListCaps.Shuffle | EListCaps.Repeat);

			return listCaps;
		}

		protected override bool IsItGoodChannelForThisTree(BaseTypes.Channel ch)
		{
			// The membership rule: a channel belongs here exactly when this tree's bit is set.
			return ((ch.Favorites & m_Mask) != 0);
		}

		public override void UndeleteChannels(List<BaseTypes.Channel> channels)
		{
			// No action. Make for UndeleteChannels of IFavoritesChannelTree!
		}

		public void TotalRecreate(List<BaseTypes.Channel> global_channels)
		{
			List<BaseTypes.Channel> listChannels = new List<BaseTypes.Channel>();
			// Full rebuild: the caller passes the whole channel list and only channels carrying
			// this bit are kept.
			for (int i = 0; i < global_channels.Count; i++)
			{
				BaseTypes.Channel ch = global_channels[i];
				if ((ch.Favorites & m_Mask) != 0)
				{
					listChannels.Add(ch);
				}
			}

			lock (_csNodes)
			{
				Creator.FillGroupAndSoftFromList(listChannels, false);
			}
			Info.ResetAfterUpdate();

			IUIChannelTree uiTree = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			if (uiTree != null)
				uiTree.TotalRecreate();
		}

		/// <summary>
		/// Incremental update for changed nodes. A tree node whose channel ID matches a changed
		/// channel is removed if the bit is now clear, and the match leaves the pending list either
		/// way. Pending channels that still have the bit are appended to the root. Example: A in
		/// the tree with its bit cleared, B not in the tree with its bit set; A is deleted, B
		/// added.
		/// </summary>
		public void AfterChangeAttr(List<Node> nodes)
		{
			// Удаляем из дерева каналы, которых в нем быть не должно
			List<BaseTypes.Channel> listChannels = new List<BaseTypes.Channel>();
			foreach (Node n in nodes)
			{
				if (n.Type == Node.EType.Channel)
					listChannels.Add(n.Channel);
			}

			List<Node> listDelete = new List<Node>();
			foreach (Node n in Enums_GetAllChannelsNodes())
			{
				BaseTypes.Channel ch = n.Channel;
				BaseTypes.Channel equ = null;
				foreach (BaseTypes.Channel ch2 in listChannels)
				{
					if (ch2.m_ID.CompareIDes(ch.m_ID) == 0)
					{
						equ = ch2;
						break;
					}
				}
				if (equ != null)
				{
					if ((equ.Favorites & m_Mask) == 0) // Флага нету
					{
						listDelete.Add(n);
					}
					// Removing the match leaves only channels that are not yet in the tree.
					listChannels.Remove(equ);
				}
			}

			for (int i = 0; i < listChannels.Count; i++)
			{
				if ((listChannels[i].Favorites & m_Mask) == 0) // Флага нету
				{
					// Decrementing i keeps the loop on the element that slid into the removed
					// slot.
					listChannels.RemoveAt(i--);
				}
			}

			// Вручную добавим каналы в дерево:

			lock (_csNodes)
			{
				DeleteListOfNodes(listDelete, EDeleteChannelsMode.OnlyFromTree);
				foreach (BaseTypes.Channel ch in listChannels)
				{
					// New nodes go straight under the root, matching the ungrouped setup from the
					// constructor.
					RootNode.Nodes.Add(new Node(ch));
				}
			}
			Info.ResetAfterUpdate();

			IUIChannelTree uiTree = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			if (uiTree != null)
				uiTree.TotalRecreate();
		}

		public override void DeleteSelectedOrList(List<Node> SelectedNodes, EDeleteChannelsMode deleteChannelsMode)
		{
			// Does nothing unless this tree is the one on screen, since selection comes from the
			// UI tree.
			IUIChannelTree uitree = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			if (uitree == null)
				return;

			if (SelectedNodes == null)
				SelectedNodes = uitree.GetSelectedNodes(null);
			if (SelectedNodes == null)
				return;

			// Only this list's bit is cleared. Channels stay in storage and in other favorites
			// lists.
			uint not_mask = ~m_Mask;
			foreach (Node n in SelectedNodes)
			{
				if (n.Type == Node.EType.Channel)
				{
					n.Channel.Favorites &= not_mask;
				}
			}
			FavoritesTree.stAfterChangeAttr(SelectedNodes, m_BitIndex);
		}

		public void Clear()
		{
			// The save covers just the devices of the touched channels, without trees or
			// extensions.
			SaveParameters sp = new SaveParameters();
			sp.bIncludeTrees = false;
			sp.bIncludeExt = false;

			uint not_mask = ~m_Mask;
			foreach (BaseTypes.Channel ch in Enums_GetNotUniqueAllChannels())
			{
				uint dev = ch.m_ID.m_DevID.All;
				// Each device ID is added once.
				if (sp.DevIDList.IndexOf(dev) < 0)
					sp.DevIDList.Add(dev);
				ch.Favorites &= not_mask;
			}
			ChannelList._m.DeleteTree(this);
			ChannelList._m.Save(sp);
		}

		// ============================================================================================
		// Проверка списка Избранного: 
		// ============================================================================================

		public static void RefreshFavoritesListState()
		{
			// With the option off, every favorites tree is deleted.
			if (ChListOptions._m.m_bShowFavoritesList)
			{
				CreateAllFavoritesIfNeed();
			}
			else
			{
				foreach (FavoritesTree fav in TreesManager.GetFavoritesTree())
				{
					ChannelList._m.DeleteTree(fav);
				}
			}
		}


		/// <summary>
		/// Можно вызывать каждый раз при записи списка каналов, если 
		/// идет вывод списка избранного.
		/// Создаем или удаляем списки избранного в зависимости от наличия каналов.
		/// </summary>
		public static bool CreateAllFavoritesIfNeed()
		{
			// Не включен флаг создания списка:
			if (!ChListOptions._m.m_bShowFavoritesList)
				return false;

			List<BaseTypes.Channel> global_channels = ChannelList._m.GetSubChannelListProc(ChList.Storage.ESubListType.All, null, null);
			uint fav = GetFavoritesChannelsPresent(global_channels);

			// переборка списков. Ищем или создаем:
			FavoritesTree[] bits = new FavoritesTree[BIT_COUNT];
			foreach (FavoritesTree t in TreesManager.GetFavoritesTree())
			{
				if (t.m_BitIndex < bits.Length)
					bits[t.m_BitIndex] = t;
			}

			// Example: fav = 0b101 makes sure trees 0 and 2 exist and deletes tree 1 if it exists.
			for (int i = 0, mask = 1; i < BIT_COUNT; i++, mask <<= 1)
			{
				FavoritesTree oldTree = bits[i];
				if ((fav & mask) != 0)
				{
					// Создаем:
					if (oldTree == null)
					{
						FavoritesTree newTree = new FavoritesTree(i);
						ChannelList._m.AddNewTree(newTree, PredefindedTreeCaptions._m.GetFavoritesCaption(i), true); // ОК если избранное уже есть
						newTree.TotalRecreate(global_channels);
						// Each new tree is saved at once, and the list placement is saved after
						// the loop. The result is true whenever the option is on.
						newTree.Save(null);
					}
				}
				else
				{
					// Удаляем:
					if (oldTree != null)
					{
						ChannelList._m.DeleteTree(oldTree);
					}
				}
			}
			ChannelList._m.SaveOnlyChannelListPlaces();
			return true;
		}

		// Один раз проходим по всем каналам и составляем битовую маску наличия.
		private static uint GetFavoritesChannelsPresent(List<BaseTypes.Channel> global_channels)
		{
			uint present = 0;
			foreach (BaseTypes.Channel ch in global_channels)
			{
				present |= ch.Favorites;
			}
			return present;
		}

		/// <summary>
		/// Когда деревья и каналы уже сформированы корректно, то вызываем это событие,
		/// Чтобы обновить списки, если каналы появились или пропали
		/// </summary>
		public static void stAfterChangeAttr(List<Node> nodes, int bit_index)
		{
			if (nodes == null || nodes.Count == 0)
				return;

			// A tree with this bit is updated, then deleted if empty or saved. If none exists, the
			// full refresh may create it.
			if (ChListOptions._m.m_bShowFavoritesList)
			{
				bool present = false;
				foreach (FavoritesTree t in TreesManager.GetFavoritesTree())
				{
					if (t.m_BitIndex == bit_index)
					{
						t.AfterChangeAttr(nodes);
						if (t.Info_IsEmpty())
						{
							ChannelList._m.DeleteTree(t);
						}
						else
						{
							t.Save(null);
						}
						present = true;
					}
				}
				if (!present)
				{
					// Пустого списка не было, становится возможным создание списка
					RefreshFavoritesListState();
				}
			}
			// Passing one node refreshes just that node; null is used when several changed.
			IUIChannelTree uiTree = ChannelList._m.m_UiChannelTree;
			// uiTree may be null for Zapper when ChList was not opened yet
			uiTree?.RefreshDataInNodes(nodes.Count == 1 ? nodes[0] : null);

			foreach (Node n in nodes)
			{
				if (n.Type == Node.EType.Channel)
				{
					// Saving stops at the first channel that fails, and later channels in the list
					// are not attempted.
					if (!((ChList.Storage.ChannelsStorage)ChannelList._m).TrySaveSingleChannelFromBase(n.Channel, ChList.Storage.ChannelsStorage.EQickSaveFields.BaseTag, true))
						return;
				}
			}
		}
	}
}
