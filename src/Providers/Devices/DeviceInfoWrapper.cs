using System.Collections.Generic;
using BaseEngine.DeviceInfo;
using DeviceInfo = BaseEngine.DeviceInfo.DeviceInfo;
using BaseTypes;

namespace Providers.Devices
{
	/// <summary>
	/// One TV source as the TV sources dialog lists it: a network source (from its MetaProvider)
	/// or a device module of the engine, with its switched-on state.
	/// </summary>
	public class DeviceInfoWrapper
	{
		public enum EGetParams
		{
			OnlyStarted,
			extCanBeEmpty,
			skipNonBdaDevices
		}

		public DeviceIDWT m_ID;
		public DeviceInfo m_Info;
		public EState m_State = EState.Unknown;
		public bool Enabled;
		public NetProviders.MetaProvider NetMetaProvider;

		public DeviceInfoWrapper(NetProviders.MetaProvider meta, bool enabled)
		{
			NetMetaProvider = meta;
			m_ID = meta.m_BaseDeviceID;
			Enabled = enabled;
			m_State = EState.Started;
		}

		public DeviceInfoWrapper(DeviceInfo info)
		{
			m_Info = info;
			m_ID = info.m_ID;
			m_State = info.m_State;
			Enabled = info.m_State == EState.Started;
		}

		public bool IsNetProvider
		{
			get { return NetMetaProvider != null || m_ID.m_ID.IsNetDevice && m_Info == null; }
		}

		public DevDllNameID m_DllNameID
		{
			get { return m_Info != null && m_Info.m_DllNameID != null ? m_Info.m_DllNameID : new DevDllNameID() { DllNameID = "net", SubID = m_ID.SubID }; }
		}

		public string Name
		{
			get
			{
				if (NetMetaProvider != null)
					return NetMetaProvider.Caption;
				if (m_Info != null && !string.IsNullOrEmpty(m_Info.m_Name2))
					return m_Info.m_Name2;
				return NetProviders.GetSimpleCaption(m_ID.m_ID);
			}
		}

		public static string GetDeviceTypeCaption(ETunerType type)
		{
			switch (type)
			{
				case ETunerType.DVB_S: return "DVB-S";
				case ETunerType.DVB_C: return "DVB-C";
				case ETunerType.DVB_T: return "DVB-T";
				case ETunerType.ISDB_T: return "ISDB-T";
				case ETunerType.DVB_OVER_IP: return "DVB over IP";
				default: return type.ToString();
			}
		}

		/// <summary>
		/// The switched-on network sources and device modules (OnlyStarted); extCanBeEmpty adds
		/// every source that could be switched on; skipNonBdaDevices keeps only the simple ones.
		/// </summary>
		public static List<DeviceInfoWrapper> GetDeviceList(EGetParams p, bool ui)
		{
			var list = new List<DeviceInfoWrapper>();
			var all = NetProviders.GetAllList();
			foreach (DeviceIDWT id in EnabledNetDevicesList.ReadNetDeviceList())
			{
				NetProviders.MetaProvider meta = NetProviders.CreateMetaProvider(id, all);
				if (meta == null)
					continue;
				var w = new DeviceInfoWrapper(meta, true);
				w.m_ID = id;
				list.Add(w);
			}
			if (p != EGetParams.OnlyStarted)
			{
				foreach (NetProviders.MetaProvider meta in all)
				{
					bool present = list.Exists(w => w.m_ID.m_ID.CompareDeviceIDDependedFromProvider(meta.m_BaseDeviceID.m_ID));
					// A kind that may be added more than once stays offered (adding makes a new ID).
					if (!present || meta.IsMultiInstance())
						list.Add(new DeviceInfoWrapper(new NetProviders.MetaProvider(meta), false));
				}
			}
			var enabledOther = EnabledOtherDevicesList.ReadOtherDeviceList(false, false);
			foreach (DeviceInfo d in EnabledOtherDevicesList.GetNotNetworkDeviceList(p == EGetParams.OnlyStarted))
			{
				var w = new DeviceInfoWrapper(d);
				if (p != EGetParams.OnlyStarted)
					w.Enabled = enabledOther.Exists(e => d.m_DllNameID != null && e.m_DllNameID.StrictSame(d.m_DllNameID));
				if (p == EGetParams.skipNonBdaDevices && !TvSourcesManager.IsGoodDeviceForSimple(w))
					continue;
				list.Add(w);
			}
			return list;
		}

		/// <summary>
		/// Saves which sources are switched on, and has the engine start the switched-on device modules.
		/// </summary>
		public static void Set(List<DeviceInfoWrapper> list)
		{
			var net = new List<DeviceIDWT>();
			var other = new List<DeviceInfo>();
			foreach (DeviceInfoWrapper w in list)
			{
				if (w == null || !w.Enabled)
					continue;
				if (w.IsNetProvider)
					net.Add(w.m_ID);
				else if (w.m_Info != null)
				{
					// saved as started (Unknown taken as started, as StartDevicesAndUpdateTuners2 saves them): the engine's start runs only those
					if (w.m_Info.m_State == EState.Unknown)
						w.m_Info.m_State = EState.Started;
					other.Add(w.m_Info);
				}
			}
			EnabledNetDevicesList.SaveNetDeviceList(net);
			EnabledOtherDevicesList.SaveEnabledDeviceList(other);
			TvSourcesManager._m.StartNotNetworkDevices2(other.ConvertAll(d => d.m_DllNameID));
		}
	}
}
