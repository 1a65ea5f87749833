/*
 * Controls the left menu area of a window: it puts one left-side fragment's view into the window's
 * left grid, and it replaces, rebuilds or removes that view. DoSetMenuPanel is the central switch.
 * It runs the old fragment's pre-destroy steps, recreates the top caption model for main and guide
 * windows, and builds the new view through CreateAndSetMenuPanelView. The old fragment is
 * destroyed only after that, and finally the left panel's visibility is set. The animation
 * overrides wrap the left panel root in a ViewContainer stored on the current fragment. The hide
 * animation clears the panel when it finishes. ApplySafeArea picks the left panel padding from the
 * current right-side mode.
 */
using PriroRel.FtvAppWindows;
using PriroRel.LeftSideForms.CaptionForms;
using UIC.LeftSide;
using UIC.AppWindows;
using UIC.Actions;
using UIC.RightSide;
using UIC.DialogPanels;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using PriroRel.UIElements;
using PriroRel.MainForm;
using PriroRel.Code;
using UIC.Layouts;


namespace PriroRel.LeftSideForms
{
	internal class LeftSideManagerForms : LeftSideManager
	{
		AppWindowForms _FtvAppWindow;

		protected Grid _CustomElementsPlaceStackLayout;

		protected MyGridGroupVert _LeftPanelMenuPlace;

		View _MenuPanelView;

		public double Width
		{
			get
			{
				return _CustomElementsPlaceStackLayout.Width;
			}
		}


		public LeftSideManagerForms(AppWindowForms a) : base(a)
		{
			_FtvAppWindow = a;
			// The left menu grid comes from the window's panels layout, and MyGridGroupVert wraps
			// it so children can be added as star or auto rows.
			_CustomElementsPlaceStackLayout = a.FtvPanelsLayout._LeftPanelMenuPlace;
			_LeftPanelMenuPlace = new MyGridGroupVert(_CustomElementsPlaceStackLayout);
		}

		public override void OnDestroy()
		{
			RaiseDestroyForLeftTopAndSearch();

			base.OnDestroy();
		}

