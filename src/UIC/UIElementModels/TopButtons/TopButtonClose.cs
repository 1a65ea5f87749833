/*
 * Close button that leaves the current menu. A click switches the window to no left panel and a
 * plain or radio right side, then clears the menu history. It is visible only in the main window,
 * and its visibility is recomputed on every channel or file playback change.
 */
namespace UIC.UIElementModels.TopButtons
{
	using AppWindows;

	using TALSALIA.Engines;

	using DialogPanels;

	public class TopButtonClose : TopButtonBase
	{
		public TopButtonClose(IGroup group, TopButtonsParams prms): base(group, prms)
		{
			Main.OnSetChannelOrFile += Main_OnPlayback;
		}

		public override void OnDestroy()
		{
			Main.OnSetChannelOrFile -= Main_OnPlayback;
		}

		public override string GetImageName()
		{
			return "toolbar_tv";
		}
		public override string GetToolTipText()
		{
			return TALSALIA.Loc.g.GetString("Close");
		}

		protected override bool IsForceVisible() { return true; }

		public override void OnClick()
		{
			BaseTypes.Channel c = CurrentChannelStore.UI_GetCurrent_Channel();
			// With no current channel the switch targets the plain NoneNone right side.
			bool radio = c != null && c.ChannelType == BaseTypes.EChannelType.Radio;

			_ButtonBaseParams.OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, radio ? RightSide.ERightSideMode.Radio : RightSide.ERightSideMode.NoneNone, new DlgPanelInitParams());

			// Clearing after the switch leaves no earlier menu level for back navigation to return
			// to.
			_ButtonBaseParams.OwnerAppWindow.MenuHistory.Clear();
		}

		void Main_OnPlayback(BaseTypes.Channel channel, string fname, BaseEngine.ESetChildChannelMode mode)
		{
			OnUpdateVisible(_ButtonBaseParams.OwnerAppWindow.IUIMainApi_GetMenuMode(), _ButtonBaseParams.OwnerAppWindow.IUIMainApi_VideoPanel_GetMode());
		}

		public override void OnUpdateVisible(LeftSide.ELeftSideMode m, RightSide.ERightSideMode vm)
		{
			if (_ButtonBaseParams.OwnerAppWindow.WindowClassID != AppWindows.MultiAppWindow.EWCID.Main)
			{
				_bEnabled = false;

				ApplyVisible();
				return;
			}

			// Shown during any playback in all-screen mode or a VOD menu, when not editing and
			// when the right side is not a radio layout.
			bool b = (_ButtonBaseParams.OwnerAppWindow.DisplayState.bAllScreenMode || m == LeftSide.ELeftSideMode.VOD || m == LeftSide.ELeftSideMode.VODInfo) && !_ButtonBaseParams.OwnerAppWindow.EditModeManager.Enabled && vm != RightSide.ERightSideMode.RadioOnRight && vm != RightSide.ERightSideMode.RadioOnTop2 && Main.IsAnyPlayback();

			// Touch devices get a wider rule. Example: touch input, NoneNone right side, channel
			// list on the left, playback running, no editing gives b=true even outside all-screen
			// mode.
			if (!b && Managers.InputTypeManager.bTouchPressent)
			{
				switch (vm)
				{
					case RightSide.ERightSideMode.NoneNone:
					case RightSide.ERightSideMode.EPG_GridNormal:
					case RightSide.ERightSideMode.EPG_GridTV:
						{
							if(LeftSide.LeftSideMode.IsChannelList(m) || m == LeftSide.ELeftSideMode.None)
							{
								b = !_ButtonBaseParams.OwnerAppWindow.EditModeManager.Enabled && Main.IsAnyPlayback();
							}

						}
						break;
				}
			}

			_bEnabled = b;

			ApplyVisible();
		}
	}
}
