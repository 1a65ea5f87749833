using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ProgSharedRes;
using UIC.AppWindows;
using UIC.OSD;
using UIC.OSD.Timeshift;

namespace PriroRel.OSD
{
	/// <summary>
	/// The timeshift bar: the buffer on a scale, the live end and the playback cursor, drawn from
	/// the TimeShiftTrackBarModel. Presses and drags move the cursor; keys go to the model.
	/// </summary>
	internal class TimeShiftTrackBarView : GraphicsView, IDrawable, ITimeShiftTrackBarView
	{
		public readonly TimeShiftTrackBarModel Model;
		public readonly MyViews.Helpers.FormsMyControlHelper _FormsMyControlHelper;
		bool _bTouched;

		public TimeShiftTrackBarView(AppWindow wnd, bool channelInfoMode)
		{
			Drawable = this;
			BackgroundColor = Colors.Transparent;
			HeightRequest = UIC.Dimentions.OsdIndicatorButtonSize;
			Model = new TimeShiftTrackBarModel(this, wnd, channelInfoMode);
			Model._HorPadding = (float)UIC.Dimentions.LeftRightBorder;
			Model._VertPadding = 4;
			_FormsMyControlHelper = new MyViews.Helpers.FormsMyControlHelper(this) { IsFocusable = true, IsFocusEffect = true };
			_FormsMyControlHelper.MyKeyPress += Model.MyKeyPressEventProc;
			StartInteraction += (s, e) => { _bTouched = true; Model.View_OnMouseDown(X0(e), Width); };
			DragInteraction += (s, e) => Model.View_OnMove(X0(e), Width);
			EndInteraction += (s, e) => { _bTouched = false; Model.View_OnMouseUp(X0(e), Width, Height); };
		}

		static double X0(TouchEventArgs e) => e.Touches != null && e.Touches.Length > 0 ? e.Touches[0].X : 0;

		public void InvalidateFromModel()
		{
			TALSALIA.PlatformDepended.Sync.UIRunAsync(Invalidate);
		}

		public void OnDestroy()
		{
			_FormsMyControlHelper.MyKeyPress -= Model.MyKeyPressEventProc;
		}

		public void Draw(ICanvas canvas, RectF r)
		{
			if (r.Width <= 0 || r.Height <= 0)
				return;
			var window = Model.OwnerAppWindow.OSD.TimeShiftTimeWindow;
			var times = window.GetTimes();
			bool enabled = Model.bEnabled;
			float hp = Model._HorPadding, vp = Model._VertPadding;
			var scale = new RectF(hp, vp, r.Width - 2 * hp, r.Height - 2 * vp);
			if (scale.Width <= 0 || scale.Height <= 0)
				return;
			canvas.FillColor = (enabled ? MyColors.TsScaleBackground : MyColors.TsScaleDisabledBackground) ?? Colors.DarkGray;
			canvas.FillRectangle(scale);
			float end = Model.TimeToIntMarker(times.UtcEndTime, r.Width);
			if (end > hp)
			{
				canvas.FillColor = MyColors.TsScaleBufferFullness ?? Colors.Gray;
				canvas.FillRectangle(new RectF(hp, scale.Top, end - hp, scale.Height));
				canvas.StrokeColor = MyColors.TsTimerMarkerColor ?? Colors.White;
				canvas.DrawLine(end, scale.Top, end, scale.Bottom);
			}
			canvas.StrokeColor = (enabled ? MyColors.TsScaleFrame : MyColors.TsScaleDisabledFrame) ?? Colors.White;
			canvas.DrawRectangle(scale);
			float x = (float)Model.TimeToIntCursor(times.UtcCurrentTime, r.Width);
			float half = scale.Height / 2;
			var cursor = new RectF(x - half / 2, scale.Top - vp / 2, half, scale.Height + vp);
			canvas.FillColor = (_bTouched ? MyColors.TsCursorTouchedColor : enabled ? MyColors.TsCursorNormalColor : MyColors.TsCursorNormalDisabledColor) ?? Colors.White;
			canvas.FillRectangle(cursor);
			canvas.StrokeColor = (_bTouched ? MyColors.TsCursorTouchedFrame : enabled ? MyColors.TsCursorNormalFrame : MyColors.TsCursorNormalDisabledFrame) ?? Colors.Black;
			canvas.DrawRectangle(cursor);
		}
	}
}
