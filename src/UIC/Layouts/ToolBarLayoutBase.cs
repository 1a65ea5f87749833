/*
 * Base class for toolbar layouts that split an owner-supplied width among buttons, a caption and a
 * search panel. A subclass builds its controllers and buttons, then calls AfterCreate. AfterCreate
 * subscribes to window mode, header visibility, search mode and font-size events and runs one
 * initial pass. Each such event leads to UpdateState2, which refreshes button visibility and then
 * calls UpdateWidthOrMode. UpdateWidthOrMode recomputes the used width and raises
 * LastRealWidthChanged when it changes. OnDestroy reverses the subscriptions and notifies the
 * owner, caption and buttons.
 */
using BaseTypes;
using TALSALIA.Customization;
using NoPCL;
using System;
using System.Collections.Generic;
using UIC.AppWindows;
using UIC.ChannelList.Search;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.UIElementModels;
using UIC.UIElementModels.TopButtons;
using UIC.UIElementModels.TopPanel;

namespace UIC.Layouts
{
	public abstract class ToolBarLayoutBase
	{
		/// <summary>
		/// Implemented by the host: it reports the available width and padding, shows or hides the
		/// bar, and is told when the layout is destroyed.
		/// </summary>
		public interface IButtonsAndSearchLayoutOwner
		{
			double GetWidth(out double horizontalPadding);
			void SetVisible(bool visible);
			void FromToolBarLayoutBaseOnDestroy();
		}

		protected IButtonsAndSearchLayoutOwner _Owner;

		public TopButtonsParams ButtonBaseParams => _ButtonBaseParams;
		protected TopButtonsParams _ButtonBaseParams;

		/// <summary>
		/// Buttons in _AllButtons get visibility, scale, focus and destroy calls, while
		/// _OsdToolbarButtons get only visibility updates here.
		/// </summary>
		protected List<ITopPanelItem> _AllButtons = new List<ITopPanelItem>();
		protected List<ITopPanelItem> _OsdToolbarButtons = new List<ITopPanelItem>();
		TopButtonBackButton _BackButton;
		protected ToolBarLayoutCaptionModelController _CaptionController;
		protected SearchTextPanelController _SearchTextPanelController;

		ChannelsSearchingImplementation _ChannelsSearchingImplementation;
		protected WindowButtonsHelper _WindowButtonsHelper;
		/// <summary>
		/// Width actually occupied plus the owner's padding; it stays 0 while hidden or when the
		/// owner reports no width.
		/// </summary>
		public float LastRealWidth;
		private bool _bVisible = true;
		protected IGroup _ButtonsGroup;

		protected bool bVisible => _bVisible;

		public SearchTextPanelController SearchTextPanelController => _SearchTextPanelController;

		public event EventHandler LastRealWidthChanged;

		public ToolBarLayoutBase(IButtonsAndSearchLayoutOwner o, AppWindow wnd, bool needBackButton, IGroup buttonsGroup)
		{
			this._Owner = o;
			this._ButtonsGroup = buttonsGroup;
			this._ButtonBaseParams = new TopButtonsParams(wnd);

			if (needBackButton)
			{
				// The back button is the first entry of _AllButtons, so RequestFocus tries it
				// before any other button.
				_AllButtons.Add(_BackButton = new TopButtonBackButton(buttonsGroup, _ButtonBaseParams, false));
			}

			if (_BackButton != null)
				_BackButton.VisibleChangedEvent += _BackButton_VisibleChangedEvent;
		}

		/// <summary>
		/// The back button's visibility changes the space reserved in UpdateWidthOrMode, so a full
		/// mode refresh runs.
		/// </summary>
		private void _BackButton_VisibleChangedEvent(object sender, bool v)
		{
			OnSwitchedMode(_ButtonBaseParams.OwnerAppWindow.LeftSideManager.LeftSideMode, _ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode);
		}

