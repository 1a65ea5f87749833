/*
 * Static helpers for the EPG screens: opening the record or reminder dialog for an event, building
 * list descriptions, and formatting hour offsets for the time-jump list. Both dialog helpers reuse
 * a matching scheduler item when one exists and otherwise build a new one. They pass it with an
 * is-new flag that the dialog uses to decide whether to offer Delete.
 */
using BaseTypes;
using ChList;
using TALSALIA;
using TALSALIA.Scheduler;
using EPG.Data;
using System;
using System.Collections.Generic;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.Layouts;
using UIC.LeftSide;
using UIC.MenuModels;
using UIC.OptionsElements;
using UIC.PopupDialogs;
using UIC.RightSide.Epg.List;
using UIC.RightSide.Scheduler;
using UIC.UIElementModels;
using UIC.UIElementModels.TopButtons;

namespace UIC.RightSide.UicEpg
{
	public class EpgFunctions
	{
		/// <summary>
		/// Период перемотки
		/// </summary>
		public const int EpgShiftRadiusHours = 23;

		public static void AddRecordTask(SchedulerTimeIntervals eventList, EpgChannel ch, EpgEvent ev, AppWindow w)
		{
			DlgPanelInitParams ipm = new DlgPanelInitParams();
			ipm.SchedulerItem = eventList.FindRecordTask(ev);
			// A covering recording is opened for editing, using the FindRecordTask result set
			// above.
			if (eventList.IsRecordTask(ev))
			{
				ipm.BoolParam = false; // delete
			}
			else
			{
				TimeSpan so = SchedulerOptions.AdditionTime;
				ipm.SchedulerItem = new SchedulerItem();
				// With AdditionTime 5 min, an event at 20:00 lasting 60 min becomes a task from
				// 19:55 lasting 70 min.
				ipm.SchedulerItem.m_UtcStartTime = ev.UtcTimeAsDT - so; // время начала с запасом
				ipm.SchedulerItem.m_ChannelID = ch.OrigenalChannel.m_ID;
				ipm.SchedulerItem.m_Duration = ev.DurationAsTS + so + so; // длина с запасом с обеих сторон
				ipm.SchedulerItem.m_Type = EType.Record;
				ipm.BoolParam = true;     // new task
			}
			w.RaisePopupDlgPanel(ELeftSideMode.SchedulerTask, ipm);
		}

		public static void AddReminder(SchedulerTimeIntervals eventList, EpgChannel ch, EpgEvent ev, LanguageID lngID, AppWindow w)
		{
			DlgPanelInitParams ipm = new DlgPanelInitParams();
			SchedulerItem item = eventList.FindReminderTask(ev);
			if (item != null)
			{
				ipm.SchedulerItem = item;
				ipm.BoolParam = false; // delete
			}
			else
			{
				ipm.BoolParam = true;     // new task
                ipm.SchedulerItem = new SchedulerItem(EType.Reminder, ev.UtcTimeAsDT);
				ipm.SchedulerItem.m_Duration = ev.DurationAsTS;
				ipm.SchedulerItem.m_ChannelID = ch.OrigenalChannel.m_ID;
				EpgEventText txt = ev.GetDefaultEpgText(lngID);
				ipm.SchedulerItem.m_Name = txt.Caption + " " + txt.Description;
			}
			w.RaisePopupDlgPanel(ELeftSideMode.ReminderPropertiesTask, ipm);
		}


		public static string GetEventFullDesriptionForList(EpgEvent ev, EpgEventText text)
		{
			string t = text.Description;
			if (ev.ParentControl > 0)
			{
				// Age mark appended, so ParentControl 16 gives " (16+)"; the additional
				// description goes on a new line.
				t += String.Format(" ({0}+)", ev.ParentControl);
			}
			if (!String.IsNullOrEmpty(text.AdditionDescription))
			{
				t += "\r\n" + text.AdditionDescription;
			}
			return t;
		}

		public static string TimeOffsetToString(TimeSpan ts)
		{
			// Zero gives "0", and positive values get a leading plus, so 5 h gives "+5:00" and -3
			// h gives "-3:00".
			if (ts == TimeSpan.Zero)
			{
				return "0";
			}
			if (ts.TotalSeconds < 0)
			{
				return String.Format("{0}:{1:d2}", ts.Hours, ts.Minutes);
			}
			else
			{
				return "+" + String.Format("{0}:{1:d2}", ts.Hours, ts.Minutes);
			}
		}

		public static string TimeOffsetToString2(TimeSpan ts)
		{
			if (ts == TimeSpan.Zero)
			{
				// Same as TimeOffsetToString except that zero is written "0:00".
				return "0:00";
			}
			if (ts.TotalSeconds < 0)
			{
				return String.Format("{0}:{1:d2}", ts.Hours, ts.Minutes);
			}
			else
			{
				return "+" + String.Format("{0}:{1:d2}", ts.Hours, ts.Minutes);
			}
		}
		/// <summary>
		/// заполнение списка прыжков по времени
		/// </summary>
		public static List<TimeSpan> GenTimeSpanList(List<String> list)
		{
			List<TimeSpan> Values = new List<TimeSpan>();
			TimeSpan g = TimeSpan.FromHours(EpgShiftRadiusHours);
			// Runs from -23 h to +23 h in 1 h steps: 47 offsets, each with its text added to the
			// caller's list at the same index.
			for (TimeSpan i = -g; i <= g; i += TimeSpan.FromHours(1))
			{
				Values.Add(i);
				list.Add(TimeOffsetToString2(i));
			}
			return Values;
		}
	}
}
