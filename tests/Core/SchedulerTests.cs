using System;
using System.Collections.Generic;
using System.IO;
using NoPCLImp;
using TALSALIA.Scheduler;
using Xunit;

namespace Tests.Core
{
	public class SchedulerTests : IDisposable
	{
		readonly CoreTestPlatform _Ui = new CoreTestPlatform();
		string _Dir => _Ui.Dir;

		public void Dispose()
		{
			SchedulerProcessor.Stop();
			SchedulerProcessor.Clear();
			_Ui.Dispose();
		}

		// As TALSALIAScheduler.Init starts it, with the data folder of the test.
		void Start()
		{
			SchedulerProcessor.InitLog(new PclFolderImp(_Dir), false);
			Assert.True(SchedulerProcessor.Start(new SCreateInstanceParams2 { m_Mode = ESchedulerMode.MsScheduler, m_DataPath = new PclFolderImp(_Dir), m_pCommandPerformance = TALSALIAScheduler._m }));
		}

		static SchedulerItem Reminder(DateTime utc, string name) => new SchedulerItem(EType.Reminder, utc) { m_Name = name, m_Duration = TimeSpan.FromMinutes(30) };

		[Fact]
		public void TasksAreSavedOrderedAndLoadedBack()
		{
			Start();
			var t0 = DateTime.UtcNow.Date.AddDays(2).AddHours(20);
			var ch = new global::BaseTypes.ChannelID { m_SID = 77 };
			TALSALIAScheduler._m.AddSchedulerItem(new SchedulerItem(t0.AddHours(1), TimeSpan.FromMinutes(45), ch, "late", "late.ts"));
			TALSALIAScheduler._m.AddSchedulerItem(Reminder(t0, "early"));
			var weekly = new SchedulerItem(t0.AddMinutes(30), TimeSpan.FromMinutes(5), ch, "weekly", "w.ts") { m_Period = EPeriod.EveryWeek, m_PeriodDays = new List<int> { 1, 3, 5 } };
			TALSALIAScheduler._m.AddSchedulerItem(weekly);
			SchedulerProcessor.Stop();

			Start();
			var list = TALSALIAScheduler._m.GetList();
			Assert.Equal(new[] { "early", "weekly", "late" }, list.ConvertAll(x => x.m_Name));
			Assert.Equal(new[] { 2, 3, 1 }, list.ConvertAll(x => x.m_ID));
			Assert.Equal(EType.Reminder, list[0].m_Type);
			Assert.Equal(t0.AddHours(1), list[2].m_UtcStartTime);
			Assert.Equal(TimeSpan.FromMinutes(45), list[2].m_Duration);
			Assert.Equal("late.ts", list[2].m_FileName);
			Assert.Equal(77, list[2].m_ChannelID.m_SID);
			Assert.Equal(new List<int> { 1, 3, 5 }, list[1].m_PeriodDays);

			TALSALIAScheduler._m.DeleteSchedulerItem(list[0]);
			Assert.Equal(new[] { 3, 1 }, TALSALIAScheduler._m.GetList().ConvertAll(x => x.m_ID));
		}

		[Fact]
		public void IntervalsOfTheGuideFollowEditsAndRepeats()
		{
			Start();
			var ch = new global::BaseTypes.ChannelID { m_SID = 9 };
			var other = new global::BaseTypes.ChannelID { m_SID = 10 };
			var day = DateTime.UtcNow.Date.AddDays(1).AddHours(12);
			TALSALIAScheduler._m.AddSchedulerItem(new SchedulerItem(day, TimeSpan.FromHours(1), ch, "once", "o.ts"));
			TALSALIAScheduler._m.AddSchedulerItem(new SchedulerItem(day.AddHours(3), TimeSpan.FromMinutes(30), other, "daily", "d.ts") { m_Period = EPeriod.EveryDay });

			// the guide asks for all intervals of its channels (SchedulerTimeIntervals)
			var all = TALSALIAScheduler._m.GetIntervals(new List<global::BaseTypes.ChannelID> { ch, other }, DateTime.MinValue, DateTime.MaxValue);
			var once = all.FindAll(x => x.m_ItemID == 1);
			Assert.Single(once);
			Assert.Equal(day, once[0].m_UtcStart);
			Assert.Equal(day.AddHours(1), once[0].m_UtcEnd);
			Assert.True(all.FindAll(x => x.m_ItemID == 2).Count > 1);

			// the editor moves the task by an hour
			var item = TALSALIAScheduler._m.GetList().Find(x => x.m_ID == 1);
			item.m_UtcStartTime = day.AddHours(1);
			TALSALIAScheduler._m.SetItemAfterEdit(item);
			var moved = TALSALIAScheduler._m.GetIntervals(new List<global::BaseTypes.ChannelID> { ch }, DateTime.MinValue, DateTime.MaxValue);
			Assert.Single(moved);
			Assert.Equal(day.AddHours(1), moved[0].m_UtcStart);
		}

		[Fact]
		public void DueReminderFiresOnceAndCompletes()
		{
			Start();
			var far = Reminder(DateTime.UtcNow.AddHours(3), "later");
			TALSALIAScheduler._m.AddSchedulerItem(far);
			// A reminder is due one minute before its start.
			TALSALIAScheduler._m.AddSchedulerItem(Reminder(DateTime.UtcNow.AddMinutes(1), "news"));
			SchedulerProcessor.OnTimer();
			SchedulerProcessor.OnTimer();

			Assert.Equal(new[] { "reminder:news" }, _Ui.Shown);
			var list = TALSALIAScheduler._m.GetList();
			Assert.Equal(EStage.Completed, list.Find(x => x.m_Name == "news").m_Stage);
			Assert.Equal(EStage.NotYetStarted, list.Find(x => x.m_Name == "later").m_Stage);
		}

		[Fact]
		public void DailyReminderFiresEachDayAndStays()
		{
			Start();
			// first set up days ago: only its time of day counts
			var item = Reminder(DateTime.UtcNow.AddMinutes(1).AddDays(-3), "daily");
			item.m_Period = EPeriod.EveryDay;
			TALSALIAScheduler._m.AddSchedulerItem(item);
			SchedulerProcessor.OnTimer();
			SchedulerProcessor.OnTimer();

			Assert.Equal(new[] { "reminder:daily" }, _Ui.Shown);
			var back = TALSALIAScheduler._m.GetList()[0];
			Assert.Equal(EStage.NotYetStarted, back.m_Stage);
			Assert.NotEqual(DateTime.MinValue, back.m_UtcLastExecute);
		}

		[Fact]
		public void DueRecordOfAChannelMissingFromTheBaseEndsAsSetChannelError()
		{
			using var lists = new Tests.Lists.ListsEnv();
			Start();
			// a record is due 20 s before its start (set the channel, then start the record)
			var ch = new global::BaseTypes.ChannelID { m_SID = 5 };
			TALSALIAScheduler._m.AddSchedulerItem(new SchedulerItem(DateTime.UtcNow.AddSeconds(20), TimeSpan.FromMinutes(10), ch, "gone", "gone.ts"));
			SchedulerProcessor.OnTimer();
			SchedulerProcessor.OnTimer();

			var item = TALSALIAScheduler._m.GetList()[0];
			Assert.Equal(EStage.AfterError, item.m_Stage);
			Assert.Equal(EErrors.SetChannelError, item.m_LastExecuteResult);
			Assert.Empty(_Ui.Shown);
		}
	}
}
