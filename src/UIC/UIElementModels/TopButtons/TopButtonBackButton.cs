/*
 * Models the toolbar back button. It picks the image (back arrow, resize arrows or app logo),
 * decides when the button is shown from the window class, orientation, menu state and playback,
 * and routes clicks and D-pad keys to the owning window's back and focus commands. The constructor
 * wires one of two event sets depending on header mode, plus the panel resize begin and end
 * events, and OnDestroy removes the same set, so the two must change together. Outside header mode
 * the button registers itself as the window's BackButton unless another button has taken over that
 * role.
 */
namespace UIC.UIElementModels.TopButtons
{
	using Actions;

	using AppWindows;

	using DialogPanels;

	using Helpers;


	public class TopButtonBackButton : TopButtonBase, IBackButton
	{
		/// <summary>
		/// Chooses which events are wired, how portrait is handled and which side of the on-top
		/// check OnVisibleChange runs.
		/// </summary>
		bool _IsAppHeaderMode;

		bool _bResizeMode;
		bool _bAppLogoMode;

		/// <summary>
		/// True whenever right menu mode is off.
		/// </summary>
		bool bBackButtonOnTop { get { return !Options.RightMenuMode; } }

		public TopButtonBackButton(IGroup group, TopButtonsParams prms, bool isAppHeaderMode) : base(group, prms)
		{
			_IsAppHeaderMode = isAppHeaderMode;
			_TopButtonView.ITopButtonView_SetKeyPressEvent();

			if (_IsAppHeaderMode)
			{
				// In header mode the button starts disabled in portrait.
				_bEnabled = !_ButtonBaseParams.OwnerAppWindow.DisplayState.IsPortrait;
				_ButtonBaseParams.OwnerAppWindow.DisplayState.OnChangeOrientation += OnOrientationChanged;
			}
			else
			{
				prms.OwnerAppWindow.AppWindowHeaderApi.AddVisibleEvent(OnVisibleChange);
				// Called once right away, so bUsedOtherButton and the window's BackButton
				// reference are set before any header event arrives.
				OnVisibleChange();
			}
			_ButtonBaseParams.OwnerAppWindow.PanelsLayout.BeginResizeEvent += OnResizeBegin;
			_ButtonBaseParams.OwnerAppWindow.PanelsLayout.EndResizeEvent += OnResizeEnd;
		}

		public override void OnDestroy()
		{
			_ButtonBaseParams.OwnerAppWindow.PanelsLayout.BeginResizeEvent -= OnResizeBegin;
			_ButtonBaseParams.OwnerAppWindow.PanelsLayout.EndResizeEvent -= OnResizeEnd;

			if (_IsAppHeaderMode)
			{
				_ButtonBaseParams.OwnerAppWindow.DisplayState.OnChangeOrientation -= OnOrientationChanged;
				// The window's BackButton reference is cleared only in header mode while the back
				// button sits on top.
				if (bBackButtonOnTop)
				{
					_ButtonBaseParams.OwnerAppWindow.BackButton = null;
				}
			}
			else
			{
				_ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.RemoveVisibleEvent(OnVisibleChange);
				_ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.ResetBackButtonApi();
			}
		}

		private void OnOrientationChanged()
		{
			OnUpdateVisible(_ButtonBaseParams.OwnerAppWindow.LeftSideManager.LeftSideMode, _ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode);
		}

		void State_EditModeChanged()
		{
			UpdateBackImage(false);
		}

		public void OnResizeBegin()
		{
			UpdateBackImage(true);
			// Passing Unknow as the right-side mode means the radio-layout exclusion in
			// OnUpdateVisible never applies during a resize.
			OnUpdateVisible(_ButtonBaseParams.OwnerAppWindow.IUIMainApi_GetMenuMode(), RightSide.ERightSideMode.Unknow);
		}
		public void OnResizeEnd()
		{
			UpdateBackImage(false);
			OnUpdateVisible(_ButtonBaseParams.OwnerAppWindow.IUIMainApi_GetMenuMode(), RightSide.ERightSideMode.Unknow);
		}

