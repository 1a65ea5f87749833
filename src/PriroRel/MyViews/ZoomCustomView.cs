using Microsoft.Maui.Graphics;
using UIC.Actions.Items;

namespace PriroRel.MyViews
{
	/// <summary>The zoom slider of the OSD: it shows Value in the zoom range and reports drags (0..1).</summary>
	internal class ZoomCustomView : BaseCustomTouchView
	{
		public delegate void TouchChangingHandler(float value);
		public event TouchChangingHandler TouchChanging;
		int _Value = ZoomIn.ZoomMin;

		public int Value
		{
			get => _Value;
			set { _Value = value; MyInvalidate(); }
		}

		public override void Draw(ICanvas canvas, RectF dirtyRect)
		{
			base.Draw(canvas, dirtyRect);
			DrawHorizontalValue(canvas, dirtyRect, (_Value - ZoomIn.ZoomMin) / (float)(ZoomIn.ZoomMax - ZoomIn.ZoomMin));
		}

		protected override bool OnTouch(float v)
		{
			TouchChanging?.Invoke(v);
			return true;
		}
	}
}
