using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.MenuModels;
using UIC.PlatformDepended;

namespace PriroRel.PlatformDependedCode
{
	/// <summary>
	/// Menus built from MAUI menu elements, shared by the platform menu implementations: it turns
	/// the UIC menu lists into MenuFlyoutItem / MenuFlyoutSubItem / MenuFlyoutSeparator entries
	/// whose clicks run the UIC entries, and keeps the context-menu handler of each view so a
	/// secondary click (right mouse button) opens its menu through ShowContextMenu.
	/// </summary>
	public class MauiBaseMenus : IMenus
	{
		/// <summary>Submenus deeper than this are left as plain entries that open the menu panel.</summary>
		const int MaxSubMenuDepth = 3;

		class ContextMenuState
		{
			public ContextMenuOpeningHandler Opening;
			public TapGestureRecognizer Gesture;
		}

		readonly ConditionalWeakTable<View, ContextMenuState> _ContextMenus = new ConditionalWeakTable<View, ContextMenuState>();

		/// <summary>
		/// Fills dest (a menu bar item, flyout or flyout submenu) with the entries of list.
		/// An entry marked IsDiv gets a separator before it; a checked entry gets a check mark before its text; entries
		/// with a submenu become submenus, filled at once down to MaxSubMenuDepth.
		/// </summary>
		public virtual void ConvertMenus(UicMenuItemList list, IList<IMenuElement> dest, UIC.ChannelList.ChannelListModel modelOrNull, BaseEngine.GraphID graphID)
		{
			ConvertMenus(list, dest, modelOrNull, graphID, 0);
		}

		void ConvertMenus(UicMenuItemList list, IList<IMenuElement> dest, UIC.ChannelList.ChannelListModel modelOrNull, BaseEngine.GraphID graphID, int depth)
		{
			if (list == null || dest == null)
				return;

			for (int i = 0; i < list.Count; i++)
			{
				var src = list[i];
				if (src == null)
					continue;

				// IsDiv puts a separator before the entry (none at the top).
				if (src.IsDiv && dest.Count > 0)
					dest.Add(new MenuFlyoutSeparator());

				string text = GetItemText(src);

				if (src.IsSubMenu() && depth < MaxSubMenuDepth)
				{
					var sub = src.GetSubMenuList(graphID, true);
					if (sub != null && sub.Count > 0)
					{
						var subItem = new MenuFlyoutSubItem() { Text = text, IsEnabled = src.bEnabled };
						ConvertMenus(sub, subItem, modelOrNull, graphID, depth + 1);
						dest.Add(subItem);
						continue;
					}
				}

				int index = i;
				var item = new MenuFlyoutItem() { Text = text, IsEnabled = src.bEnabled };
				item.Clicked += (s, e) => OnMenuItemClick(src, index);
				dest.Add(item);
			}
		}

		public static string GetItemText(UicMenuItem src)
		{
			string text = src.Text ?? "";
			if (src.IsCheckable && src.Checked)
				text = "\u2713 " + text;
			return text;
		}

		protected virtual void OnMenuItemClick(UicMenuItem item, int index)
		{
			item.RaiseAction(index);
		}

		/// <summary>
		/// A null handler removes the view's context menu.
		/// </summary>
		public override void InitContextMenu(object v, ContextMenuOpeningHandler onOpening)
		{
			var view = v as View;
			if (view == null)
				return;

			if (_ContextMenus.TryGetValue(view, out var state))
			{
				if (onOpening == null)
				{
					view.GestureRecognizers.Remove(state.Gesture);
					_ContextMenus.Remove(view);
				}
				else
				{
					state.Opening = onOpening;
				}
				return;
			}

			if (onOpening == null)
				return;

			state = new ContextMenuState() { Opening = onOpening };
			state.Gesture = new TapGestureRecognizer() { Buttons = ButtonsMask.Secondary };
			state.Gesture.Tapped += (s, e) => OpenContextMenu(view);
			view.GestureRecognizers.Add(state.Gesture);
			_ContextMenus.Add(view, state);
		}

		/// <summary>
		/// Asks the view's handler for its menu and shows it; true when there was one.
		/// </summary>
		bool OpenContextMenu(View view)
		{
			if (view == null || !_ContextMenus.TryGetValue(view, out var state) || state.Opening == null)
				return false;

			var r = state.Opening();
			if (r == null || r.List == null || r.List.Count == 0)
				return false;

			ShowContextMenu(r.List, r.List.OwnerAppWindow ?? AppWindowsManager.CurrentWindow, r.GraphID, view, null, 0, 0);
			return true;
		}
	}
}
