using TALSALIA.Customization;
using UIC.AppWindows;

namespace UIC.MenuModels.TopMenus
{
	/// <summary>
	/// The top entries of the main menu; each builds its submenu when it opens, so the submenus
	/// always show the current state.
	/// </summary>
	public static class RootTopMainMenu
	{
		public enum ECase { Normal }

		public static void Create(UicMenuItemList list, ECase c, bool isSecondWindow, bool isChannelListPresent)
		{
			AppWindow wnd = list.OwnerAppWindow;
			Add(list, "File", p => new UicFileMenu().Create(wnd));
			if (isChannelListPresent && !isSecondWindow)
			{
				Add(list, "Edit", p => CreateEdit(wnd));
				Add(list, "Action_ChannelList", p => new UicChannelListMenu().CreateUicTopMenu(wnd));
			}
			Add(list, "View", p => new UicViewMenu().Create(wnd));
			if (!isSecondWindow)
			{
				Add(list, "Service", p => ServiceMenu.Create(wnd));
				Add(list, "Settings", p => SettingsMenu.Create(wnd));
				if (PluginsMenu.IsPressent())
					Add(list, "Plugins", p => PluginsMenu.Create(wnd));
			}
			Add(list, "Help", p => new UicHelpMenu().Create(wnd));
		}

		static void Add(UicMenuItemList list, string captionKey, UicMenuItem.OpeningEventHandler create)
		{
			var it = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString(captionKey), (UicMenuItem.EventHandler)null);
			it.OpeningEventProc += create;
			list.Add(it);
		}

		static UicMenuItemList CreateEdit(AppWindow wnd)
		{
			ChList.Node node = wnd.ChannelListState != null ? wnd.ChannelListState.CurrentNode : null;
			ChList.ChannelTree tree = node != null ? node.ParentChannelTree : ChList.ChannelList._m.GetCurrentTree();
			ChList.EListCaps caps = ChList.EListCaps.N;
			ChList.Tree.EGroupType[] groups = new ChList.Tree.EGroupType[0];
			bool isMarkMode = wnd.AppWindowSearchManager.IsSearchModeVisible();
			if (tree != null)
				caps = tree.Info_GetCaps(node, isMarkMode, out groups);
			return new UicEditTopMenu().Create(wnd, caps, groups, tree, isMarkMode, node);
		}
	}
}
