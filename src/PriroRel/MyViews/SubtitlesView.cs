using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
#if WINDOWS
using Microsoft.Maui.Graphics.Win2D;
#endif
using Microsoft.Maui.Layouts;
using System;
using System.Collections.Generic;
using UIC;

using static System.Net.WebRequestMethods;
using System.Runtime.Versioning;
using TALSALIA.Engines.Settings;
using UIC.Actions;
using Font = Microsoft.Maui.Graphics.Font;
using SizeF = Microsoft.Maui.Graphics.SizeF;
using UIC.AppWindows;
using UIC.PlatformDepended;

namespace PriroRel.MyViews
{
	/// <summary>
	/// Shows either picture subtitles or text lines, never both. While any pictures are held, the
	/// text is not drawn. UpdateBitmap and SetLines3 change the state under a lock on this object
	/// and then redraw.
	/// </summary>
	internal class SubtitlesView : Microsoft.Maui.Controls.GraphicsView, Microsoft.Maui.Graphics.IDrawable
	{
		AppWindow OwnerAppWindow;
		string _Lines;
		int _CharsPerLine;
		float _LeftBorder;
		List<BaseEngine.BitmapSubtitlesParams> _Bitmaps = new List<BaseEngine.BitmapSubtitlesParams>();


		public Microsoft.Maui.Graphics.Color Subtitles_FontColor, Subtitles_FontPerimeterColor, Subtitles_BackgroundColor;


		NoPCL.SimpleEventHandler _LongPressClick = null;
		NoPCL.SimpleEventHandler _Click = null;


		public SubtitlesView(AppWindow appWindow)
		{
			OwnerAppWindow = appWindow;
			base.BackgroundColor = ProgSharedRes.MyColors.Transparent;

			_LeftBorder = (float)Dimentions.LeftRightBorder;
			AVSettings.OnSubtitlesColorChanged += UpdateColors;
			UpdateColors();

			Drawable = this;

			GestureRecognizers.Add(new Microsoft.Maui.Controls.TapGestureRecognizer() { Command = new Microsoft.Maui.Controls.Command(RaiseClick) });
		}
		public void SetLongPressEvent(NoPCL.SimpleEventHandler evClick, NoPCL.SimpleEventHandler evLong)
		{
			_LongPressClick = evLong;
			_Click = evClick;
		}
		void RaiseClick() { if (_Click != null) _Click(); }

		protected override void OnParentSet()
		{
			base.OnParentSet();
			if (Parent == null)
			{
				AVSettings.OnSubtitlesColorChanged -= UpdateColors;
			}
		}
		void UpdateColors()
		{
			Subtitles_FontColor = Microsoft.Maui.Graphics.Color.FromUint(TALSALIA.Engines.Settings.AVSettings.SubtitlesColor);
			Subtitles_FontPerimeterColor = Microsoft.Maui.Graphics.Color.FromUint(TALSALIA.Engines.Settings.AVSettings.SubtitlesPerimeterColor);
			Subtitles_BackgroundColor = Microsoft.Maui.Graphics.Color.FromUint(TALSALIA.Engines.Settings.AVSettings.SubtitlesBackRectColorARGB);
		}



		void DestroyBitmaps()
		{
			foreach ( var q in _Bitmaps)
			{
				if(q.FrameworkBitmap is IDisposable dsp)
					dsp.Dispose();
				q.FrameworkBitmap = null;
			}
			_Bitmaps.Clear();
		}
		public void OnDestroy() { DestroyBitmaps(); }
		/// <summary>
		/// A null or non-ext parameter first drops every held picture; an ext parameter is added to
		/// the ones already shown. A null parameter only clears.
		/// </summary>
		public void UpdateBitmap(BaseEngine.BitmapSubtitlesParams p)
		{
			lock(this)
			{
				if (p == null || !p.ext) DestroyBitmaps();
				if (p != null)
					_Bitmaps.Add(p);

			}
			// The redraw request is made outside the lock.
			Invalidate();
		}

		public void SetLines3(int charsPerLine, string lines)
		{
			lock (this)
			{
				// The pictures are dropped before the equality check. Text that arrives while
				// pictures are shown therefore still redraws, even if it is unchanged.
				bool bWasBitmaps = _Bitmaps.Count > 0;
				DestroyBitmaps();
				if (lines == _Lines && !bWasBitmaps) return;
				_Lines = lines;
				_Lines = lines;
				// Zero characters per line falls back to 40.
				_CharsPerLine = charsPerLine == 0 ? 40 : charsPerLine;
			}
			Invalidate();
		}

		public void OnInitSize(double width, double height)
		{
			base.WidthRequest = width;
			base.HeightRequest = height;
		}

