/*
 * Stands in for a scroll view without scrolling anything itself. It only stores ScrollX and
 * ScrollY, clamps them to the range from 0 up to the content size minus the view size, and reports
 * changes through Scrolled. ScrollToAsync clamps and raises the event on every call, while a size
 * change raises it only when clamping moves an offset.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;

namespace PriroRel.UIEpg
{
	internal class FakeScrollView : ContentView
	{
		public event EventHandler<ScrolledEventArgs> Scrolled;

		public FakeScrollView()
		{
			base.SizeChanged += FakeScrollView_SizeChanged;
		}

		public ScrollOrientation Orientation = ScrollOrientation.Both;
		public double ScrollX, ScrollY;

		private void FakeScrollView_SizeChanged(object sender, EventArgs e)
		{
			// Example: content 1000 wide, view 800 and ScrollX 300 give 200. Content narrower than
			// the view gives a negative bound, which Math.Max turns into 0.
			double newScrollX = Math.Max(0, Math.Min(Content.Width - Width, ScrollX));
			double newScrollY = Math.Max(0, Math.Min(Content.Height - Height, ScrollY));
			if (newScrollX != ScrollX || newScrollY != ScrollY)
			{
				if (Scrolled != null)
					Scrolled.Invoke(this, new ScrolledEventArgs(ScrollX = newScrollX, ScrollY = newScrollY));
			}
		}

		public Task ScrollToAsync(double x, double y, bool animated)
		{
			x = Math.Max(0, x);
			double deltaX = Content.Width - Width;
			// When the content fits inside the view there is no room to scroll, and x is
			// held at 0.
			if (deltaX > 0)
				x = Math.Min(deltaX, x);
			else
				x = 0;
			x = Math.Max(0, x);

			y = Math.Max(0, y);
			double deltaY = Content.Height - Height;
			if (deltaY > 0)
				y = Math.Min(Content.Height - Height, y);
			else
				y = 0;


			// Raised even when the offsets did not change; the returned task is already complete.
			if (Scrolled != null)
				Scrolled.Invoke(this, new ScrolledEventArgs(ScrollX = x, ScrollY = y));

			return Task.FromResult(false);
		}
	}
}
