using TALSALIA.Engines;
using NoPCL;

namespace TALSALIA.Scheduler
{
	public enum ESchedulerMode
	{
		MsScheduler,
		ServiceScheduler,
		Pip,
		View
	}
    /// <summary>
    /// Callbacks SchedulerProcessor uses to carry out due items in the app.
    /// </summary>
    public interface ICommandPerformance
    {
        bool ICommandPerformance_Reminder(int ItemID, SReminderParams p);
        bool ICommandPerformance_DoCommand(int ItemID, ESchedulerCommand cmd, string param);
        /// <summary>
        /// isError is set on every return path; an invalid GraphID with isError false means nothing
        /// was tuned.
        /// </summary>
        BaseEngine.GraphID ICommandPerformance_SetChannel(SchedulerItem Item, System.DateTime startTime, SSetChannelParams p, out bool isError);
        BaseEngine.RecordProcessID ICommandPerformance_StartRecord(SchedulerItem ItemID, BaseTypes.ChannelID chID, SRecordStartParams p);
        void ICommandPerformance_OnError(int ItemID, EErrors err);
        bool ICommandPerformance_EngineControl(bool start);

    }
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
		/// Zero means no clip length limit is passed.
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
       public ICommandPerformance m_pCommandPerformance;
       public bool m_PipMode;
       public ESchedulerMode m_Mode;
       public PclFolder m_DataPath;
	}
}
