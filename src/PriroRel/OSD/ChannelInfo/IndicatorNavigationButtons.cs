/*
 * Indicator that hosts a horizontal row of navigation buttons inside the indicator strip instead
 * of a single button, shown only while the right side is in timeshift navigation mode. Create adds
 * the row container once, and UpdateVisible2 later builds the NavigationButtons into it on first
 * show and toggles the row.
 */
using System.Linq.Expressions;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PriroRel.OSD.ChannelInfo
{
	class IndicatorNavigationButtons : UIC.OSD.ChannelInfo.Indicators.IndicatorBase
	{
		ChannelInfoTimeShiftModel _TSManager;
		NavigationButtons _NavigationButtons;

		StackLayout _ButtonsLayout;

		public IndicatorNavigationButtons(object parent, UIC.OSD.ChannelInfo.Indicators.IIndicatorButtonFactory f, ChannelInfoTimeShiftModel ts) : base(parent, f)
		{
			// The timeshift model is kept so its bar can be handed to NavigationButtons when they
			// are first built.
			_TSManager = ts;
		}

		public override void Create(object p)
		{
			StackLayout s = (StackLayout)p;

			// Repeated Create calls reuse the existing row instead of adding a second one to the
			// strip.
			if (_ButtonsLayout == null)
			{
				_ButtonsLayout = new StackLayout() { Orientation = StackOrientation.Horizontal };
				_ButtonsLayout.Spacing = s.Spacing;
				_ButtonsLayout.Margin = new Thickness(UIC.Dimentions.ButtonsDiv, 0, 0, 0);

				s.Children.Add(_ButtonsLayout);
			}
		}
		public override void UpdateVisible2(UpdateVisibleParams p)
		{
			IsVisible2 = bAllowForVisible && IsItRequiredToShow(p);

			// Work happens only on a change of state, so a second visible update in a row builds
			// and toggles nothing.
			if (IsVisible2 != _bLastVisibleState)
			{
				// Built lazily on first show into the row made by Create, so Create must run
				// before a visible update.
				if (_NavigationButtons == null && IsVisible2)
					_NavigationButtons = new NavigationButtons(_ButtonsLayout, _TSManager._PanelTimeShiftBar, OwnerAppWindow);

				_bLastVisibleState = IsVisible2;

				_ButtonsLayout.IsVisible = IsVisible2;
			}
		}
		public override string GetResourceID()
		{
			return "";
		}

		public override string GetToolTip()
		{
			return "";
		}

		public override void OnClick()
		{
		}

		protected override bool IsItRequiredToShow(UpdateVisibleParams p)
		{
			return OwnerAppWindow.RightSideManager.IsTimeshiftNavigationMode();
		}
	}
}