		public bool FindFocus()
		{
			if (_UiFragment == null)
			{
				return false;
			}

			if (((LeftSideUiFragmentForms)_UiFragment).FindFocus())
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// The menu view is taken to be the first child of the place; with no children the result
		/// is null.
		/// </summary>
		View GetMenuPanel()
		{
			if (_LeftPanelMenuPlace.GetChildCount() > 0)
			{
				return _LeftPanelMenuPlace.IGroup_GetChild(0) as View;
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the view of the same fragment in place. It does nothing if there is no fragment
		/// or no view is shown yet. The fragment gets OnBeforeDestroy and OnDestroy and then
		/// creates its view again. Afterwards the caption model is updated with the current size
		/// and video panel modes.
		/// </summary>
		public override void UpdateMenuPanelView()
		{
			if (_UiFragment == null)
			{
				return;
			}

			if (GetMenuPanel() == null)
			{
				return;
			}

			if (_UiFragment != null)
			{
				_UiFragment.OnBeforeDestroy();
				_UiFragment.OnDestroy();
			}

			CreateAndSetMenuPanelView();

			if (OwnerAppWindow.LeftMenuPanelCaptionModel != null)
			{
				OwnerAppWindow.LeftMenuPanelCaptionModel.UpdateState2(_LeftSizeMode, OwnerAppWindow.IUIMainApi_VideoPanel_GetMode());
			}
		}

		void CreateAndSetMenuPanelView()
		{
			LeftSideUiFragmentForms uiPanel = _UiFragment as LeftSideUiFragmentForms;
			if (uiPanel == null)
			{
				return;
			}

			View viewButtons = null;

			// For a channel list, layout calculation stays paused while the place is cleared and
			// the view is created. This branch does not call AddStarChild or AfterAddView.
			if (uiPanel.IsChannelList())
			{
				OwnerAppWindow.PanelsLayout.StopLayoutCalculation();
				_LeftPanelMenuPlace.ClearChilds();
				_MenuPanelView = uiPanel.CreateView(_InstanceState, _LeftPanelMenuPlace, ref viewButtons);

				_MenuPanelView.VerticalOptions = LayoutOptions.FillAndExpand;
				_MenuPanelView.HorizontalOptions = LayoutOptions.FillAndExpand;

				OwnerAppWindow.PanelsLayout.ResumeLayoutCalculation();
			}
			else
			{
				_MenuPanelView = uiPanel.CreateView(_InstanceState, _LeftPanelMenuPlace, ref viewButtons);

				// The old children are cleared only when a new view was returned; if none comes
				// back, the previous content stays.
				if (_MenuPanelView != null)
				{
					OwnerAppWindow.PanelsLayout.StopLayoutCalculation();
					_MenuPanelView.VerticalOptions = LayoutOptions.FillAndExpand;
					_MenuPanelView.HorizontalOptions = LayoutOptions.FillAndExpand;

					_LeftPanelMenuPlace.ClearChilds();
					OwnerAppWindow.PanelsLayout.ResumeLayoutCalculation();

					_LeftPanelMenuPlace.AddStarChild(_MenuPanelView, false);

					if (_UiFragment != null)
						_UiFragment.AfterAddView();
				}
			}

			// A buttons row returned through the ref argument goes below the menu view as an
			// ordinary child.
			if (viewButtons != null)
			{
				_LeftPanelMenuPlace.AddChild(viewButtons);
			}

			// Saved instance state is used by one view creation only and then dropped.
			_InstanceState = null;

			SetMenuCaption(_UiFragment != null ? _UiFragment.GetCaption() : "");
		}

		protected override void DoSetMenuPanel(UicLeftSideUiFragment panel)
		{
			// Locks on this instance so two panel switches cannot interleave.
			lock (this)
			{
				// True only when going from no panel to a panel or back, the only case in which
				// the OSD is told that left menu visibility changed.
				bool bNullabilityChanged = (_UiFragment != null) != (panel != null);

				var view = GetMenuPanel();

				UicLeftSideUiFragment oldPanel = _UiFragment;

				// The old fragment is prepared for removal while its view is still shown, and
				// focus is moved out of the left grid first. Its OnDestroy waits until the new
				// view exists.
				if (view != null && _UiFragment != null)
				{
					(OwnerAppWindow as PriroRel.FtvAppWindows.AppWindowForms).FocusManager.OnRemovedFocusedView(_CustomElementsPlaceStackLayout, false, null);
					_UiFragment.ContainerOnDestroy();
					_UiFragment.OnBeforeDestroy();
				}

				if (bNullabilityChanged && (OwnerAppWindow.OSD != null))
				{
					OwnerAppWindow.OSD.OnLeftMenuVisibleChanged(panel != null);
				}
				

				if (_UiFragment != null)
				{
					RaiseDestroyForLeftTopAndSearch();
				}

				_UiFragment = panel;

				if (panel != null)
				{
					// Only main and guide windows get a top caption model. It is empty when
					// bNoProgTVUI is set; otherwise it is a LeftSideCaptionForms that starts in
					// VOD_Info when the left mode is VOD, else in Unknow.
					if ((OwnerAppWindow.WindowClassID == MultiAppWindow.EWCID.Main) || (OwnerAppWindow.WindowClassID == MultiAppWindow.EWCID.Guide))
					{
						PanelsLayoutManagerForms plm = ((PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout);

						if (TALSALIA.Customization.GlobalUI.bNoProgTVUI)
							OwnerAppWindow.LeftMenuPanelCaptionModel = new EmptyToolBarLayout(OwnerAppWindow);
						else
						{
							ERightSideMode rightSideMode = ERightSideMode.Unknow;
							if (OwnerAppWindow.LeftSideManager.LeftSideMode == UIC.LeftSide.ELeftSideMode.VOD)
								rightSideMode = ERightSideMode.VOD_Info;
							OwnerAppWindow.LeftMenuPanelCaptionModel = new LeftSideCaptionForms(plm.LeftTopCaptionLayout, OwnerAppWindow, false, false, rightSideMode).Layout;
						}
					}

					CreateAndSetMenuPanelView();
				}
				else
				{
					_MenuPanelView = null;

					// Clearing the place runs on the UI thread, and this call waits for it to
					// finish.
					TALSALIA.PlatformDepended.Sync.UIRunSyncAndWait(() =>
					{
						_LeftPanelMenuPlace.ClearChilds();
					});
				}

				if (oldPanel != null)
				{
					oldPanel.OnDestroy();
				}

				var leftPanel = ((PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout)._LeftPanel;
				// The left panel is shown exactly when a fragment is set, for example hidden after
				// DoSetMenuPanel(null).
				if (leftPanel != null)
					leftPanel.IsVisible = panel != null;
			}
		}

		void RaiseDestroyForLeftTopAndSearch()
		{
			if (OwnerAppWindow.LeftMenuPanelCaptionModel != null)
			{
				OwnerAppWindow.LeftMenuPanelCaptionModel.OnDestroy();
				OwnerAppWindow.LeftMenuPanelCaptionModel = null;
			}
		}


		protected override void DoHideWithAnimation(DlgPanelInitParams imps)
		{
			var leftPanel = ((PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout)._LeftPanel;
			((LeftSideUiFragmentForms)_UiFragment).ViewContainer = new ViewContainer(leftPanel.Root2);
			// Uses the animation effect from the init parameters, or Unknow when they are null.
			// Once the hide finishes, it clears the panel and restores the root view, ignoring any
			// exception from those steps.
			AnimationManagerForms._m.Do(((LeftSideUiFragmentForms)_UiFragment).ViewContainer, GetAnimationDirection(), UIC.Managers.AnimationManager.EAction.Hide, imps == null ? UIC.Managers.AnimationManager.EEffect.Unknow : imps.AnimationEffect, (object sender, EventArgs args) =>
			{
				try
				{
					DoSetMenuPanel(null);
					AnimationManagerForms.RestoreParentViewAfterHide2(leftPanel.Root2);
				}
				catch
				{
				}
			});
		}

		protected override void DoAnimationBeforeShow(bool fade)
		{
			var leftPanel = ((PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout)._LeftPanel;
			AnimationManagerForms._m.HideBeforeDo(OwnerAppWindow, leftPanel.Root2, GetAnimationDirection(), fade ? UIC.Managers.AnimationManager.EEffect.Fade : UIC.Managers.AnimationManager.EEffect.Unknow);
		}

		protected override void DoAnimationAfterShow(bool fade)
		{
			var leftPanel = ((PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout)._LeftPanel;
			((LeftSideUiFragmentForms)_UiFragment).ViewContainer = new ViewContainer(leftPanel.Root2);
			AnimationManagerForms._m.Do(((LeftSideUiFragmentForms)_UiFragment).ViewContainer, GetAnimationDirection(), UIC.Managers.AnimationManager.EAction.Show, fade ? UIC.Managers.AnimationManager.EEffect.Fade : UIC.Managers.AnimationManager.EEffect.Unknow, (object sender, EventArgs args) =>
			{
				// The fragment may have been cleared while the show animation ran, so it is
				// checked again.
				if (_UiFragment != null)
				{
					_UiFragment.OnAfterShowAnimation();
				}
			});
		}

		public override void AfterRefreshChannelList()
		{
		}

        protected override void CreateAndSetPanel(ELeftSideMode mode, DlgPanelInitParams imps)
        {
            // Mode None removes the panel; any other mode creates a new fragment for that mode.
            DoSetMenuPanel((mode == ELeftSideMode.None) ? null : new LeftSideUiFragmentForms(imps, mode, OwnerAppWindow));
        }

		/// <summary>
		/// In the EPG grid modes with no left side, the left panel gets zero padding, and in
		/// RadioOnTop2 it also gets zero after the radio buttons panel updates its own padding.
		/// Every other case, including an EPG grid with a left side shown, uses
		/// MenuSafeAreaPadding.
		/// </summary>
		public void ApplySafeArea()
		{
			var rightModeStr = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();
			if (rightModeStr == ERightSideMode.EPG_GridNormal || rightModeStr == ERightSideMode.EPG_GridTV)
			{
				if (LeftSideMode == ELeftSideMode.None)
				{
					_FtvAppWindow.FtvPanelsLayout._LeftPanel.Padding = new Thickness(0);
					return;
				}
			}

			if (rightModeStr == ERightSideMode.RadioOnTop2)
			{
				if (_FtvAppWindow.FtvPanelsLayout._ButtonsPanelForRadio != null)
				{
					_FtvAppWindow.FtvPanelsLayout._ButtonsPanelForRadio.MyUpdatePadding();
				}
				_FtvAppWindow.FtvPanelsLayout._LeftPanel.Padding = new Thickness(0);
				return;
			}

			_FtvAppWindow.FtvPanelsLayout._LeftPanel.Padding = FTVDisplayState.MenuSafeAreaPadding;
		}

	}
}
