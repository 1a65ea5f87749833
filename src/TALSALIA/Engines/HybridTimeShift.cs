using System;
using BaseEngine;
using BaseTypes;
using TALSALIA.Engines.Settings;

namespace TALSALIA.Engines
{
	/// <summary>
	/// The time-shift state of the current graph: the buffer bounds (engine buffer, provider
	/// archive or file), the view position and the pause state. A timer reads it from the engine
	/// each second and raises the change events.
	/// </summary>
	public class HybridTimeShift
	{
		public delegate void OnPauseStateHandler(bool pause);
		public delegate void OnLimitedDurationChangedHandler(bool limited);
		public delegate void AfterTimeShiftStateChangedHandler(int generation);

		public static HybridTimeShift _m = new HybridTimeShift();

		public static TimeSpan m_TimeshiftStep = TimeSpan.FromSeconds(30);
		public static TimeSpan m_TimeshiftLargeStep = TimeSpan.FromMinutes(5);
		public static TimeSpan m_MaxScaleDuration = TimeSpan.FromHours(3);

		public event OnPauseStateHandler PauseStateChanged;
		public event OnLimitedDurationChangedHandler OnLimitedDurationChanged;
		public event AfterTimeShiftStateChangedHandler AfterTimeShiftStateChanged;

		System.Threading.Timer _Timer;
		TimeShiftStatus _Status = new TimeShiftStatus();
		bool _bPaused;
		bool _bLimited;
		bool _bNetModule;
		TimeSpan _ContentDuration = TimeSpan.Zero;
		DateTime _UtcArchiveCorrection = DateTime.MinValue;

		public DateTime UtcBeginTime { get { lock (this) return _Status.m_UtcBeginTime; } }
		public DateTime UtcEndTime { get { lock (this) return _Status.m_UtcEndTime; } }
		public DateTime UtcViewTime { get { lock (this) return _Status.m_UtcViewTime; } }
		public float BufferUsedInPecent { get { lock (this) return _Status.m_BufferUsedPercent; } }

		/// <summary>
		/// The start of what the provider keeps (its archive), or of the engine buffer.
		/// </summary>
		public DateTime ProviderBufferStartOrBegin
		{
			get
			{
				lock (this)
					return _Status.m_UtcProviderStartTime != DateTime.MinValue && _Status.m_UtcProviderStartTime < _Status.m_UtcBeginTime
						? _Status.m_UtcProviderStartTime : _Status.m_UtcBeginTime;
			}
		}

		public bool IsFile2 => CurrentChannelStore.GetUriIfUriMode() != null || StatusType == EPlaybackType.PT_File;
		public bool IsFileOld => IsFile2;
		public bool IsFileTimeShiftMode => IsFile2 || CurrentChannelStore.IsVodPlaybackMode;
		EPlaybackType StatusType { get { lock (this) return _Status.m_Type; } }

		/// <summary>
		/// Time shift is on for this playback: the engine keeps a buffer, or the stream is a file or
		/// archive with a known length.
		/// </summary>
		public bool Enabled
		{
			get
			{
				if (!Main.IsAnyPlayback())
					return false;
				if (IsFile2 || _bNetModule || _ContentDuration > TimeSpan.Zero)
					return true;
				return StatusType != EPlaybackType.PT_ChannelWithoutTimeShift && EnginesSettings.TimeShift.IsTimeshiftEnabled;
			}
		}

		public bool IsPausePossible => Enabled && !Main.IsExternalPlayer;
		public bool IsLastPausedState => _bPaused;
		public bool IsLimitedDuration => _bLimited;
		public bool IsPressentTimeShiftButNotArchive
		{
			get
			{
				var ch = CurrentChannelStore.UI_GetCurrent_Channel();
				return Enabled && !IsFile2 && (ch == null || ch.ArchiveRecordTime == TimeSpan.Zero);
			}
		}

		public void Init()
		{
			lock (this)
			{
				if (_Timer == null)
					_Timer = new System.Threading.Timer(o => Refresh(), null, 1000, 1000);
			}
			CurrentChannelStore.CurrentChannelChanged += OnChannelChanged;
		}

		public void Done()
		{
			CurrentChannelStore.CurrentChannelChanged -= OnChannelChanged;
			lock (this)
			{
				if (_Timer != null)
					_Timer.Dispose();
				_Timer = null;
			}
		}

