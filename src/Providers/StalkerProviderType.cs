using BaseTypes;
using Providers.Devices;
using Providers.OTTBase;
using Providers.ProviderExtApi;
using Providers.Stalker;

namespace Providers
{
	/// <summary>
	/// A Ministra (Stalker) portal source: the portal URL, the box identity (MAC, device IDs,
	/// serial) and optional login; TV channels, guide and stream links from the portal.
	/// </summary>
	public class StalkerProviderType : OTTBaseProviderType, IMacProperties, IStalkerDeviceIDProperties
	{
		public string m_Mac = "";
		public string m_DeviceID1 = "";
		public string m_DeviceID2 = "";
		public string m_Sn = "";
		internal DeviceIDWT _VodDeviceID;
		internal DeviceIDWT _SerialsDeviceID;
		private readonly StalkerApiManager m_Api;
		private readonly OTTBaseProvider m_Series;
		// the film and series catalogues, kept (with the genres of each category asked) from one VOD view to the next
		private StalkerVodSource m_VodSource;
		private StalkerVodSource m_SeriesSource;

		public StalkerProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_Api = new StalkerApiManager(this);
			_VodDeviceID = new DeviceIDWT((ushort)(devID.DllID | 0x4000), ENetProvID.Stalker, devID.m_TunerType);
			_SerialsDeviceID = new DeviceIDWT((ushort)(devID.DllID | 0x2000), ENetProvID.Stalker, devID.m_TunerType);
			m_TvProvider = new OTTBaseProvider(devID, this);
			// The films and series play through the portal too: their channels need a provider.
			m_VodProvider = new OTTBaseProvider(_VodDeviceID, this);
			m_Series = new OTTBaseProvider(_SerialsDeviceID, this);
		}

		public override void GetProviders(System.Collections.Generic.List<Provider> list, EGetProvidersType type)
		{
			base.GetProviders(list, type);
			if ((type & EGetProvidersType.VOD) != 0)
				list.Add(m_Series);
		}

		/// <summary>
		/// True for the device IDs of the portals' VOD and series lists.
		/// </summary>
		public static bool IsVodDeviceID(DeviceID id)
		{
			return id.NetProviderID == ENetProvID.Stalker && (id.DllID & 0x6000) != 0;
		}

		internal override ApiManagerBase GetApiManager()
		{
			return m_Api;
		}

		internal override ApiCommand CreateChannelListCommand(OTTBaseProvider p)
		{
			m_Api.PushWithSession(new StalkerApiManager.GenresCommand(m_Api));
			return new Stalker.API.ChannelListCommand(m_Api, p);
		}

		internal override ApiCommand CreateGuideCommand(OTTBaseProvider p)
		{
			return new Stalker.API.GuideCommand(m_Api, p);
		}

		public override VOD.IVodSource ProviderExtApi_GetVodSource()
		{
			return m_VodSource ??= new StalkerVodSource(this, false, _VodDeviceID);
		}

		public override VOD.IVodSource ProviderExtApi_GetSeriesSource()
		{
			return m_SeriesSource ??= new StalkerVodSource(this, true, _SerialsDeviceID);
		}

		public override void DropVodSources()
		{
			m_VodSource = null;
			m_SeriesSource = null;
		}

		public override bool IsRequestSetup()
		{
			return string.IsNullOrEmpty(GetApiServerUrlOrNull()) || string.IsNullOrEmpty(m_Mac);
		}

		public override bool IsUserCaption()
		{
			return true;
		}

		public override bool IsDefaultCaptionByHost()
		{
			return true;
		}

		public string IMacProperties_Get() { return m_Mac; }
		public void IMacProperties_Set(string mac) { m_Mac = (mac ?? "").Trim().ToUpperInvariant(); }
		public string IStalkerDeviceIDProperties_GetDevice1() { return m_DeviceID1; }
		public string IStalkerDeviceIDProperties_GetDevice2() { return m_DeviceID2; }
		public string IStalkerDeviceIDProperties_GetSn() { return m_Sn; }
		public void IStalkerDeviceIDProperties_SetDevice1(string v) { m_DeviceID1 = v ?? ""; }
		public void IStalkerDeviceIDProperties_SetDevice2(string v) { m_DeviceID2 = v ?? ""; }
		public void IStalkerDeviceIDProperties_SetSn(string v) { m_Sn = v ?? ""; }

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "Mac", m_Mac);
			ini.WriteString(key, "DeviceID1", m_DeviceID1);
			ini.WriteString(key, "DeviceID2", m_DeviceID2);
			ini.WriteString(key, "Sn", m_Sn);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_Mac = ini.ReadString(key, "Mac", m_Mac);
			m_DeviceID1 = ini.ReadString(key, "DeviceID1", m_DeviceID1);
			m_DeviceID2 = ini.ReadString(key, "DeviceID2", m_DeviceID2);
			m_Sn = ini.ReadString(key, "Sn", m_Sn);
		}
	}
}
