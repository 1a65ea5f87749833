/*
 * Packs four DVB tuning parameters into one uint, one byte each: modulation, FEC, pilot, and
 * roll-off from the lowest byte upward.
 */
namespace BaseTypes
{
	public struct DvbModulationPack
	{
		public uint Value;

		public EModulationValues Modulation
		{
			get
			{
				return (EModulationValues)(Value & 0xFFu);
			}
			set
			{
				// The enum value must fit in a byte; a larger value would spill into the next
				// field's bits, and the same holds for each setter below.
				Value = (uint)((Value & 0xFFFFFFFFFFFFFF00uL) | (uint)value);
			}
		}

		public EFecValues FEC
		{
			get
			{
				return (EFecValues)((Value >> 8) & 0xFF);
			}
			set
			{
				Value = (uint)((Value & 0xFFFFFFFFFFFF00FFuL) | (uint)((int)value << 8));
			}
		}

		public EPilotValues Pilot
		{
			get
			{
				return (EPilotValues)((Value >> 16) & 0xFF);
			}
			set
			{
				Value = (uint)((Value & 0xFFFFFFFFFF00FFFFuL) | (uint)((int)value << 16));
			}
		}

		public ERollOffValues RollOff
		{
			get
			{
				return (ERollOffValues)((Value >> 24) & 0xFF);
			}
			set
			{
				Value = (Value & 0xFFFFFFu) | (uint)((int)value << 24);
			}
		}
	}
}
