/*
 * Platform side of the OSD indicator strip: IndicatorsManager is handed to the shared Init as the
 * factory that builds each IndicatorButton and ProgTVosdButtonsDiv spacer into the given
 * StackLayout. Buttons are square and sized from the small or toolbar button dimension, while
 * spacers are half that width. On resize the manager re-reads whether spacers need width, resizes
 * buttons and spacers only when the small-button mode flips, and then lets the base decide which
 * buttons fit the zone width.
 */
using UIC.AppWindows;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace PriroRel.OSD.ChannelInfo
{
	class IndicatorButton : UIC.OSD.ChannelInfo.Indicators.IIndicatorButton
	{
		protected PriroRel.MyViews.ImageButtonView _Button;
		public PriroRel.MyViews.ImageButtonView Button { get { return _Button; } }

		private UIC.OSD.ChannelInfo.Indicators.IndicatorBase _Owner;
		double _Width;
		UIC.PlatformDepended.IFrameworkFunctions.ToolTipHelper _ToolTipHelper = UIC.PlatformDepended.API.FrameworkFunctions.CreateToolTipHelper();

		public IndicatorButton(UIC.OSD.ChannelInfo.Indicators.IndicatorBase o)
		{
			_Owner = o;
		}

		public void CreateButton(StackLayout parent, bool smallButtonMode)
		{
			// The button starts hidden and only appears after UpdateLogoImageAndVisible copies the
			// owner's visible state.
			_Button = new MyViews.ImageButtonView(false);
			// Named by its indicator, as a tool bar button is by its model.
			_Button.AutomationId = _Owner.GetType().Name;
			_Button.IsVisible = false;

			OnResize(smallButtonMode, false);

			_Button.VerticalOptions = LayoutOptions.Center;
			_Button.HorizontalOptions = LayoutOptions.Center;
			// Clicks go straight to the owning indicator, so this class holds no click logic.
			_Button._FormsMyControlHelper.Click += _Owner.OnClick;

			parent.Children.Add(_Button);
		}

		public void UpdateLogoImageAndVisible()
		{
			// Image, visibility and tool tip changes are queued to the UI thread, and skipped if
			// CreateButton has not built the button yet.
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
			{
				if (_Button != null)
				{
					_Button.UpdateLogoImage(_Owner.IsVisible2, _Owner.GetResourceID());
					_Button.IsVisible = _Owner.IsVisible2;
					_ToolTipHelper.SetText(_Button, _Owner.GetToolTip());
				}
			});
		}

		public double GetWidth()
		{
			return _Width;
		}

		public void OnResize(bool smallButtonMode, bool needDiv)
		{
			// Width and height both take one size, which keeps the button square.
			_Width = smallButtonMode ? UIC.Dimentions.OsdIndicatorButtonSize : UIC.Dimentions.ToolBarButtonSize;
			_Button.WidthRequest = _Width;
			_Button.HeightRequest = _Width;
		}
	}

	class ProgTVosdButtonsDiv : UIC.OSD.ChannelInfo.Indicators.IButtonsDiv
	{
		Grid _Grid = new Grid();
		double _Width;

		public ProgTVosdButtonsDiv(object parent, bool smallButtonMode, bool needDiv)
		{
			OnResize(smallButtonMode, needDiv);
			StackLayout s = (StackLayout)parent;

			s.Children.Add(_Grid);
		}


		public override void SetVisible(bool v)
		{
			// An unchanged state returns at once, so no UI work is queued for repeated calls.
			if (_Grid.IsVisible == v) return;
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() => { _Grid.IsVisible = v; });
		}

		public override double GetWidth()
		{
			return _Width;
		}

		public override void OnResize(bool smallButton, bool needDiv)
		{
			// Half a button wide, e.g. 40 gives 20; GetWidth reports this even when the request
			// below is 0 because no spacer is needed.
			_Width = (smallButton ? UIC.Dimentions.OsdIndicatorButtonSize : UIC.Dimentions.ToolBarButtonSize) / 2;

			_Grid.WidthRequest = needDiv ? _Width : 0;
		}
	}
	class IndicatorsManager : UIC.OSD.ChannelInfo.UICIndicatorsManager, UIC.OSD.ChannelInfo.Indicators.IIndicatorButtonFactory
	{
		public AppWindow OwnerAppWindow;
		bool _bNeedDiv;

		public IndicatorsManager(StackLayout parent, 
			ChannelInfoTimeShiftModel ts, UIC.OSD.ChannelInfo.UICChannelInfoModel model, AppWindow appWindow, 
			bool inOsdChannelInfo, 
			bool smallButtons, EButtons eButtons)
		{
			OwnerAppWindow = appWindow;
			// _bNeedDiv is set before Init, which receives this object as factory and so can reach
			// CreateButtonsDiv with a ready value.
			UpdateNeedDiv();

			Init(this, parent, ts, model, inOsdChannelInfo, smallButtons, parent.Spacing, eButtons);
		}

		void UpdateNeedDiv()
		{
			// Spacers get width only in RadioOnRight or RadioOnTop2 mode.
			_bNeedDiv = OwnerAppWindow.RightSideManager.RightSideMode == UIC.RightSide.ERightSideMode.RadioOnRight ||
				OwnerAppWindow.RightSideManager.RightSideMode == UIC.RightSide.ERightSideMode.RadioOnTop2;
		}

		public UIC.OSD.ChannelInfo.Indicators.IIndicatorButton CreateIndicatorButton(object parent, UIC.OSD.ChannelInfo.Indicators.IndicatorBase ib)
		{
			IndicatorButton  b = new IndicatorButton(ib);
			b.CreateButton((StackLayout)parent, _SmallButtonsMode);
			return b;
		}

		public UIC.OSD.ChannelInfo.Indicators.IButtonsDiv CreateButtonsDiv(object parent)
		{
			return new ProgTVosdButtonsDiv(parent, _SmallButtonsMode, _bNeedDiv);
		}

		public AppWindow GetOwnerUicWindow()
		{
			return OwnerAppWindow;
		}

		public void OnResize(double zoneWidth, bool smallButtons)
		{
			UpdateNeedDiv();

			// Sizes change only when the small-button mode flips; either way, visibility is
			// recomputed for the new zone width.
			if (_SmallButtonsMode != smallButtons)
			{
				_SmallButtonsMode = smallButtons;

				foreach (var b in _AllButtons)
				{
					// Items that do not implement IBaseForButtonAndDiv are skipped.
					var bd = b as UIC.OSD.ChannelInfo.Indicators.IBaseForButtonAndDiv;
					if (bd != null) bd.OnResize(smallButtons, _bNeedDiv);
				}
			}
			UpdateVisibleOfButtons(zoneWidth);
		}
	}
}
