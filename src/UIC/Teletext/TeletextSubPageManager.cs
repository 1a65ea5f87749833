using System.Collections.Generic;
using BaseEngine;

namespace UIC.Teletext
{
	/// <summary>
	/// The page and subpage shown, and which pages and subpages the engine has received.
	/// </summary>
	public class TeletextSubPageManager
	{
		const int MinPage = 100, MaxPage = 899, MaxSubPages = 16;
		TeletextApi _API;
		int _Page = MinPage, _SubPage;
		readonly bool[] _Pages = new bool[900];
		readonly bool[] _SubPages = new bool[MaxSubPages];

		public void Init(TeletextApi api)
		{
			_API = api;
		}

		public int GetPageValue() { return _Page; }
		public int GetValue() { return _SubPage; }

		public void SetPage(int page, int subpage)
		{
			if (page < MinPage || page > MaxPage)
				return;
			if (page != _Page)
			{
				_Page = page;
				ReadSubPages();
			}
			_SubPage = subpage;
		}

		public bool IsEnabled(int subpage)
		{
			return subpage >= 0 && subpage < MaxSubPages && _SubPages[subpage];
		}

		/// <summary>The next received subpage after current in direction (wrapping), or current.</summary>
		public int GetNextSubPage(int direction, int current)
		{
			for (int i = 1; i <= MaxSubPages; i++)
			{
				int s = ((current + direction * i) % MaxSubPages + MaxSubPages) % MaxSubPages;
				if (_SubPages[s])
					return s;
			}
			return current;
		}

		/// <summary>The next received page in direction (wrapping); the next number when none is known.</summary>
		public int GetNextPage(int direction)
		{
			int count = MaxPage - MinPage + 1;
			for (int i = 1; i < count; i++)
			{
				int p = MinPage + ((_Page - MinPage + direction * i) % count + count) % count;
				if (_Pages[p])
					return p;
			}
			int n = _Page + direction;
			return n < MinPage ? MaxPage : n > MaxPage ? MinPage : n;
		}

		/// <summary>Takes in the pages the engine reported as updated.</summary>
		public void SubPageUpdate(List<int> pages, List<int> subpages)
		{
			for (int i = 0; i < pages.Count; i++)
			{
				int p = pages[i];
				if (p >= MinPage && p <= MaxPage)
					_Pages[p] = true;
				if (p == _Page && i < subpages.Count && subpages[i] >= 0 && subpages[i] < MaxSubPages)
					_SubPages[subpages[i]] = true;
			}
			if (_API != null)
				_API.GetPresentPageArray(_Pages);
		}

		void ReadSubPages()
		{
			System.Array.Clear(_SubPages, 0, _SubPages.Length);
			if (_API != null)
				_API.GetPresentSubPageArray(_Page, _SubPages);
		}
	}
}
