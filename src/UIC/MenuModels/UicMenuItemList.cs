using System;
using System.Collections.Generic;
using UIC.Actions;
using UIC.AppWindows;
using UIC.LeftSide;

namespace UIC.MenuModels
{
	/// <summary>
	/// The entries of one menu. AddSeparatorMark puts a divider before the next entry added (none
	/// before the first).
	/// </summary>
	public class UicMenuItemList : List<UicMenuItem>
	{
		public AppWindow OwnerAppWindow;
		bool _NextIsDiv;

		public UicMenuItemList(AppWindow wnd)
		{
			OwnerAppWindow = wnd;
		}

		public new void Add(UicMenuItem item)
		{
			if (_NextIsDiv)
				item.IsDiv = true;
			_NextIsDiv = false;
			base.Add(item);
		}

		public void AddSeparatorMark()
		{
			_NextIsDiv = Count > 0;
		}

		public void AddList(UicMenuItemList list)
		{
			foreach (var v in list)
				Add(v);
		}

		public UicMenuItem AddProcItem(string text, Action proc)
		{
			var it = new UicMenuItem(OwnerAppWindow, text, proc);
			Add(it);
			return it;
		}

		public UicMenuItem AddProcItemEnable(string text, Action proc, bool enabled)
		{
			var it = AddProcItem(text, proc);
			it.bEnabled = enabled;
			return it;
		}

		/// <summary>
		/// Adds the action with its caption and hotkey; returns null (and adds nothing) when the
		/// action is not registered.
		/// </summary>
		public UicMenuItem AddActionItem(EAction action)
		{
			return AddActionItem(action, BaseEngine.GraphID.Current(), false);
		}

		public UicMenuItem AddActionItem(EAction action, BaseEngine.GraphID graphID)
		{
			return AddActionItem(action, graphID, true);
		}

		UicMenuItem AddActionItem(EAction action, BaseEngine.GraphID graphID, bool forGraph)
		{
			BaseAction act = ActionsManager._m.FintByID(action);
			if (act == null)
				return null;
			var it = new UicMenuItem(OwnerAppWindow, act.GetCaption(), () =>
			{
				if (forGraph)
					ActionsManager._m.Execute(action, graphID);
				else
					ActionsManager._m.Execute(action);
			});
			it.Hotkey = act.GuiHotKey;
			Add(it);
			return it;
		}

		/// <summary>
		/// Adds the menu command bound to the key; returns null when no such command is registered.
		/// </summary>
		public UicMenuItem AddMenuHotkeyAction(MyKeycode key)
		{
			var act = ActionsManager._m.FindMenuHotkeyAction(key);
			if (act == null)
				return null;
			var it = new UicMenuItem(OwnerAppWindow, act.Caption, () => act.Execute());
			it.Hotkey = key;
			Add(it);
			return it;
		}

		public UicMenuItem AddSubList(string text, UicMenuItemList subList)
		{
			var it = new UicMenuItem(text, subList) { OwnerAppWindow = OwnerAppWindow };
			Add(it);
			return it;
		}

		public UicMenuItem AddSubMenu(EMenuMode mode, EAction action = EAction.None, string caption = null)
		{
			if (caption == null)
				caption = action != EAction.None ? ActionsManager._m.GetActionCaption(action) : MenuModelsFactory.GetMenuCaption(mode, null, OwnerAppWindow);
			var it = new UicMenuItem(OwnerAppWindow, caption, mode);
			if (action != EAction.None)
			{
				BaseAction act = ActionsManager._m.FintByID(action);
				if (act != null)
					it.Hotkey = act.GuiHotKey;
			}
			Add(it);
			return it;
		}
	}
}
