/*
 * Packs a device identity into one 32-bit value: the high 16 bits are the DLL ID and the low 16
 * bits are the sub ID. Bit 31 is a net-device flag that is set when the device is not a net
 * device, so it overlaps the top bit of the DLL ID. Net devices read their provider from the sub
 * ID. Comparisons either use the whole value or only the low 16 bits, depending on the provider
 * and on whether the device is multi-instance.
 */
using Providers.Devices;

namespace BaseTypes
{
	public struct DeviceID
	{
		public uint All;

		public bool IsNetDevice
		{
			get
			{
				// All is widened to ulong here, so only bit 31 can match the mask; a clear bit 31
				// means a net device.
				return (All & 0xFFFFFFFF80000000uL) == 0;
			}
			set
			{
				All = (All & 0x7FFFFFFFu) | (value ? 0u : 0x80000000u);
			}
		}

		public ushort SubID
		{
			get
			{
				return (ushort)(All & 0xFFFF);
			}
			set
			{
				All = (All & 0xFFFF0000u) | value;
			}
		}

		public ushort DllID
		{
			get
			{
				return (ushort)(All >> 16);
			}
			set
			{
				// Writing a DLL ID of 0x8000 or more also sets bit 31, which makes IsNetDevice
				// false.
				All = (All & 0xFFFFu) | (uint)((uint)value << 16);
			}
		}

		public ENetProvID NetProviderID
		{
			get
			{
				if (!IsNetDevice)
				{
					return ENetProvID.None;
				}
				return (ENetProvID)SubID;
			}
		}

		public int Compare(DeviceID dev)
		{
			return (int)(All - dev.All);
		}

		public bool IsSameNetBase2(DeviceID dev)
		{
			return (All & 0xFFFF) == (dev.All & 0xFFFF);
		}

		public bool IsMultiInstance => NetProviders.IsMultiInstanceDevice(this);

		public bool IsNeedStrictCompare
		{
			get
			{
				if (NetProviderID != ENetProvID.Template)
				{
					return IsMultiInstance;
				}
				return true;
			}
		}

		/// <summary>
		/// Loose example: DllID 3 / SubID 5 matches DllID 7 / SubID 5; under a strict compare they
		/// differ.
		/// </summary>
		public bool CompareDeviceIDDependedFromProvider(DeviceID other)
		{
			if (!IsNeedStrictCompare)
			{
				return IsSameNetBase2(other);
			}
			return All == other.All;
		}

		public static DeviceID Empty => new DeviceID(0u);

		public bool IsEmpty()
		{
			return All == 0;
		}

		public DeviceID(uint v)
		{
			All = v;
		}

		public DeviceID(ushort dllid, ENetProvID subid)
		{
			All = (uint)(dllid << 16 | (ushort)subid);
		}

		/// <summary>
		/// Clearing the high half also clears bit 31, so the result always reads as a net device.
		/// </summary>
		public DeviceID GetNetBaseDeviceID()
		{
			return new DeviceID(All & 0xFFFFu);
		}
	}
}
