using System;
using System.Collections.Generic;

namespace Providers.OTTBase
{
	/// <summary>
	/// Account settings of an OTT service (stream server, bitrate, time shift, caching, stream
	/// standard) with the values the service offers for each.
	/// </summary>
	public class SessionSettings
	{
		public class SourceServer
		{
			public string ID = "";
			public string Addr = "";
			public string Caption = "";
			public string test_file_url = "";
		}

		public class Bitrate
		{
			public string ID;
			public int m_Value;
			public string Caption = "";
		}

		public class StreamStandart
		{
			public string ID = "";
			public string Caption = "";
		}

		public string m_SourceServer = "";
		public List<SourceServer> m_SourceServerValues = new List<SourceServer>();
		public int m_Bitrate;
		public List<Bitrate> m_Bitrates = new List<Bitrate>();
		public TimeSpan m_TimeZone;
		public List<TimeSpan> m_TimeZoneValues = new List<TimeSpan>();
		public int m_HttpCaching;
		public List<int> m_HttpCachingValues = new List<int>();
		public string m_StreamStandartID = "";
		public List<StreamStandart> m_StreamStandarts = new List<StreamStandart>();

		public SourceServer CurrentSourceServer
		{
			get { return m_SourceServerValues.Find(s => s.ID == m_SourceServer); }
		}

		public void SetSettingsFrom(SessionSettings ss)
		{
			if (ss == null)
				return;
			m_SourceServer = ss.m_SourceServer;
			m_Bitrate = ss.m_Bitrate;
			m_TimeZone = ss.m_TimeZone;
			m_HttpCaching = ss.m_HttpCaching;
			m_StreamStandartID = ss.m_StreamStandartID;
			if (ss.m_SourceServerValues.Count > 0)
				m_SourceServerValues = new List<SourceServer>(ss.m_SourceServerValues);
			if (ss.m_Bitrates.Count > 0)
				m_Bitrates = new List<Bitrate>(ss.m_Bitrates);
			if (ss.m_TimeZoneValues.Count > 0)
				m_TimeZoneValues = new List<TimeSpan>(ss.m_TimeZoneValues);
			if (ss.m_HttpCachingValues.Count > 0)
				m_HttpCachingValues = new List<int>(ss.m_HttpCachingValues);
			if (ss.m_StreamStandarts.Count > 0)
				m_StreamStandarts = new List<StreamStandart>(ss.m_StreamStandarts);
		}
	}
}
