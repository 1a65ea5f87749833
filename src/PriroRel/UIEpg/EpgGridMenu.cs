using System.Collections.Generic;
using ChList;
using EPG.Data;
using Microsoft.Maui.Controls;
using TALSALIA.Engines;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.MenuModels;
using UIC.MenuModels.PageMenus;
using UIC.RightSide;

namespace PriroRel.UIEpg
{
	/// <summary>
	/// The menus of the guide grid: the context (channel, event) of the focused cell for the UIC
	/// guide menus, the long press menu as a list dialog, and opening a channel (live, or from
	/// its archive for a past event).
	/// </summary>
	internal class EpgGridMenu : GenEpgContextMenus.IEpgUIContextMenuApi
	{
		readonly EpgGridChannelList _ChList;
		public GenEpgContextMenus.EpgContextMenuParams ContextMenuParams = new GenEpgContextMenus.EpgContextMenuParams();

		public EpgGridMenu(EpgGridChannelList chList)
		{
			_ChList = chList;
		}

		public GenEpgContextMenus.EpgContextMenuParams GetEpgContext()
		{
			ContextMenuParams.SchedulerTimeIntervals = _ChList._SchedulerTimeIntervals;
			ContextMenuParams.LanguageID = _ChList._LanguageID;
			return ContextMenuParams;
		}

		public bool OpenChannel(EpgChannel ch, EpgEvent ev)
		{
			for (int i = 0; i < _ChList.Count; i++)
				if (_ChList[i].EpgChannel == ch)
					return IGridForChList_OpenChannelByNodeIndex(i, ev);
			return false;
		}

		/// <summary>Plays the channel of a row: from its archive when ev is a past event it keeps.</summary>
		public bool IGridForChList_OpenChannelByNodeIndex(int rowIndex, EpgEvent ev)
		{
			if (rowIndex < 0 || rowIndex >= _ChList.Count || _ChList[rowIndex].IsFolder)
				return false;
			var row = _ChList[rowIndex];
			AppWindow wnd = _ChList._State.OwnerAppWindow;
			var prm = new GenEpgContextMenus.EpgContextMenuParams() { EpgChannel2 = row.EpgChannel, EpgEvent = ev, ChannelNode = row.Node };
			var sp = new SetChannelParams(row.Node, false);
			if (ev != null && prm.IsArchive)
				sp.utcTime = ev.UtcTimeAsDT;
			wnd.ChannelListState.SetEpgMode(false);
			wnd.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoneExtOrRadio, new DlgPanelInitParams());
			Main.SetCurrentChannel(sp);
			return true;
		}

		/// <summary>The guide menu of the focused event as a list to pick from.</summary>
		public bool OpenLongPressMenu(View v, AppWindow wnd)
		{
			var imps = new DlgPanelInitParams(EMenuMode.EpgToolsMenu_Grid) { TagForResultOrSecondParam = ContextMenuParams.EpgEvent };
			UicMenuItemList list = MenuModelsFactory.CreateMenus3(wnd, EMenuMode.EpgToolsMenu_Grid, imps, out int _, false);
			if (list == null || list.Count == 0)
				return false;
			var names = new List<string>();
			foreach (var it in list)
				names.Add(it.Text);
			UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(names, -1, "", index => list[index].RaiseAction(index), true);
			return true;
		}
	}
}
