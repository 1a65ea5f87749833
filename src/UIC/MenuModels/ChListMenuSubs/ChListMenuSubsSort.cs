/*
 * Builds the sort-by menu: trees holding only local files get the file sort types, others the
 * channel sort types. Picking an item sorts and saves the tree, redisplays the list and asks the
 * left side to refresh it.
 */
using System;
using UIC.AppWindows;
using ChList;
using ChList.Tree;
using UIC.UIElementModels.ComboBox;

namespace UIC.MenuModels.ChListMenuSubs
{
	class ChListMenuSubsSort
	{
		class SortTag
		{
			public ESortType Sort;
			public ChannelTree Tree;
			public SortTag(ChannelTree tree, ESortType s) { Sort = s; Tree = tree; }
		}

		static void OnSortClick(AppWindow wnd, int index, object param)
		{
			SortTag st = (SortTag)param;

			ChannelTree tree = st.Tree; tree.Creator_Sort(st.Sort); tree.Save();

			MenuPanelFunctions.ShowEpgOrTvChannelList(wnd);
			if (wnd.LeftSideManager != null)
			{
				wnd.LeftSideManager.SendSimpleCommand(EUICSimpleCommands.RefreshChannelList);
			}
		}
		public static void ChannelList_CreateSortByMenu(DialogPanels.DlgPanelInitParams imps, UicMenuItemList list, ref int selected)
		{
			ChannelTree tree = ChListMenuSubsFunctions.GetParamOrCurrentTree(imps);
			if (tree != null)
			{
				ESortType[] sortItems = null;
				if (tree.Parameters.IsOnlyLocalFiles())
				{
					sortItems = ChannelListSortBy.g_FilesSortType;
				}
				else
				{
					sortItems = ChannelListSortBy.g_ChannelsSortType;
				}

				foreach (ESortType st in sortItems)
				{
					// Set to list.Count before the Add, so selected is the index the current sort
					// type's item is about to get.
					if (st == tree.Parameters.m_SortType)
					{
						selected = list.Count;
					}

					list.Add(new UicMenuItem(list.OwnerAppWindow, ChannelListSortBy.GetModeCaption(st), OnSortClick,
						new SortTag(tree, st)));
				}
			}
		}

	}
}
