/*
 * Converts tuner types between the older enum and the current one. It also sorts current tuner
 * types into groups by their upper four bits (mask 0xF0). Codes without a counterpart in the other
 * enum map to TUNER_ERROR. FromOldIfNeed accepts a raw byte of either kind: values up to 15 are
 * read as old codes, and larger ones are taken as current values.
 */
using System.Xml.Serialization;

namespace BaseTypes
{
	public class TunerTypes
	{
		public static ETunerType FromOld(EOldTunerTypes t)
		{
			switch (t)
			{
			default:
				return ETunerType.TUNER_ERROR;
			case EOldTunerTypes.DVB_S:
				return ETunerType.DVB_S;
			case EOldTunerTypes.DVB_C:
				return ETunerType.DVB_C;
			case EOldTunerTypes.DVB_T:
				return ETunerType.DVB_T;
			case EOldTunerTypes.IPTV:
				return ETunerType.IPTV;
			case EOldTunerTypes.ATSC:
				return ETunerType.ATSC;
			case EOldTunerTypes.OnlineTV:
				return ETunerType.OnlineTV;
			case EOldTunerTypes.ISDB_T:
				return ETunerType.ISDB_T;
			case EOldTunerTypes.LocalFiles:
				return ETunerType.LocalFiles;
			case EOldTunerTypes.DVB_OVER_IP:
				return ETunerType.DVB_OVER_IP;
			case EOldTunerTypes.UNKNOW:
				return ETunerType.UNKNOW;
			}
		}

		public static ETunerType FromOldIfNeed(byte t)
		{
			// Stored bytes of 15 or less are old codes and are translated. Anything higher passes
			// through unchanged as a current value, for example 0x21 stays 0x21.
			if (t <= 15)
			{
				switch ((EOldTunerTypes)t)
				{
				default:
					return ETunerType.TUNER_ERROR;
				case EOldTunerTypes.DVB_S:
					return ETunerType.DVB_S;
				case EOldTunerTypes.DVB_C:
					return ETunerType.DVB_C;
				case EOldTunerTypes.DVB_T:
					return ETunerType.DVB_T;
				case EOldTunerTypes.IPTV:
					return ETunerType.IPTV;
				case EOldTunerTypes.ATSC:
					return ETunerType.ATSC;
				case EOldTunerTypes.OnlineTV:
					return ETunerType.OnlineTV;
				case EOldTunerTypes.ISDB_T:
					return ETunerType.ISDB_T;
				case EOldTunerTypes.LocalFiles:
					return ETunerType.LocalFiles;
				case EOldTunerTypes.DVB_OVER_IP:
					return ETunerType.DVB_OVER_IP;
				case EOldTunerTypes.UNKNOW:
					return ETunerType.UNKNOW;
				}
			}
			return (ETunerType)t;
		}

		public static EOldTunerTypes ToOld(ETunerType t)
		{
			switch (t)
			{
			case ETunerType.DVB_S:
				return EOldTunerTypes.DVB_S;
			case ETunerType.DVB_C:
				return EOldTunerTypes.DVB_C;
			case ETunerType.DVB_T:
				return EOldTunerTypes.DVB_T;
			case ETunerType.IPTV:
				return EOldTunerTypes.IPTV;
			case ETunerType.ATSC:
				return EOldTunerTypes.ATSC;
			case ETunerType.OnlineTV:
				return EOldTunerTypes.OnlineTV;
			case ETunerType.ISDB_T:
				return EOldTunerTypes.ISDB_T;
			case ETunerType.DVB_OVER_IP:
				return EOldTunerTypes.DVB_OVER_IP;
			case ETunerType.LocalFiles:
				return EOldTunerTypes.LocalFiles;
			case ETunerType.UNKNOW:
				return EOldTunerTypes.UNKNOW;
			default:
				return EOldTunerTypes.TUNER_ERROR;
			}
		}

		public static bool IsHwTuner(ETunerType t)
		{
			// Only the high nibble counts: for example 0x21 and 0x2F both have nibble 0x20 and are
			// net tuners, while 0x1X values are hardware tuners.
			return (t & (ETunerType)240) == (ETunerType)16;
		}

		public static bool IsNet(ETunerType t)
		{
			return (t & (ETunerType)240) == (ETunerType)32;
		}

		public static bool IsFile(ETunerType t)
		{
			return (t & (ETunerType)240) == ETunerType.GROUP_FILES;
		}

		public static bool IsOther(ETunerType t)
		{
			return (t & (ETunerType)240) == ETunerType.GROUP_OTHER;
		}
	}
}
