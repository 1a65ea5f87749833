using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PriroRel.MyViews.Helpers;
using UIC.Actions;

namespace PriroRel.MyViews
{
	/// <summary>
	/// A view that draws itself (volume wedge, teletext page) and takes touches: presses and drags
	/// come in through MyTouchEvent; the default turns them into a position from 0 (left) to 1
	/// (right) for OnTouch, and the release into OnEndTouch.
	/// </summary>
	internal class BaseCustomTouchView : GraphicsView, IDrawable
	{
		public readonly FormsMyControlHelper _FormsMyControlHelper;

		public BaseCustomTouchView()
		{
			Drawable = this;
			_FormsMyControlHelper = new FormsMyControlHelper(this);
			_FormsMyControlHelper.MyTouchDip += MyTouchEvent;
			StartInteraction += (s, e) => OnInteraction(e, EMyTouchAction.Down);
			DragInteraction += (s, e) => OnInteraction(e, EMyTouchAction.Move);
			EndInteraction += (s, e) => OnInteraction(e, EMyTouchAction.Up);
			CancelInteraction += (s, e) => MyTouchEvent(0, 0, EMyTouchAction.Cancel);
		}

		void OnInteraction(TouchEventArgs e, EMyTouchAction action)
		{
			if (e.Touches == null || e.Touches.Length == 0)
				return;
			var p = e.Touches[0];
			MyTouchEvent(p.X, p.Y, action);
			if (action == EMyTouchAction.Up && e.IsInsideBounds)
				MyTouchEvent(p.X, p.Y, EMyTouchAction.Left);
		}

		public void MyInvalidate()
		{
			Invalidate();
		}

		public virtual void Draw(ICanvas canvas, RectF dirtyRect)
		{
			if (BackgroundColor != null)
			{
				canvas.FillColor = BackgroundColor;
				canvas.FillRectangle(dirtyRect);
			}
		}

		/// <summary>A horizontal bar in the volume colours, filled from the left up to fraction (0..1).</summary>
		protected void DrawHorizontalValue(ICanvas canvas, RectF r, float fraction)
		{
			if (r.Width <= 0 || r.Height <= 0)
				return;
			canvas.FillColor = ProgSharedRes.MyColors.VolumeBackground ?? Colors.DarkGray;
			canvas.FillRectangle(r);
			canvas.FillColor = ProgSharedRes.MyColors.VolumeValueBackground ?? Colors.White;
			canvas.FillRectangle(r.X, r.Y, r.Width * System.Math.Clamp(fraction, 0f, 1f), r.Height);
			canvas.StrokeColor = ProgSharedRes.MyColors.VolumeFrame ?? Colors.White;
			canvas.DrawRectangle(r);
		}

		protected virtual bool MyTouchEvent(float x, float y, EMyTouchAction action)
		{
			switch (action)
			{
				case EMyTouchAction.Down:
				case EMyTouchAction.Move:
					return Width > 0 && OnTouch(System.Math.Clamp(x / (float)Width, 0f, 1f));
				case EMyTouchAction.Up:
				case EMyTouchAction.Cancel:
					return OnEndTouch();
			}
			return false;
		}

		protected virtual bool OnTouch(float v)
		{
			return false;
		}

		protected virtual bool OnEndTouch()
		{
			return false;
		}
	}
}
