using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using PriroRel.UIElements;
using UIC.AppWindows;
using UIC.Layouts;
using UIC.RightSide;

namespace PriroRel.LeftSideForms.CaptionForms
{
	/// <summary>
	/// The caption bar above a menu, guide or scheduler panel: a row of top buttons and the search
	/// panel in the given parent layout. The UIC tool bar layout that fits the right side mode
	/// (Layout) fills it and decides which buttons show.
	/// </summary>
	public class LeftSideCaptionForms : ToolBarLayoutBase.IButtonsAndSearchLayoutOwner
	{
		readonly Layout _Parent;
		readonly AppWindow _Wnd;
		readonly Grid _ButtonsLayout = new DefaultFrameworkGrid("leftCaptionButtons") { HorizontalOptions = LayoutOptions.Fill };
		readonly Grid _CaptionLayout;
		readonly StackLayout _MainLayout = new StackLayout() { Spacing = 0, HorizontalOptions = LayoutOptions.Fill };
		public readonly ToolBarLayoutBase Layout;

		/// <summary>The whole caption bar (buttons and caption line).</summary>
		public View MainLayout => _MainLayout;

		public LeftSideCaptionForms(Layout parent, AppWindow wnd, bool withCaptionRow, bool epgGrid, ERightSideMode mode)
		{
			_Parent = parent;
			_Wnd = wnd;
			_MainLayout.Children.Add(_ButtonsLayout);
			if (withCaptionRow)
			{
				_CaptionLayout = new DefaultFrameworkGrid("leftCaptionText") { HorizontalOptions = LayoutOptions.Fill };
				_MainLayout.Children.Add(_CaptionLayout);
			}
			parent.Children.Add(_MainLayout);
			var buttons = new MyGridGroupHor(_ButtonsLayout);
			switch (mode)
			{
				case ERightSideMode.EPG_GridTV:
				case ERightSideMode.EPG_GridNormal:
					Layout = new UIC.RightSide.UicEpg.EpgGridButtonsAndSearchLayout(this, buttons, new MyGridGroupHor(_CaptionLayout ?? _ButtonsLayout), wnd);
					break;
				case ERightSideMode.EPG_List:
					Layout = new UIC.RightSide.UicEpg.EpgListButtonsAndSearchLayout(this, buttons, wnd);
					break;
				case ERightSideMode.VOD_Info:
					Layout = new UIC.RightSide.UicVOD.VodLeftSideCaptionLayout(this, buttons, wnd);
					break;
				case ERightSideMode.Scheduler:
					Layout = new UIC.RightSide.Scheduler.SchedulerToolbarLayout(this, buttons, wnd);
					break;
				default:
					Layout = new LeftSideCaptionLayout(this, buttons, wnd);
					break;
			}
		}

		public double GetWidth(out double horizontalPadding)
		{
			horizontalPadding = _Parent.Padding.Left + _Parent.Padding.Right;
			double w = _Parent.Width;
			if (w <= 0 && _Wnd.DisplayState != null)
				w = _Wnd.DisplayState.ScreenWidthDip;
			return w;
		}

		public void SetVisible(bool visible)
		{
			_MainLayout.IsVisible = visible;
		}

		public void FromToolBarLayoutBaseOnDestroy()
		{
			_Parent.Children.Remove(_MainLayout);
		}

		/// <summary>Back first leaves the search mode; returns true when it did.</summary>
		public bool OnBackPressed()
		{
			return Layout.SearchTextPanelController != null && Layout.SearchTextPanelController.BackPressed();
		}

		public void EnableSearchMode()
		{
			Layout.SearchTextPanelController?.SwitchSearchModeView(UIC.ChannelList.Search.SearchState.ESearchMode.NormalChars);
		}
	}
}
