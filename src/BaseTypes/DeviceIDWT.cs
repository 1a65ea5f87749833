/*
 * Pairs a device ID with the tuner type it belongs to, and exposes the ID's two 16-bit halves.
 */
using Providers.Devices;

namespace BaseTypes
{
	public struct DeviceIDWT
	{
		public DeviceID m_ID;

		public ETunerType m_TunerType;

		public ushort SubID => m_ID.SubID;

		public ushort DllID => m_ID.DllID;

		public DeviceIDWT(ushort h, ENetProvID l, ETunerType type)
		{
			m_ID = new DeviceID(h, l);
			m_TunerType = type;
		}

		/// <summary>
		/// Zero ID together with the UNKNOW tuner type.
		/// </summary>
		public static DeviceIDWT Empty()
		{
			DeviceIDWT result = default(DeviceIDWT);
			result.m_ID = DeviceID.Empty;
			result.m_TunerType = ETunerType.UNKNOW;
			return result;
		}
	}
}
