using System;
using BaseTypes;

namespace Providers.Devices
{
	/// <summary>
	/// Device IDs of the virtual (network) sources. A net device ID is the net provider kind
	/// (SubID) plus an instance number (DllID); sources that can be added several times get a free
	/// instance number.
	/// </summary>
	public static class VirtualDevID
	{
		public static DeviceIDWT g_InternetTVDeviceID = new DeviceIDWT(1, ENetProvID.InternetTV, ETunerType.IPTV);
		public static DeviceIDWT g_BaseInternetTVDeviceID = g_InternetTVDeviceID;
		public static DeviceIDWT g_InternetRadioDeviceID = new DeviceIDWT(2, ENetProvID.InternetTV, ETunerType.IPTV);
		public static DeviceIDWT g_InternetTVUserDeviceID = new DeviceIDWT(3, ENetProvID.InternetTV, ETunerType.IPTV);
		[Obsolete("old user html list")]
		public static DeviceIDWT g_InternetTVMyHtmlDeviceID = new DeviceIDWT(4, ENetProvID.InternetTV, ETunerType.IPTV);
		public static DeviceIDWT g_InternetTVShortDemoDeviceID = new DeviceIDWT(5, ENetProvID.InternetTV, ETunerType.IPTV);
		public static DeviceIDWT g_KartinaTvDeviceID = new DeviceIDWT(1, ENetProvID.KartinaTv, ETunerType.IPTV);
		public static DeviceIDWT g_KartinaVodDeviceID = new DeviceIDWT(2, ENetProvID.KartinaTv, ETunerType.IPTV);
		public static DeviceIDWT g_RodinaTvDeviceID = new DeviceIDWT(1, ENetProvID.RodinaTV, ETunerType.IPTV);
		public static DeviceIDWT g_RodinaVodDeviceID = new DeviceIDWT(2, ENetProvID.RodinaTV, ETunerType.IPTV);
		public static DeviceIDWT g_BaseTorrentTVDeviceID = new DeviceIDWT(1, ENetProvID.TorrentTV, ETunerType.IPTV);
		public static DeviceIDWT g_YouTubeVodDeviceID = new DeviceIDWT(2, ENetProvID.YouTube, ETunerType.OnlineTV);
		public static DeviceIDWT g_GetUrlVod = new DeviceIDWT(2, ENetProvID.VodList, ETunerType.IPTV);

		/// <summary>
		/// A device ID of the same kind whose instance number no saved or loaded source uses yet.
		/// </summary>
		public static DeviceIDWT GetUniqDeviceID(DeviceIDWT baseID)
		{
			var used = EnabledNetDevicesList.ReadNetDeviceList();
			for (ushort n = 1; n < 0x7FFF; n++)
			{
				var id = new DeviceIDWT(n, baseID.m_ID.NetProviderID, baseID.m_TunerType);
				if (!used.Exists(d => d.m_ID.All == id.m_ID.All) && TvSourcesManager._m.GetTunerForDevice(id.m_ID) == null)
					return id;
			}
			return baseID;
		}
	}
}
