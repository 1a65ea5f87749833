using System.Collections.Generic;
using BaseTypes;
using ChList;
using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.MenuModels.ChListMenuSubs
{
	/// <summary>
	/// The adult-channel flag of channels; a change asks for the parental password first when
	/// parental control is on.
	/// </summary>
	static class ChMenuAdult
	{
		public static void AddItemIfNeed(UicMenuItemList list, List<Node> nodes)
		{
			var channels = new List<Channel>();
			if (nodes != null)
				foreach (var n in nodes)
					if (n.Type == Node.EType.Channel && n.Channel.m_TunerType != ETunerType.LocalFiles)
						channels.Add(n.Channel);
			if (channels.Count == 0)
				return;
			bool all = channels.TrueForAll(IsAdult);
			var wnd = list.OwnerAppWindow;
			list.AddProcItem(TALSALIA.Loc.g.GetString("Adult channel"), () => SetAdult(wnd, channels, !all)).SetChecked(all);
		}

		public static void OnAdultChannelClick(AppWindow wnd, Node node)
		{
			if (node == null || node.Type != Node.EType.Channel)
				return;
			SetAdult(wnd, new List<Channel> { node.Channel }, !IsAdult(node.Channel));
		}

		/// <summary>marked in the parental list or by the channel's flag, as the playback check reads it</summary>
		static bool IsAdult(Channel c)
		{
			return c.IsFlag(EChFlags.AdultChannel) || ChListOptions.g_ParentControl.IsAdultChannel(c.m_ID);
		}

		static void SetAdult(AppWindow wnd, List<Channel> channels, bool adult)
		{
			NoPCL.SimpleEventHandler apply = () =>
			{
				foreach (var ch in channels)
					ChListOptions.g_ParentControl.SetChannelAdultChannelState(ch, adult, true);
				wnd.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.RefreshChannelList);
			};
			if (ChListOptions.g_ParentControl.IsParentControlRequested())
				wnd.RaisePopupDlgPanel(LeftSide.ELeftSideMode.ParentControl, new DlgPanelInitParams() { PopupOKEvent = apply });
			else
				apply();
		}
	}
}
