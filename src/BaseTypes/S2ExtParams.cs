/*
 * Packs DVB-S2 extended parameters into one uint. Bits 0–17 hold the PLS code and bits 18–19 the
 * PLS type. Bit 20 is the PLS control flag, bit 21 the stream-ID control flag and bit 22 the
 * stream auto-mode flag. Bits 24–31 hold the stream ID.
 */
namespace BaseTypes
{
	public struct S2ExtParams
	{
		public uint Value;

		public bool MultiInputStreamAutoMode
		{
			get
			{
				return (Value & 0x400000) != 0;
			}
			set
			{
				Value = (Value & 0xFFBFFFFFu) | (uint)(value ? 4194304 : 0);
			}
		}

		public bool MultiInputStreamIDCtl
		{
			get
			{
				return (Value & 0x200000) != 0;
			}
			set
			{
				Value = (Value & 0xFFDFFFFFu) | (uint)(value ? 2097152 : 0);
			}
		}

		public byte MultiInputStreamID
		{
			get
			{
				return (byte)((Value & 0xFF000000u) >> 24);
			}
			set
			{
				Value = (Value & 0xFFFFFFu) | (uint)((uint)value << 24);
			}
		}

		public uint PLSCode
		{
			get
			{
				return Value & 0x3FFFFu;
			}
			set
			{
				// The value is ORed without masking, so it must fit in 18 bits or it overwrites
				// the PLS type and flags.
				Value = (Value & 0xFFFC0000u) | value;
			}
		}

		public EPhysycalLayerScramblingType PLSType
		{
			get
			{
				return (EPhysycalLayerScramblingType)((Value & 0xC0000) >> 18);
			}
			set
			{
				Value = (Value & 0xFFF3FFFFu) | (uint)((int)value << 18);
			}
		}

		public bool PLSCtl
		{
			get
			{
				return (Value & 0x100000) != 0;
			}
			set
			{
				Value = (Value & 0xFFEFFFFFu) | (uint)(value ? 1048576 : 0);
			}
		}

		/// <summary>
		/// All fields are zero except auto mode and the Gold scrambling type.
		/// </summary>
		public static S2ExtParams GetAutoPlpValue()
		{
			return new S2ExtParams
			{
				Value = 0u,
				MultiInputStreamAutoMode = true,
				PLSType = EPhysycalLayerScramblingType.Gold
			};
		}
	}
}
