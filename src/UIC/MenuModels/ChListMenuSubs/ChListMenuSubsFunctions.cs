/*
 * Shared helpers for the channel-list menus. They resolve which tree a menu acts on, add
 * logo-style, edit-list and clipboard items, and open the channel properties panel.
 */
using System.Text;
using UIC.AppWindows;
using static TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.PlatformDepended;
using UIC.Actions;
using Providers;
using ChList;

namespace UIC.MenuModels.ChListMenuSubs
{
	class ChListMenuSubsFunctions
	{
		/// <summary>
		/// Prefers the tree from the init params and falls back to the current tree. If neither
		/// exists it plays the error sound and returns null, so every caller must check the result.
		/// </summary>
		public static ChannelTree GetParamOrCurrentTree(DlgPanelInitParams imps)
		{
			ChannelTree tree = imps.ChannelTree;
			if (tree == null)
			{
				tree = ChList.ChannelList._m.GetCurrentTree();
			}

			if (tree == null)
			{
				API.UiSounds.PlayError();
			}

			return tree;
		}
		public static void CreateLogoStyleMenu(UicMenuItemList list, ref int selected, bool isGuiMenu)
		{
			foreach (ChList.Tree.ETreeLayoutStyle st in UIC.ChannelList.ChannelListStyles.GetPossibleStyles())
			{
				// Each item carries its style as the item parameter, which the handler casts back.
				// A non-GUI menu then returns to the TV/radio left menu, while a GUI menu only
				// refreshes the displayed nodes in place.
				UicMenuItem mi = new UicMenuItem(list.OwnerAppWindow, UIC.ChannelList.ChannelListStyles.GetCaption(st), delegate(AppWindow wnd, int index, object p)
				{
					Options.ChListStyleForLogos = (ChList.Tree.ETreeLayoutStyle)p;
					if (!isGuiMenu)
					{
						MenuPanelFunctions.LeftMenuItemTvRadioBack(list.OwnerAppWindow);
					}
					else
					{
						ChList.ChannelList._m.m_UiChannelTree.RefreshDataInNodes(null);
					}
				}, st);

				mi.IsCheckable = true;
				mi.Checked = Options.ChListStyleForLogos == st;
				list.Add(mi);
			}
		}

		public static void AddEditListItem(UicMenuItemList list)
		{
			if (TALSALIA.Customization.GlobalUI.bPossibleEditList)
			{
				list.Add(new UicMenuItem(list.OwnerAppWindow, g.GetString("Edit list"),
					delegate
					{
						list.OwnerAppWindow.EditModeManager.Enable(true);
						MenuPanelFunctions.ShowEpgOrTvChannelList(list.OwnerAppWindow);
					}));
			}
		}
		public static void AddCopyPasteSelectAll(UicMenuItemList list, Node node, EListCaps lc)
		{
			// Cut, Paste and Delete are added only when the Copy hotkey item itself was added, and
			// all four are disabled when there is no current node.
			if ((lc & (EListCaps.Copy | EListCaps.Paste)) != 0)
			{
				UicMenuItem item = list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Copy);

				if (item != null)
				{
					item.bEnabled = node != null;

					list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Cut)
						.bEnabled = node != null;

					list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Paste)
						.bEnabled = node != null;

					list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Delete)
						.bEnabled = node != null;
				}
			}

			// Select all is offered for any of these four capabilities, even without a current
			// node.
			if ((lc & (EListCaps.Favorites | EListCaps.CopyTo | EListCaps.Copy | EListCaps.Paste)) != 0)
			{
				list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.SelectAll);
			}

		}
		public static void ShowChannelPropertiesDialog(AppWindow wnd, Node current)
		{
			DlgPanelInitParams imps = new DlgPanelInitParams { ObjectParam = current };
			// The node travels as ObjectParam while the right side is left unchanged.
			wnd.IUIMainApi_SwitchMode(ELeftSideMode.ChannelProperties, ERightSideMode.NoChange, imps);
		}
	}
}
