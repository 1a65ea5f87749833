using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ProgSharedRes;

namespace PriroRel.MyViews
{
	/// <summary>
	/// A signal level bar (0..100) of the scanner: good signals are drawn in the good colour;
	/// LockedOrMinus above 0 marks a locked signal, 0 an unlocked one, below 0 unknown.
	/// </summary>
	public class SimpleSignalIndicator : GraphicsView, IDrawable
	{
		public const double FixedHeight = 12;
		int _Value100;
		int _Locked = -1;

		public SimpleSignalIndicator()
		{
			Drawable = this;
			HeightRequest = FixedHeight;
			BackgroundColor = Colors.Transparent;
		}

		public int Value100
		{
			get => _Value100;
			set { _Value100 = System.Math.Clamp(value, 0, 100); Invalidate(); }
		}

		public int LockedOrMinus
		{
			get => _Locked;
			set { _Locked = value; Invalidate(); }
		}

		public void Draw(ICanvas canvas, RectF r)
		{
			if (r.Width <= 0 || r.Height <= 0)
				return;
			canvas.FillColor = MyColors.ProgressBarBackground ?? Colors.DarkGray;
			canvas.FillRectangle(r);
			canvas.FillColor = (_Locked == 0 ? MyColors.BadSignalColor : MyColors.GoodSignalColor) ?? Colors.Green;
			canvas.FillRectangle(r.X, r.Y, r.Width * _Value100 / 100f, r.Height);
		}
	}
}
