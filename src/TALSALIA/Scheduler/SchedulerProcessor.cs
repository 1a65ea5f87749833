/*
 * Keeps a list of timed jobs (records, reminders and commands) in memory and runs each one when
 * its start time comes round. A host calls Start, which loads scheduler.dat, and then calls
 * OnTimer now and then. Each tick passes the span since the previous tick to each item's
 * TryExecute. A record moves through several stages over later ticks: engine, then channel, then
 * recording. The list is written back to disk whenever an item changes. All list access goes
 * through one lock, and OnUpdateSchedulerList is raised outside it after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BaseEngine;
using BaseTypes;
using NoPCL;
using Tools;

namespace TALSALIA.Scheduler
{
	///////////////////////////////////////////////
	// Scheduler item
	public class SchedulerItem
	{
		/// <summary>
		/// Wraps m__FileName; every read and write of the file name in this class goes through this
		/// property.
		/// </summary>
		public string m_FileName
		{
			get => m__FileName;
			set { m__FileName = value; }
		}
		/// <summary>
		/// Text used to tag log lines, such as "#3 -news.ts" for item 3.
		/// </summary>
		public string TextLogID => $"#{m_ID} -{m_FileName}";
		/// <summary>
		/// Gives an empty string for ID 0, which is what an item has before AddItem numbers it.
		/// </summary>
		public string GetIDAsString()
		{
			if (m_ID != 0) return $"#{m_ID}";
			return String.Empty;
		}
		/// <summary>
		/// An item counts as loaded only once it has a start time; Load drops blocks where no
		/// StartTime was read.
		/// </summary>
		internal bool IsLoaded => m_UtcStartTime != DateTime.MinValue;


		public EType m_Type;
		public int m_ID = 0;
		public EStage m_Stage = EStage.NotYetStarted;
		public DateTime m_UtcStartTime = DateTime.MinValue;
		public TimeSpan m_Duration = TimeSpan.Zero;
		public String m_Name = "";
		public String m__FileName;
		public ESchedulerCommand m_FinishCommand = ESchedulerCommand.None;
		public bool m_bMute = false;
		public ESchedulerSetChannelMode m_SetChannelType = ESchedulerSetChannelMode.Normal;
		public ChannelID m_ChannelID = new ChannelID();
		public int m_TunersCount = 0;

		public string m_MsSchedulerID;

		public EPeriod m_Period = EPeriod.Once;
		public List<int> m_PeriodDays = null;
		public DateTime m_UtcEndPeriodDateTime = DateTime.MinValue;

		public EErrors m_LastExecuteResult = EErrors.None;
		public DateTime m_UtcLastExecute = DateTime.MinValue;
		public DateTime m_UtcNextExecute = DateTime.MinValue;

		public bool m_bDisabled = false;

		/// <summary>
		/// Set by the set-channel step; the start-record step refuses to run while it is still
		/// invalid.
		/// </summary>
		public GraphID m_GraphID = GraphID.Invalid(); // for set channel result
		/// <summary>
		/// The tick time at which the current run began; the waits between stages are measured from
		/// it. It is not saved, and Clone resets it.
		/// </summary>
		DateTime m_StartTime = DateTime.MinValue;
		/// <summary>
		/// Handle returned by the start-record call; it is kept only while the program runs.
		/// </summary>
		public RecordProcessID m_RecordCursorID2;

		///////////////
		public SchedulerItem() // to clone
		{
		}
		////////////////////////////////////////////////////
		// one time Record
		public SchedulerItem(EType t, DateTime utcStart)
		{
			m_Type = t;
			m_UtcStartTime = utcStart;
		}
		/////////////////////////////////////////////////////
		// one time Record
		public SchedulerItem(DateTime start, TimeSpan duration, ChannelID channel, string caption, String file_name)
		{
			m_Type = EType.Record;
			m_Stage = EStage.NotYetStarted;
			m_UtcStartTime = start;
			m_Duration = duration;
			m_ChannelID = channel;
			m_TunersCount = 0;
			m_FinishCommand = ESchedulerCommand.None;
			m_FileName = file_name;
			m_Name = caption;
			m_MsSchedulerID = null;
			m_SetChannelType = ESchedulerSetChannelMode.Normal;

			m_Period = EPeriod.Once;
			m_UtcEndPeriodDateTime = DateTime.MinValue;
			m_PeriodDays = null;
		}
		/////////////////////////////////////////////////////
		public SchedulerItem Clone()
		{
			// Copies the stored settings and run history, but resets the run-time handles, so the
			// copy starts with no graph, cursor or start tick.
			var res = new SchedulerItem();

			res.m_Type = m_Type;
			res.m_ID = m_ID;
			res.m_Stage = m_Stage;
			res.m_UtcStartTime = m_UtcStartTime;
			res.m_Duration = m_Duration;
			res.m_Name = m_Name;
			res.m_FileName = m_FileName;

			res.m_FinishCommand = m_FinishCommand;
			res.m_bMute = m_bMute;
			res.m_SetChannelType = m_SetChannelType;
			res.m_ChannelID = m_ChannelID;
			res.m_TunersCount = m_TunersCount;

			res.m_MsSchedulerID = m_MsSchedulerID;

			res.m_Period = m_Period;
			// The day list is copied into a new list, so editing the clone's days leaves the
			// source unchanged.
			if (m_PeriodDays == null) res.m_PeriodDays = null;
			else
			{
				res.m_PeriodDays = new List<int>();
				res.m_PeriodDays.AddRange(m_PeriodDays);
			}
			res.m_UtcEndPeriodDateTime = m_UtcEndPeriodDateTime;

			res.m_UtcLastExecute = m_UtcLastExecute;
			res.m_LastExecuteResult = m_LastExecuteResult;

			res.m_UtcNextExecute = m_UtcNextExecute;

			res.m_bDisabled = m_bDisabled;

			// Internal
			res.m_GraphID = GraphID.Invalid();
			res.m_RecordCursorID2 = null;
			res.m_StartTime = DateTime.MinValue;

			return res;
		}

		/// <summary>
		/// Copies only the editable settings; ID, stage, last-run data and MS scheduler ID are
		/// kept. The period-day list is taken by reference, not copied.
		/// </summary>
		public void Assing(SchedulerItem sr)//not ID and stage
		{
			m_UtcStartTime = sr.m_UtcStartTime;
			m_Duration = sr.m_Duration;
			m_ChannelID = sr.m_ChannelID;
			m_TunersCount = sr.m_TunersCount;
			m_FinishCommand = sr.m_FinishCommand;
			m_FileName = sr.m_FileName;
			m_Name = sr.m_Name;
			m_SetChannelType = sr.m_SetChannelType;

			m_Period = sr.m_Period;
			m_UtcEndPeriodDateTime = sr.m_UtcEndPeriodDateTime;
			m_PeriodDays = sr.m_PeriodDays;

			m_bDisabled = sr.m_bDisabled;
		}

		/// <summary>
		/// Moves the item at most one stage per call. It returns false when the item is not due yet
		/// or has to wait, and true when it acted or has nothing more to do. changedForUI is set
		/// when a reminder, command or recording has been carried out. Without force_mode, a fresh
		/// item must pass CheckTime for the window from end_window_time to utc_current_time.
		/// </summary>
		internal bool TryExecute(bool is_service_mode, ICommandPerformance pCP, DateTime utc_current_time, DateTime end_window_time, bool force_mode, out bool changedForUI)
		{
			changedForUI = false;
			//////////////////
			if (m_Stage == EStage.AfterError) return true;
			// Covers Recording and every EStage value ordered after it.
			if (m_Stage >= EStage.Recording) return true;

			if (m_bDisabled) return false;

			// For repeating items CheckTime replaces this with today's start time, which is passed
			// on to set channel.
			DateTime utc_today_time = utc_current_time; // for repite items
			if (m_Stage == EStage.NotYetStarted && force_mode == false)
			{
				// Not can do ?
				if (!CheckTime(is_service_mode, utc_current_time, end_window_time, out utc_today_time))
					return false;

				// An item run less than two minutes ago is not started again, so two close ticks
				// cannot both fire it.
				if (m_UtcLastExecute != DateTime.MinValue && utc_current_time - m_UtcLastExecute <= SchedulerProcessor.EXECUTE_WINDOW_TIME_DOUBLE)
				{
						SchedulerProcessor.g_Log.WriteLine("Skip by Exucute windows " + TextLogID);
						return false;
				}

				// Set only on the first, time-checked step; the later stages wait relative to it.
				m_StartTime = utc_current_time; // Real start time including "pre-windows"
			}

			///////////
			if (m_Type == EType.Reminder)
			{
				if (utc_current_time - m_UtcLastExecute <= SchedulerProcessor.EXECUTE_WINDOW_TIME_DOUBLE)
					return false;

				var param = new SReminderParams();
				param.m_ChannelID = m_ChannelID;
				param.m_Duration = m_Duration;
				param.m_UtcStartTime = m_UtcStartTime;
				param.m_Text = m_Name;

				// The result of the reminder call is overwritten with None two lines later, so the
				// result that stays is None.
				m_LastExecuteResult = pCP.ICommandPerformance_Reminder(m_ID, param) ? EErrors.OK : EErrors.Error;
				m_UtcLastExecute = utc_current_time;

				m_LastExecuteResult = EErrors.None;
				SchedulerProcessor.g_Log.WriteLine("TryExecute::Reminder " + param.m_Text);

				SetComplitedFlag(utc_current_time);
				changedForUI = true;
				return true;
			}
			///////////
			if (m_Type == EType.Command)
			{
				if (utc_current_time - m_UtcLastExecute <= SchedulerProcessor.EXECUTE_WINDOW_TIME_DOUBLE)
					return false;

				m_UtcLastExecute = utc_current_time;

				m_LastExecuteResult = EErrors.None;
				// For a command, the finish-command value is what gets executed, with the file
				// name as its argument.
				m_LastExecuteResult = pCP.ICommandPerformance_DoCommand(0, m_FinishCommand, m_FileName) ? EErrors.OK : EErrors.Error;
				SchedulerProcessor.g_Log.WriteLine($"TryExecute::Command {m_FinishCommand} [{m_FileName}] - {m_LastExecuteResult}");

				SetComplitedFlag(utc_current_time);
				changedForUI = true;
				return true;
			}

			// Waits counted from m_StartTime: 15 s before recording after the channel step, and in
			// service mode 45 s before the channel step. For example, a UI-mode record whose
			// channel was set at 10:00:00 starts recording on the first tick at or after 10:00:15.
			TimeSpan diff_time = utc_current_time - m_StartTime;
			TimeSpan min_wait_time = TimeSpan.Zero;
			if (m_Stage == EStage.ChannelChanged || m_Stage == EStage.EngineStarted)
				min_wait_time += SchedulerProcessor.TIME_FOR_SET_CHANNEL;
			if ((m_Stage == EStage.EngineStarted) && is_service_mode)
				min_wait_time += SchedulerProcessor.TIME_FOR_START_ENGINE;

			if (diff_time < min_wait_time)
				return false;

			// In UI mode the engine is treated as already running, so the first due tick goes
			// straight to the set-channel step.
			if (m_Stage == EStage.NotYetStarted && !is_service_mode)
				m_Stage = EStage.EngineStarted;

			//////////////////////////////
			switch (m_Stage)
			{
			// Service mode only: asks for the engine to be started and hands back the result of
			// that call.
			case EStage.NotYetStarted:
				if (utc_current_time - m_UtcLastExecute <= SchedulerProcessor.EXECUTE_WINDOW_TIME_DOUBLE)
					return false; // post pone set channel

				m_UtcLastExecute = utc_current_time;
				m_Stage = EStage.EngineStarted;
				if (m_Type != EType.Reminder) // no need
				{
					SchedulerProcessor.g_Log.WriteLine("TryExecute::Try start engine if need "+ TextLogID);
					return pCP.ICommandPerformance_EngineControl(true);
				}
				return true;

			// In UI mode the two-minute guard holds back the channel step while a run from less
			// than two minutes ago is still recorded in m_UtcLastExecute.
			case EStage.EngineStarted:
				if (!is_service_mode)  // Ui
				{
					if (utc_current_time - m_UtcLastExecute < SchedulerProcessor.EXECUTE_WINDOW_TIME_DOUBLE)
						return false; // post pone set channel

					m_UtcLastExecute = utc_current_time;
					m_LastExecuteResult = EErrors.None;
				}

				m_Stage = EStage.ChannelChanged;

				// Start setchanel
				var paramSetChannel = new SSetChannelParams();
				paramSetChannel.m_Mode = m_SetChannelType;

				// A BackgroundRecord item is sent to set channel as Background2.
				if (paramSetChannel.m_Mode == ESchedulerSetChannelMode.BackgroundRecord)
					paramSetChannel.m_Mode = ESchedulerSetChannelMode.Background2;

				paramSetChannel.m_ChannelID = m_ChannelID;

				SchedulerProcessor.g_Log.WriteLine($"TryExecute::SetChannel {TextLogID} ID={m_ChannelID.GetAsString()}");

				bool errored;
				m_GraphID = pCP.ICommandPerformance_SetChannel(this, utc_today_time, paramSetChannel, out errored);
				if (errored)
				{
					SchedulerProcessor.g_Log.WriteLine("TryExecute::SetChannel ERROR!!");
					m_LastExecuteResult = EErrors.SetChannelError;
					// The completion time is pushed past the whole planned clip. A repeating item
					// that ends before that point becomes AfterError, and otherwise it goes back
					// to waiting for its next day.
					SetComplitedFlag(DateTime.UtcNow + m_Duration + SchedulerProcessor.TIME_FOR_START_RECORD + SchedulerProcessor.TIME_FOR_SET_CHANNEL);

					if (m_Stage == EStage.Completed)
						m_Stage = EStage.AfterError;
				}
				else
					SchedulerProcessor.g_Log.WriteLine("TryExecute::SetChannel OK. graphID=" + m_GraphID.UnsafeID);

				return true;

			// The recording is started and the item is then treated as finished for this run,
			// whether or not the start succeeded.
			case EStage.ChannelChanged:
				m_Stage = EStage.Recording;

				// Start record
				SchedulerProcessor.g_Log.WriteLine($"TryExecute::StartRecord {TextLogID} SID= {m_ChannelID.m_SID} from {utc_today_time.ToLongTimeString()} duration {m_Duration.ToString()}");

				var paramStartRecord = new SRecordStartParams();
				paramStartRecord.m_FileName = m_FileName;
				// The clip is given 5 s more than the item's duration.
				paramStartRecord.m_ClipDurationOr0 = m_Duration + SchedulerProcessor.TIME_FOR_START_RECORD;
				paramStartRecord.m_FinishAction = m_FinishCommand;
				paramStartRecord.m_GraphID = m_GraphID;

				if (!m_GraphID.IsInvalid)
				{
					RecordProcessID recCursorID = pCP.ICommandPerformance_StartRecord(this, m_ChannelID, paramStartRecord);
					if (recCursorID == null)
					{
						SchedulerProcessor.g_Log.WriteLine("TryExecute::StartRecord ERROR!!");
						m_LastExecuteResult = EErrors.StartRecordError;
					}
					else
					{
						m_RecordCursorID2 = recCursorID;
						m_LastExecuteResult = EErrors.OK;
					}
				}
				else
				{
					SchedulerProcessor.g_Log.WriteLine("TryExecute::StartRecord ERROR!! Graph=0");
					m_LastExecuteResult = EErrors.StartRecordError;
				}

				// A repeating item whose end date falls before the clip ends is completed; any
				// other repeating item returns to NotYetStarted.
				SetComplitedFlag(DateTime.UtcNow + paramStartRecord.m_ClipDurationOr0);

				changedForUI = true;
				return true;
			}

			return true;
		}

		/// <summary>
		/// Once items always end as Completed. Repeating items end that way only when they have an
		/// end date at or before the given time, and otherwise return to NotYetStarted.
		/// </summary>
		void SetComplitedFlag(DateTime utc_current_time)
		{
			if (m_Period == EPeriod.Once)
			{
				m_Stage = EStage.Completed;
				return;
			}
			if (m_UtcEndPeriodDateTime != DateTime.MinValue &&
				 m_UtcEndPeriodDateTime <= utc_current_time)
			{
				m_Stage = EStage.Completed;
				return;
			}
			// To next start
			m_Stage = EStage.NotYetStarted;
		}

		/// <summary>
		/// Decides whether the start falls in the window after end_window_time and up to
		/// utc_current_time, with both ends moved forward by the lead time of the item type.
		/// Example: a UI-mode record has a 20 s lead, so ticks at 10:00:00 and 10:00:10 test the
		/// window from 10:00:20 to 10:00:30, and a 10:00:25 start is due.
		/// </summary>
		bool CheckTime(bool is_service_mode, DateTime utc_current_time, DateTime end_window_time, out DateTime utc_today_start_time)
		{ // Prepare
			DateTime stim = m_UtcStartTime;
			utc_today_start_time = stim;

			TimeSpan preDuration = TimeSpan.Zero;
			switch (m_Type)
			{
			case EType.Command: preDuration = TimeSpan.FromSeconds(00); break;
			case EType.Record: preDuration = is_service_mode ? (SchedulerProcessor.TIME_FOR_START_ENGINE + SchedulerProcessor.TIME_FOR_SET_CHANNEL + SchedulerProcessor.TIME_FOR_START_RECORD) : SchedulerProcessor.TIME_FOR_SET_CHANNEL + SchedulerProcessor.TIME_FOR_START_RECORD; break;
			case EType.Reminder: preDuration = SchedulerProcessor.TIME_FOR_BEFORE_FOR_REMINDER; break;
			}

			// Shifting the window forward makes the item fire early enough for engine, channel and
			// record start-up.
			utc_current_time += preDuration;
			end_window_time += preDuration;

			bool res = (stim <= utc_current_time && stim > end_window_time);
			// Repeating items keep only their local time of day. That time is put on today's local
			// date, and the item counts only if today is one of its days.
			if (m_Period != EPeriod.Once)
			{
				res = false;
				var end_time = utc_current_time.ToLocalTime();
				var end_time2 = end_window_time.ToLocalTime();
				var st_time = stim.ToLocalTime();
				if (IsGoodDayLocal(end_time))
				{ // change date, not time :(
					// Example: an item first set for Monday 21:00 local is checked on Thursday
					// against Thursday 21:00.
					st_time = utc_current_time.ToLocalTime().Date + st_time.ToLocalTime().TimeOfDay;
					utc_today_start_time = st_time.ToUniversalTime();
					res = (st_time <= end_time && st_time > end_time2);
				}
			}
			return res;
		}

		/// <summary>
		/// EveryDay matches any day. EveryWeek matches only days listed in m_PeriodDays, using
		/// DayOfWeek numbers where Sunday is 0. Other periods, or a null list, match nothing.
		/// </summary>
		bool IsGoodDayLocal(DateTime day)
		{
			if (m_Period == EPeriod.EveryDay) return true;
			if (m_Period == EPeriod.EveryWeek && m_PeriodDays != null)
			{
				int d = (int)day.DayOfWeek;
				foreach (var item in m_PeriodDays) if (item == d) return true;
			}
			return false;
		}
		///////////////
		internal void GetIntervals(List<STimeInterval> result_list, DateTime start_time, DateTime end_time)
		{ // end_time - time period for job data (sutch as records) 
			// Adds the item's busy spans inside the given range to result_list; commands add
			// nothing. The range is cut at the item's first start and, for a once item, at start
			// plus duration; a repeating item is cut at its end date if it has one. Example: a
			// once item at 10:00 lasting 1 h, asked for 09:00 to 12:00, gives one span from 10:00
			// to 11:00.
			if (m_Type != EType.Record && m_Type != EType.Reminder) return;
			if (start_time < m_UtcStartTime) start_time = m_UtcStartTime;

			if (m_Period == EPeriod.Once)
			{
				if (m_UtcStartTime + m_Duration < end_time) end_time = m_UtcStartTime + m_Duration;
			}
			else
			{
				if (m_UtcEndPeriodDateTime != DateTime.MinValue && m_UtcEndPeriodDateTime < end_time) end_time = m_UtcEndPeriodDateTime;
			}
			if (end_time <= start_time) return;

			if (m_Period == EPeriod.Once)
			{
				var item = new STimeInterval();
				item.m_ChannelID = m_ChannelID;
				item.m_UtcStart = start_time;
				item.m_UtcEnd = end_time;
				item.m_Type = m_Type;
				item.m_ItemID = m_ID;
				result_list.Add(item);
				return;
			}

			// Period intervals (later)
			var start_time_local = start_time.ToLocalTime();
			// Repeating spans are worked out in local time, one step per day, then converted back
			// to UTC.
			var end_time_local = end_time.ToLocalTime();
			var start_time_2 = m_UtcStartTime.ToLocalTime();

			// List of days for interval
			for (var date = start_time_local; date < end_time_local; date += TimeSpan.FromDays(1.0))
			{
				if (IsGoodDayLocal(date))
				{
					// The clip sits at the item's local time of day on that date, and is trimmed
					// to the requested range.
					var clip_start_time = date.Date + start_time_2.TimeOfDay;
					var clip_end_time = clip_start_time + m_Duration;
					if (clip_end_time > end_time_local) clip_end_time = end_time_local;
					if (clip_start_time < start_time_local) clip_start_time = start_time_local;
					if (clip_start_time < clip_end_time)
					{
						var item = new STimeInterval();
						item.m_ChannelID = m_ChannelID;
						item.m_Type = m_Type;
						item.m_ItemID = m_ID;
						item.m_UtcStart = clip_start_time.ToUniversalTime();
						item.m_UtcEnd = clip_end_time.ToUniversalTime();
						result_list.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Checks whether this record's spans over the next ten days from its start overlap any of
		/// the given spans. Spans that only touch do not overlap: 10:00 to 11:00 and 11:00 to 12:00
		/// give false.
		/// </summary>
		internal bool IsRecordIntersection(List<STimeInterval> interval_list)
		{
			if (m_Type != EType.Record) return false;

			// Calculate intervals for all schedulers
			DateTime start_time = m_UtcStartTime;
			// Ten days bounds how many repeating days are compared.
			DateTime end_time = m_UtcStartTime + TimeSpan.FromDays(10);

			var rec_intervals = new List<STimeInterval>();
			GetIntervals(rec_intervals, start_time, end_time);

			for (int i = 0; i < rec_intervals.Count; i++)
				for (int j = 0; j < interval_list.Count; j++)
				{// Merge
					if (rec_intervals[i].m_UtcStart < interval_list[j].m_UtcEnd &&
						rec_intervals[i].m_UtcEnd > interval_list[j].m_UtcStart &&
						rec_intervals[i].m_Type == EType.Record)
						return true;
				}
			return false;
		}
	}

	/////////////////
	internal class SchedulerItemList: List<SchedulerItem>
	{
		/// <summary>
		/// The file lives in the data folder set by SchedulerProcessor.Start, so the list must not
		/// be loaded or saved before that.
		/// </summary>
		public PclFile FileName => SchedulerProcessor._DataPath.OpenFileInfo("scheduler.dat");
		/// <summary>
		/// Reads blocks, each opened by a type line ("command", "reminder" or "record", in any
		/// case), followed by key=value lines and closed by a blank line. A type line starts a
		/// fresh item, and an item is added only when a blank line or the end of the file follows
		/// it. Any exception is logged, and the items read so far are kept.
		/// </summary>
		public void Load()
		{
			PclFile fn = FileName;
			Clear();
			try
			{
				if (fn.IsExists())
				{
					string[] lines = fn.ReadAllLines(System.Text.Encoding.Unicode);
					var item = new SchedulerItem();
					foreach (string rline in lines)
					{
						string ln = CfgString.ToLower(rline.Trim());
						if (ln == "command" || ln == "reminder" || ln == "record")
						{ 
							item = new SchedulerItem();
							switch (ln)
							{
							case "command": item.m_Type = EType.Command; break;
							case "reminder": item.m_Type = EType.Reminder; break;
							case "record": item.m_Type = EType.Record; break;
							}
							continue;
						}
						// A blank line also hands over an item with no type line; it is kept only
						// if it has a start time.
						if (ln == "")
						{
							LoadAddItem(item);
							item = new SchedulerItem();
							continue;
						}
						// Lines without '=' after at least one character are ignored; values keep
						// their spaces and case.
						int ind = rline.IndexOf('=');
						if (ind > 0) ParseLineValue(item, rline.Substring(0, ind), rline.Substring(ind + 1));
					}
					LoadAddItem(item);
				}
			}
			catch (Exception ex)
			{
				SchedulerProcessor.g_Log.WriteLine("List load Error " + ex.ToString());
			}
			SchedulerProcessor.g_Log.WriteLine($"Loaded {Count} items");
		}
		/// <summary>
		/// Items caught mid-run when the list was saved are not resumed: once items are dropped and
		/// repeating items are marked Completed.
		/// </summary>
		void LoadAddItem(SchedulerItem item)
		{
			if (!item.IsLoaded) return;
			// Only record process realy need save...
			if (item.m_Stage == EStage.Recording || item.m_Stage == EStage.ChannelChanged || item.m_Stage == EStage.EngineStarted)
			{
				if (item.m_Period == EPeriod.Once)
				{
					//does not add calc in constructor...? service started until end...
					SchedulerProcessor.g_Log.WriteLine("Remove on load on load " + item.TextLogID);
					return;
				}
				item.m_Stage = EStage.Completed;
				SchedulerProcessor.g_Log.WriteLine("Set complited on load " + item.TextLogID);
			}
			Add(item);
		}

		void ParseLineValue(SchedulerItem item, string n, string v)
		{
			string f = CfgString.ToLower(n);
			switch (f)
			{
			case "id": item.m_ID = v.SafeToInt(); break;
			case "stage": item.m_Stage = (EStage)v.SafeToInt(); break;
			case "starttime": item.m_UtcStartTime = ReadDateTime(v); break;
			case "endperioddatetime": item.m_UtcEndPeriodDateTime = ReadDateTime(v); break;
			case "period": item.m_Period = (EPeriod)v.SafeToInt(); break;
			case "perioddays":
				if (!String.IsNullOrEmpty(v))
				{
					item.m_PeriodDays = new List<int>();
					// Each letter encodes a day number as its offset from 'a', so "bd" gives days
					// 1 and 3.
					foreach (char ch in v) item.m_PeriodDays.Add(ch - 'a');
				}
				break;
			// Works only when StartTime was read earlier in the same block.
			case "finishtime": item.m_Duration = ReadDateTime(v) - item.m_UtcStartTime; break; // for old
			// Durations are stored as an int count of milliseconds, so up to about 24.8 days fits.
			case "duration": item.m_Duration = TimeSpan.FromMilliseconds(v.SafeToInt()); break;
			case "msscheduler": item.m_MsSchedulerID = v; break;
			case "channelid": item.m_ChannelID.PutFromString(v); break;
			case "tunercount":  item.m_TunersCount = v.SafeToInt(); break;
			// Each such line adds one to the tuner count.
			case "diseqitem": item.m_TunersCount++; break; // for ext
			case "name": item.m_Name = v; break;
			case "filename": item.m_FileName = v; break;
			case "finishcommand": item.m_FinishCommand = (ESchedulerCommand)v.SafeToInt(); break;
			case "setchanneltype": item.m_SetChannelType = (ESchedulerSetChannelMode)v.SafeToInt(); break;
			case "lastexecuteresult": item.m_LastExecuteResult = (EErrors)v.SafeToInt(); break;
			case "lastexecutetime": item.m_UtcLastExecute = ReadDateTime(v); break;
			case "disabled": item.m_bDisabled = (v == "1"); break;
			}
		}
		/// <summary>
		/// Times are milliseconds on the Windows file-time scale. "0" or an empty value means no
		/// time, and text that does not parse gives the scale's zero point.
		/// </summary>
		DateTime ReadDateTime(string v)
		{
			if (String.IsNullOrEmpty(v) || v == "0") return DateTime.MinValue;
			Int64 t;
			Int64.TryParse(v, out t);

			return DateTime.FromFileTimeUtc(t * 10000);
		}

		/// <summary>
		/// Writes every item as a block in the format Load reads, ending with a blank line, in
		/// Unicode. Errors are logged, and the file is then left as it was. Only records save their
		/// stage and tuner count, so reminders and commands reload as NotYetStarted. Commands also
		/// save no duration or channel.
		/// </summary>
		public void Save()
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				foreach (SchedulerItem scr in this)
				{
					// The type line comes first, so that Load starts a new item there.
					if (scr.m_Type == EType.Command) sb.AppendLine("command");
					else if (scr.m_Type == EType.Reminder)
					{
						sb.AppendLine("reminder");

						sb.Append("ChannelID="); sb.AppendLine(scr.m_ChannelID.GetAsString());
						sb.Append("Duration="); sb.AppendLine(((int)scr.m_Duration.TotalMilliseconds).ToString());
						sb.Append("Name="); sb.AppendLine(scr.m_Name);
					}
					else if (scr.m_Type == EType.Record)
					{
						sb.AppendLine("Record");

						sb.Append("Stage="); sb.AppendLine((((int)scr.m_Stage)).ToString());
						sb.Append("Duration="); sb.AppendLine(((int)scr.m_Duration.TotalMilliseconds).ToString());
						sb.Append("ChannelID="); sb.AppendLine(scr.m_ChannelID.GetAsString());
						sb.Append("TunerCount="); sb.AppendLine(scr.m_TunersCount.ToString());

						sb.Append("Name="); sb.AppendLine(scr.m_Name);
					}

					// Fields shared by every type follow the type-specific ones.
					sb.Append("ID="); sb.AppendLine(scr.m_ID.ToString());
					sb.Append("StartTime="); sb.AppendLine(WriteDateTime(scr.m_UtcStartTime));

					sb.Append("EndPeriodDateTime="); sb.AppendLine(WriteDateTime(scr.m_UtcEndPeriodDateTime));
					sb.Append("Period="); sb.AppendLine(((int)scr.m_Period).ToString());
					// Omitted when the item has no day list, so it reloads as null.
					if (scr.m_PeriodDays != null)
					{
						sb.Append("PeriodDays=");
						foreach (int period in scr.m_PeriodDays)
							sb.Append((char)('a' + period));
						sb.AppendLine("");
					}

					if (scr.m_MsSchedulerID != null)
					{
						sb.Append("MsScheduler="); sb.AppendLine(scr.m_MsSchedulerID);
					}
					// Written for every type, because a command keeps its argument here.
					sb.Append("FileName="); sb.AppendLine(scr.m_FileName);
					sb.Append("FinishCommand="); sb.AppendLine(((int)scr.m_FinishCommand).ToString());
					sb.Append("SetChannelType="); sb.AppendLine(((int)scr.m_SetChannelType).ToString());

					sb.Append("LastExecuteResult="); sb.AppendLine(((int)scr.m_LastExecuteResult).ToString());
					sb.Append("LastExecuteTime="); sb.AppendLine(WriteDateTime(scr.m_UtcLastExecute));

					sb.Append("Disabled="); sb.AppendLine(scr.m_bDisabled ? "1" : "0");
					sb.AppendLine("");
				}
				// The whole text is written in one call only after every block has been built.
				FileName.WriteAllTextEnc(sb.ToString(), Encoding.Unicode);
			}
			catch (Exception ex)
			{
				SchedulerProcessor.g_Log.WriteLine("List save Error " + ex.ToString());
			}
			SchedulerProcessor.g_Log.WriteLine($"Saved {Count} items");
		}
		string WriteDateTime(DateTime td)
		{
			if (td == DateTime.MinValue) return "0";
			// Example: a time 1,500 ms past the file-time origin is written as "1500"; anything
			// finer than a millisecond is dropped.
			return (td.ToFileTimeUtc() / 10000).ToString();
		}
	}
	////////////////////////////////////////////

	/// <summary>
	/// Holds the scheduler items (scheduler.dat in the data folder), orders them by start time and
	/// carries out the due ones on each timer tick through the ICommandPerformance it was started
	/// with.
	/// </summary>
	public static class SchedulerProcessor
	{
		/// <summary>
		/// Lead times used to start jobs early and to space out a record's stages.
		/// </summary>
		public static readonly TimeSpan TIME_FOR_START_ENGINE = TimeSpan.FromSeconds(30);
		public static readonly TimeSpan TIME_FOR_SET_CHANNEL = TimeSpan.FromSeconds(15);
		public static readonly TimeSpan TIME_FOR_START_RECORD = TimeSpan.FromSeconds(5);
		public static readonly TimeSpan TIME_FOR_BEFORE_FOR_REMINDER = TimeSpan.FromMinutes(1);
		/// <summary>
		/// An item run within this time is not run again by a nearby tick.
		/// </summary>
		public static readonly TimeSpan EXECUTE_WINDOW_TIME_DOUBLE = TimeSpan.FromMinutes(2);
		/// <summary>
		/// How far ahead the days of a repeating item are listed by GetIntervals.
		/// </summary>
		static readonly TimeSpan REPEAT_HORIZON = TimeSpan.FromDays(31);

		public static Tools.Log g_Log;
		internal static PclFolder _DataPath;
		public static event EventHandler OnUpdateSchedulerList;

		/// <summary>
		/// Guards _List, _Params and _UtcLastTick across the timer and the editing calls.
		/// </summary>
		static readonly object _Sync = new object();
		/// <summary>
		/// The one live list; callers only ever see clones of it from GetList.
		/// </summary>
		static SchedulerItemList _List = new SchedulerItemList();
		static SCreateInstanceParams2 _Params;
		/// <summary>
		/// End of the previous tick's window; the next tick runs items that fall after it.
		/// </summary>
		static DateTime _UtcLastTick = DateTime.MinValue;

		public static void InitLog(PclFolder logPath, bool enabled)
		{
			if (g_Log == null)
				g_Log = new Tools.Log(logPath, "Scheduler.txt", enabled);
		}

		public static void Log(string s)
		{
			if (g_Log != null)
				g_Log.WriteLine(s);
		}

		/// <summary>
		/// Refuses to start without a command performer and a data folder. The list is loaded
		/// before the first tick, and the previous-tick time is set to now, so items from before
		/// start-up are not run.
		/// </summary>
		public static bool Start(SCreateInstanceParams2 p)
		{
			if (p == null || p.m_pCommandPerformance == null || p.m_DataPath == null)
				return false;
			lock (_Sync)
			{
				_Params = p;
				_DataPath = p.m_DataPath;
				// Load replaces whatever the list held before.
				_List.Load();
				_UtcLastTick = DateTime.UtcNow;
			}
			RaiseUpdate();
			return true;
		}

		/// <summary>
		/// Saves only if Start succeeded, then blocks OnTimer until Start is called again.
		/// </summary>
		public static void Stop()
		{
			lock (_Sync)
			{
				// The list is written only while a start is in effect.
				if (_Params != null)
					_List.Save();
				_Params = null;
			}
		}

		/// <summary>
		/// Runs the items whose start fell between the last tick and now; the list is saved when an
		/// item changed.
		/// </summary>
		public static void OnTimer()
		{
			// Does nothing until Start has run. Items are always run in UI mode without force
			// here.
			bool changed = false;
			lock (_Sync)
			{
				if (_Params == null)
					return;
				var now = DateTime.UtcNow;
				var last = _UtcLastTick;
				// The window runs from the previous tick to this one, so each start time is caught
				// by one tick only, however far apart the ticks are.
				_UtcLastTick = now;
				// Items run in start order on a copy, so the list may change without breaking the
				// loop.
				foreach (var item in Sorted())
				{
					bool ch;
					var stage = item.m_Stage;
					try
					{
						item.TryExecute(false, _Params.m_pCommandPerformance, now, last, false, out ch);
					}
					catch (Exception ex)
					{
						Log("Execute error " + item.TextLogID + " " + ex.Message);
						// An exception from an item ends its run as AfterError and is reported
						// through OnError, so that one item does not stop the rest.
						item.m_Stage = EStage.AfterError;
						item.m_LastExecuteResult = EErrors.Error;
						_Params.m_pCommandPerformance.ICommandPerformance_OnError(item.m_ID, EErrors.Error);
						ch = true;
					}
					// A change in stage also counts, so each step of a record is saved.
					changed |= ch || stage != item.m_Stage;
				}
				// The file is saved inside the lock; the event is raised after the lock is
				// released.
				if (changed)
					_List.Save();
			}
			if (changed)
				RaiseUpdate();
		}

		/// <summary>
		/// Copy of the list ordered by start time; the stored list keeps its own order.
		/// </summary>
		static List<SchedulerItem> Sorted()
		{
			var l = new List<SchedulerItem>(_List);
			l.Sort((a, b) => a.m_UtcStartTime.CompareTo(b.m_UtcStartTime));
			return l;
		}

		/// <summary>
		/// Clones keep the live graph and cursor, which Clone alone would reset, so the caller can
		/// see running records.
		/// </summary>
		public static List<SchedulerItem> GetList()
		{
			var l = new List<SchedulerItem>();
			lock (_Sync)
				foreach (var x in Sorted())
				{
					var c = x.Clone();
					// Changing these copies does not reach the live items.
					c.m_GraphID = x.m_GraphID;
					c.m_RecordCursorID2 = x.m_RecordCursorID2;
					l.Add(c);
				}
			return l;
		}

		/// <summary>
		/// Numbers the new item one above the highest ID in use, starting at 1 for an empty list.
		/// The new ID is also written back into the caller's object.
		/// </summary>
		public static void AddItem(SchedulerItem it)
		{
			lock (_Sync)
			{
				// IDs of deleted items can be used again only if they were the highest.
				int id = 0;
				foreach (var x in _List)
					id = Math.Max(id, x.m_ID);
				var item = it.Clone();
				item.m_ID = id + 1;
				item.m_Stage = EStage.NotYetStarted;
				// The list holds a copy, so later changes to the caller's object have no effect
				// until SetItemAfterEdit.
				it.m_ID = item.m_ID;
				_List.Add(item);
				SyncOsJob(item, true);
				SaveIfStarted();
			}
			RaiseUpdate();
		}

		/// <summary>
		/// Puts edited settings into the item with the same ID, or adds a copy if no such item
		/// exists. Either way the item starts over as NotYetStarted with no last result, and its OS
		/// job is rebuilt.
		/// </summary>
		public static void SetItemAfterEdit(SchedulerItem it)
		{
			lock (_Sync)
			{
				// A missing item is added under the caller's ID as it stands, without AddItem's
				// numbering.
				var item = _List.Find(x => x.m_ID == it.m_ID);
				if (item == null)
				{
					item = it.Clone();
					_List.Add(item);
				}
				else
				{
					// The old OS job is removed before the new settings are applied.
					SyncOsJob(item, false);
					item.Assing(it);
				}
				item.m_Stage = EStage.NotYetStarted;
				item.m_LastExecuteResult = EErrors.None;
				SyncOsJob(item, true);
				SaveIfStarted();
			}
			RaiseUpdate();
		}

		/// <summary>
		/// IDs that match no item are ignored.
		/// </summary>
		public static void DeleteItems(List<int> ids)
		{
			lock (_Sync)
			{
				// FindAll returns a separate list, so removing items while looping is allowed.
				foreach (var item in _List.FindAll(x => ids.Contains(x.m_ID)))
				{
					SyncOsJob(item, false);
					_List.Remove(item);
				}
				SaveIfStarted();
			}
			RaiseUpdate();
		}

		/// <summary>
		/// Removes every item and its OS job, and then saves the empty list if started.
		/// </summary>
		public static void Clear()
		{
			lock (_Sync)
			{
				foreach (var item in _List)
					SyncOsJob(item, false);
				_List.Clear();
				SaveIfStarted();
			}
			RaiseUpdate();
		}

		/// <summary>
		/// Collects the busy spans of items still waiting or running, optionally only for the given
		/// channels; a null channel list means all channels.
		/// </summary>
		public static List<STimeInterval> GetIntervals(List<ChannelID> channels, DateTime utcStart, DateTime utcEnd)
		{
			var res = new List<STimeInterval>();
			lock (_Sync)
			{
				foreach (var item in Sorted())
				{
					// Disabled, finished and failed items take no time.
					if (item.m_bDisabled || item.m_Stage == EStage.Completed || item.m_Stage == EStage.AfterError)
						continue;
					if (channels != null && !channels.Exists(c => c.CompareIDes(item.m_ChannelID) == 0))
						continue;
					// a repeating item has no last day: its days are listed up to the guide's horizon
					var end = item.m_Period != EPeriod.Once && utcEnd > DateTime.UtcNow + REPEAT_HORIZON ? DateTime.UtcNow + REPEAT_HORIZON : utcEnd;
					// Example: asked for 90 days, a repeating item lists only the days up to 31
					// days from now.
					item.GetIntervals(res, utcStart, end);
				}
			}
			return res;
		}

		/// <summary>
		/// In the OS-scheduler mode each item also has a job in the OS that wakes the app for it.
		/// </summary>
		static void SyncOsJob(SchedulerItem item, bool add)
		{
			// Only the MsScheduler mode keeps OS jobs; in other modes, or when not started,
			// nothing happens.
			if (_Params == null || _Params.m_Mode != ESchedulerMode.MsScheduler)
				return;
			var pcp = _Params.m_pCommandPerformance;
			bool ok = add ? pcp.AddMsSchedulerJob(item) : pcp.DeleteMsSchedulerJob(item);
			// A failed add marks the item with an MsScheduler error only if it already has an OS
			// job ID.
			if (add && !ok && item.m_MsSchedulerID != null)
				item.m_LastExecuteResult = EErrors.MsScheduler;
		}

		/// <summary>
		/// _DataPath is set by Start, so nothing is written before the list has been loaded.
		/// </summary>
		static void SaveIfStarted()
		{
			if (_DataPath != null)
				_List.Save();
		}

		/// <summary>
		/// Raised with no sender, so handlers call GetList to get the current items.
		/// </summary>
		static void RaiseUpdate()
		{
			OnUpdateSchedulerList?.Invoke(null, EventArgs.Empty);
		}
	}
}
