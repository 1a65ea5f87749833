using System;
using UIC.Actions;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;

namespace UIC.MenuModels
{
	/// <summary>
	/// One menu entry: runs a handler, a procedure, an action, or opens a submenu (a menu mode, a
	/// ready list, or a list built when it opens). IsDiv puts a divider before the entry.
	/// </summary>
	public class UicMenuItem
	{
		public delegate void EventHandler(AppWindow wnd, int index, object param);
		public delegate UicMenuItemList OpeningEventHandler(UicMenuItem parent);
		public enum EMenuLogos { None, Record, SelectInd }

		public AppWindow OwnerAppWindow;
		public string Text;
		public bool IsDiv, IsCheckable, Checked, IsRecordInd;
		public bool bEnabled = true;
		public MyKeycode Hotkey;
		public EMenuLogos MenuLogos;
		/// <summary>The menu opened by this entry; None for a plain entry.</summary>
		public EMenuMode ActionSubMenu = EMenuMode.None;
		public UicMenuItemList SubList;
		public object Param;
		public event OpeningEventHandler OpeningEventProc;

		EventHandler _Handler;
		Action _Proc;

		public UicMenuItem(AppWindow wnd, string text, EventHandler handler, object param = null)
		{
			OwnerAppWindow = wnd; Text = text; _Handler = handler; Param = param;
		}
		public UicMenuItem(AppWindow wnd, string text, Action proc)
		{
			OwnerAppWindow = wnd; Text = text; _Proc = proc;
		}
		public UicMenuItem(AppWindow wnd, EMenuMode subMenu, object param = null)
			: this(wnd, MenuModelsFactory.GetMenuCaption(subMenu, null, wnd), subMenu, param)
		{
		}
		public UicMenuItem(AppWindow wnd, string text, EMenuMode subMenu, object param = null)
		{
			OwnerAppWindow = wnd; Text = text; ActionSubMenu = subMenu; Param = param;
		}
		public UicMenuItem(string text, UicMenuItemList subList)
		{
			OwnerAppWindow = subList != null ? subList.OwnerAppWindow : null;
			Text = text; SubList = subList; ActionSubMenu = EMenuMode.RESERVED_FOR_SUBLIST_IN_PARAM2;
		}

		public void SetChecked(bool ch)
		{
			IsCheckable = true;
			Checked = ch;
		}

		public bool IsSubMenu()
		{
			return ActionSubMenu != EMenuMode.None || SubList != null || OpeningEventProc != null;
		}

		/// <summary>
		/// The entries of the submenu: the opening handler's list, the ready list, or the list the
		/// menu mode builds; null for a plain entry.
		/// </summary>
		public UicMenuItemList GetSubMenuList(BaseEngine.GraphID graphID, bool isGuiMenu)
		{
			if (OpeningEventProc != null)
				return OpeningEventProc(this);
			if (SubList != null)
				return SubList;
			if (ActionSubMenu == EMenuMode.None || ActionSubMenu == EMenuMode.RESERVED_FOR_SUBLIST_IN_PARAM2)
				return null;
			var list = new UicMenuItemList(OwnerAppWindow);
			int selected = -1;
			MenuModelsFactory.CreateMenus2(ActionSubMenu, CreateParams(graphID), list, ref selected, isGuiMenu);
			return list;
		}

		public UicMenuItemList DoOpeningEvent()
		{
			return GetSubMenuList(BaseEngine.GraphID.Current(), true);
		}

		DlgPanelInitParams CreateParams(BaseEngine.GraphID graphID)
		{
			return new DlgPanelInitParams(ActionSubMenu) { ObjectParam = Param, ParentItem = this, GraphID = graphID };
		}

		/// <summary>
		/// Runs the entry; a submenu entry opens its menu in the window's menu panel.
		/// </summary>
		public void RaiseAction(int index)
		{
			if (!bEnabled)
				return;
			if (_Handler != null)
				_Handler(OwnerAppWindow, index, Param);
			else if (_Proc != null)
				_Proc();
			else if (IsSubMenu() && OwnerAppWindow != null)
			{
				var imps = CreateParams(BaseEngine.GraphID.Current());
				if (ActionSubMenu == EMenuMode.None)
					imps.MenuMode = EMenuMode.RESERVED_FOR_SUBLIST_IN_PARAM2;
				OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.Menu, RightSide.ERightSideMode.NoChange, imps);
			}
		}
	}
}
