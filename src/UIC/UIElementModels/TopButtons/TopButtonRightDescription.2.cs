/*
 * Lock-like toolbar button that opens the guide on click or long click. Its image switches while
 * the channel description panel is visible. It is hidden during VOD playback and otherwise follows
 * the TopButtonBaseLikeLock rules, with isLockButton left false, so the mobile-portrait rule does
 * not apply.
 */
namespace UIC.UIElementModels.TopButtons
{
	public class TopButtonRightDescription : TopButtonBaseLikeLock
	{
		TopButtonLock _TopButtonLock;

		public TopButtonRightDescription(IGroup group, TopButtonsParams prms, TopButtonLock l) : base(group, prms)
		{
			_TopButtonLock = l;
			_ButtonBaseParams.OwnerAppWindow.ChRightDescriptionPanelManager.OnVisibleChanged += ChRightDescriptionPanelManager_OnVisibleChanged;
		}

		public override void OnDestroy()
		{
			_ButtonBaseParams.OwnerAppWindow.ChRightDescriptionPanelManager.OnVisibleChanged -= ChRightDescriptionPanelManager_OnVisibleChanged;
		}

		public override string GetImageName()
		{
			if (!_ButtonBaseParams.OwnerAppWindow.ChRightDescriptionPanelManager.IsVisible())
				return "menu_guide";
			else
				return "toolbar_tv";
		}

		public override string GetToolTipText()
		{
			return TALSALIA.Loc.g.GetString("GridDescription");
		}

		public override bool IsNeedLongClick() { return true; }
		public override void OnLongClick(UIElementModels.List.EClickSource eClickSource)
		{
			ShowEpg();
		}
		void ShowEpg()
		{
			Actions.Items.SwitchToGuide.ShowGuide(false);
		}

		public override void OnClick()
		{
			ShowEpg();
		}

		private void ChRightDescriptionPanelManager_OnVisibleChanged(bool hideFromBack)
		{
			_TopButtonView.ITopButtonView_UpdateImage(false);
		}

		public override void OnUpdateVisible(LeftSide.ELeftSideMode m, RightSide.ERightSideMode vm)
		{
			if (TALSALIA.Engines.CurrentChannelStore.IsVodPlaybackMode)
			{
				// Only the flag is cleared here; the view changes at the next ApplyVisible call.
				_bEnabled = false;
				return;
			}

			base.OnUpdateVisible(m, vm);
		}
	}
}