		void OnChannelChanged(SetChannelParams p)
		{
			lock (this)
			{
				_Status = new TimeShiftStatus();
				_bNetModule = false;
				_ContentDuration = TimeSpan.Zero;
				_UtcArchiveCorrection = DateTime.MinValue;
			}
			SetPaused(false);
			SetLimited(false);
			Refresh();
		}

		/// <summary>
		/// Stops using the buffer of the current playback (e.g. its file is changed on disk).
		/// </summary>
		public void Stop()
		{
			lock (this)
				_Status = new TimeShiftStatus();
			SetPaused(false);
			SetLimited(false);
			AfterTimeShiftStateChanged?.Invoke(0);
		}

		/// <summary>
		/// Reads the state of the current graph from its engine and raises what changed.
		/// </summary>
		public void Refresh()
		{
			var g = Main.GetCurrentGraph();
			if (g == null || !Main.IsAnyPlayback())
				return;
			var tss = new TimeShiftStatus();
			bool paused;
			try
			{
				g.XtvGraph_UpdateTimeShiftStatus(ref tss);
				paused = g.IsPaused();
			}
			catch (Exception ex)
			{
				Log.WriteLine("HybridTimeShift " + ex.Message);
				return;
			}
			int gen;
			lock (this)
			{
				if (tss.m_UtcEndTime == DateTime.MinValue && _ContentDuration > TimeSpan.Zero && tss.m_UtcBeginTime != DateTime.MinValue)
					tss.m_UtcEndTime = tss.m_UtcBeginTime + _ContentDuration;
				if (_UtcArchiveCorrection != DateTime.MinValue && (tss.m_UtcBeginTime == DateTime.MinValue || _UtcArchiveCorrection < tss.m_UtcBeginTime))
					tss.m_UtcProviderStartTime = _UtcArchiveCorrection;
				_Status = tss;
				gen = tss.m_Generation;
			}
			SetPaused(paused);
			SetLimited(_ContentDuration > TimeSpan.Zero || tss.m_Type == EPlaybackType.PT_File);
			AfterTimeShiftStateChanged?.Invoke(gen);
		}

		void SetPaused(bool p)
		{
			if (_bPaused == p)
				return;
			_bPaused = p;
			PauseStateChanged?.Invoke(p);
		}

		void SetLimited(bool l)
		{
			if (_bLimited == l)
				return;
			_bLimited = l;
			OnLimitedDurationChanged?.Invoke(l);
		}

		/// <summary>
		/// Moves the view position to utcTime; the engine answers with the new generation.
		/// </summary>
		public bool NavChangePosition(DateTime utcTime, int generation)
		{
			var g = Main.GetCurrentGraph();
			if (g == null)
				return false;
			DateTime begin, view;
			lock (this)
			{
				begin = _Status.m_UtcBeginTime;
				view = _Status.m_UtcViewTime;
			}
			bool ok = begin != DateTime.MinValue
				? g.NavChangePosition(utcTime - begin, false, generation)
				: g.NavChangePosition(utcTime - (view == DateTime.MinValue ? DateTime.UtcNow : view), true, generation);
			if (ok)
				Refresh();
			return ok;
		}

		/// <summary>
		/// The stream told its length and whether the network module keeps the time shift.
		/// </summary>
		public void OnChannelInformationFromStream(ChannelID id, bool timeShiftOverNetModule, TimeSpan contentDuration)
		{
			lock (this)
			{
				_bNetModule = timeShiftOverNetModule;
				_ContentDuration = contentDuration;
			}
			SetLimited(contentDuration > TimeSpan.Zero);
		}

		/// <summary>
		/// A provider found the real start of the archive programme that plays.
		/// </summary>
		public void CorrectArchiveTime(DateTime utcStart)
		{
			lock (this)
				_UtcArchiveCorrection = utcStart;
		}

		/// <summary>
		/// The archive a channel's provider keeps: from now less its archive length up to now.
		/// </summary>
		public static bool GetArchiveBounds(Channel ch, ref DateTime utcBegin, ref DateTime utcEnd)
		{
			if (ch == null || ch.ArchiveRecordTime <= TimeSpan.Zero)
				return false;
			utcEnd = DateTime.UtcNow;
			utcBegin = utcEnd - ch.ArchiveRecordTime;
			return true;
		}
	}
}
