using System;
using UIC.AppWindows;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The clock of the OSD: the time of day, or for a moment what the OSD reports instead (the
	/// position in a file or in the timeshift, a volume percentage, the network speed).
	/// </summary>
	public class ClockView : FocusableCaptionLabel
	{
		static readonly TimeSpan SHOW_TIME = TimeSpan.FromSeconds(2);
		readonly AppWindow _Wnd;
		string _Temp;
		DateTime _TempUntilUtc = DateTime.MinValue;
		bool _bSubscribed;

		public ClockView(AppWindow wnd)
		{
			_Wnd = wnd;
			MaxLines = 1;
			Subscribe(true);
			OnTimer();
		}

		void Subscribe(bool on)
		{
			var osd = _Wnd.OSD;
			if (osd == null || on == _bSubscribed)
				return;
			_bSubscribed = on;
			if (on)
			{
				osd.ClockViewSetCustomTime2 += OnCustomTime;
				osd.ClockViewSetPercent += OnPercent;
				osd.ClockViewSetTrafficValue += OnTraffic;
			}
			else
			{
				osd.ClockViewSetCustomTime2 -= OnCustomTime;
				osd.ClockViewSetPercent -= OnPercent;
				osd.ClockViewSetTrafficValue -= OnTraffic;
			}
		}

		void ShowTemp(string s)
		{
			_Temp = s;
			_TempUntilUtc = s == null ? DateTime.MinValue : DateTime.UtcNow + SHOW_TIME;
			TALSALIA.PlatformDepended.Sync.UIRunAsync(OnTimer);
		}

		void OnCustomTime(DateTime utcTime, bool isFileTime)
		{
			ShowTemp(utcTime == DateTime.MinValue ? null : isFileTime ? utcTime.ToString("HH:mm:ss") : Tools.TimeFormat.ShortTimeStringUtc(utcTime));
		}

		/// <summary>A negative value ends the percentage display.</summary>
		void OnPercent(int v)
		{
			ShowTemp(v < 0 ? null : v.ToString() + "%");
		}

		void OnTraffic(long v)
		{
			ShowTemp(Tools.MyStrings.MyInt64SizeToStringSpeed(v));
		}

		public void OnTimer()
		{
			string s = _Temp != null && DateTime.UtcNow < _TempUntilUtc ? _Temp : Tools.TimeFormat.ShortTimeStringUtc(DateTime.UtcNow);
			if (Text != s)
				Text = s;
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			Subscribe(Parent != null);
		}
	}
}