		/// <summary>
		/// In header mode the header check runs only when the button is not on top; otherwise it
		/// runs only when it is on top. If the check is skipped, bUsedOtherButton keeps its earlier
		/// value. When the header is visible in landscape, this button steps aside: it is hidden
		/// and the header's back-button API is reset. Otherwise it becomes the window's BackButton.
		/// </summary>
		void OnVisibleChange()
		{
			if (_IsAppHeaderMode)
			{
				if (!bBackButtonOnTop)
					bUsedOtherButton = _ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.IsVisible() && !_ButtonBaseParams.OwnerAppWindow.DisplayState.IsPortrait;
			}
			else
			{
				if (bBackButtonOnTop)
					bUsedOtherButton = _ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.IsVisible() && !_ButtonBaseParams.OwnerAppWindow.DisplayState.IsPortrait;
			}

			if (bUsedOtherButton)
			{
				_ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.ResetBackButtonApi();
			}
			else
			{
				_ButtonBaseParams.OwnerAppWindow.BackButton = this;
			}

			ApplyVisible();
		}

		protected override bool IsForceVisible() { return true; }

		/// <summary>
		/// Logo mode wins over resize mode, and resize mode shows horizontal arrows in landscape
		/// and vertical arrows in portrait.
		/// </summary>
		public override string GetImageName()
		{
			if (_bAppLogoMode)
			{
				return "icon";
			}

			if (_bResizeMode)
			{
				if (!_ButtonBaseParams.OwnerAppWindow.DisplayState.IsPortrait)
					return "menu_resize_horizontal";
				else
					return "menu_resize_vertical";
			}

			return "menu_back";
		}
		public override string GetToolTipText()
		{
			return "";
		}

		public override bool IsNeedLongClick() { return true; }

		/// <summary>
		/// Rules apply in order. Secondary windows follow MultiAppWindow.IsNeedBackButton and show
		/// the logo image. Header mode in portrait hides the button. Otherwise the left panel can
		/// hide it, and on the main menu it needs radio playback or the customization flag.
		/// </summary>
		public override void OnUpdateVisible(LeftSide.ELeftSideMode leftpanel, RightSide.ERightSideMode vmp)
		{
			if(_ButtonBaseParams.OwnerAppWindow.WindowClassID != AppWindows.MultiAppWindow.EWCID.Main)
			{
				_bAppLogoMode = _bEnabled = MultiAppWindow.IsNeedBackButton(_ButtonBaseParams.OwnerAppWindow.WindowClassID);

				ApplyVisible();
				return;
			}


			if (_IsAppHeaderMode)
				if (_ButtonBaseParams.OwnerAppWindow.DisplayState.IsPortrait)
				{
					_bEnabled = false;

					ApplyVisible();
					return;
				}
			
			// Holds true while the right side is not one of the two radio layouts.
			bool radio = vmp != RightSide.ERightSideMode.RadioOnRight && vmp != RightSide.ERightSideMode.RadioOnTop2;
			if(radio)
				if (_ButtonBaseParams.OwnerAppWindow.IsMainMenuNow())
				{
					// On the main menu it also needs a channel that is playing: the current
					// playback params, falling back to the last not-stopped ones. If neither
					// exists or neither is playing, it is cleared.
					TALSALIA.Engines.SetChannelParams cp = TALSALIA.Engines.CurrentChannelStore.CurrentPlaybackChannelParams;
					if (cp == null)
						cp = TALSALIA.Engines.CurrentChannelStore.GetLastNotStopedPlaybackParams();

					if (cp == null || !cp.IsPlayback)
						radio = false;
				}

			bool b = _ButtonBaseParams.OwnerAppWindow.IsMainMenuNow();
			bool test_panels = BaseDlgPanel.IsHideBackButton(leftpanel);
			bool force_back = TALSALIA.Customization.Manager.Current.IsForcedVisibleOfBackButton();

			// Example: main menu, no playback, no forcing and a panel that allows the button gives
			// b=true, radio=false and force_back=false, so the button is disabled.
			_bEnabled = !test_panels && (!b || radio || force_back);

			// In header mode in landscape the button is always shown. When it would be disabled,
			// or when the back button is not on top, it shows the app logo instead. The image is
			// reloaded only when logo mode actually flips.
			if (_IsAppHeaderMode)
			{
				if (!_ButtonBaseParams.OwnerAppWindow.DisplayState.IsPortrait)
				{
					if (!bBackButtonOnTop)
						_bEnabled = false;

					if (!_bEnabled)
					{
						_bEnabled = true;
						if (!_bAppLogoMode)
						{
							_bAppLogoMode = true;
							_TopButtonView.ITopButtonView_UpdateImage(false);
						}
					}
					else
					{
						if (_bAppLogoMode)
						{
							_bAppLogoMode = false;
							_TopButtonView.ITopButtonView_UpdateImage(false);
						}
					}
				}
			}
			ApplyVisible();
		}
		public override void OnKeyPress(System.Object sender, Helpers.UICKeyEventArgs args, ref bool handled)
		{
			if (OnBackButton2(args))
				handled = true;
		}

