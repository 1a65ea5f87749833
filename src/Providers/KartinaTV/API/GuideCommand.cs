using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using BaseTypes;
using EPG.Data;
using Providers.OTTBase;
using Tools;

namespace Providers.KartinaTV.API
{
	/// <summary>
	/// The guide, a request a channel: {server}/xml/epg?cid=&amp;day=ddMMyy (today), items with
	/// ut_start and progname ("title\ndescription").
	/// </summary>
	class GuideCommand : GuideBaseCommand
	{
		private readonly List<EpgChannelItem> m_Channels = new List<EpgChannelItem>();

		internal GuideCommand(ApiManagerBase api, OTTBaseProvider p)
			: base(api, p)
		{
		}

		protected override int GetStepCount()
		{
			return m_Channels.Count;
		}

		protected override string MakeUrl()
		{
			if (m_Step == 0)
				EpgChannelItem.GetOldChannelsFromBase(ApiManagerBase, _Provider.GetDeviceID(), m_Channels);
			if (m_Step >= m_Channels.Count)
				return "";
			return string.Format("{0}/xml/epg?cid={1}&day={2}&{3}={4}", ApiManagerBase.GetProviderType().ApiServerUrl, m_Channels[m_Step].ID,
				DateTime.Now.ToString("ddMMyy"), ApiManagerBase.m_Session2.m_SidName, ApiManagerBase.m_Session2.m_SID);
		}

		protected override bool ParseXml(string text)
		{
			if (m_Step >= m_Channels.Count || m_Channels[m_Step].Channel == null)
				return false;
			var epg = new ImportEpgChannel();
			var starts = new List<DateTime>();
			var titles = new List<string>();
			try
			{
				using (var sr = new StringReader(text ?? ""))
				using (XmlReader reader = MyFileFunctions.CreateXmlReader(sr))
					while (reader.Read())
						if (reader.IsStartElement())
							switch (CfgString.ToLower(reader.Name))
							{
								case "ut_start":
									starts.Add(DateTime.UnixEpoch.AddSeconds(MyStrings.SafeToInt(reader.ReadString())));
									break;
								case "progname":
									titles.Add(DecodeFromXml(reader.ReadString()));
									break;
							}
			}
			catch (Exception ex)
			{
				ApiManagerBase.m_Log.WriteLine("Crash in GuideCommand Xml parser " + ex.Message);
				return false;
			}
			int n = Math.Min(starts.Count, titles.Count);
			for (int i = 0; i < n; i++)
			{
				var ev = new EpgEvent();
				ev.UtcTimeAsDT = starts[i];
				ev.DurationSec = i + 1 < n ? (int)(starts[i + 1] - starts[i]).TotalSeconds : 3600;
				string t = titles[i];
				int nl = t.IndexOf('\n');
				ev.AddText(new EpgEventText(nl >= 0 ? t.Substring(0, nl) : t, nl >= 0 ? t.Substring(nl + 1) : ""));
				epg.NotShiftedEpgEvents.Events.Add(ev);
			}
			if (n == 0)
				return true;
			epg.CopyChannelParameters(m_Channels[m_Step].Channel);
			if (m_Result == null)
				m_Result = new EpgImportResult();
			m_Result.Add(epg);
			return true;
		}
	}
}
