using System.Collections.Generic;
using UIC.AppWindows;
using UIC.MenuModels;

namespace PriroRel.PlatformDependedCode
{
	/// <summary>
	/// Context menus drawn by the app itself as popup lists (PopupCustomListMenu), so they work
	/// with keys and remote control and on platforms without native menus. Dividers are not drawn;
	/// choosing an entry with a submenu opens the submenu as the next popup, any other entry runs.
	/// The position arguments are not used: the popup places itself.
	/// </summary>
	public class MyMenuPopupImplementation : MauiBaseMenus
	{
		public override void ShowContextMenu(UicMenuItemList uicMenuList, AppWindow wnd, BaseEngine.GraphID id, object view, UIC.ChannelList.ChannelListModel modelOrNull = null, double x = 0, double y = 0)
		{
			if (uicMenuList == null || uicMenuList.Count == 0)
				return;

			var owner = wnd ?? uicMenuList.OwnerAppWindow ?? AppWindowsManager.CurrentWindow;
			if (owner == null)
				return;

			var texts = new List<string>();
			var items = new List<UicMenuItem>();
			var indexes = new List<int>();
			for (int i = 0; i < uicMenuList.Count; i++)
			{
				var it = uicMenuList[i];
				if (it == null)
					continue;

				string t = GetItemText(it);
				if (it.IsSubMenu())
					t += "  \u203A";
				texts.Add(t);
				items.Add(it);
				indexes.Add(i);
			}

			if (texts.Count == 0)
				return;

			var popup = new PriroRel.PopupDialogs.PopupCustomListMenu(owner);
			popup.Show(texts, -1, "", "_CONTEXT_MENU_", (index) =>
			{
				if (index < 0 || index >= items.Count)
					return;

				var it = items[index];
				if (!it.bEnabled)
					return;

				if (it.IsSubMenu())
				{
					var sub = it.GetSubMenuList(id, true);
					if (sub != null && sub.Count > 0)
					{
						ShowContextMenu(sub, owner, id, view, modelOrNull, x, y);
						return;
					}
				}

				it.RaiseAction(indexes[index]);
			});
		}
	}
}
