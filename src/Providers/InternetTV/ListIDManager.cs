using System;
using BaseTypes;
using Providers.Devices;

namespace Providers.InternetTV
{
	/// <summary>
	/// The internet TV and radio lists: their IDs, device IDs (instance number = index + 1) and
	/// captions.
	/// </summary>
	public static class ListIDManager
	{
		public static readonly string[] g_ListIDArray = { "InternetTV", "InternetRadio", "user", "MyHtml", "ShortDemo", "Adult", "Premium" };

		public static DeviceIDWT GetVirtualDeviceID(string listID)
		{
			int i = Array.IndexOf(g_ListIDArray, listID);
			return new DeviceIDWT((ushort)(i + 1), ENetProvID.InternetTV, ETunerType.IPTV);
		}

		public static string GetListID(DeviceID dev)
		{
			int i = dev.DllID - 1;
			return i >= 0 && i < g_ListIDArray.Length ? g_ListIDArray[i] : "";
		}

		public static string GetListCaption(DeviceID dev)
		{
			switch (GetListID(dev))
			{
				case "InternetTV": return "Internet TV";
				case "InternetRadio": return "Internet Radio";
				case "user": return "My list";
				case "MyHtml": return "My html list";
				case "ShortDemo": return "Demo list";
				case "Adult": return "Adult";
				case "Premium": return "Premium";
			}
			return "Internet TV";
		}
	}
}
