/*
 * Shows playback status as a small graph that a timer refreshes. For network tuners, or when no
 * playback info exists, it draws a bar history of the speed archive, with negative entries in the
 * error colour. For other tuners it draws a signal level bar and a signal quality bar. A tap shows
 * the middle traffic speed in the on-screen clock. OnTimer clears that value again about three
 * seconds later and also refreshes the tooltip.
 */
using BaseTypes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using System;
using System.Runtime.Versioning;
using ProgSharedRes;
using Tools;
using UIC;
using UIC.PlatformDepended;
using UIC.AppWindows;

namespace PriroRel.MyViews
{
	internal class TrafficGraphView : Microsoft.Maui.Controls.GraphicsView, IDrawable
	{
		AppWindow OwnerAppWindow;
		Color _Color;
		Color _ErrorColor;
		float _HorPadding;
		/// <summary>
		/// This is the time of the last tap, or MinValue when no clock value is pending.
		/// </summary>
		DateTime _TouchTime = DateTime.MinValue;
		IFrameworkFunctions.ToolTipHelper _ToolTipHelper = UIC.PlatformDepended.API.FrameworkFunctions.CreateToolTipHelper();
		internal TrafficGraphView(AppWindow o)
		{
			OwnerAppWindow = o;
			_Color = ProgSharedRes.MyColors.ThirdColor;
			_ErrorColor = ProgSharedRes.MyColors.ErrorColor;
			Drawable = this;
			GestureRecognizers.Add(new Microsoft.Maui.Controls.TapGestureRecognizer() { Command = new Microsoft.Maui.Controls.Command(OnTouch) });
		}
		public void OnTimer()
		{
			Invalidate();
			// More than three seconds after a tap, -1 is sent to the clock view and the pending
			// state is cleared.
			if (_TouchTime != DateTime.MinValue && DateTime.UtcNow - _TouchTime > TimeSpan.FromSeconds(3))
			{
				OwnerAppWindow.OSD.DoClockViewSetTrafficValue(-1);
				_TouchTime = DateTime.MinValue;
			}
			UpdateToolTip();
		}

		public virtual void Draw(ICanvas canvas, RectF dirtyRect)
		{
			float left = _HorPadding, topItem = 0;
			float wndWidth = (float)Width - _HorPadding - left;
			float hItem = (float)Height - 1f;

			canvas.SaveState();
			canvas.Antialias = true;

			try
			{
				var lastValue = TALSALIA.Engines.GraphPlaybackInfo.LastValue;


				// Missing playback info counts as a network tuner, so the signal branch only runs
				// when the info exists.
				var bIsInet = lastValue == null || TunerTypes.IsNet(lastValue.TunerType);

				canvas.StrokeColor = _Color;
				canvas.StrokeSize = OwnerAppWindow.DisplayState.PixelsToDip(1);

				if (bIsInet)
				{
					canvas.DrawRectangle(left, topItem, wndWidth, hItem);



					int i;
					// i is the number of slots across the graph, and the archive may hold fewer
					// entries than that.
					int[] archive = Tools.SpeedArchive.GetSpeedArchive(out i);
					if (archive != null)
					{
						int iMax = 0;

						foreach (var a in archive)
							if (a > iMax) iMax = a;

						// When no entry is above zero, only the outer frame is drawn. Otherwise a
						// second frame is inset by one unit, and the bar area is inset by two more
						// on each side.
						if (iMax > 0)
						{
							left += 1;
							topItem += 1;
							wndWidth -= 2;
							hItem -= 2;
							canvas.DrawRectangle(left, topItem, wndWidth, hItem);
							topItem += 2;
							wndWidth -= 4;
							left += 2;
							hItem -= 4;


							// mup is the height per unit of the largest value, and wIndVert is the
							// width of one slot. For example, a height of 40 and a maximum of 200
							// give 0.2 per unit.
							float mup = hItem / iMax;
							float wIndVert = wndWidth / i;

							bool bstate = false;
							float bottom = topItem + hItem;

							canvas.FillColor = _Color;

							for (int j = 0; j < archive.Length; j++)
							{
								// The archive is aligned to the right edge: with 100 slots and 60
								// entries, entry 0 goes into slot 40.
								int vi = j + (i - archive.Length);
								int value = archive[j];
								bool bv = value < 0;
								float t = Math.Abs(value) * mup;
								// Bars of 0.01 or less are skipped. The fill colour changes only
								// when the sign flips, and it starts as the normal colour.
								if (t > 0.01f)
								{
									if (bstate != bv)
									{
										bstate = bv;
										canvas.FillColor = bv ? _ErrorColor : _Color;
									}


									canvas.FillRectangle(left + vi * wIndVert, bottom - t, wIndVert, t);
								}
							}
						}
					}
				}
				else
				{
					// The height is cut into fifths. Level uses the top two and quality the bottom
					// two, with one fifth between them.
					float hItem2 = hItem / 5;
					float topElem = 0;

					SignalRect(canvas, lastValue.Signal.m_LevelOrBufferingPercent, topElem, hItem2 * 2,
							left, wndWidth);


					topElem = hItem - hItem2 * 2;

					SignalRect(canvas, lastValue.Signal.m_QualityOrMinus, topElem, hItem2 * 2,
							left, wndWidth);
				}
			}
			catch { }

			canvas.RestoreState();
		}

		/// <summary>
		/// Draws a framed bar filled from the left to value percent of the width, inside a one-unit
		/// inset. A value of zero or below leaves only the frame. The gradient's end x is 0.6
		/// divided by the filled fraction, so it is 1.2 at value 50 and 0.6 at value 100.
		/// </summary>
		internal static void SignalRect(ICanvas canvas, int value, float topItem, float hItem, float left, float wndWidth)
		{
			canvas.DrawRectangle(left, topItem, wndWidth, hItem);

			if(value>0)
			{
				float wid = (wndWidth-2) * value / 100;
				float wMax = value / 100f;
				wMax = 0.6f / wMax;

				LinearGradientPaint lgp = new LinearGradientPaint()
				{
					StartColor = ProgSharedRes.MyColors.BadSignalColor,
					EndColor = ProgSharedRes.MyColors.GoodSignalColor,
					EndPoint = new Point(wMax, 0)
				};
				var pfs = new RectF(left + 1, topItem + 1, wid, hItem - 2);
				canvas.SetFillPaint(lgp, pfs);
				canvas.FillRectangle(pfs);
			}
		}

		void OnTouch()
		{
			var lastValue = TALSALIA.Engines.GraphPlaybackInfo.LastValue;

			if (lastValue != null)
			{
				OwnerAppWindow.OSD.DoClockViewSetTrafficValue(lastValue.Signal.m_TrafficSpeedMiddle);
			}
			// The time is recorded even without playback info, so OnTimer still sends -1 three
			// seconds later.
			_TouchTime = DateTime.UtcNow;
		}

		void UpdateToolTip()
		{
			var lastValue = TALSALIA.Engines.GraphPlaybackInfo.LastValue;

			if (lastValue != null)
			{
				_ToolTipHelper.SetText(this, lastValue != null ? MyStrings.MyInt64SizeToStringSpeed(lastValue.Signal.m_TrafficSpeedMiddle) : "");
			}
		}
	}

}
