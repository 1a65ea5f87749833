using System.Collections.Generic;
using BaseTypes;
using NoPCL;

namespace Providers.Devices
{
	/// <summary>
	/// The network sources the user switched on (their device IDs), kept in EnabledDevices.ini of
	/// the application data folder, and which of them were loaded at least once.
	/// </summary>
	public static class EnabledNetDevicesList
	{
		public static IDeviceFilter g_DeviceFilter;
		private const string FileName = "EnabledDevices.ini";
		private const string Section = "NetDevices";
		private static ProvidersConfigFile g_Ini;

		internal static ProvidersConfigFile Ini
		{
			get
			{
				if (g_Ini == null)
					g_Ini = new ProvidersConfigFile(PEMain.st.InitParameters.ApplicationDataPath.OpenFileInfo(FileName));
				return g_Ini;
			}
		}

		/// <summary>
		/// The file was replaced (settings import, reset): it is read again.
		/// </summary>
		internal static void ResetCache()
		{
			g_Ini = null;
		}

		public static List<DeviceIDWT> ReadNetDeviceList()
		{
			var list = new List<DeviceIDWT>();
			int n = Ini.ReadInt(Section, "Count", -1);
			if (n < 0)
			{
				List<DeviceIDWT> custom = g_DeviceFilter == null ? null : g_DeviceFilter.IDeviceFilter_GetCustomDeviceListOrNull();
				if (custom != null)
					list.AddRange(custom);
				foreach (var m in NetProviders.GetAllList())
				{
					if (NetProviders.IsServiceDevice(m.m_BaseDeviceID.m_ID) && !Contains(list, m.m_BaseDeviceID.m_ID))
						list.Add(m.m_BaseDeviceID);
				}
				return list;
			}
			return ReadSavedList(n);
		}

		private static List<DeviceIDWT> ReadSavedList(int n)
		{
			var list = new List<DeviceIDWT>();
			for (int i = 0; i < n; i++)
			{
				DeviceIDWT d = DeviceIDWT.Empty();
				d.m_ID.All = (uint)Ini.ReadInt(Section, "Dev" + i, 0);
				d.m_TunerType = (ETunerType)Ini.ReadInt(Section, "Type" + i, (int)ETunerType.IPTV);
				if (!d.m_ID.IsEmpty())
					list.Add(d);
			}
			return list;
		}

		public static void SaveNetDeviceList(List<DeviceIDWT> list)
		{
			Ini.WriteInt(Section, "Count", list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				Ini.WriteInt(Section, "Dev" + i, (int)list[i].m_ID.All);
				Ini.WriteInt(Section, "Type" + i, (int)list[i].m_TunerType);
			}
			Ini.Save();
		}

		private static bool Contains(List<DeviceIDWT> list, DeviceID id)
		{
			return list.Exists(d => d.m_ID.All == id.All);
		}

		public static void AddNewNetProvider(DeviceInfoWrapper info)
		{
			if (info == null)
				return;
			var list = ReadNetDeviceList();
			if (!Contains(list, info.m_ID.m_ID))
			{
				list.Add(info.m_ID);
				SaveNetDeviceList(list);
			}
		}

		public static void RemoveNetProvider(DeviceID id)
		{
			var list = ReadNetDeviceList();
			if (list.RemoveAll(d => d.m_ID.All == id.All) > 0)
				SaveNetDeviceList(list);
		}

		/// <summary>
		/// True when a source of this kind (same net base) is in the saved list.
		/// </summary>
		public static bool IsEnabledCustomDeviceInIni(DeviceID id)
		{
			// Not ReadNetDeviceList: its default list asks NetProviders.GetAllList, which asks this.
			int n = Ini.ReadInt(Section, "Count", -1);
			List<DeviceIDWT> list = n >= 0 ? ReadSavedList(n) : g_DeviceFilter == null ? null : g_DeviceFilter.IDeviceFilter_GetCustomDeviceListOrNull();
			return list != null && list.Exists(d => d.m_ID.IsSameNetBase2(id));
		}

		/// <summary>
		/// True the first time a source is loaded; with mark the load is recorded.
		/// </summary>
		public static bool IsFirstDeviceLoad(DeviceID id, bool mark)
		{
			string key = "Loaded_" + id.All.ToString("X8");
			if (Ini.ReadBool("LoadedDevices", key, false))
				return false;
			if (mark)
			{
				Ini.WriteBool("LoadedDevices", key, true);
				Ini.Save();
			}
			return true;
		}
	}
}
