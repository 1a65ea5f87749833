using TALSALIA.Customization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using PriroRel.Code;
using System;
using System.Collections.Generic;
using UIC;
using UIC.RightSide.Scheduler;
using UIC.RightSide.UicEpg;

namespace PriroRel.UIEpg
{
	/// <summary>
	/// Draws the channel-by-time guide grid: channel names and logos, event blocks per row, record
	/// and reminder bands, the current-time line and the hour scale along the top.
	/// </summary>
	internal class EpgGridRendering : IDrawable
	{
		public EpgGridChannelList _GridChannelList;
		public EpgGridFocusControl _EpgGridFocusControl;
		public GraphicsView _Owner;
		public ScrollView _ScrollView;
		PriroRel.LeftSideForms.CaptionForms.LeftSideCaptionForms _LeftSideCaptionForms;
		public float CaptionPanelLayoutWidth;
		public bool HasFocus = true;
		public bool IsSearchMode;

		string _NoEventString = TALSALIA.Loc.g.GetString("No EPG events");

		public const bool bFullscreenRender = false;

		public EpgGridRendering(EpgGridChannelList gridChannelList, EpgGridFocusControl epgGridFocusControl, GraphicsView owner, LeftSideForms.CaptionForms.LeftSideCaptionForms captionForms)
		{
			_LeftSideCaptionForms = captionForms;
			_GridChannelList = gridChannelList;
			_EpgGridFocusControl = epgGridFocusControl;
			_Owner = owner;
		}

		public void Draw(ICanvas canvas, RectF dirtyRect)
		{
			float ShiftY = 0;
			float ShiftX = 0;
			float TopShiftRender = 0;
			float LeftShiftRender = 0;

			// Scroll offsets are negated so that adding them to content coordinates gives
			// on-screen coordinates.
			ShiftX = -(float)_ScrollView.ScrollX;
			ShiftY = -(float)_ScrollView.ScrollY;

			canvas.SaveState();
			canvas.ClipRectangle(0, 0, (float)_ScrollView.Width, (float)_ScrollView.Height);

			// With no channels only a centred message is drawn, and the saved state is restored
			// before the early return.
			if (_GridChannelList.Count == 0)
			{
				canvas.FontColor = ProgSharedRes.MyColors.MainColor;
				canvas.FontSize = (float)UIC.Dimentions.Font_Large;
				canvas.DrawString(TALSALIA.Loc.g.GetString("No channels"), dirtyRect, HorizontalAlignment.Center, VerticalAlignment.Center);
				canvas.RestoreState();
				return;
			}

			float chListWidth2 = (float)_GridChannelList._State.GridEpgChannelListWidthDip;

			DrawCells(canvas, ShiftX, ShiftY, dirtyRect.Width - chListWidth2, dirtyRect.Height, chListWidth2, (float)_GridChannelList._State.CaptionHeightDip, TopShiftRender);

			// The clip is restored before the time markers are drawn, because DrawTimeMarkers sets
			// up its own clip.
			canvas.RestoreState();

			DrawTimeMarkers(canvas, ShiftX, ShiftY,
													dirtyRect.Width - (float)_GridChannelList._State.GridEpgChannelListWidthDip,
													(float)_GridChannelList._State.CaptionHeightDip, UIC.Options.RightMenuMode ? 0 : (float)_GridChannelList._State.GridEpgChannelListWidthDip, (float)TopShiftRender, LeftShiftRender);
		}

