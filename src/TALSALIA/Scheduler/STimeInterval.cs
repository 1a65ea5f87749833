/*
 * One scheduled UTC time span on a channel, as GetIntervals returns.
 */
using System;

namespace TALSALIA.Scheduler
{
	public class STimeInterval
	{
		public BaseTypes.ChannelID m_ChannelID;
        public DateTime m_UtcStart;
        public DateTime m_UtcEnd;
		public EType m_Type;
		public int m_ItemID;
	}
}
