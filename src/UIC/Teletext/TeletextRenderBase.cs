using BaseEngine;

namespace UIC.Teletext
{
	/// <summary>
	/// Platform-neutral part of the teletext page view: the page and subpage shown, the page text
	/// from the engine (25 rows of 40 cells), the cell geometry the view measured, and the text
	/// copy of the drawn page used to find a page number under a touch.
	/// </summary>
	public class TeletextRenderBase
	{
		public enum TxtColor : long { }

		public const int Rows = 25, Columns = 40;

		TeletextApi _API;
		AppWindows.AppWindow _OwnerAppWindow;
		string _PageText;
		int _NumberOfUpdate;

		public int m_CurrentPageNumber = 100;
		public int m_CurrentSubPageNumber;
		/// <summary>The page text the view draws.</summary>
		public string m_LastPage;

		public float LeftBorderDp, TopBorderDp, CharWidthDp, CharHeightDp, ControlWidthDp, ControlHeightDp;

		public char[,] m_TextCopyOfPage = new char[Rows, Columns];
		public TxtColor[,] m_TextCopyOfPageColors = new TxtColor[Rows, Columns];
		public TxtColor[,] m_TextCopyOfPageBkColors = new TxtColor[Rows, Columns];
		public int[,] m_TextCopyOfPagePsevdo = new int[Rows, Columns];

		public TeletextRenderBase(TeletextApi api, AppWindows.AppWindow wnd)
		{
			_API = api;
			_OwnerAppWindow = wnd;
		}

		public int GetCurrentPageNumber() { return m_CurrentPageNumber; }
		public int GetCurrentSubPageNumber() { return m_CurrentSubPageNumber; }

		public void SetPageNumber(int page, int subpage)
		{
			if (page != m_CurrentPageNumber || subpage != m_CurrentSubPageNumber)
				_PageText = null;
			m_CurrentPageNumber = page;
			m_CurrentSubPageNumber = subpage;
			UpdatePage();
		}

		public bool IsCurrentPagePresent()
		{
			return !string.IsNullOrEmpty(_PageText);
		}

		/// <summary>
		/// Reads the current page from the engine; true when its text changed.
		/// </summary>
		public bool UpdatePage()
		{
			if (_API == null)
				return false;
			string s = _API.GetPage(m_CurrentPageNumber, m_CurrentSubPageNumber, ref _NumberOfUpdate);
			if (string.IsNullOrEmpty(s) || s == _PageText)
				return false;
			_PageText = s;
			return true;
		}

		/// <summary>
		/// Hands the last read page to the view, padded with blanks to at least minLength cells;
		/// a page not received (yet) is a whole blank page, so no cell of the last one stays.
		/// </summary>
		public void UpdateLastPage(int minLength)
		{
			string s = _PageText ?? new string(' ', Rows * Columns);
			if (s.Length < minLength)
				s = s.PadRight(minLength);
			m_LastPage = s;
		}

		/// <summary>
		/// The page number (100..899) written at the touched cell of the drawn page, or -1.
		/// </summary>
		public int GetNumberByClick(float x, float y)
		{
			if (CharWidthDp <= 0 || CharHeightDp <= 0)
				return -1;
			int col = (int)((x - LeftBorderDp) / CharWidthDp);
			int row = (int)((y - TopBorderDp) / CharHeightDp);
			if (row < 0 || row >= Rows || col < 0 || col >= Columns || !char.IsDigit(m_TextCopyOfPage[row, col]))
				return -1;
			int b = col, e = col;
			while (b > 0 && char.IsDigit(m_TextCopyOfPage[row, b - 1])) b--;
			while (e < Columns - 1 && char.IsDigit(m_TextCopyOfPage[row, e + 1])) e++;
			if (e - b + 1 != 3)
				return -1;
			int n = (m_TextCopyOfPage[row, b] - '0') * 100 + (m_TextCopyOfPage[row, b + 1] - '0') * 10 + (m_TextCopyOfPage[row, b + 2] - '0');
			return n >= 100 && n <= 899 ? n : -1;
		}
	}
}
