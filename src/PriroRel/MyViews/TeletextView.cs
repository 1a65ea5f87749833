/*
 * Renders a teletext page held by a shared TeletextRenderBase as a grid of 25 rows and 40 columns,
 * and turns left taps into page numbers. Draw sizes the font from the control and stores the cell
 * size and borders back into the render object. It then stretches the grid horizontally and walks
 * the page string cell by cell, applying colour attribute codes, filling each cell's background
 * and drawing either a glyph or a block mosaic. Along the way it records each cell's character and
 * mosaic code in the render object's text copy. Touch coordinates are mapped back through the same
 * horizontal stretch before the render object resolves them.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using System;
using UIC;
using UIC.Actions;
using UIC.Teletext;

namespace PriroRel.MyViews
{
	internal class TeletextView : BaseCustomTouchView
	{
		public BaseEngine.TeletextApi API;
		public TeletextVideoPanel.OnTouchNumberHandler SelectPageByTouch;
		/// <summary>
		/// The eight teletext colours in code order, so that the low three bits of an attribute
		/// code pick its colour.
		/// </summary>
		static Color[] m_ColorsTable = new Color[] { Colors.Black, Colors.Red, Colors.Green, Colors.Yellow, Colors.Blue, Colors.Magenta, Colors.Cyan, Colors.White };

		/// <summary>
		/// Draw sets this, and IsFirstRendered reports it.
		/// </summary>
		public bool _bFirstRendered;

		UIC.Teletext.TeletextRenderBase _CommonRender;
		UIC.AppWindows.AppWindow OwnerAppWindow;

		public static Color GetColor(int index)
		{
			// The mask keeps any index inside the table, so 9 gives red, just as 1 does.
			return m_ColorsTable[index & 7];
		}

		internal TeletextView(BaseEngine.TeletextApi api, TeletextVideoPanel.OnTouchNumberHandler proc, UIC.AppWindows.AppWindow ownerAppWindow)
		{
			OwnerAppWindow = ownerAppWindow;
			BackgroundColor = ProgSharedRes.MyColors.Transparent;
			API = api;
			_CommonRender = new TeletextRenderBase(api, OwnerAppWindow);
			_CommonRender.LeftBorderDp = (float)Dimentions.LeftRightBorder;
			SelectPageByTouch += proc;
		}
		public void OnSelectPageByTouch(int num) { if (SelectPageByTouch != null) SelectPageByTouch(num); }
		/// <summary>
		/// These are the horizontal stretch and shift last applied in Draw, and the touch mapping
		/// needs the same values. Before the first Draw the stretch is 1.3 and the shift is 0.
		/// </summary>
		float XScale = 1.3f;
		float XOffset;
		public bool IsFirstRendered() { return _bFirstRendered; }
		public TeletextRenderBase GetBaseRender() { return _CommonRender; }
		protected override bool MyTouchEvent(float x, float y, EMyTouchAction action)
		{
			if (action == EMyTouchAction.Left)
			{
				// Draw scales by XScale and then translates by XOffset, so a view x equals XScale
				// times (page x plus XOffset). Dividing and then subtracting undoes that. Only a
				// positive result selects a page.
				var num = _CommonRender.GetNumberByClick(x / XScale - XOffset, y);
				if (num > 0) OnSelectPageByTouch(num);
				// Every left tap counts as handled, whether or not it hit a number.
				return true;
			}
			return false;
		}

		public override void Draw(ICanvas canvas, RectF dirtyRect)
		{
			canvas.SaveState();
			base.Draw(canvas, dirtyRect);
			_bFirstRendered = true;
			_CommonRender.ControlHeightDp = dirtyRect.Height;
			_CommonRender.ControlWidthDp = dirtyRect.Width;

			var ls = _CommonRender.m_LastPage;
			int freePsevdo = 0xA500;

			var fx = "Consolas";
			var font = new Microsoft.Maui.Graphics.Font(fx, 400, FontStyleType.Normal);
			canvas.Font = font;

			// The first guess gives the 25 rows the full height, and the zoom below corrects it.
			var fontSize = _CommonRender.ControlHeightDp / 25;
			if (fontSize <= 0)
				return;// not init now in m_PageControl.Width or m_PageControl.Height
			canvas.FontSize = fontSize;


			float textAdditionalWidth = 1.1f;

			// Five W measured and multiplied by eight give the width of a 40-character row. The
			// row height is the height of "W|g" plus 10%.
			float textWidth = canvas.GetStringSize("WWWWW", font, fontSize).Width * 8;
			float textHeight = canvas.GetStringSize("W|g", font, fontSize).Height * textAdditionalWidth;


			float hh = textHeight * 25;

			// The zoom fits 40 columns and 25 rows inside the control, limited by whichever side
			// is tighter. For example, a first size of 20 that gives a row 480 wide and 25 rows
			// 660 high in an 800 by 500 control yields min(1.67, 0.76) = 0.76, so the size becomes
			// about 15.2.
			float zoom = (float)Math.Min(_CommonRender.ControlWidthDp / textWidth, _CommonRender.ControlHeightDp / hh);



			canvas.FontSize = fontSize;
			fontSize = (float)(fontSize * zoom);
			textWidth = canvas.GetStringSize("WWWWW", font, fontSize).Width * 8;
			textHeight = canvas.GetStringSize("W|g", font, fontSize).Height * textAdditionalWidth;
			// The row width and height are measured at the zoomed size, and then the font itself
			// is shrunk by the 10% spacing so glyphs sit inside their cells.
			fontSize = (float)(fontSize / textAdditionalWidth);
			canvas.FontSize = fontSize;


			// set calculated values
			_CommonRender.CharHeightDp = textHeight;
			_CommonRender.CharWidthDp = textWidth / 40;

			// Both borders centre the grid of 40 by 25 cells in the control.
			_CommonRender.TopBorderDp = (_CommonRender.ControlHeightDp - _CommonRender.CharHeightDp * 25) / 2;
			_CommonRender.LeftBorderDp = (_CommonRender.ControlWidthDp - textWidth) / 2;




			// for mass crtl to reduce wide
			XScale = (float)Math.Min(1.3f, _CommonRender.ControlWidthDp / textWidth);
			// XScale stretches the columns by up to 1.3 times, but no further than the control
			// width allows for the measured row. XOffset is applied after Scale, so it is in
			// stretched coordinates.
			XOffset = dirtyRect.Width / 2f - dirtyRect.Width * XScale / 2;

			canvas.Scale(XScale, 1);
			canvas.Translate(XOffset, 0);


			var curFore = Colors.White;
			var curBack = Colors.Black;


			// With no page, only a black block the size of the grid is drawn.
			if (ls == null)
			{
				if (canvas != null)
				{
					canvas.FillColor = Colors.Black;
					canvas.FillRectangle(_CommonRender.LeftBorderDp, _CommonRender.TopBorderDp, textWidth, _CommonRender.CharHeightDp * 25);
				}

				return;
			}

			int index = 0, iEnd = ls.Length;
			var left = _CommonRender.LeftBorderDp;
			float top = _CommonRender.TopBorderDp;

			float topc = 0;

			// Columns 0 to 7 of row 0 show the current page as three characters padded in front
			// with underscores, a slash, a two-digit subpage and then two spaces. Page 12, subpage
			// 3 gives "_12/03  ".
			var stPageNum = _CommonRender.m_CurrentPageNumber.ToString();
			while (stPageNum.Length < 3) stPageNum = "_" + stPageNum;

			var stSubPageNum = _CommonRender.m_CurrentSubPageNumber.ToString();
			if (stSubPageNum.Length < 2)
				stSubPageNum = "0" + stSubPageNum;

			// The page string is padded with spaces to at least 1000 characters, so each of the 25
			// by 40 cells has a character.
			while (ls.Length < 1000)
			{
				ls = ls + "                                                     ";
			}
			iEnd = ls.Length;
			// Each background cell is enlarged by 0.8 physical pixels on every side, so
			// neighbouring cells overlap.
			var colorPx = OwnerAppWindow.DisplayState.PixelsToDip( 0.8f);
			for (int row = 0; row < 25; row++)
			{
				// Every row starts as white on black, so attributes last only to the end of their
				// row.
				curBack = Colors.Black;
				curFore = Colors.White;
				for (int i = 0; i < 40 && index < iEnd; i++, index++)
				{
					var cc = ls[index];
					if (row == 0 && i <= 7)
					{
						switch (i)
						{
							case 0: cc = stPageNum[0]; break;
							case 1: cc = stPageNum[1]; break;
							case 2: cc = stPageNum[2]; break;
							case 3: cc = '/'; break;
							case 4: cc = stSubPageNum[0]; break;
							case 5: cc = stSubPageNum[1]; break;
							default: cc = ' '; break;
						}
					}


					// Codes 0x10 to 0x17 set the foreground to table entry code & 7, 0x1C sets a
					// black background, and 0x1D swaps foreground and background. The attribute
					// cell itself is painted with the new background and stays blank.
					switch (cc)
					{// set attribute
						case '\x0010':
						case '\x0011':
						case '\x0012':
						case '\x0013':
						case '\x0014':
						case '\x0015':
						case '\x0016':
						case '\x0017':
							curFore = m_ColorsTable[cc & 7];
							break;
						case '\x001C':
							curBack = Colors.Black;
							break;
						case '\x001D':
							var t = curBack;
							curBack = curFore;
							curFore = t;
							break;
					}

					if (canvas != null)
					{
						canvas.FillColor = curBack;
						canvas.FillRectangle(left - colorPx, top-colorPx, _CommonRender.CharWidthDp+ colorPx*2, _CommonRender.CharHeightDp + colorPx * 2);
					}
					else
					{
						_CommonRender.m_TextCopyOfPageColors[row, i] = (TeletextRenderBase.TxtColor)(long)curFore.ToUint();
						_CommonRender.m_TextCopyOfPageBkColors[row, i] = (TeletextRenderBase.TxtColor)(long)curBack.ToUint();
						_CommonRender.m_TextCopyOfPagePsevdo[row, i] = -1;
					}
					// The text copy holds a space unless a plain character is drawn in the cell.
					// Mosaic cells keep the space and store DrawPsevdo's result separately.
					_CommonRender.m_TextCopyOfPage[row, i] = ' ';

					if (cc >= 32)
					{
						// Characters from 0xA500 to 0xA600 are mosaic cells, and DrawPsevdo turns
						// their offset into blocks.
						if (cc >= freePsevdo && cc <= freePsevdo + 256)
						{
							int tx = DrawPsevdo(cc - freePsevdo, curFore, canvas, left, top);
							_CommonRender.m_TextCopyOfPagePsevdo[row, i] = tx;
						}
						else
						{
							if (canvas != null)
							{
								canvas.FontColor = curFore;
								canvas.DrawString(((char)cc).ToString(), left, top + topc, 100, 100, HorizontalAlignment.Left, VerticalAlignment.Top, TextFlow.ClipBounds, 0);
							}
							_CommonRender.m_TextCopyOfPage[row, i] = (char)cc;
						}
					}

					left += _CommonRender.CharWidthDp;
				}

				top += _CommonRender.CharHeightDp;
				left = _CommonRender.LeftBorderDp;
			}
			canvas.ResetState();
		}

		/// <summary>
		/// Draws a teletext block mosaic in one cell and returns its six-bit pattern, or -1 when
		/// the code lies outside 0x20 to 0x3F and 0x60 to 0x7F. The second range is moved down by
		/// 0x40 and the first by 0x20, so 0x21 gives 1 and 0x7F gives 63.
		/// </summary>
		int DrawPsevdo(int code, Color font_color, ICanvas canvas, float x, float y)
		{
			int nRetCode = -1;
			if ((code >= 0x20 && code <= 0x3f) || (code >= 0x60 && code <= 0x7F))
			{

				if (code > 0x40) code -= 0x20;
				code -= 0x20;

				nRetCode = code;

				if (canvas != null)
				{
					var pixel = (float)OwnerAppWindow.DisplayState.PixelsToDip(1);
					float pixel2 = pixel * 2;


					float pixel_h = (float)OwnerAppWindow.DisplayState.PixelsToDip(1);
					float pixel2_h = pixel_h * 2;
					float chH = _CommonRender.CharHeightDp / 3;
					float chW = _CommonRender.CharWidthDp / 2;
					canvas.FillColor = font_color;

					// The cell is split into two columns and three rows. Bit 0 is top left and bit
					// 1 top right, bits 2 and 3 are the middle row, and bits 4 and 5 the bottom
					// row. Each block is grown by one pixel on every side, so adjacent blocks
					// overlap.
					x -= pixel;
					y -= pixel_h;
					if ((code & 0x01) != 0/* 0b000001*/) canvas.FillRectangle(x, y, chW + pixel2, chH + pixel2_h);
					if ((code & 0x02) != 0/*0b000010*/) canvas.FillRectangle(x + chW, y, chW + pixel2, chH + pixel2_h);
					if ((code & 0x04) != 0/*0b000100*/) canvas.FillRectangle(x, y + chH, chW + pixel2, chH + pixel2_h);
					if ((code & 0x08) != 0/*0b001000*/) canvas.FillRectangle(x + chW, y + chH, chW + pixel2, chH + pixel2_h);
					if ((code & 0x10) != 0/*0b010000*/) canvas.FillRectangle(x, y + chH * 2, chW + pixel2, chH + pixel2_h);
					if ((code & 0x20) != 0/* 0b100000*/) canvas.FillRectangle(x + chW, y + chH * 2, chW + pixel2, chH + pixel2_h);
				}
			}
			return nRetCode;
		}
	}
}
