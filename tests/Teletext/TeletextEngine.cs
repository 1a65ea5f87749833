namespace Tests.Teletext
{
	/// <summary>
	/// Test double of the native engine's teletext calls (IEnginePlatformApi.EnAPI_Teletext_*) over
	/// the pages the test lets it receive, answering in the forms the engine's wrapper
	/// (EngineTeletextApi) reads. The panel's timer asks from another thread, hence the lock.
	/// </summary>
	internal sealed class TeletextEngine : EngineWrapper.ProgEngine.EmptyDirectEngineAPI
	{
		readonly Dictionary<(int, int), string> _Pages = new Dictionary<(int, int), string>();
		readonly List<(int, int)> _Updates = new List<(int, int)>();
		public volatile bool Parser;
		public volatile int CodePage;

		/// <summary>A page of 25 rows of 40 cells.</summary>
		public static string Page(params string[] rows) => string.Concat(Enumerable.Range(0, 25).Select(r => (r < rows.Length ? rows[r] : "").PadRight(40)));

		public void Receive(int page, int subpage, string text)
		{
			lock (this)
			{
				_Pages[(page, subpage)] = text;
				_Updates.Add((page, subpage));
			}
		}

		public override bool EnAPI_Teletext_SetSettings(bool enableParser, int codepage) { Parser = enableParser; CodePage = codepage; return true; }
		public override string EnAPI_Teletext_GetPage(int page, int subpage) { lock (this) return _Pages.TryGetValue((page, subpage), out var s) ? s : ""; }
		public override string EnAPI_Teletext_GetPagesAccessMask() { lock (this) return string.Concat(Enumerable.Range(100, 800).Select(p => _Pages.Keys.Any(k => k.Item1 == p) ? '1' : '0')); }
		public override string EnAPI_Teletext_GetSubPagesAccessMask(int page) { lock (this) return string.Concat(Enumerable.Range(0, 16).Select(s => _Pages.ContainsKey((page, s)) ? '1' : '0')); }

		/// <summary>total, number of the last update, count, then the pages updated since numberofupdate (updates count from 1).</summary>
		public override string EnAPI_Teletext_GetState(long numberofupdate)
		{
			lock (this)
			{
				var since = _Updates.Skip((int)Math.Max(numberofupdate - 1, 0)).ToList();
				return string.Join(",", new[] { _Pages.Count, _Updates.Count, since.Count }.Concat(since.SelectMany(u => new[] { u.Item1, u.Item2 })));
			}
		}
	}
}
