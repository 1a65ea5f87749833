using Microsoft.Maui.Graphics;
using UIC.Managers;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The slider of one video colour (brightness, contrast, saturation): it shows the value and
	/// reports drags as TouchChanging (0..1; up is true when the drag ends).
	/// </summary>
	internal class ColorParameterCustomView : BaseCustomTouchView
	{
		public delegate void TouchChangingHandler(float value, bool up);
		public event TouchChangingHandler TouchChanging;
		readonly VideoColorsController.ColorParameter _Parameter;
		float _LastTouch = -1;

		public ColorParameterCustomView(VideoColorsController.ColorParameter parameter)
		{
			_Parameter = parameter;
		}

		public override void Draw(ICanvas canvas, RectF dirtyRect)
		{
			base.Draw(canvas, dirtyRect);
			DrawHorizontalValue(canvas, dirtyRect, VideoColorsController.ToFloat(_Parameter.GetValue()));
		}

		protected override bool OnTouch(float v)
		{
			_LastTouch = v;
			TouchChanging?.Invoke(v, false);
			MyInvalidate();
			return true;
		}

		protected override bool OnEndTouch()
		{
			if (_LastTouch >= 0)
				TouchChanging?.Invoke(_LastTouch, true);
			_LastTouch = -1;
			return true;
		}
	}
}