		public virtual void Draw(ICanvas canvas, RectF dirtyRect)
		{
			var margin = Margin;
			float width = (float)(dirtyRect.Width);
			float height = (float)dirtyRect.Height;

			


			canvas.SaveState();
			canvas.Antialias = true;
			try
			{
				if (_Bitmaps.Count > 0)
				{
					foreach (var bmp in _Bitmaps)
					{
						float x, y, w, h;
						// Edges are fractions of the view. At scale 1 they map straight to the
						// view size.
						if (AVSettings.SubtitlesScale == 1)
						{
							x = width * bmp.Left;
							y = height * bmp.Top;
							w = width * (bmp.Right - bmp.Left);
							h = height * (bmp.Bottom - bmp.Top);
						} else
						{
							// Otherwise the picture is scaled around its own centre. For example,
							// Left 0.2, Right 0.6 and scale 1.5 give a width of 0.6 around the
							// centre 0.4, so the left edge is 0.1.
							float sc_w = (bmp.Right - bmp.Left) * AVSettings.SubtitlesScale, 
								sc_h = (bmp.Bottom - bmp.Top) * AVSettings.SubtitlesScale;
							float l = (bmp.Right + bmp.Left) / 2 - sc_w / 2, t = (bmp.Bottom + bmp.Top) / 2 - sc_h / 2;

							x = width * l;
							y = height * t;
							w = width * sc_w;
							h = height * sc_h;
						}

						try
						{
							Microsoft.Maui.Graphics.IImage img = bmp.FrameworkBitmap as Microsoft.Maui.Graphics.IImage;

							// A picture that fails to draw is skipped, and the remaining pictures
							// still draw.
							canvas.DrawImage(img, (float)(x + dirtyRect.Left), (float)(y + dirtyRect.Top), w, h);
						} catch { }
					}
				}
				else
				{
					if (!String.IsNullOrEmpty(_Lines))
					{
						float fontSize = 1;
						float fontSize2 = 10; 
						var font = new Font("Consolas", FontWeights.Regular, FontStyleType.Normal);
						float left = _LeftBorder;

						canvas.Font = font;
						canvas.FontSize = fontSize2;
						string[] lns = Tools.MyStrings.SplitLines(_Lines);

						int maxWidth = Tools.MyStrings.SubsMaxLinesLen(lns);
						var curCharsPerLine = _CharsPerLine==0 ? 40 : _CharsPerLine;

						var actualWidthChar = Math.Max(maxWidth, curCharsPerLine);

						// This is the width of one character at size 10, measured from five W,
						// times the line length, which is capped at 40. If five W measure 30, then
						// 40 characters measure 240.
						float actualWidth = canvas.GetStringSize("WWWWW", font, fontSize2).Width * Math.Min(40, actualWidthChar) / 5;

						// This is the factor that fits that width into 90% of the view minus both
						// borders. With width 1000 and border 20, (900-40)/240 ≈ 3.58, so the font
						// size becomes about 35.8 before the user scale and the maximum size are
						// applied.
						fontSize = (width * 0.9f - _LeftBorder * 2) / actualWidth;

						canvas.FontSize = (fontSize2 = (float)Math.Min(fontSize2 * fontSize * AVSettings.SubtitlesScale, ProgSharedRes.OSDValues.Subtitles.MaxSubtitlesSize));

						var sizeOfstr = canvas.GetStringSize("WWWWW", font, fontSize2);

						actualWidth = sizeOfstr.Width * _CharsPerLine / 5;
						var lineHeight = canvas.GetStringSize("|", font, fontSize2).Height* 1.1f;
						// The block is anchored to the bottom: three lines above the bottom
						// border, one line lower when there are at most two lines, then raised by
						// half a line.
						float t = (float)(dirtyRect.Top) + height - 3 * lineHeight - _LeftBorder;
						if (lns.Length <= 2) t += lineHeight;
						t -= lineHeight/2;
						left = (float)(dirtyRect.Left) + (width - actualWidth) / 2;
						foreach (var l in lns)
						{
							DrawLine(l, canvas, left, t, fontSize2, font, lineHeight);
							t += lineHeight;
						}
					}
				}
			} catch {}
			canvas.RestoreState();
		}

