using System;
using EPG.Data;
using UIC;
using UIC.AppWindows;
using UIC.OptionsElements;

namespace PriroRel.UIEpg
{
	/// <summary>
	/// The geometry and focus of the guide grid: the time range of the events, the scale
	/// (seconds to dips and pixels, from the zoom option), the row height, the channel column, the
	/// focused row and time, and where "now" lies.
	/// </summary>
	internal class EpgGridPanelState
	{
		public enum EMenuState { None, Left, Right }

		/// <summary>Dips of one hour at zoom 100.</summary>
		const double HOUR_DIP_AT_100 = 300;

		public static float GridCellsMarginDip => Dimentions.GridCellsMarginDip;
		public static float GridCellsPaddingDip => Dimentions.GridCellsPaddingDip;
		public static float TimeScaleFontSizeDip => (float)(Dimentions.Font_Small > 0 ? Dimentions.Font_Small : 14);
		public static float EventsFontSizeDip => (float)(Dimentions.Font_Small > 0 ? Dimentions.Font_Small : 14);
		public static float ChannelsFontSizeDip => (float)(Dimentions.Font_Medium > 0 ? Dimentions.Font_Medium : 16);

		public readonly AppWindow OwnerAppWindow;
		public EMenuState MenuState;

		public int FocusedRowIndex = -1;
		public int UtcFocusedTimeSec;
		public int FocusedLeftDp;
		public bool ChannelWithoutEvents;

		public int MinDateTimeSec;
		public int MaxDateTimeSec;
		public bool IsEventsPresent => MaxDateTimeSec > MinDateTimeSec;

		public float ScaleMulDip;
		public float ScaleMulPix;
		public float RowHeightDip;
		public int RowHeightPixels;
		public float NowValueInDip;

		public double WindowWidth;
		public double WindowHeight;

		public EpgGridPanelState(AppWindow wnd)
		{
			OwnerAppWindow = wnd;
			MenuState = Options.RightMenuMode ? EMenuState.Right : EMenuState.Left;
			UtcFocusedTimeSec = EpgEvent.DataTime2Seconds(DateTime.UtcNow);
		}

		public float GridEpgChannelListWidthDip => MenuState == EMenuState.None ? 0 : Dimentions.EpgGridChannelList;
		public float CaptionHeightDip => (float)Dimentions.ToolBarButtonSize;

		/// <summary>Half of the visible time span, in seconds.</summary>
		public int HalfVisibleScaleDurationSec => ScaleMulDip > 0 ? (int)((WindowWidth - GridEpgChannelListWidthDip) / 2 / ScaleMulDip) : 0;

		/// <summary>The free space, in pixels, kept before a focused event that starts out of view.</summary>
		public int AdditionTimeSpanForStartTimePix => OwnerAppWindow.DisplayState.DipToPixels(Dimentions.LeftRightBorder * 2);

		public void OnSizeChanged(double width, double height)
		{
			WindowWidth = width;
			WindowHeight = height;
		}

		/// <summary>Takes the zoom option and the font size again.</summary>
		public void UpdateZoom()
		{
			int zoom = EpgGridSettings.GridZoom > 0 ? EpgGridSettings.GridZoom : 100;
			ScaleMulDip = (float)(HOUR_DIP_AT_100 * zoom / 100.0 / 3600.0);
			ScaleMulPix = OwnerAppWindow.DisplayState.DipToPixels(ScaleMulDip * 3600) / 3600f;
			RowHeightDip = EventsFontSizeDip * 2 + GridCellsPaddingDip * 2 + GridCellsMarginDip;
			RowHeightPixels = OwnerAppWindow.DisplayState.DipToPixels(RowHeightDip);
			DoUpdateNow();
		}

		public void DoUpdateNow()
		{
			NowValueInDip = (EpgEvent.DataTime2Seconds(DateTime.UtcNow) - MinDateTimeSec) * ScaleMulDip;
		}
	}
}