		/// <summary>
		/// Must run after the subclass has set _SearchTextPanelController and its buttons, because
		/// the search subscription and the first layout pass depend on them.
		/// </summary>
		protected void AfterCreate(bool needWindowsButtons)
		{
			if (needWindowsButtons)
			{
				_WindowButtonsHelper = new WindowButtonsHelper();
				_WindowButtonsHelper.Create(_AllButtons, _ButtonsGroup, _ButtonBaseParams, WindowButtonsHelper.EOwner.LeftMenuCaption, true);
			}

			if (_SearchTextPanelController != null)
			{
				_SearchTextPanelController.SearchModeChanged += OnSearchModeChange;
			}

			_ButtonBaseParams.OwnerAppWindow.ModeSwitched += OnSwitchedMode;

			// The header listener is added only when window buttons exist, and OnDestroy removes
			// it under the same condition.
			if (_WindowButtonsHelper != null)
				_ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.AddVisibleEvent(OnAppHeaderVisibleChanged);

			OnSwitchedMode(
				_ButtonBaseParams.OwnerAppWindow.LeftSideManager.LeftSideMode,
				_ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode);

			Dimentions.OnUpdateFontSize += UpdateAfterScale;
		}

		protected virtual void OnSearchModeChange(SearchState.ESearchMode mode, string text)
		{
			UpdateState3();
			UpdateWidthOrMode();
			UpdateCaptionVisible();
		}

		public virtual void SetCaption(string s, ToolBarLayoutCaptionModelController.ECaptionSource src)
		{
			if (_CaptionController != null)
			{
				_CaptionController.SetCaption(s, src);
				UpdateWidthOrMode();
			}
		}

		protected virtual void MoveTopButtonsIfNeed()
		{
		}

		/// <summary>
		/// The owner is told first. Clearing _bVisible makes UpdateState2 return early and
		/// UpdateWidthOrMode report zero until the layout is shown again.
		/// </summary>
		public virtual void SetVisible(bool visible)
		{
			_Owner.SetVisible(visible);
			_bVisible = visible;

			MoveTopButtonsIfNeed();
		}

		protected virtual void GetButtonsForWidthCheck(List<ITopPanelItem> items)
		{
		}

		protected virtual void GetImportantButtonsForWidthCheck(List<ITopPanelItem> items)
		{
		}

		/// <summary>
		/// Distributes the owner's width. Example: owner width 500, window buttons 100, no visible
		/// back button and button size 40 leave 500-100-20 = 380 for the items. If 80 remains after
		/// them, LastRealWidth is 500-80 = 420 plus padding.
		/// </summary>
		public void UpdateWidthOrMode()
		{
			float lastWidth = LastRealWidth;
			LastRealWidth = 0;

			if (_bVisible)
			{
				double horizontalPadding;
				double maxWidth = _Owner.GetWidth(out horizontalPadding);

				// A width of zero or less leaves LastRealWidth at 0.
				if (maxWidth > 0)
				{
					double allWidth = maxWidth;

					if (_WindowButtonsHelper != null)
						maxWidth -= _WindowButtonsHelper.CurrentHorizontalDivModelWidth;

					// Half a button is reserved when there is no visible back button; a visible
					// back button is counted with the items instead.
					maxWidth -= _BackButton != null && _BackButton.IsVisible ? 0 : _ButtonBaseParams._LocalToolBarButtonSize / 2;

					// Each item pulls from the same remaining width by reference, so items are
					// served in list order. That order is: back button, important buttons,
					// caption, search parts, window buttons, then subclass buttons.
					var list = new List<ITopPanelItem>();

					if (_BackButton != null)
						list.Add(_BackButton);

					GetImportantButtonsForWidthCheck(list);

					if (_SearchTextPanelController != null)
					{
						// A caption marked bNotSameGroup takes no part in this width.
						if(_CaptionController != null && !_CaptionController.bNotSameGroup)
							list.Add(_CaptionController.CaptionModel);

						if (_SearchTextPanelController.IsSearchMode)
							list.Add(_SearchTextPanelController.Panel.SearchText);

						list.Add(_SearchTextPanelController.Panel.VoiceButton);
						list.Add(_SearchTextPanelController.Panel.ClearOrCloseButton);
						list.Add(_SearchTextPanelController.Panel.SearchButton);
					}

					if (_WindowButtonsHelper != null)
						_WindowButtonsHelper.AddTopPanelItems(list);

					GetButtonsForWidthCheck(list);

					foreach (var b in list)
						if (b != null)
						{
							// Every item that reports a pull also costs one divider gap.
							if (b.ITopPanelItem_UpdateWidthPull(ref maxWidth))
							{
								maxWidth -= _ButtonBaseParams._LocalToolBarButtonDiv;
							}
						}

					// Whatever width is left goes to the search text in search mode, and otherwise
					// to the caption.
					if (_SearchTextPanelController != null && _SearchTextPanelController.IsSearchMode)
					{
						_SearchTextPanelController.Panel.SearchText.ApplyWidth(ref maxWidth);
					}
					else if (_CaptionController != null && !_CaptionController.bNotSameGroup)
					{
						_CaptionController.ApplyWidth(maxWidth);
					}

					// Clamped at zero in case the remainder ends above the starting width.
					LastRealWidth = (float)(Math.Max(0, allWidth - maxWidth) + horizontalPadding);
				}
			}

			// The event fires only when the value differs from the one held before this call.
			if (LastRealWidthChanged != null && (lastWidth != LastRealWidth))
			{
				LastRealWidthChanged(this, new EventArgs());
			}
		}

