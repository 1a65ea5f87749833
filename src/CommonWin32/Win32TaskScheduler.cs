using System;
using Microsoft.Win32.TaskScheduler;

namespace CommonWin32
{
	/// <summary>
	/// Puts a scheduler item into the Windows task scheduler (it starts this program at the item's
	/// time, waking the computer when asked) and takes it out again. The task name is kept in the
	/// item's m_MsSchedulerID.
	/// </summary>
	public static class Win32TaskScheduler
	{
		public static bool AddSchedulerJobInOs(TALSALIA.Scheduler.SchedulerItem item, string exeName, string user, string password, bool wakeToRun)
		{
			try
			{
				DeleteSchedulerJobInOS(item);
				string name = TALSALIA.Customization.GlobalCPC.ApplicationName + " " + item.GetIDAsString();
				using (var ts = new TaskService())
				{
					TaskDefinition td = ts.NewTask();
					td.RegistrationInfo.Description = item.m_Name;
					td.Settings.WakeToRun = wakeToRun;
					td.Settings.DisallowStartIfOnBatteries = false;
					td.Settings.StopIfGoingOnBatteries = false;
					td.Triggers.Add(new TimeTrigger(item.m_UtcStartTime.ToLocalTime()));
					td.Actions.Add(new ExecAction(exeName, null, System.IO.Path.GetDirectoryName(exeName)));
					if (string.IsNullOrEmpty(user))
						ts.RootFolder.RegisterTaskDefinition(name, td);
					else
						ts.RootFolder.RegisterTaskDefinition(name, td, TaskCreation.CreateOrUpdate, user, password, TaskLogonType.Password);
				}
				item.m_MsSchedulerID = name;
				return true;
			}
			catch (Exception ex)
			{
				TALSALIA.UILog.Log("AddSchedulerJobInOs error " + ex.Message);
				return false;
			}
		}

		public static bool DeleteSchedulerJobInOS(TALSALIA.Scheduler.SchedulerItem item)
		{
			if (string.IsNullOrEmpty(item.m_MsSchedulerID))
				return true;
			try
			{
				using (var ts = new TaskService())
					ts.RootFolder.DeleteTask(item.m_MsSchedulerID, false);
				item.m_MsSchedulerID = null;
				return true;
			}
			catch (Exception ex)
			{
				TALSALIA.UILog.Log("DeleteSchedulerJobInOS error " + ex.Message);
				return false;
			}
		}
	}
}
