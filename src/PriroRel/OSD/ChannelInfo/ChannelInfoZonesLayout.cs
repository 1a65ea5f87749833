using CommonAllPlayers;
using TALSALIA;
using TALSALIA.Customization;
using UIC.AppWindows;
using UIC.Managers;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

#if WINDOWS
using WebView = Microsoft.UI.Xaml.Controls.WebView;
#endif

namespace PriroRel.OSD.ChannelInfo
{
	/// <summary>
	/// Channel-info variant of the guide zones layout that adds the indicator button strip, either
	/// as a bottom row or as an overlay on row 1.
	/// </summary>
	class ChannelInfoZonesLayout : PriroRel.OSD.GuideInfo.GuideInfoZonesLayout
	{
		/// <summary>
		/// Indicators go to a bottom row unless the right side shows Video2 in landscape; portrait
		/// always forces the bottom row.
		/// </summary>
		public bool bIndicatorsInBottom
		{
			get
			{
				return OwnerAppWindow.RightSideManager.RightSideMode != UIC.RightSide.ERightSideMode.Video2 || OwnerAppWindow.DisplayState.IsPortrait;
			}
		}

		public bool bSmallIndicatorsBottoms { get { return true; } }

		public override bool bNeedIndicatorsInOsd
		{
			get
			{
				return !TALSALIA.Customization.GlobalUI.bOsdButtonsInBottom || OwnerAppWindow.RightSideManager.RightSideMode != UIC.RightSide.ERightSideMode.RadioOnTop2;
			}
		}
		/// <summary>
		/// Only in overlay mode does the strip track this flag: long captions push it to row 1,
		/// otherwise it sits in row 0.
		/// </summary>
		public override bool bLongCaptionMode
		{
			get
			{
				return _bLongCaptionMode;
			}
			set
			{
				if (_bLongCaptionMode == value) return;
				_bLongCaptionMode = value;
				if (bNeedIndicatorsInOsd && !bIndicatorsInBottom && !OwnerAppWindow.DisplayState.IsPortrait)
					Grid.SetRow(IndicatorsZone2, value ? 1 : 0);
			}
		}

		protected override bool bNeedRightPanelInButtonIfNoSpaceInRight { get { return false; } }
		public ChannelInfoZonesLayout(AppWindow w) : base(w)
		{
			// The strip ignores safe-area insets so it can reach the screen edges.
			IndicatorsZone2.IgnoreSafeArea = true;
		}

		protected override void Init()
		{
			base.Init();

			bool SmallIndicatorsBottoms = bSmallIndicatorsBottoms;

			// The strip is built only on touch input, when the OSD needs indicators and
			// customization does not hide them.
			if (bNeedIndicatorsInOsd && UIC.Managers.InputTypeManager.bTouchPressent && !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.OSDIndicators))
			{
				if (bIndicatorsInBottom)
				{
					// The row added here is the last one, so the strip always goes below every row
					// the base layout created.
					_Grid.RowDefinitions.Add(new RowDefinition() { Height = SmallIndicatorsBottoms ? UIC.Dimentions.OsdIndicatorButtonSize: UIC.Dimentions.ToolBarButtonSize });
					FrameworkConverter.GridAdd(_Grid, IndicatorsZone2, 0, _Grid.RowDefinitions.Count - 1);

					if (OwnerAppWindow.RightSideManager.RightSideMode == UIC.RightSide.ERightSideMode.Video2)
						IndicatorsZone2.HorizontalOptions = LayoutOptions.Center;
					else
						IndicatorsZone2.HorizontalOptions = LayoutOptions.Center;
				}
				else
				{
					// Overlay case: the strip shares row 1 with existing content and is aligned to
					// the end so it does not cover the caption start.
					FrameworkConverter.GridAdd(_Grid, IndicatorsZone2, 1, 0); //кнопки как оверлэй

					IndicatorsZone2.HorizontalOptions = LayoutOptions.End;
				}

				IndicatorsZone2.Orientation = StackOrientation.Horizontal;
				IndicatorsZone2.Spacing = UIC.Dimentions.ToolBarButtonDiv;
				IndicatorsZone2.VerticalOptions = LayoutOptions.FillAndExpand;
			}
		}
	}


}
