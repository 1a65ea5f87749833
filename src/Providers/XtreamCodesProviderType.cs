using System.Collections.Generic;
using BaseTypes;
using Providers.Devices;
using Providers.OTTBase;
using Providers.XtreamCodes;

namespace Providers
{
	/// <summary>
	/// An Xtream Codes panel source (its server URL, login and password): live TV from
	/// player_api.php, films and series lists, and the list of one series being watched.
	/// </summary>
	public class XtreamCodesProviderType : OTTBaseProviderType
	{
		/// <summary>
		/// Servers a customization offers for this source ("caption|url" lines); empty: the user
		/// enters the server.
		/// </summary>
		public static string g_DefaultRootHostList = "";

		private readonly XtreamCodesApiManager m_Api;
		private readonly XtreamCodesProvider m_Series;
		internal XtreamCodesProvider _FakeCurrentSerial;

		public XtreamCodesProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_Api = new XtreamCodesApiManager(this);
			m_TvProvider = new XtreamCodesProvider(devID, this, XtreamCodesProvider.EListType.Live);
			m_VodProvider = new XtreamCodesProvider(MakeID(devID, 0x4000), this, XtreamCodesProvider.EListType.VOD);
			m_Series = new XtreamCodesProvider(MakeID(devID, 0x2000), this, XtreamCodesProvider.EListType.Series);
			_FakeCurrentSerial = new XtreamCodesProvider(MakeID(devID, 0x1000), this, XtreamCodesProvider.EListType.Series);
		}

		private static DeviceIDWT MakeID(DeviceIDWT devID, int flag)
		{
			return new DeviceIDWT((ushort)(devID.DllID | flag), ENetProvID.XtreamCodes, devID.m_TunerType);
		}

		public static bool IsVodDeviceID(DeviceID id)
		{
			return id.NetProviderID == ENetProvID.XtreamCodes && (id.DllID & 0x7000) != 0;
		}

		internal DeviceIDWT CurrentSerialDevID
		{
			get { return _FakeCurrentSerial.GetDeviceIDWT(); }
		}

		public XtreamCodesProvider GetSeriesPrivider()
		{
			return m_Series;
		}

		public XtreamCodesProvider GetProverByListType(XtreamCodesProvider.EListType type)
		{
			switch (type)
			{
				case XtreamCodesProvider.EListType.VOD: return (XtreamCodesProvider)m_VodProvider;
				case XtreamCodesProvider.EListType.Series: return m_Series;
				default: return (XtreamCodesProvider)m_TvProvider;
			}
		}

		internal override ApiManagerBase GetApiManager()
		{
			return m_Api;
		}

		internal override ApiCommand CreateChannelListCommand(OTTBaseProvider p)
		{
			return new XtreamLiveListCommand(m_Api, p);
		}

		public override string[] GetApiServerUrlCasesOrNull()
		{
			return HostListPart(true);
		}

		public override string[] GetApiServerNamesCasesOrNull()
		{
			return HostListPart(false);
		}

		/// <summary>The URLs (after '|') or the names (before it) of the lines of g_DefaultRootHostList.</summary>
		private static string[] HostListPart(bool url)
		{
			if (string.IsNullOrEmpty(g_DefaultRootHostList))
				return null;
			var list = new List<string>();
			foreach (string l in g_DefaultRootHostList.Split('\n'))
			{
				int i = l.IndexOf('|');
				if (l.Trim().Length > 0)
					list.Add((i < 0 ? l : url ? l.Substring(i + 1) : l.Substring(0, i)).Trim());
			}
			return list.ToArray();
		}

		public override bool IsStrictServerList()
		{
			return !string.IsNullOrEmpty(g_DefaultRootHostList);
		}

		public override bool IsDefaultCaptionByHost()
		{
			return true;
		}

		public override bool IsRequestSetup()
		{
			return string.IsNullOrEmpty(GetApiServerUrlOrNull()) || string.IsNullOrEmpty(m_Login);
		}

		public override void GetProviders(List<Provider> list, EGetProvidersType type)
		{
			base.GetProviders(list, type);
			if ((type & EGetProvidersType.VOD) != 0)
			{
				list.Add(m_Series);
				list.Add(_FakeCurrentSerial);
			}
		}

		public override VOD.IVodSource ProviderExtApi_GetVodSource()
		{
			return new XtreamCodesVodSource(this, XtreamCodesProvider.EListType.VOD, m_VodProvider.GetDeviceIDWT());
		}

		public override VOD.IVodSource ProviderExtApi_GetSeriesSource()
		{
			return new XtreamCodesVodSource(this, XtreamCodesProvider.EListType.Series, m_Series.GetDeviceIDWT());
		}
	}
}
