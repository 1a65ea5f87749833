/*
 * Shows the caption text of a window's left menu in the top panel as a single truncated line. The
 * label and a touch receiver share one grid cell, which becomes a star child of the parent group.
 * Touches on that cell either go to the main window's resizing menu manager or drag the window.
 * _requestWidth holds the width the caption asks for. SetCaption and OnInitSize update it by
 * measuring the text on the UI thread, and the top panel layout reads it through
 * ITopPanelItem_UpdateWidthPull.
 */
using System;
using UIC.AppWindows;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.TopPanel;
using Microsoft.Maui.Controls;
using UIC;
using PriroRel.MainForm;
using UIC.Actions;
using UIC.RightSide;
using PriroRel.FtvAppWindows;

namespace PriroRel.UIElements.TopPanel
{
	class LeftMenuCaptionView : FocusableLabel, ILeftMenuCaptionView
	{
		private AppWindow OwnerAppWindow;
		/// <summary>
		/// Slot index returned by AddStarChild, which SetVisible uses to show or hide that slot in
		/// the parent group.
		/// </summary>
		private int _GridIndex;
		private IGroup _ParentGroup;

		TouchReceiverView _TouchReceiverView = new TouchReceiverView();

		Grid _CaptionAndTouch = new Grid();

		/// <summary>
		/// Width the caption requests in the top panel; TextBoxLongWidth serves as a fallback
		/// meaning "not measured yet".
		/// </summary>
		double _requestWidth;
		bool _bVisible = true;

		public LeftMenuCaptionView(AppWindow wnd, IGroup parent)
		{
			OwnerAppWindow = wnd;
			_ParentGroup = parent;
			HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
			VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;

			VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center;

			FontSize = Dimentions.Font_ExtraLarge;

			MaxLines = 1;
			LineBreakMode = Microsoft.Maui.LineBreakMode.TailTruncation;
			

			TextColor = ProgSharedRes.MyColors.MainColor;
			_TouchReceiverView._FormsMyControlHelper.MyTouchDip += MenuCaption_TouchDip;

			_TouchReceiverView.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;

			_CaptionAndTouch.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
			// Label and touch receiver go into the same cell; the receiver is added second, so it
			// lies on top and gets the touches.
			FrameworkConverter.GridAdd(_CaptionAndTouch, this, 0, 0);
			FrameworkConverter.GridAdd(_CaptionAndTouch, _TouchReceiverView, 0, 0);
			_CaptionAndTouch.IgnoreSafeArea = true;


			_GridIndex = parent.AddStarChild(_CaptionAndTouch, false);
		}

		public void UpdateAfterScale()
		{
			FontSize = Dimentions.Font_ExtraLarge;
		}

		public void SetCaption(string s)
		{
			// A provisional width is set right away, short in edit mode and long otherwise,
			// because the measurement below runs later.
			_requestWidth = OwnerAppWindow.EditModeManager.Enabled ? Dimentions.TextBoxShortWidth : Dimentions.TextBoxLongWidth;
			// Text and the measured width are only applied asynchronously on the UI thread, and
			// only once the main life cycle has started.
			TALSALIA.PlatformDepended.Sync.UIRunAsync(
				() =>
				{
					try
					{
						if (UIC.LifeCycle.MainLifeCycle.IsStarted)
						{
							Text = s;
							_requestWidth = Dimentions.TextBoxLongWidth;
							try
							{
								_requestWidth = MeasureText(s);
							}
							catch (Exception ee)
							{
								TALSALIA.UILog.Log("MeasureText " + ee.ToString());
							}


							// A zero measurement is treated as unknown and replaced with the long
							// fallback width, which also lets OnInitSize try again later.
							if (_requestWidth == 0)
								_requestWidth = Dimentions.TextBoxLongWidth;
						}
					}
					catch (Exception ee)
					{
						TALSALIA.UILog.Log("SetCaption " + ee.ToString());
					}
				});
		}



		/// <summary>
		/// Measuring is retried only when there is text and the width still equals the long
		/// fallback. A new nonzero width makes the caption model recompute the panel layout.
		/// </summary>
		protected override void OnInitSize()
		{
			// if it already known
			if (Text == null || _requestWidth != Dimentions.TextBoxLongWidth)
				return;
			TALSALIA.PlatformDepended.Sync.UIRunAsync(
				() =>
				{
					try
					{
						if (UIC.LifeCycle.MainLifeCycle.IsStarted)
						{
							double w = MeasureText(Text);
							if (w != 0 && w != _requestWidth)
							{
								_requestWidth = w;
								OwnerAppWindow.LeftMenuPanelCaptionModel.UpdateWidthOrMode();
							}
						}
					}
					catch
					{
					}
				});
		}

		public void SetVisible(bool visible)
		{
			_bVisible = visible;
			_CaptionAndTouch.IsVisible = visible;
			_ParentGroup.SetVisible(_GridIndex,visible);
		}


		/// <summary>
		/// When a right-side panel is present and the mode is not RadioOnTop2, the touch point is
		/// moved from the label's parent coordinates to root-layout coordinates by adding each
		/// ancestor's X and Y. For example, a parent at (10,5) inside a container at (0,40) turns a
		/// touch at (3,2) into (13,47). The walk stops at the root or at the first parent that is
		/// not a View.
		/// </summary>
		bool MenuCaption_TouchDip(float x, float y, EMyTouchAction act)
		{
			if (OwnerAppWindow.RightSideManager.IsPanelPresent)
			{
				if (OwnerAppWindow.RightSideManager.RightSideMode != ERightSideMode.RadioOnTop2)
				{
					AppWindowForms wnd = (AppWindowForms)OwnerAppWindow;

					wnd.GetWindowPositionOrView(this.Parent as View);
					View v = (View)this.Parent;
					View rt = ((PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout).MainRootLayout; 
					while (v != rt)
					{
						y += (float)v.Y;
						x += (float)v.X;
						v =v.Parent as View;
						if (v == null)
							break;
					}

					// When the resizing manager takes the touch, the pointer is captured so later
					// moves reach this view; otherwise it is released and false is returned.
					if (((AppWindowForms)AppWindowsManager.MainWindow).ResizingMenuManager.OnTouchEventDip(x, y, act,true))
					{
						_TouchReceiverView.CapturePointer(true);
						return true;
					}
					_TouchReceiverView.CapturePointer(false);
				}
			}
			else
			{
				// Without a right-side panel, every touch action goes to the window's drag-move
				// API, and false is returned.
				OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_DragMove_Action(act, this);
			}
			return false;

		}


		/// <summary>
		/// When visible, the requested width is taken from the remaining width, so 800 with a
		/// request of 200 leaves 600. The result tells the caller whether this item took space.
		/// </summary>
		public bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
		{
			if (_bVisible)
				parentWidth -= _requestWidth;
			return _bVisible;
		}

		public bool ApplyWidth(double parentWidth)
		{
			if (_bVisible)
				parentWidth += _requestWidth;
			return _bVisible;
		}


	}
}
