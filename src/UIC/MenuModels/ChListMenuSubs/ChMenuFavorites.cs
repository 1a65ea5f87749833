/*
 * Builds favourites items for the selected channels. There is a toggle for the current favourite
 * slot, plus either a Favorite+ dropdown or, in page mode, a submenu for the nine slots. Create
 * must run first, because it fills the node list and owner window that the click and opening
 * handlers use later. Slots are bits of Channel.Favorites, and each change ends with
 * FavoritesTree.stAfterChangeAttr for the slot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIC.AppWindows;
using static TALSALIA.Loc;
using UIC.LeftSide;
using UIC.PlatformDepended;
using UIC.DialogPanels;
using UIC.Actions;
using ChList;
using UIC.MenuModels.PopupContextMenus;
using BaseTypes;

namespace UIC.MenuModels.ChListMenuSubs
{
	internal class ChMenuFavorites
	{
		/// <summary>
		/// After Create, this holds the selection with each folder replaced by its direct children.
		/// </summary>
		protected List<Node> _MultiFavoritesNodes = null;
		private AppWindow OwnerAppWindow;
		bool _bPageMode;

		public void Create(UicMenuItemList list, ChannelTree tree, List<Node> nodes, EListCaps lc, bool pageMode)
		{
			_bPageMode = pageMode;
			OwnerAppWindow = list.OwnerAppWindow;

			GetMultiFavoritesNodes(tree, nodes);

			Channel firstChannel = UpdateMultiFavoritesNodesAndGetFirstChannel();

			UicMenuItem mi = list.AddProcItem(ChList.Helpers.PredefindedTreeCaptions._m.GetFavoritesCaption(ChListOptions._m.m_CurrentFavoriteBitIndex),
				delegate
				{
					// Toggles the current favourite bit for all selected channels, using the first
					// channel's state: if it has the current favourite bit set, the bit is cleared for
					// all.
					MarkFavorite(firstChannel != null && ((firstChannel.Favorites & (1u << ChListOptions._m.m_CurrentFavoriteBitIndex)) != 0), ChListOptions._m.m_CurrentFavoriteBitIndex);
				});
			// The toggle is enabled only when the selection has a channel and the list allows
			// favourites.
			mi.bEnabled = firstChannel != null && (lc & EListCaps.Favorites) != 0;
			mi.SetChecked(firstChannel != null && (firstChannel.Favorites & (1u << ChListOptions._m.m_CurrentFavoriteBitIndex)) != 0);

			BaseAction action = ActionsManager._m.FintByID(EAction.FavoriteStateSwitch);
			if (action != null)
			{
				mi.Hotkey = action.BindUserKey;
			}

			if (pageMode)
			{
				list.AddSubMenu(EMenuMode.MultiFavoritesList);
				return;
			}

			UicMenuItem dd = new UicMenuItem(list.OwnerAppWindow, g.GetString("Favorite") + "+", null, firstChannel);
			dd.bEnabled = firstChannel != null && (lc & EListCaps.Favorites) != 0;
			dd.OpeningEventProc += new UicMenuItem.OpeningEventHandler(MultiFavorites_DropDownOpening);
			list.Add(dd);
		}

		/// <summary>
		/// Flattens one level only: a folder's direct children are added, but folders nested inside
		/// it stay as folder nodes. Returns the first channel, or null when there is none, which
		/// disables both items.
		/// </summary>
		private Channel UpdateMultiFavoritesNodesAndGetFirstChannel()
		{
			Channel ch = null;

			List<Node> n = new List<Node>();
			if (_MultiFavoritesNodes != null)
			{
				foreach (Node node in _MultiFavoritesNodes)
				{
					if (node.Type == Node.EType.Folder) n.AddRange(node.Nodes);
					else n.Add(node);
				}
			}

			foreach (Node node in n)
			{
				if (node.Type == Node.EType.Channel)
				{
					ch = node.Channel;
					break;
				}
			}


			_MultiFavoritesNodes = n;
			return ch;
		}

		private void GetMultiFavoritesNodes(ChannelTree tree, List<Node> nodes)
		{
			// Внимание! Порядок важен: первый - Current Node
			_MultiFavoritesNodes = ChannelListContextMenu.MainGetSelectedNodes((nodes != null && nodes.Count > 0)
																				   ? nodes[0]
																				   : null);
		}

		protected UicMenuItemList MultiFavorites_DropDownOpening(UicMenuItem it)
		{
			UInt32 bits = 0;

			UicMenuItemList items = new UicMenuItemList(it.OwnerAppWindow);

			bool bHasChannels = false;
			int index = 0;
			// A shared state is shown only when every selected channel has the same Favorites
			// value. E.g. two channels with 5 check slots 0 and 2, while 5 and 4 check nothing and
			// disable all nine slots, as does a selection with no channel.
			foreach (Node n in _MultiFavoritesNodes)
			{
				if (n.Type == Node.EType.Channel)
				{
					bHasChannels = true;

					if (index == 0)
					{
						bits = n.Channel.Favorites;
					}
					else
					{
						if (bits != n.Channel.Favorites)
						{
							bits = 0;
							bHasChannels = false;
							break;
						}
					}

					index++;
				}
			}

			for (int i = 0; i < 9; i++)
			{
				UicMenuItem mi = new UicMenuItem(items.OwnerAppWindow, ChList.Helpers.PredefindedTreeCaptions._m.GetFavoritesCaption(i), this.MultiFavoritesToolStripMenuItemClick, i);
				items.Add(mi);
				mi.IsCheckable = true;
				mi.Checked = (((ulong)bits & (uint)(1 << i)) != 0);
				mi.bEnabled = bHasChannels;
			}

			items.AddSeparatorMark();
			UicMenuItemList list = new UicMenuItemList(items.OwnerAppWindow);
			AddRenameFavoritesList(list, true);
			items.Add(new UicMenuItem(g.GetString("Rename"), list));

			return items;
		}
		/// <summary>
		/// A null parameter for popup use tells the rename handler to go back one menu level after
		/// renaming; otherwise the list itself is passed.
		/// </summary>
		public static void AddRenameFavoritesList(UicMenuItemList list, bool fromPopup)
		{
			for (int i = 0; i < 9; i++)
			{
				AppWindow appwnd = list.OwnerAppWindow;
				string caption = ChList.Helpers.PredefindedTreeCaptions._m.GetFavoritesCaption(i);
				UicMenuItem.EventHandler func = OnMultiFavoriteRenameClick;
				UicMenuItem mi = new UicMenuItem(appwnd, caption, func, fromPopup ? null : list);
				list.Add(mi);
			}
		}

		private static void OnMultiFavoriteRenameClick(AppWindow wnd, int index, object param)
		{
			// The rename panel is raised asynchronously on the UI side. The slot index goes in as
			// ObjectParam, and the rename callback casts its tag back to the slot index.
			TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate
			{
				DlgPanelInitParams imps = new DlgPanelInitParams();
				imps.Caption = ChList.Helpers.PredefindedTreeCaptions._m.GetFavoritesCaption(index);

				imps.ObjectParam = index;

				imps.RenameEvent = delegate(string newName, object tag)
				{
					ChList.Helpers.PredefindedTreeCaptions._m.SetFavoritesCaption((int)tag, newName);
					if (param == null)
					{
						// Закрываем целый уровень ради подменю подменю
						wnd.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow, false);
					}
				};

				wnd.RaisePopupDlgPanel(ELeftSideMode.Rename, imps);
			});
		}

		protected void MultiFavoritesToolStripMenuItemClick(AppWindow wnd, int index, object param)
		{
			UInt32 mask = (uint)1 << index;
			uint notmask = 0xFFFF - mask;

			// Flips the slot bit on each channel on its own; e.g. slot 2 turns a Favorites value
			// of 1 into 5 and 5 back into 1. The clicked slot then becomes the current one and the
			// options are saved.
			foreach (Node n in _MultiFavoritesNodes)
			{
				if (n.Type == Node.EType.Channel)
				{
					UInt32 cur = n.Channel.Favorites;

					if ((cur & mask) == 0)
					{
						cur |= mask;
						n.Channel.Favorites = cur;
					}
					else
					{
						cur &= notmask;
						n.Channel.Favorites = cur;
					}
				}
			}

			FavoritesTree.stAfterChangeAttr(_MultiFavoritesNodes, index);

			ChListOptions._m.m_CurrentFavoriteBitIndex = index;
			ChListOptions._m.Save();

		}

		protected void MarkFavorite(bool oldValue, int bit_index)
		{
			List<Node> nodes = _MultiFavoritesNodes;
			// Removes non-channel nodes from the shared list in place, stepping i back so the
			// shifted element is not skipped. Every remaining channel gets the bit set to the
			// opposite of oldValue. An empty result plays the error sound; otherwise edit mode is
			// left and the list is shown.
			for (int i = 0; i < nodes.Count; i++)
			{
				if (nodes[i].Type != Node.EType.Channel)
				{
					nodes.RemoveAt(i--);
					continue;
				}

				nodes[i].Channel.SetFavorites(bit_index, !oldValue);
			}

			if (nodes.Count < 1)
			{
				API.UiSounds.PlayError();
				return;
			}

			FavoritesTree.stAfterChangeAttr(nodes, bit_index);

			if (OwnerAppWindow.EditModeManager.Enabled)
				OwnerAppWindow.EditModeManager.Enable(false);

			MenuPanelFunctions.ShowEpgOrTvChannelList(OwnerAppWindow);
		}
	}
}
