/*
 * Packages a requested menu mode with the channel it should act on. TrySetCurrentChannelParams
 * defaults to the playing channel and prefers the channel-list node under the cursor when that
 * node is a channel.
 */
using System;
using BaseEngine;
using BaseTypes;
using ChList;
using UIC.AppWindows;
using UIC.Managers;
using TALSALIA.Engines;

namespace UIC.LeftSide
{
	public class MenuListResult
	{
		public EMenuMode MenuMode;
		public SetChannelParams SetChannelParams;
		public bool IsBindKey;

		public MenuListResult(EMenuMode menuMode)
		{
			this.MenuMode = menuMode;
		}

		public void TrySetCurrentChannelParams(AppWindow OwnerAppWindow)
		{
			this.SetChannelParams = CurrentChannelStore.CurrentPlaybackChannelParams;

			if (OwnerAppWindow.ChannelListState.CurrentNode != null
				&& OwnerAppWindow.ChannelListState.CurrentNode.Type == Node.EType.Channel)
			{
				this.SetChannelParams = new SetChannelParams(OwnerAppWindow.ChannelListState.CurrentNode, false);
			}
		}
	}
}
