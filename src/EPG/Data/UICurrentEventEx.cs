using System;
using BaseTypes;

namespace EPG.Data
{
	/// <summary>One guide event prepared for display (now / next / after next).</summary>
	public class UICurrentEventEx
	{
		public EpgEvent Event;
		public string Caption = "";
		public string Description = "";

		public bool IsTotalEmpty { get { return Event == null && string.IsNullOrEmpty(Caption) && string.IsNullOrEmpty(Description); } }

		/// <summary>Local start time of the event, as "HH:mm".</summary>
		public string TimeString { get { return Event == null ? "" : Tools.TimeFormat.ShortTimeStringUtc(Event.UtcTimeAsDT); } }

		public void Set(EpgEvent ev, LanguageID lng)
		{
			Event = ev;
			Caption = ev == null ? "" : ev.GetDefaultCaption(lng);
			Description = ev == null ? "" : ev.GetDefaultDescription(lng);
		}

		public TimeSpan GetDurationLeft()
		{
			if (Event == null) return TimeSpan.Zero;
			TimeSpan left = Event.UtcEndTimeAsDT - DateTime.UtcNow;
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}

		/// <summary>How much of the event has passed, 0..100.</summary>
		public double GetDurationPercent()
		{
			if (Event == null || Event.DurationSec <= 0) return 0;
			double p = (DateTime.UtcNow - Event.UtcTimeAsDT).TotalSeconds * 100.0 / Event.DurationSec;
			return Math.Max(0, Math.Min(100, p));
		}
	}
}
