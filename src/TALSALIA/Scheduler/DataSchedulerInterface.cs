using TALSALIA.Engines;
using NoPCL;
using System;
using System.Collections.Generic;

namespace TALSALIA.Scheduler
{
	public class SchedulerCommandItem
	{

		public ESchedulerCommand m_Command = ESchedulerCommand.DoNothing;
		public int	m_Time1 = 0;
		public int	m_Time2 = 0;
		public int	m_Time3 = 0;

        void Copy2(SchedulerCommandItem begin)
		{
			m_Command = begin.m_Command;
			m_Time1 = begin.m_Time1;
			m_Time2 = begin.m_Time2;
			m_Time3 = begin.m_Time3;
		}
		SchedulerCommandItem ()
		{
			Clear();
			}
		BaseTypes.ChannelID m_ChannelID_AddChannel = new BaseTypes.ChannelID();
		/// <summary>
		/// -1 means no previous channel was recorded.
		/// </summary>
		int m_ChannelPrevIDBeforeChange = -1;
		
		public int m_EPG_ID; // ID on EPG (need for GID)
		public void Clear()
		{
			m_Command = ESchedulerCommand.DoNothing;
			m_Time1 = 0;
			m_Time2 = 0;
			// Clear restores the defaults, with m_Time3 set to 900.
			m_Time3 = 900;
			m_ChannelID_AddChannel.Clear();
			m_EPG_ID = -1;
			m_ChannelPrevIDBeforeChange=-1;
		}
		SchedulerCommandItem(SchedulerCommandItem i) 
		{
			Copy2(i);
		}
		public void SetChannel_ID(BaseTypes.ChannelID newId)
		{
			m_ChannelID_AddChannel = newId;
			// Only IDs tagged "EPG_ID" update m_EPG_ID; others leave the old value.
			if (newId.m_PluginDependentId == "EPG_ID")
			{	
				m_EPG_ID = (int)newId.NumericPart;
			}
		}
		public BaseTypes.ChannelID GetChannel_ID()
		{
			return m_ChannelID_AddChannel;
		}
		public void SetChannel_PrevIDBeforeChange(int i)
		{
			m_ChannelPrevIDBeforeChange = i;
		}
		public int GetChannel_PrevIDBeforeChange()
		{
			return m_ChannelPrevIDBeforeChange;
		}
	};

	public class SchedulerItem
	{
		public void Init()
		{

		}
		public void Done()
		{

		}

        /// <summary>
        /// New items must keep 0 here so the list assigns the ID itself.
        /// </summary>
        public int m_ID= 0; //< DB id, for auto addition in SchedulerList - MUST BE = 0;
		/// <summary>
		/// Set once when the item is created, in UTC.
		/// </summary>
		public DateTime m_StartTimeUtc = DateTime.Now.ToUniversalTime();
		public string m_File;
		/// <summary>
		/// 127 sets bits 0 to 6, so every weekday is selected.
		/// </summary>
		public int m_Days = 127; //< Bit mask for days from : bit 0 == sunday, bit 1 == monady e.t.c
							  //< If all bits = 0, then Item runs on current date
		public int m_Interval = 0;  //<	one-time
									//< A periodic=0  
									//< Daily=1
									//< Weekly=2
									//< Monthly=3
									//<Yearly=4

		public bool m_Enabled = true;
		public TimeSpan m_Duration = new TimeSpan(0);

        public BaseTypes.ChannelID m_ChannelID = new BaseTypes.ChannelID();
																
		public List<SchedulerCommandItem> m_Commands;
        public int m_TypeID = 0;



        //*** E P G ***//
        public bool m_FromEPG = false;  //< Item from EPG - we has m_EPG_ID > 0
		
		public int m_EPG_ID; //<program ID, if exists IN BASE, or -1
		
		public string m_EPG_Type; //<Stream TYPE_GUID
		public DateTime m_EPG_Date; //<Stream Date
		public TimeSpan m_EPG_Duration; //<Stream Duration
		public TimeSpan m_EPG_Time; //<Stream Start Time
		
		
		public BaseTypes.ChannelID m_Channel_gid = new BaseTypes.ChannelID(); //<Stream ProvideIDType
        public string m_RecordingFormat;
		public string m_RecordingNameFormat;

        public string m_ReminderMessage;

        public bool m_PipMode = false;
        public int m_PipResolution;
        public bool m_PipFullSize = false;
        public ESchedulerActionAfter m_ActionAfter = ESchedulerActionAfter.DoNothing;
        
        public int m_TunerIndex = -1; //<  Stream DVB_Index

		public int m_SignalSource_index = 0;//<Stream Signal Source, if m_Channel_gid == invalid
		/// <summary>
		/// Defaults to 2, but SetItemAfterEdit overwrites it with 1.
		/// </summary>
		public int m_TunersCount = 2;

		public bool m_IsRecord = false;

		public bool m_IsRecordClip = false; 
		public int m_RecordClipMins = 10; 



		/// <summary>
		/// Shallow copy: m_Commands and the ChannelID objects stay shared with the original.
		/// </summary>
		public SchedulerItem Clone()
		{
            return MemberwiseClone() as SchedulerItem;
        }



    }
}
