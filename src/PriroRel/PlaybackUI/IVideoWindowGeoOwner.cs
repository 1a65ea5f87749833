namespace VideoWindowGeo
{
	/// <summary>
	/// What the geometry of a video window asks of the panel that holds it: its size and place on
	/// the main TV window in dip, and where subtitles go once the picture has been placed.
	/// </summary>
	public interface IVideoWindowGeoOwner
	{
		/// <summary>
		/// Lets the owner move the top of the picture; returns true when it changed topPx.
		/// </summary>
		bool SetTopLayoutModeIfNeed(ref int topPx);

		/// <summary>
		/// Size of the panel in dip; false while the panel has no size or is being destroyed.
		/// </summary>
		bool GetLayoutSize(ref float width, ref float height);

		void SubtitlesLayoutPxl(int lpx, int tpx, int wpx, int hpx, double panelWidthDp, double panelHeightDp);

		Microsoft.Maui.Graphics.Point GetLocationOnMainTvWindow();
	}
}
