/*
 * Base for toolbar buttons that appear only over the Video2 right-side mode on touch devices, with
 * full OSD info and edit mode off. Lock buttons are also hidden in mobile portrait mode.
 * Subclasses set isLockButton and inherit the placement rules below.
 */
namespace UIC.UIElementModels.TopButtons
{

	using Managers;


	public abstract class TopButtonBaseLikeLock : TopButtonBase
	{
		protected bool isLockButton;
		/// <summary>
		/// True when the window header is visible, which places the button in the header toolbar.
		/// </summary>
		protected bool bInToolBar
		{
			get
			{
				return _ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.IsVisible();
			}
		}

		public TopButtonBaseLikeLock(IGroup group, TopButtonsParams prms) : base(group, prms)
		{
		}

		public override void OnUpdateVisible(LeftSide.ELeftSideMode m, RightSide.ERightSideMode vm)
		{
			_bEnabled = InputTypeManager.bTouchPressent &&
				vm == RightSide.ERightSideMode.Video2 &&
				!_ButtonBaseParams.OwnerAppWindow.DisplayState.bMinimumOsdInfo &&
				(!isLockButton || !_ButtonBaseParams.OwnerAppWindow.DisplayState.IsMobilePortraitMode) && !_ButtonBaseParams.OwnerAppWindow.EditModeManager.Enabled;

			// Outside the toolbar the button is hidden when the OSD has a toolbar for additional
			// buttons, and otherwise shown only while search mode is visible over a channel list.
			// In the toolbar it is shown in landscape or all-screen mode.
			if (_bEnabled)
			{
				if (!bInToolBar)
				{
					if (_ButtonBaseParams.OwnerAppWindow.OSD != null && _ButtonBaseParams.OwnerAppWindow.OSD.IsToolBarForAdditionButtons)
					{
						_bEnabled = false;
					}
					else
					{
						_bEnabled = _bEnabled && _ButtonBaseParams.OwnerAppWindow.AppWindowSearchManager.IsSearchModeVisible() && LeftSide.LeftSideMode.IsChannelList(m);
					}
				}
				else
				{
					_bEnabled = !_ButtonBaseParams.OwnerAppWindow.DisplayState.IsPortrait || _ButtonBaseParams.OwnerAppWindow.DisplayState.bAllScreenMode;
				}
			}

			ApplyVisible();
		}

		public override bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
		{
			return base.ITopPanelItem_UpdateWidthPull(ref parentWidth);
		}
	}
}