		/// <summary>
		/// Draws one line in segments. Characters 16 to 23 switch to a colour from the teletext
		/// table and are not drawn themselves.
		/// </summary>
		void DrawLine(string text, ICanvas canvas, float l, float t, float fontSize2, IFont font, float textHeight)
		{
			int i1 = 0, i2 = 0, iEnd = text.Length;
			var curForeColor = Subtitles_FontPerimeterColor; var curBackColor = Subtitles_FontColor;
			
			var screenWidthPx = UIC.AppWindows.AppWindowsManager.PlaybackWindow.DisplayState.ScreenWidthDip;

			var charWidthPx = (float)fontSize2 / 2;

			float curDrawLeft = l - charWidthPx/2;

			do
			{
				i2 = iEnd;
				for (int i = i1; i < iEnd; i++)
				{
					var c = text[i];
					if (c >= 16 && c <= 23)
					{
						curBackColor = TeletextView.GetColor((int)(c - 16));
						// Codes 20 to 23 get a black outline and codes 16 to 19 a white one.
						curForeColor = c - 16 >= 4 ? Colors.Black : Colors.White;
						i2 = i;
						break;
					}
				}

				if (i2 > i1)
				{
					var tx1 = text.Substring(i1, i2 - i1);

					Tools.MyStrings.DetectLeftRightSpaces(tx1, out int lSpaces, out int rSpaces);

					// The outline offset is three physical pixels, but never more than a twelfth
					// of the line height.
					float colorPx = (float)Math.Min(OwnerAppWindow.DisplayState.PixelsToDip(3), textHeight / 12);

					float textWidth = (float)(canvas.GetStringSize(tx1, font, fontSize2)).Width;

					float ty1 = t + colorPx / 2;
					float ty2 = t + colorPx / 2;

					// One device pixel in device-independent units.
					float pixel = 1f / (float)OwnerAppWindow.DisplayState.Density; //density



					if(TALSALIA.Engines.Settings.AVSettings.bSubtititlesBackRect)
					{
						float extraWith = 0;

						// Leading and trailing spaces are cut so the background covers only the
						// visible text.
						tx1 = tx1.Substring(lSpaces, tx1.Length - rSpaces - lSpaces);

						var rcWidthPxF = (float)(canvas.GetStringSize(tx1, font, fontSize2)).Width;

						canvas.FillColor = Subtitles_BackgroundColor;

						// для следующий строки
						var bkStartLeft = l + extraWith - charWidthPx / 2;

						// curDrawLeft is the right edge of the previous background. A new
						// rectangle is cut back so it does not overlap that one.
						if(bkStartLeft < curDrawLeft)
						{
							rcWidthPxF -= (curDrawLeft - bkStartLeft);
							bkStartLeft = curDrawLeft;
						}

						canvas.FillRectangle(bkStartLeft, ty2, rcWidthPxF + charWidthPx, textHeight);

						curDrawLeft = bkStartLeft + rcWidthPxF + charWidthPx;

					} else {

						canvas.FontColor = curForeColor;

						var drawLeft = l + colorPx / 2;

						// The outline is the segment drawn four times, shifted one pixel
						// diagonally each way. The fill colour is then drawn on top. The wide
						// rectangle keeps the segment on one line.
						var textRect00 = new Microsoft.Maui.Graphics.Rect(drawLeft - pixel, ty1 - pixel, screenWidthPx, 100);
						var textRect01 = new Microsoft.Maui.Graphics.Rect(drawLeft + pixel, ty1 - pixel, screenWidthPx, 100);
						var textRect10 = new Microsoft.Maui.Graphics.Rect(drawLeft + pixel, ty1 + pixel, screenWidthPx, 100);
						var textRect11 = new Microsoft.Maui.Graphics.Rect(drawLeft - pixel, ty1 + pixel, screenWidthPx, 100);
						canvas.DrawString(tx1, textRect00, HorizontalAlignment.Left, VerticalAlignment.Top, TextFlow.ClipBounds, 0);
						canvas.DrawString(tx1, textRect01, HorizontalAlignment.Left, VerticalAlignment.Top, TextFlow.ClipBounds, 0);
						canvas.DrawString(tx1, textRect10, HorizontalAlignment.Left, VerticalAlignment.Top, TextFlow.ClipBounds, 0);
						canvas.DrawString(tx1, textRect11, HorizontalAlignment.Left, VerticalAlignment.Top, TextFlow.ClipBounds, 0);
					}
					canvas.FontColor = curBackColor;




					var textRectp = new Microsoft.Maui.Graphics.Rect(l + colorPx / 2, ty2, screenWidthPx, 100);

					canvas.DrawString(tx1, textRectp, HorizontalAlignment.Left, VerticalAlignment.Top, TextFlow.ClipBounds, 0);

					// The next segment starts after the untrimmed width, so the spaces still take
					// their room.
					l += textWidth+colorPx;
				}

				if (i2 < iEnd)
				{
					// The colour code is skipped, and its colour applies to the following segment.
					var c = text[i2];
					if (c >= 16 && c <= 23)
					{
						curBackColor = TeletextView.GetColor((int)c - 16);
					}
					i1 = i2 + 1;
				}
			} while (i2 < iEnd);
		}
	}
}
