/*
 * Toolbar button with the lock-like visibility rules that opens the guide on both click and long
 * click. Its icon shows the guide image while the right description panel is hidden and the TV
 * image while it is shown. The icon is refreshed from the panel's visibility event, which is
 * subscribed in the constructor and removed in OnDestroy.
 */
using System.Collections.Generic;
using System.Text;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.UIElementModels.TopButtons
{
	public class TopButtonRightDescription : TopButtonBaseLikeLock
	{
		private TopButtonLock _TopButtonLock;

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
			// Panel hidden gives menu_guide, panel visible gives toolbar_tv.
			if (!_ButtonBaseParams.OwnerAppWindow.ChRightDescriptionPanelManager.IsVisible())
				return "menu_guide";
			return "toolbar_tv";
		}
		public override string GetToolTipText()
		{
			return TALSALIA.Loc.g.GetString("GridDescription");
		}

		/// <summary>
		/// Returning true is what lets OnLongClick be invoked. Both gestures lead to the same
		/// ShowEpg call.
		/// </summary>
		public override bool IsNeedLongClick()
		{
			return true;
		}
		public override void OnLongClick(List.EClickSource eClickSource)
		{
			ShowEpg();
		}
		private void ShowEpg()
		{
			Actions.Items.SwitchToGuide.ShowGuide(false);
		}

		public override void OnClick()
		{
			ShowEpg();
		}

		void ChRightDescriptionPanelManager_OnVisibleChanged(bool hideFromBack)
		{
			_TopButtonView.ITopButtonView_UpdateImage(false);
		}

		public override void OnUpdateVisible(ELeftSideMode m, ERightSideMode vm)
		{
			// In VOD playback mode _bEnabled is cleared without calling ApplyVisible. The view
			// keeps its current visibility until the next update applies it.
			if (TALSALIA.Engines.CurrentChannelStore.IsVodPlaybackMode)
			{
				_bEnabled = false;
				return;
			}
			base.OnUpdateVisible(m, vm);
		}
	}
}
