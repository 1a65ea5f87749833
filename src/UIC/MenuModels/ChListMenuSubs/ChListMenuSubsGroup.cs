/*
 * Builds the group-by menu, one item per grouping type; picking one regroups and saves the tree,
 * then redisplays the list.
 */
using UIC.AppWindows;
using ChList;
using ChList.Tree;
using UIC.PlatformDepended;

namespace UIC.MenuModels.ChListMenuSubs
{
	class ChListMenuSubsGroup
	{
		/// <summary>
		/// Switching to no grouping while inside a folder steps back out of it. The list is
		/// redisplayed and refreshed even when the grouping was unchanged.
		/// </summary>
		static void OnGroupByClick(AppWindow wnd, ChannelTree tree, EGroupType gr)
		{
			if (tree == null) tree = ChList.ChannelList._m.GetCurrentTree();
			if (tree == null)
			{
				API.UiSounds.PlayError();
				return;
			}
			if (tree.Parameters.m_GroupType != gr) // антидбл клик
			{
				tree.Creator_Regroup(gr);
				tree.Save();

				if (gr == EGroupType.None && wnd.ChannelListState.IsInFolder)
				{
					wnd.ChannelListState.DoBack();
				}
			}

			MenuPanelFunctions.ShowEpgOrTvChannelList(wnd);

			if (wnd.LeftSideManager != null)
			{
				wnd.LeftSideManager.SendSimpleCommand(EUICSimpleCommands.RefreshChannelList);
			}
		}
		public static void CreateGroupByMenu(DialogPanels.DlgPanelInitParams imps, UicMenuItemList list, ref int selected, bool gui, object grParams)
		{
			EGroupType[] typeItems = grParams as EGroupType[];


			ChannelTree tree = ChListMenuSubsFunctions.GetParamOrCurrentTree(imps);
			if (tree != null)
			{
				if (typeItems == null)
				{
					typeItems = tree.Info_CollectGroupsFromTree();
				}

				// selected ends at the current grouping's position; e.g. on an empty list with
				// types None and Genre under Genre grouping, it becomes 1. A GUI menu left with
				// one item is cleared instead.
				foreach (EGroupType grMode in typeItems)
				{
					list.AddProcItem(GroupingOfChannels.GetModeCaption(grMode), delegate
					{
						OnGroupByClick(list.OwnerAppWindow, tree, grMode);
					});

					if (tree.Parameters.m_GroupType == grMode)
					{
						selected = list.Count - 1;
					}
				}
			}

			if (gui && list.Count == 1)
			{
				list.Clear();
			}
			else
			{
				if (selected >= 0)
				{
					list[selected].Checked = true;
				}
			}
		}

	}
}