		private void DrawCells(ICanvas canvas, float shiftX, float shiftY, float width, float height, float chListWidth2, float topMarkerHeight, float topShiftRender)
		{
			EpgGridPanelState state = _GridChannelList._State;
			float leftShiftChannelsFirst = UIC.Options.RightMenuMode ? 0 : chListWidth2;

			float rightShift = -shiftX;
			float topShift = -shiftY;
			// Rows start below the hour scale, so from here on shiftY also carries the caption
			// height.
			shiftY += topMarkerHeight;

			float LeftClip = rightShift;
			float RightClip = rightShift + width;

			float RowHeight = state.RowHeightDip;

			// Negative scroll can occur while the view bounces at the top; it is clamped so the
			// first row index is never negative.
			if (topShift < 0)
				topShift = 0;
			float VisibleBottom = topShift + height;

			int FirstVisibleIndex = (int)(topShift / RowHeight);
			// Rounds the bottom edge up to a row index. Example: RowHeight 40 and VisibleBottom
			// 100 give (100 + 39) / 40 - 1 = 2, so row 2 (pixels 80 to 120) is included.
			int LastVisibleIndex = (int)((VisibleBottom + RowHeight - 1) / RowHeight - 1);
			// The row count caps the last index, so an empty visible range leaves the loops below
			// with nothing to do.
			if (LastVisibleIndex >= _GridChannelList.Count)
				LastVisibleIndex = _GridChannelList.Count - 1;
			// ------------------
			float Y = (float)(FirstVisibleIndex * RowHeight);

			float GridCellsMargin = EpgGridPanelState.GridCellsMarginDip;
			float GridCellsPadding = EpgGridPanelState.GridCellsPaddingDip;
			float VisibleLeft = LeftClip + GridCellsMargin;
			float VisibleRight = RightClip - GridCellsMargin;

			// The extra 10 dip keeps the line visible when it sits just past the right edge,
			// covering the width of the cursor.
			if ((state.NowValueInDip > VisibleLeft) && (state.NowValueInDip < VisibleRight + 10) && state.IsEventsPresent && !Manager.Current.IsHide(BaseCustom.EHideFlags.Grid_nowLine)) // 10 - width line cursor
			{
				float CursorNowX = state.NowValueInDip + shiftX + leftShiftChannelsFirst;
				canvas.FillColor = ProgSharedRes.MyColors.CurrentTimeLineInEpgGrid;
				canvas.FillRectangle(CursorNowX, 0, 2, height + topMarkerHeight); // Red cursor

				// The time label is drawn only when at least 80 dip are free to the left of the
				// line.
				if (state.NowValueInDip - 80 > VisibleLeft)
				{
					canvas.FontSize = EpgGridPanelState.TimeScaleFontSizeDip;
					canvas.FontColor = ProgSharedRes.MyColors.CurrentTimeLineInEpgGrid;
					string S = Tools.TimeFormat.ShortTimeStringUtc(DateTime.UtcNow);
					Rect r = new Rect(CursorNowX + 2 + 2, CalcDateStringY(topShiftRender), 1000, topMarkerHeight);

					canvas.DrawString(S, r, HorizontalAlignment.Left, VerticalAlignment.Top);
				}
			}

			// The channel column is drawn when the menu is not shown over it, and also when there
			// are no events. In that case it takes the whole width, because no event area follows.
			if (state.MenuState != 0 || !state.IsEventsPresent)
			{
				float chlisLeft = UIC.Options.RightMenuMode ? width : 0;
				if (!state.IsEventsPresent)
				{
					chlisLeft = 0;
					chListWidth2 = width + chListWidth2;
				}
				canvas.SaveState();
				canvas.ClipRectangle(new Rect(chlisLeft, topMarkerHeight, chListWidth2, height));

				canvas.FontSize = EpgGridPanelState.ChannelsFontSizeDip;
				canvas.FontColor = ProgSharedRes.MyColors.SecondColor;

				// Channel rows are placed in content coordinates, so scrolling moves them
				// vertically only and never horizontally.
				float ChY = FirstVisibleIndex * RowHeight + shiftY + GridCellsMargin;

				for (int i = FirstVisibleIndex; i <= LastVisibleIndex; i++)
				{
					EpgGridChannel Row = _GridChannelList[i];
					var r = (RectF)new Rect(chlisLeft + GridCellsPadding, ChY, chListWidth2 - GridCellsMargin - GridCellsPadding * 2, state.RowHeightDip - GridCellsMargin - GridCellsPadding * 2);

					if (state.FocusedRowIndex == i)
					{
						if (IsSearchMode)
						{
							canvas.FillColor = ProgSharedRes.MyColors.FocusedColor;
						}
						else
						{
							if (HasFocus && _GridChannelList[i].IsFolder)
								canvas.FillColor = _EpgGridFocusControl._bMyPressed ? ProgSharedRes.MyColors.PressedColor : ProgSharedRes.MyColors.FocusedColor;
							else
								canvas.FillColor = ProgSharedRes.MyColors.ActiveButNotFocusedColor;
						}
						var focusRect = new Rect(chlisLeft, ChY, chListWidth2 - GridCellsMargin, state.RowHeightDip - GridCellsMargin);
						canvas.FillRectangle(focusRect);
						// Only folder rows record their focus rect here; other rows record it from
						// their focused event block.
						if (_GridChannelList[state.FocusedRowIndex].IsFolder)
							_EpgGridFocusControl._LastFocusRect = UICRect.FromLTRB(focusRect.Left, focusRect.Top, focusRect.Right, focusRect.Bottom);
					}

					// -- draw logo
					Microsoft.Maui.Graphics.IImage logo = null;
					// Logos are decoded once per row and cached, including a null result, so a
					// missing or broken logo is not loaded again on every repaint.
					if (Row.IsLogoCacheInited)
					{
						logo = Row.LogoCache as Microsoft.Maui.Graphics.IImage;
					}
					else
					{
						var s = ChListImages.GetLogoImageStream(Row.Node, false);
						if (s != null)
						{
							try
							{
								// A stream that fails to decode leaves logo as null, and the row
								// shows its caption only.
#if WINDOWS
								logo = new Microsoft.Maui.Graphics.Win2D.W2DImageLoadingService().FromStream(s);
#else
								logo = Microsoft.Maui.Graphics.Platform.PlatformImage.FromStream(s);
#endif
							}
							catch { }
							s.Dispose();
						}

						Row.LogoCache = logo;
						Row.IsLogoCacheInited = true;
					}

					float WidthLogo = 0;
					if (logo != null)
					{
						try
						{
							var hh = r.Height - GridCellsMargin;
							var r2 = CalcLogoDestHelper(r.Left, r.Top, hh, hh, logo);
							canvas.DrawImage(logo, r2.Left, r2.Top, r2.Width, r2.Height);
							WidthLogo += r2.Width + (float)UIC.Dimentions.LabelLeft;
						}
						catch
						{ }
						// The caption rect is shifted right by the logo width plus a label gap so
						// the text starts after the logo.
						r.Left += WidthLogo;
						r.Width -= WidthLogo;
					}

					canvas.DrawString(Row.NodeCaption, r, HorizontalAlignment.Left, VerticalAlignment.Center);
					ChY += RowHeight;
				}
				canvas.RestoreState();
			}

			// Event positions start to the right of the channel column when it sits on the
			// left; in RightMenuMode the added value is 0.
			shiftX += leftShiftChannelsFirst;

			if (!(state.IsEventsPresent))
				return;

			canvas.SaveState();
			canvas.ClipRectangle(new Rect(leftShiftChannelsFirst, topMarkerHeight, width, height));

			canvas.FontSize = EpgGridPanelState.EventsFontSizeDip;
			canvas.FontColor = ProgSharedRes.MyColors.MainColor;

			Color color = ProgSharedRes.MyColors.epg_grid_rect_color;

			float RectFromIndex = RowHeight - GridCellsMargin;
			float RectToIndex = RectFromIndex - GridCellsPadding;

			DisplayState dsp = _GridChannelList._State.OwnerAppWindow.DisplayState;
			// Scheduler bounds are stored in pixels, so the visible range is converted from dip
			// before the query and each band is converted back afterwards.
			List<SchedulerTimeIntervals.ColorIntervel> mr = _GridChannelList._SchedulerTimeIntervals.GetBounds(
					dsp.DipToPixels(LeftClip), dsp.DipToPixels(RightClip));

			if (mr != null)
			{
				foreach (SchedulerTimeIntervals.ColorIntervel aa in mr)
				{
					Rect s = new Rect(dsp.PixelsToDip(aa.LeftPix) + shiftX, topShift + shiftY, dsp.PixelsToDip(aa.RightPix - aa.LeftPix), height);
					canvas.FillColor = aa.IsRecord ? ProgSharedRes.MyColors.epg_grid_record_mark_color : ProgSharedRes.MyColors.epg_list_reminder_mark_color;
					canvas.FillRectangle(s);
				}
			}

			for (int RowNumber = FirstVisibleIndex; RowNumber <= LastVisibleIndex; RowNumber++)
			{
				EpgGridChannel Row = _GridChannelList[RowNumber];

				float crf = GridCellsMargin + (float)Y + shiftY;
				float crf2 = GridCellsMargin + GridCellsPadding + (float)Y + shiftY;

				if (Row._Events.Count > 0)
				{
					for (int i = 0; i < Row._Events.Count; i++)
					{
						// -- Events.Row in one Row
						EpgGridChannel.EpgEventTags Tags = Row._Events[i];

						float TagRight = Tags.RightDp;
						float TagLeft = Tags.LeftDp;

						// Events are taken to be sorted by time: blocks before the view are
						// skipped, and the first block past the view ends the row.
						if (TagRight <= VisibleLeft)
							continue; // if Tags is behind to visible area

						if (TagLeft >= VisibleRight)
							break; // if Tags is after to visible area

						// ---- format block of one Tags
						if (TagRight > VisibleRight && TagLeft < VisibleLeft)
						{
							// -- Tags into visible window
							TagLeft = VisibleLeft;
							TagRight = VisibleRight;
						}

						var r = new Rect(TagLeft + shiftX, (float)Y + shiftY, TagRight - TagLeft, RowHeight);
						var r2 = new Rect(r.Left + GridCellsMargin, crf, Math.Max(0, r.Width - 2 * GridCellsMargin), RectFromIndex);
						var r3 = new Rect(r2.Left + GridCellsPadding, crf2, Math.Max(0, r2.Width - 2 * GridCellsPadding), RectToIndex);


						// Focus is matched against the block's unclipped bounds, so the focused
						// block stays highlighted when it is clipped.
						if ((RowNumber == state.FocusedRowIndex) && (state.FocusedLeftDp >= Tags.LeftDp) && (state.FocusedLeftDp < Tags.RightDp))
						{
							// ---- focused block
							if (IsSearchMode)
							{
								canvas.FillColor = ProgSharedRes.MyColors.PressedColor;
							}
							else
							{
								if (HasFocus)
									canvas.FillColor = _EpgGridFocusControl._bMyPressed ? ProgSharedRes.MyColors.PressedColor : ProgSharedRes.MyColors.FocusedColor;
								else
									canvas.FillColor = ProgSharedRes.MyColors.ActiveButNotFocusedColor;
							}
							canvas.FillRectangle(r2);
							_EpgGridFocusControl._LastFocusRect = UICRect.FromLTRB(r2.Left, r2.Top, r2.Right, r2.Bottom);
						}
						else
						{
							// -- not focused block
							canvas.FillColor = color;
							canvas.FillRectangle(r2);
						}

						// --draw block caption

						if (r3.Width > 0)
						{
							// The caption is skipped when padding leaves no width, as Math.Max
							// clamps narrow blocks to 0.
							canvas.DrawString(Tags.Caption, r3, HorizontalAlignment.Left, VerticalAlignment.Top);
						}
					}
				}
				else
				{
					// -- This is "no epg" event
					var r = new Rect(VisibleLeft + shiftX, (float)Y + shiftY, Math.Max(0, VisibleRight - VisibleLeft), RowHeight);

					if (RowNumber == state.FocusedRowIndex && state.ChannelWithoutEvents)
					{
						_EpgGridFocusControl._LastFocusRect = UICRect.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
						canvas.FillColor = ProgSharedRes.MyColors.FocusedColor;
						canvas.FillRectangle(r);
					}

					if (!Row.IsFolder)
					{
						r = new Rect(r.Left, r.Top + 2 * GridCellsPadding, r.Width, r.Height - GridCellsPadding * 2);
						canvas.FontColor = ProgSharedRes.MyColors.SecondColor;
						canvas.DrawString(_NoEventString, r, HorizontalAlignment.Center, VerticalAlignment.Center);
						canvas.FontColor = ProgSharedRes.MyColors.MainColor;
					}
				}

				Y += RowHeight;
			}


			canvas.RestoreState();
		}

