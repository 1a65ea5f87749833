/*
 * Top-bar buttons and the caption toolbar for the VOD left side. The layout adds an update
 * indicator, the search panel's buttons, a description button, an EPG-to-TV button and a context
 * menu button. It also stores the search panel controller on the window's search manager, where
 * UicVodPage takes it. The description button switches the right-side film info for the page's
 * focused item, and the indicator polls the processor on a timer to show itself while work is in
 * progress.
 */
using System.Collections.Generic;
using System.Text;
using UIC.UIElementModels.TopButtons;
using UIC.LeftSide;
using UIC.UIElementModels;
using VOD;
using UIC.RightSide.UicEpg;

namespace UIC.RightSide.UicVOD
{
	public class TopButtonVodInfo : TopButtonBase
	{
        public TopButtonVodInfo(IGroup group, TopButtonsParams prms)
			: base(group, prms)
		{
		}

		#region TopButtonBase members

		public override void OnDestroy()
		{
		}

		public override string GetImageName()
		{
			return "menu_guide";
		}

		public override string GetToolTipText()
		{
			return TALSALIA.Loc.g.GetString("Full description");
		}

		public override void OnClick()
		{
			// If the info panel is already on the right, it closes it and keeps VOD on the left.
			// Otherwise it opens info for the focused or first item, or plays the error sound when
			// there is no page or no item.
			if(_ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode == ERightSideMode.VOD_Info)
				_ButtonBaseParams.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.VOD, ERightSideMode.NoneNone, new DialogPanels.DlgPanelInitParams());
			else
			{
				VodNode item = (UicVodPage.g_UicVodPageForSearch != null)? UicVodPage.g_UicVodPageForSearch.GetCurrentOfFirst() : null;

				if(item != null)
				{
					DialogPanels.DlgPanelInitParams dop = new DialogPanels.DlgPanelInitParams() { ObjectParam = item };
					_ButtonBaseParams.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.VOD, ERightSideMode.VOD_Info, dop);
				}
				else
					PlatformDepended.API.UiSounds.PlayError();
			}
		}

		public override void OnUpdateVisible(ELeftSideMode m, ERightSideMode vm)
		{
			// Enabled only in VOD mode and only when the window's display state allows the info
			// page on the right side.
			_bEnabled = m == UIC.LeftSide.ELeftSideMode.VOD && UicVodFilmInfoPage.IsPossibleInRightSize(_ButtonBaseParams.OwnerAppWindow.DisplayState);

			ApplyVisible();
		}

		#endregion
	}

	public class TopButtonVodUpdateIndicator : TopButtonBase
	{
		private NoPCL.Timer _Timer;
		/// <summary>
		/// Starts true, so the first tick that reads false hides the button. Until then
		/// OnUpdateVisible treats work as in progress.
		/// </summary>
		private bool _PrevProgress = true;

        public TopButtonVodUpdateIndicator(IGroup group, TopButtonsParams prms)
			: base(group, prms)
		{
			_Timer = NoPCL.API.Owner.Timer_Create(200, OnTimer, 200);
		}

		private void OnTimer()
		{
			// OnDestroy takes the same lock, and the UI-thread lambda checks _Timer again because
			// it runs after the lock is released.
			lock(this)
			{
				if(_Timer != null && UicVodManager._m != null)
				{
					bool progress = UicVodManager._m.VodProcessor.IsProcessIndicator();
					// Only a change of state is posted to the UI thread.
					if(progress != _PrevProgress)
					{
						_PrevProgress = progress;
						TALSALIA.PlatformDepended.Sync.UIRunAsync(()
							=> {
								if(_Timer != null)
									_TopButtonView.ITopButtonView_SetVisible(progress);
							});
					}
				}
			}
		}

		#region TopButtonBase members

		public override void OnDestroy()
		{
			lock(this)
			{
				if(_Timer != null)
				{
					NoPCL.API.Owner.Timer_Destroy(_Timer);
					_Timer = null;
				}
			}
		}

		public override string GetImageName()
		{
			return "menu_ind_update";
		}

		public override string GetToolTipText()
		{
			return TALSALIA.Loc.g.GetString("Updating");
		}

		public override void OnClick()
		{
		}

		public override void OnUpdateVisible(ELeftSideMode m, ERightSideMode vm)
		{
			// Visible only in VOD mode and while the last polled state showed progress.
			_bEnabled = m == UIC.LeftSide.ELeftSideMode.VOD && _PrevProgress;
			ApplyVisible();
		}
		#endregion
	}

	public class VodLeftSideCaptionLayout : Layouts.ToolBarLayoutBase
	{
		private TopButtonVodInfo _TopButtonVodInfo;
		private UicEpg.TopButtonEpgPanelToTV _TopButtonEpgPanelToTV;
		private TopButtonVodUpdateIndicator _TopButtonVodUpdateIndicator;
		private TopButtonChannelListContextMenu _TopButtonChannelListContextMenu;
		
		public VodLeftSideCaptionLayout(IButtonsAndSearchLayoutOwner o, IGroup buttonsGroup, AppWindows.AppWindow wnd)
			: base(o, wnd, true, buttonsGroup)
		{
			_CaptionController = new UIC.Layouts.ToolBarLayoutCaptionModelController(buttonsGroup, wnd);
			_AllButtons.Add(_TopButtonVodUpdateIndicator = new TopButtonVodUpdateIndicator(buttonsGroup, _ButtonBaseParams));

			_SearchTextPanelController = new ChannelList.Search.SearchTextPanelController(buttonsGroup, _ButtonBaseParams, false, true);
			_SearchTextPanelController.Panel.GetButtons(_AllButtons);
			// Stored here for the UicVodPage constructor to take; the page takes it when it is
			// created.
			wnd.AppWindowSearchManager.CreatedButNotUsedSearchTextPanelController = _SearchTextPanelController;
			_AllButtons.Add(_TopButtonVodInfo = new TopButtonVodInfo(buttonsGroup, _ButtonBaseParams));
			_AllButtons.Add(_TopButtonEpgPanelToTV = new UicEpg.TopButtonEpgPanelToTV(buttonsGroup, _ButtonBaseParams));
			_AllButtons.Add(_TopButtonChannelListContextMenu = new TopButtonChannelListContextMenu(buttonsGroup, _ButtonBaseParams));

			AfterCreate(true);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
		}

		/// <summary>
		/// The context menu button is passed to the base width check as important, while the info,
		/// EPG and indicator buttons are passed as ordinary.
		/// </summary>
		protected override void GetImportantButtonsForWidthCheck(List<UIElementModels.TopButtons.ITopPanelItem> items)
		{
			items.Add(_TopButtonChannelListContextMenu);
		}

		protected override void GetButtonsForWidthCheck(List<UIElementModels.TopButtons.ITopPanelItem> items)
		{
            items.Add(_TopButtonVodInfo);
			items.Add(_TopButtonEpgPanelToTV);
			items.Add(_TopButtonVodUpdateIndicator);
		}
	}
}
