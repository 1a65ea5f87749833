using TALSALIA.Customization;
using UIC.AppWindows;
using UIC.MenuModels.TopMenus;

namespace UIC.MenuModels
{
	/// <summary>
	/// The main menu page of the menu panel and the entry that starts resizing the menu panel.
	/// </summary>
	public static class PagesRootMenu
	{
		/// <summary>
		/// The main menu: the top menus, each as a submenu, then the resize entry.
		/// </summary>
		public static void Create(UicMenuItemList list, bool isGuiMenu)
		{
			AppWindow wnd = list.OwnerAppWindow;
			RootTopMainMenu.Create(list, RootTopMainMenu.ECase.Normal, wnd != AppWindowsManager.MainWindow, wnd.ChannelListState != null);
			if (!isGuiMenu)
			{
				list.AddSeparatorMark();
				CreateResizeMenuItem2(list, isGuiMenu);
			}
		}

		/// <summary>
		/// Adds the entry that resizes the menu panel by keys, where the customization shows it and
		/// the layout can resize; returns whether it was added.
		/// </summary>
		public static bool CreateResizeMenuItem2(UicMenuItemList list, bool isGuiMenu)
		{
			AppWindow wnd = list.OwnerAppWindow;
			if (Manager.Current.IsHide(BaseCustom.EHideFlags.ResizeMenu) || wnd.PanelsLayout == null || !wnd.PanelsLayout.IsResizePossible())
				return false;
			list.AddProcItem(TALSALIA.Loc.g.GetString("Resize"), () => wnd.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.Resize));
			return true;
		}
	}
}
