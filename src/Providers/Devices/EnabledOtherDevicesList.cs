using System.Collections.Generic;
using BaseEngine.DeviceInfo;
using DeviceInfo = BaseEngine.DeviceInfo.DeviceInfo;
using BaseTypes;

namespace Providers.Devices
{
	/// <summary>
	/// The device (tuner) modules the user switched on, kept in EnabledDevices.ini; the modules
	/// present come from the native engine.
	/// </summary>
	public static class EnabledOtherDevicesList
	{
		private const string Section = "OtherDevices";

		/// <summary>
		/// The saved modules; onlyStartedState keeps those saved as started, withNetwork keeps the
		/// network ones too.
		/// </summary>
		public static List<DeviceInfo> ReadOtherDeviceList(bool onlyStartedState, bool withNetwork)
		{
			var ini = EnabledNetDevicesList.Ini;
			var list = new List<DeviceInfo>();
			int n = ini.ReadInt(Section, "Count", 0);
			for (int i = 0; i < n; i++)
			{
				var d = new DeviceInfo();
				d.m_DllNameID = new DevDllNameID() { DllNameID = ini.ReadString(Section, "Dll" + i, ""), SubID = (ushort)ini.ReadInt(Section, "Sub" + i, 0) };
				d.m_ID.m_ID.All = (uint)ini.ReadInt(Section, "Dev" + i, 0);
				d.m_ID.m_TunerType = (ETunerType)ini.ReadInt(Section, "Type" + i, 0);
				d.m_Name2 = ini.ReadString(Section, "Name" + i, "");
				d.m_State = (EState)ini.ReadInt(Section, "State" + i, (int)EState.Started);
				if (string.IsNullOrEmpty(d.m_DllNameID.DllNameID))
					continue;
				if (onlyStartedState && d.m_State != EState.Started)
					continue;
				if (!withNetwork && d.m_ID.m_ID.IsNetDevice && !d.m_ID.m_ID.IsEmpty())
					continue;
				list.Add(d);
			}
			return list;
		}

		public static void SaveEnabledDeviceList(List<DeviceInfo> list)
		{
			var ini = EnabledNetDevicesList.Ini;
			ini.WriteInt(Section, "Count", list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				DeviceInfo d = list[i];
				ini.WriteString(Section, "Dll" + i, d.m_DllNameID == null ? "" : d.m_DllNameID.DllNameID);
				ini.WriteInt(Section, "Sub" + i, d.m_DllNameID == null ? 0 : d.m_DllNameID.SubID);
				ini.WriteInt(Section, "Dev" + i, (int)d.m_ID.m_ID.All);
				ini.WriteInt(Section, "Type" + i, (int)d.m_ID.m_TunerType);
				ini.WriteString(Section, "Name" + i, d.m_Name2);
				ini.WriteInt(Section, "State" + i, (int)d.m_State);
			}
			ini.Save();
		}

		/// <summary>
		/// The tuner modules the native engine has (only the started ones, or all).
		/// </summary>
		public static List<DeviceInfo> GetNotNetworkDeviceList(bool onlyStarted)
		{
			var api = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi;
			List<DeviceInfo> list = null;
			if (api != null && TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible)
			{
				try
				{
					list = api.GetNotNetDevices(onlyStarted ? BaseEngine.EModuleListType.Started : BaseEngine.EModuleListType.Allmodules);
				}
				catch (System.Exception ex)
				{
					ProvidersManager._m.g_Log.WriteLine("GetNotNetDevices " + ex.Message);
				}
			}
			return list ?? new List<DeviceInfo>();
		}
	}
}
