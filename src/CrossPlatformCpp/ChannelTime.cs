/*
 * Keeps a process-wide clock offset so callers get "now" as seen in the stream being watched
 * instead of wall-clock UTC. OnChangeChannel resets the offsets and turns on clip mode only for
 * local-file channels. OnTimeShiftUpdate and OnVodTimeShiftUpdate then refine the offset for live
 * or clip playback, and UtcNow applies whichever offset the current mode uses. All state is in
 * unsynchronised static fields, so the most recent call wins.
 */
using System;

using TALSALIA;
using BaseTypes;
using TALSALIA.Customization;


namespace CrossPlatformCpp
{
	public class ChannelTime
	{
		const int MAX_DAYS = 200;

		/// <summary>
		/// Clamps an offset to the range ±200 days, e.g. 250 days becomes 200 days and -300 days
		/// becomes -200 days, so a bogus start time cannot push the reported clock arbitrarily far.
		/// </summary>
		static TimeSpan SafeTimeSpan(TimeSpan ts)
		{
			if (ts < TimeSpan.FromDays(0 - MAX_DAYS)) { return TimeSpan.FromDays(0 - MAX_DAYS); }
			if (ts > TimeSpan.FromDays(MAX_DAYS)) { return TimeSpan.FromDays(MAX_DAYS); }
			return ts;
		}

		/// <summary>
		/// !!! DOT NOT USE DateTime.Now !!! Use this function instead DateTime.Now()
		/// </summary>
		/// <returns></returns>
		public static DateTime UtcNow()
		{
			// In clip mode the base is today's local midnight converted to UTC, and the clip
			// position is added to it. Otherwise the base is wall-clock UTC plus both deltas.
			DateTime dt = _bClipMode ? DateTime.Today.ToUniversalTime() : DateTime.UtcNow; // use this DateTime.UtcNow(); very important !!!
			try
			{
                if (_bClipMode)
                {
                    dt = dt + _ClipTime2;
                }
                else
                {
                    dt = dt + m_ChannelStartDeltaTime2;
                    dt = dt + m_TimeShiftDeltaTime2;
                }
			}
			catch (Exception exp) { UILog.Log("ChannelTime.UtcNow() error + " + exp.ToString()); }

			return dt;
		}

		public static TimeSpan GetDeltaTime()
		{
			return m_ChannelStartDeltaTime2 + m_TimeShiftDeltaTime2;
		}

		/// <summary>
		/// Call it before inet-request for Time
		/// </summary>
		/// <returns></returns>
		public static DateTime GetTimeForOtt()
		{
			// A zero channel delta means no start time is known, and DateTime.MinValue tells the
			// caller there is no time to send.
			if (m_ChannelStartDeltaTime2 == TimeSpan.Zero) { return DateTime.MinValue; }
			return DateTime.UtcNow + m_ChannelStartDeltaTime2;
		}

		/// <summary>
		/// A start time of MinValue gives a zero offset. Otherwise the offset is start minus now,
		/// clamped, so a start 2 hours ago gives -2h. Any earlier time-shift offset is cleared.
		/// </summary>
		public static void OnChangeChannel(DateTime utcStartTime, Channel ch)
		{
			// if start exactly from a time of archive !?
			m_ChannelStartDeltaTime2 = (utcStartTime == DateTime.MinValue) ? TimeSpan.Zero :  SafeTimeSpan(utcStartTime - DateTime.UtcNow);
			m_TimeShiftDeltaTime2 = TimeSpan.Zero;

            // A null channel counts as non-clip, and clip mode is chosen only for the LocalFiles
            // tuner type.
            if (ch == null || ch.m_TunerType != ETunerType.LocalFiles)
            {
                _bClipMode = false;
            }
            else
            {
                _bClipMode = true;
            }
		}

		/// <summary>
		/// Call it after update TimeShift
		/// </summary>
		/// <param name="utcViewTime"></param>
		/// <param name="utcEngineStart"></param>
		/// <param name="utcProviderStart"></param>
		public static void OnTimeShiftUpdate(DateTime utcViewTime, DateTime utcEngineStart, DateTime utcProviderStart)
		{
            // In clip mode the clip offset set by OnVodTimeShiftUpdate drives UtcNow, so live
            // time-shift updates are ignored.
            if (_bClipMode)
                return;

			TimeSpan delta = TimeSpan.Zero;
			if (utcViewTime != DateTime.MinValue)
			{
				delta = (utcViewTime - DateTime.UtcNow);
			}
			if (utcProviderStart != DateTime.MinValue)
			{
				// The offset is how far the viewed time lags now, plus the provider/engine start
				// difference. For example, viewing 10 min behind with the provider starting 5 s
				// after the engine gives -10m + 5s = -9m55s.
				delta += (utcProviderStart - utcEngineStart);
			}
			m_ChannelStartDeltaTime2 = SafeTimeSpan(delta);
		}

		public static void OnVodTimeShiftUpdate(TimeSpan startTime)
		{
			// Clip mode is forced on here even if the channel change did not select it.
			_ClipTime2 = SafeTimeSpan(startTime);
			_bClipMode = true;
		}

		public static TimeSpan FileDateTime2TimeSpan(DateTime utcTime)
		{
			if (utcTime == DateTime.MinValue) { return TimeSpan.Zero; }
			// Only the local time of day is kept and the date is dropped. This is the same kind of
			// offset that UtcNow adds to today's midnight in clip mode.
			return utcTime.ToLocalTime().TimeOfDay;
		}

		static TimeSpan m_ChannelStartDeltaTime2 = TimeSpan.Zero;
		static TimeSpan m_TimeShiftDeltaTime2 = TimeSpan.Zero;

        /// <summary>
        /// Chooses which offsets UtcNow applies, as set by OnChangeChannel or OnVodTimeShiftUpdate.
        /// </summary>
        static bool _bClipMode = false;
        static TimeSpan _ClipTime2 = TimeSpan.Zero;
	}
}
