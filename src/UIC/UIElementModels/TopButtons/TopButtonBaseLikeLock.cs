/*
 * Decides visibility for toolbar buttons that behave like the lock button. They show only when
 * touch input is present and video fills the right side, and only outside minimal OSD info and
 * edit mode. While the app header toolbar is visible, portrait orientation also hides them unless
 * all-screen mode is on.
 */
using UIC.Actions;
using UIC.LeftSide;
using UIC.Managers;
using UIC.RightSide;

namespace UIC.UIElementModels.TopButtons
{
	public abstract class TopButtonBaseLikeLock : TopButtonBase
	{
		/// <summary>
		/// Set to true by the lock subclass, which adds the rule that hides the button in mobile
		/// portrait mode.
		/// </summary>
		protected bool isLockButton;
		public TopButtonBaseLikeLock(IGroup group, TopButtonsParams prms) : base(group, prms)
		{
		}
		protected bool bInToolBar
		{
			get { return _ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.IsVisible(); }
		}
		public override void OnUpdateVisible(ELeftSideMode m, ERightSideMode vm)
		{
			_bEnabled = InputTypeManager.bTouchPressent && (vm == ERightSideMode.Video2) && 
				(!_ButtonBaseParams.OwnerAppWindow.DisplayState.bMinimumOsdInfo) 
				&& (!isLockButton || !_ButtonBaseParams.OwnerAppWindow.DisplayState.IsMobilePortraitMode)
				&& (!_ButtonBaseParams.OwnerAppWindow.EditModeManager.Enabled);
			// This second pass can only turn an enabled button off. Example: toolbar shown,
			// portrait, not all-screen gives false.
			if (_bEnabled && bInToolBar)
			{
				_bEnabled = (!_ButtonBaseParams.OwnerAppWindow.DisplayState.IsPortrait) || (_ButtonBaseParams.OwnerAppWindow.DisplayState.bAllScreenMode);
			}
			ApplyVisible();
		}

		public override bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
		{
			return base.ITopPanelItem_UpdateWidthPull(ref parentWidth);
		}
	}
}
