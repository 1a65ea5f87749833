/*
 * Builds the channel-list menu entries for disliked channels. It adds a checkable toggle for a
 * single local-file channel, and a menu that resets skip counters across the whole tree. When
 * disliked channels exist, that menu can also share or delete their files. Each action item
 * captures the tree and the disliked node list at build time, so it acts on that snapshot rather
 * than on later list state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIC.AppWindows;
using static TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.PlatformDepended;
using UIC.PopupDialogs;
using BaseTypes;
using ChList;
using ChList.Storage;
using TALSALIA;
using UIC.Actions;
using Providers;
using Providers.Devices;
using Providers.LocalFiles;
using TALSALIA.Engines.Storage;
using TALSALIA.Customization;
using static TALSALIA.Customization.BaseCustom;

namespace UIC.MenuModels.ChListMenuSubs
{
	class ChListMenuSubsDislike
	{
		/// <summary>
		/// Adds ToggleDislike only for a channel node that meets three conditions: it comes from
		/// the LocalFiles tuner, its device passes NetProviders.IsNeedSkipCounter, and neither the
		/// delete/properties menu nor the dislike item is hidden. The check mark mirrors the
		/// channel's current dislike state.
		/// </summary>
		public static void AddDislikeItem(UicMenuItemList list, Node node)
		{
			if (node != null && node.Type == Node.EType.Channel)
			{
				if (Manager.Current.IsHide(EHideFlags.Menu_DeleteOrProperites) && node.Type == Node.EType.Channel) return;

				if (node.Type == Node.EType.Channel)
				{
					if (node.Channel.m_TunerType == ETunerType.LocalFiles && NetProviders.IsNeedSkipCounter(node.Channel.m_ID.m_DevID))
					{
						if (!Manager.Current.IsHide(EHideFlags.Dislike))
						{
							UicMenuItem item = list.AddActionItem(EAction.ToggleDislike);
							item.SetChecked(ChannelsCountersManager.IsDislikeChannel(node.Channel));
						}
					}
				}
			}
		}
		/// <summary>
		/// Adds nothing when no tree resolves, because GetParamOrCurrentTree has already played the
		/// error sound.
		/// </summary>
		public static void DislikedMenu(DlgPanelInitParams imps, UicMenuItemList list, bool isGUImenu, object param)
		{
			ChannelTree tree = ChListMenuSubsFunctions.GetParamOrCurrentTree(imps);
			if (tree == null)
			{
				return;
			}

			UicMenuItem miClearDislike = new UicMenuItem(list.OwnerAppWindow, g.GetString("Relation reset"), delegate
			{
				if (tree != null)
				{
					// Zeroes m_SkipCounter only for channels with a positive count, and saves just
					// the counter fields of each channel it changed.
					foreach (Node node in tree.Enums_GetAllChannelsNodes())
					{
						if (node.Channel.m_SkipCounter > 0)
						{
							node.Channel.m_SkipCounter = 0;
							ChList.ChannelList._m.TrySaveSingleChannelFromBase(node.Channel, node.Channel.m_ID,
								ChannelsStorage.EQickSaveFields.OnlyCounters);
						}
					}
				}
				MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow);
			});

			list.Add(miClearDislike);

			List<Node> disliked_nodes = tree != null
				                            ? tree.Enums_GetDislikedChannelsNodes()
				                            : new List<Node>();

			// With no disliked channels the menu holds only the reset item.
			if (disliked_nodes.Count == 0)
				return;

			if (GlobalUI.IsShareFilesPosssible)
			{
				miClearDislike = new UicMenuItem(list.OwnerAppWindow, g.GetString("Share"), delegate
				{
					List<string> fileIdsToDelete = new List<string>();
					LocalFilesProviderBase curProvider = null;
					// The provider lookup is cached and repeated only when a channel's device
					// differs from the cached provider's device by IsSameNetBase2, so a run of
					// channels from one device costs one lookup. Channels without a
					// LocalFilesProviderBase, or with an empty restored name, are not shared.
					foreach (Node selectedChannel in disliked_nodes)
					{
						if (selectedChannel.Type == Node.EType.Channel &&
							ChannelsCountersManager.IsDislikeChannel(selectedChannel.Channel))
						{
							if (curProvider == null ||
								!curProvider.GetDeviceID().IsSameNetBase2(selectedChannel.Channel.m_ID.m_DevID))
							{
								curProvider =
									ProvidersManager._m.FindProviderForDeviceID(selectedChannel.Channel.m_ID.m_DevID) as
									LocalFilesProviderBase;
							}
							if (curProvider != null)
							{
								string shareUri = curProvider.RestoreFileName(selectedChannel.Channel);
								if (!string.IsNullOrEmpty(shareUri))
								{
									fileIdsToDelete.Add(shareUri);
								}
							}
						}
					}
					API.Clipboard.ShareUris(fileIdsToDelete);
					MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow);
				});
				list.Add(miClearDislike);
			}

			if (!Manager.Current.IsHide(EHideFlags.Menu_DeleteOrProperites))
			{
				list.Add(new UicMenuItem(list.OwnerAppWindow, g.GetString("Delete"), delegate
				{
					string waitMes = g.GetString("Confirmation_Delete") + "\n(" + disliked_nodes.Count.ToString() + " " +
									 g.GetString("FolderInfo_files") + ")";

					MessageBox.ShowMessageBox(g.GetString("Caption_Confirmation"), waitMes,
						delegate
						{
							// Paths are resolved first, then the nodes are moved to the trash and
							// the tree saved, and only then are the files removed from disk. A
							// failure on one file is logged and the loop goes on with the next.
							List<string> fileIdsToDelete = new List<string>();
							LocalFilesProviderBase curProvider = null;
							foreach (Node selectedChannel in disliked_nodes)
							{
								if (curProvider == null ||
									!curProvider.GetDeviceID().IsSameNetBase2(selectedChannel.Channel.m_ID.m_DevID))
								{
									curProvider =
										ProvidersManager._m.FindProviderForDeviceID(selectedChannel.Channel.m_ID.m_DevID) as
										LocalFilesProviderBase;
								}
								if (curProvider != null)
								{
									string fileIdToDelete = curProvider.RestoreFileName(selectedChannel.Channel);
									if (!string.IsNullOrEmpty(fileIdToDelete))
									{
										fileIdsToDelete.Add(fileIdToDelete);
									}
								}
							}

							tree.DeleteSelectedOrList(disliked_nodes, ChannelTree.EDeleteChannelsMode.ToTrush);
							tree.Save();
							foreach (string fileIdToDelete in fileIdsToDelete)
							{
								try
								{
									if (System.IO.File.Exists(fileIdToDelete))
									{
										System.IO.File.Delete(fileIdToDelete);
									}
								}
								catch (Exception ex)
								{
									UILog.Log("Delete files error! " + ex.ToString());
								}
							}
						}, list.OwnerAppWindow);

					// Runs as soon as the confirmation box is raised, not after the user answers;
					// the deletion happens only in the box's callback.
					list.OwnerAppWindow.IUIMainApi_Back(EBackType.NormalAndNoCloseMessageBox,
						ELeftSideDialogButton.OK, false);
				}));
			}
		}
	}
}