		public void UpdateBackImage(bool resize)
		{
			_bResizeMode = resize;
			_TopButtonView.ITopButtonView_UpdateImage(false);
		}

		public override void OnClick()
		{
			// Queued on the UI thread; goes one menu level up.
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() => _ButtonBaseParams.OwnerAppWindow.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow, false));
		}

		public override void OnLongClick(UIElementModels.List.EClickSource eClickSource)
		{
			// A long click opens the close-application dialog on the UI thread.
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() => PopupDialogs.MessageBox.CloseApplicationDialog());
		}

		/// <summary>
		/// Static, so it is shared by every instance. It records whether the last Down or PageDown
		/// key-down moved focus, so the matching key-up is also reported as handled before the flag
		/// resets.
		/// </summary>
		static bool _LastDpadDownResult = false;

		/// <summary>
		/// Returns whether the key was consumed. DpadUp and DpadLeft are always consumed but act
		/// only on key-down, and Up jumps to the last item only when cyclic moving is on. Down keys
		/// are consumed only when focus reached the first item. All other keys return false.
		/// </summary>
		public bool OnBackButton2(Helpers.UICKeyEventArgs args)
		{
			switch (args.UpdatedKey)
			{
				case MyKeycode.DpadUp:
					if (Options.bCyclicMoving && args.bIsDown)
					{
						PlatformDepended.API.UiSounds.PlayUp();
						_ButtonBaseParams.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.FocusToLastItem);
					}
					return true;
				case MyKeycode.DpadDown:
				case MyKeycode.PageDown:
					if (_LastDpadDownResult && !args.bIsDown)
					{
						_LastDpadDownResult = false;
						return true;
					}
					if (args.bIsDown)
					{
						PlatformDepended.API.UiSounds.PlayDown();
						_LastDpadDownResult = _ButtonBaseParams.OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.FocusToFirstItem);
					}
					return _LastDpadDownResult;

				case MyKeycode.DpadLeft:
					if (args.bIsDown)
					{
						PlatformDepended.API.UiSounds.PlayLeft();
						_ButtonBaseParams.OwnerAppWindow.IUIMainApi_Back(EBackType.UpToNextMenuLevel, ELeftSideDialogButton.Unknow, false);
					}
					return true;
			}
			return false;
		}

		public bool FocusToBackButton()
		{
			return ITopPanelItem_RequestFocusIfVisible();
		}
		public bool IsBackButtonPresent()
		{
			return IsVisible;
		}
	}
}
