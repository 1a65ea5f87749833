using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.MenuModels
{
	/// <summary>
	/// Where the left side goes once a menu entry has done its work: back to the channel list.
	/// </summary>
	public static class MenuPanelFunctions
	{
		/// <summary>
		/// Shows the channel list in the mode it had (guide list or channels); returns whether the
		/// left side shows it now. A popup raised in place of the left side (RaisePopupDlgPanel) stays
		/// open: the list, with the right side from before the popup, is where its closing goes back to.
		/// </summary>
		public static bool ShowEpgOrTvChannelList(AppWindow wnd)
		{
			var popup = wnd.LeftSideManager?.CurrentMenuPanelParam;
			if (popup != null && popup.OwnerAppWindowForPpopup == wnd)
			{
				var under = wnd.MenuHistory.PopPrevState(wnd);
				wnd.MenuHistory.PushCurrentSate(ELeftSideMode.ChannelList_TvRadio, under?.RightSideMode ?? ERightSideMode.NoChange, new DlgPanelInitParams());
				wnd.MenuHistory.PushCurrentSate(wnd.LeftSideManager.LeftSideMode, wnd.RightSideManager.RightSideMode, popup);
				return false;
			}
			wnd.IUIMainApi_SwitchMode(ELeftSideMode.ChannelList_TvRadio, ERightSideMode.NoChange, new DlgPanelInitParams());
			return wnd.LeftSideManager != null && LeftSideMode.IsChannelList(wnd.LeftSideManager.LeftSideMode);
		}

		/// <summary>
		/// Shows the channel list of channels, leaving the guide mode.
		/// </summary>
		public static void ShowTvChannelList(AppWindow wnd)
		{
			if (wnd.ChannelListState != null)
				wnd.ChannelListState.SetEpgMode(false);
			ShowEpgOrTvChannelList(wnd);
		}

		/// <summary>
		/// After a choice in the menu panel: back to the channel list; a popup menu leaves the left
		/// side as it is.
		/// </summary>
		public static void LeftMenuItemTvRadioBack(AppWindow wnd)
		{
			if (wnd.LeftSideManager != null && wnd.LeftSideManager.LeftSideMode == ELeftSideMode.Menu)
				ShowEpgOrTvChannelList(wnd);
		}

		/// <summary>
		/// The channel list when the menu was opened from it, else no left panel.
		/// </summary>
		public static ELeftSideMode GetChannelListModeOrNone(AppWindow wnd)
		{
			return wnd.MenuHistory != null && wnd.MenuHistory.IsChannelListInStack() ? ELeftSideMode.ChannelList_TvRadio : ELeftSideMode.None;
		}
	}
}
