/*
 * Contract the scheduler calls to carry out items: reminders, commands, channel setting, recording
 * start, error reports, engine start and stop, and MsScheduler job management.
 */
using System;
using BaseEngine;

namespace TALSALIA.Scheduler;

public interface ICommandPerformance
{
	bool ICommandPerformance_Reminder(int ItemID, SReminderParams p);
	bool ICommandPerformance_DoCommand(int ItemID, ESchedulerCommand cmd, string param);
	/// <summary>
	/// Returns a GraphID and reports failure through out isError, which every implementation must
	/// assign.
	/// </summary>
	GraphID ICommandPerformance_SetChannel(SchedulerItem item, DateTime utcStartTime, SSetChannelParams p, out bool isError);
	RecordProcessID ICommandPerformance_StartRecord(SchedulerItem item, BaseTypes.ChannelID chID, SRecordStartParams p);
	void ICommandPerformance_OnError(int ItemID, EErrors err);
	bool ICommandPerformance_EngineControl(bool start);
	bool AddMsSchedulerJob(SchedulerItem item);
	bool DeleteMsSchedulerJob(SchedulerItem item);
	void ResetAllProgSchedulerItems();
}