		public virtual void UpdateState3()
		{
			if (_SearchTextPanelController != null)
			{
				UpdateState2(_ButtonBaseParams.OwnerAppWindow.LeftSideManager.LeftSideMode, _ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode);
			}
		}

		private void OnAppHeaderVisibleChanged()
		{
			OnSwitchedMode(_ButtonBaseParams.OwnerAppWindow.LeftSideManager.LeftSideMode, _ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode);
		}

		protected virtual void OnSwitchedMode(ELeftSideMode lm, ERightSideMode vm)
		{
			UpdateState2(lm, vm);
		}

		/// <summary>
		/// Window buttons show unless the right side is NoneNone or the window is in all-screen
		/// mode. For example, EPG_List outside all-screen mode shows them.
		/// </summary>
		public void UpdateState2(ELeftSideMode p, ERightSideMode vmp)
		{
			if (!_bVisible) return;


			bool bWindowButtonsVisible = vmp != ERightSideMode.NoneNone && !_ButtonBaseParams.OwnerAppWindow.DisplayState.bAllScreenMode;

			if (_WindowButtonsHelper != null)
				_WindowButtonsHelper.SetUseOtherButtons(bWindowButtonsVisible);

			foreach (var b in _AllButtons)
			{
				// Only TopButtonBase items react to mode changes; other items are skipped.
				var m = b as TopButtonBase;

				if (m != null)
				{
					m.OnUpdateVisible(p, vmp);
				}
			}

			foreach (var b in _OsdToolbarButtons)
			{
				var m = b as TopButtonBase;
				if (m != null)
				{
					m.OnUpdateVisible(p, vmp);
				}
			}

			UpdateWidthOrMode();
		}

		public virtual void UpdateCaptionVisible()
		{
		}

		public string GetCaption()
		{
			// An empty string stands for no caption controller.
			if (_CaptionController == null)
				return "";

			return _CaptionController.GetCaption();
		}

		public void OnResizeBegin(bool fromTouch)
		{
			// Only touch-driven resizes recalculate here.
			if (fromTouch)
				UpdateWidthOrMode();
		}

		public void OnResizeEnd()
		{

		}

		public virtual void OnDestroy()
		{
			// Cleared first, so any pass triggered during teardown only reports zero width.
			_bVisible = false;
			Dimentions.OnUpdateFontSize -= UpdateAfterScale;

			if (_SearchTextPanelController != null)
			{
				_SearchTextPanelController.SearchModeChanged -= OnSearchModeChange;
				_ButtonBaseParams.OwnerAppWindow.AppWindowSearchManager.OnBeforeDestroySearchTextPanelModel(_ChannelsSearchingImplementation);
			}

			_ButtonBaseParams.OwnerAppWindow.ModeSwitched -= OnSwitchedMode;

			if (_WindowButtonsHelper != null)
				_ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.RemoveVisibleEvent(OnAppHeaderVisibleChanged);

			if (_BackButton != null)
				_BackButton.VisibleChangedEvent -= _BackButton_VisibleChangedEvent;

			// The owner is notified before the caption and buttons are destroyed.
			_Owner.FromToolBarLayoutBaseOnDestroy();

			if (_CaptionController != null)
				_CaptionController.OnDestroy();

			foreach (var b in _AllButtons)
			{
				b.OnDestroy();
			}
		}

		private void UpdateAfterScale()
		{
			// Parameters are refreshed before the buttons rescale; only _AllButtons are rescaled.
			_ButtonBaseParams.Set();

			foreach (var b in _AllButtons)
			{
				b.ITopPanelItem_UpdateAfterScale();
			}
		}

		public void RequestFocus()
		{
			// Focus goes to the first button in list order that accepts it, and the rest are not
			// asked.
			foreach (var b in _AllButtons)
			{
				if (b.ITopPanelItem_RequestFocusIfVisible())
					return;
			}
		}
	}

}
