/*
 * Parameter holders passed between the scheduler and its command handler for reminders, record
 * starts, channel switches and scheduler creation.
 */
using TALSALIA.Engines;
using NoPCL;

namespace TALSALIA.Scheduler
{
    public class SReminderParams
	{
		public BaseTypes.ChannelID m_ChannelID;
         public string m_Text;
		public System.DateTime m_UtcStartTime;
		public System.TimeSpan m_Duration;
	}


	public class SRecordStartParams
	{
		public BaseEngine.GraphID m_GraphID;
		public string m_FileName;
		/// <summary>
		/// Passed unchanged to Engines.Record.DoRecord by ICommandPerformance_StartRecord.
		/// </summary>
		public System.TimeSpan m_ClipDurationOr0;
		public ESchedulerCommand m_FinishAction;
    }
	public class SSetChannelParams
	{
		public BaseTypes.ChannelID m_ChannelID;
		public ESchedulerSetChannelMode m_Mode;
	}

    public  class SCreateInstanceParams2
    {
       /// <summary>
       /// Receives the scheduler's callbacks; TALSALIAScheduler passes itself.
       /// </summary>
       public ICommandPerformance m_pCommandPerformance;
       public bool m_PipMode;
       public ESchedulerMode m_Mode;
       public PclFolder m_DataPath;
	}
}