		/// <summary>
		/// Fits the image inside the destination box while keeping its aspect ratio, and centres
		/// it. Example: a 200x100 logo in a 40x40 box gives 40x20 at y offset 10.
		/// </summary>
		private RectF CalcLogoDestHelper(float left, float top, float destWidth, float destHeight, Microsoft.Maui.Graphics.IImage bmp)
		{
			float aspect_ratio_Source = bmp.Width / bmp.Height;

			float newWidth = destWidth;
			float newHeight = newWidth / aspect_ratio_Source;

			if (newHeight > destHeight)
			{
				newHeight = destHeight;
				newWidth = destHeight * aspect_ratio_Source;
				if (newWidth > destWidth)
				{
					float mul = destWidth / newWidth;
					newWidth = mul * newWidth;
					newHeight = mul * newHeight;
				}
			}

			float x = (destWidth - newWidth) / 2;
			float y = (destHeight - newHeight) / 2;

			return new RectF(left + x, top + y, newWidth, newHeight);
		}

		private float CalcDateStringY(float topShiftRender)
		{
			// Raises the text by a tenth of the font size so it sits close to the top of the scale
			// strip.
			return -0.1f * EpgGridPanelState.TimeScaleFontSizeDip + topShiftRender;
		}

		private void DrawTimeMarkers(ICanvas canvas, float shiftX, float shiftY, float width, float height, float leftShift, float topShiftRender, float leftShiftRender)
		{
			TimeSpan oneHour = TimeSpan.FromMinutes(60);
			EpgGridPanelState st = _GridChannelList._State;
			// ScaleMulPix is a divisor below, so a zero scale must return before any drawing.
			if (!st.IsEventsPresent || st.ScaleMulPix == 0)
				return;

			DisplayState ds = _GridChannelList._State.OwnerAppWindow.DisplayState;

			// Converts the left visible edge back to a time: seconds = MinDateTimeSec + pixels /
			// ScaleMulPix.
			DateTime first = EPG.Data.EpgEvent.Seconds2DataTime((int)(st.MinDateTimeSec + ds.DipToPixels(-shiftX) / st.ScaleMulPix));
			DateTime time = first;

			// Get offsets to 1 hour
			TimeSpan timeToRemove = new TimeSpan(0, first.Hour, first.Minute, first.Second);
			// Keeps only the minutes and seconds part. Example: 14:37:20 gives 37:20, so time
			// steps back to 14:00:00.
			timeToRemove = TimeSpan.FromTicks(timeToRemove.Ticks % oneHour.Ticks);

			// Set a first element to a first hour
			time -= timeToRemove;

			canvas.FontSize = EpgGridPanelState.TimeScaleFontSizeDip;
			canvas.StrokeColor = ProgSharedRes.MyColors.ClockColor;
			canvas.StrokeSize = 1;
			canvas.FontColor = ProgSharedRes.MyColors.SecondColor;

			// -- Рисуем линии и подписи к ним справа от каждого целого часа
			float Right = 0;

			// The scale never starts under the toolbar caption area, even when it is wider than
			// the channel column.
			leftShift = Math.Max(leftShift, _LeftSideCaptionForms.Layout.LastRealWidth);

			// -- Clip to right part, not into channels panel
			canvas.SaveState();
			canvas.ClipRectangle(new Rect(leftShift, topShiftRender, width, height));
			float chListX = leftShift;

			float Last = Math.Max(chListX, width + leftShift);
			int refCount = 0;
			float VersTextPosY = topShiftRender + height - EpgGridPanelState.GridCellsPaddingDip - EpgGridPanelState.GridCellsMarginDip - EpgGridPanelState.TimeScaleFontSizeDip;
			float verticalLineSize = height - 4;
			while (chListX < Last)
			{
				// The first step is left of the view because time was rounded down to the full
				// hour, so the first marker is clipped off.
				chListX = leftShift + (float)(time - first).TotalSeconds * st.ScaleMulDip;
				if (chListX > Last)
					break;

				if (chListX >= Right)
				{
					// The date label is drawn once, on the second marker, which is the first one
					// that is actually visible.
					if (refCount++ == 1)
					{
						canvas.FontColor = ProgSharedRes.MyColors.ThirdColor;
						string text = time.Date.ToShortDateString();
						canvas.DrawString(text, new Rect(leftShift, CalcDateStringY(topShiftRender), 1000, height), HorizontalAlignment.Left, VerticalAlignment.Top);
						canvas.FontColor = ProgSharedRes.MyColors.SecondColor;
					}

					canvas.DrawLine(chListX, height + topShiftRender, chListX, verticalLineSize + topShiftRender);
					canvas.DrawString(Tools.TimeFormat.ShortTimeStringUtc(time.ToLocalTime()), new Rect(chListX + 2, VersTextPosY, 1000, height), HorizontalAlignment.Left, VerticalAlignment.Top);
				}

				time += oneHour;
			} // while

			canvas.ResetState();
		} // DrawTimeMarkers
	}
}
