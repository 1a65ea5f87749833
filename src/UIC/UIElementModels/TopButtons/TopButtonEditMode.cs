/*
 * Toolbar checkbox for channel-list edit mode. The first click enables edit mode and later clicks
 * invert the selection. Image and tooltip follow EditModeManager changes, and visibility follows
 * whether the channel list is at its root.
 */
namespace UIC.UIElementModels.TopButtons
{
	using AppWindows;

	using DialogPanels;


	public class TopButtonEditMode : TopButtonBase
	{
		/// <summary>
		/// Null until the first selection event, so that event always recomputes visibility. After
		/// that, only changes between root and non-root do.
		/// </summary>
		bool? _bLastChannelListRoot;

		public TopButtonEditMode(IGroup group, TopButtonsParams prms) : base(group, prms)
		{
			_ButtonBaseParams.OwnerAppWindow.EditModeManager.Changed += OnChange;

			_ButtonBaseParams.OwnerAppWindow.ChannelListState.SelectedChanged += ChannelListState_SelectedChanged;
		}

		private void ChannelListState_SelectedChanged(bool IsSameFolder)
		{
			var b = _ButtonBaseParams.OwnerAppWindow.ChannelListState.IsRoot;

			if (_bLastChannelListRoot == b)
				return;

			_bLastChannelListRoot = b;
			OnUpdateVisible(_ButtonBaseParams.OwnerAppWindow.LeftSideManager.LeftSideMode, _ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode);
		}

		public override void OnDestroy()
		{
			_ButtonBaseParams.OwnerAppWindow.ChannelListState.SelectedChanged -= ChannelListState_SelectedChanged;
			_ButtonBaseParams.OwnerAppWindow.EditModeManager.Changed -= OnChange;
		}

		void OnChange(object sender, bool v)
		{
			// Both the tooltip and the image depend on Enabled, so both are refreshed on each
			// change.
			_TopButtonView.ITopButtonView_ToolTipTextAsync();
			_TopButtonView.ITopButtonView_UpdateImage(false);
		}

		public override string GetImageName()
		{
			if (!_ButtonBaseParams.OwnerAppWindow.EditModeManager.Enabled)
				return "view_check_unchecked_enabled";
			else
				return "view_check_checked_enabled";
		}

		public override string GetToolTipText()
		{
			return TALSALIA.Loc.g.GetString(_ButtonBaseParams.OwnerAppWindow.EditModeManager.Enabled ? "Invert" : "Edit list");
		}

		public override void OnClick()
		{
			if (_ButtonBaseParams.OwnerAppWindow.EditModeManager.Enabled)
			{
				_ButtonBaseParams.OwnerAppWindow.EditModeManager.InvertSelection();
			}
			else
			{
				_ButtonBaseParams.OwnerAppWindow.EditModeManager.Enable(true, null);
			}
		}

		public override void OnUpdateVisible(LeftSide.ELeftSideMode m, RightSide.ERightSideMode vm)
		{
			if (_ButtonBaseParams.OwnerAppWindow.WindowClassID != AppWindows.MultiAppWindow.EWCID.Main)
			{
				_bEnabled = false;
			}
			else
			{
				// Visible only over a channel list that is not at its root.
				_bEnabled = LeftSide.LeftSideMode.IsChannelList(m) && !_ButtonBaseParams.OwnerAppWindow.ChannelListState.IsRoot;
			}

			ApplyVisible();
		}
	}
}
