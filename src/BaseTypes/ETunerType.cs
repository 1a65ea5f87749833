/*
 * Codes tuner kinds by high nibble: 0x1x broadcast tuners, 0x2x network sources, 0x3x files, 0x4x
 * other, and 0xFF for error.
 */
namespace BaseTypes;

public enum ETunerType
{
	GROUP_FILES  = 0x30,
	GROUP_OTHER  = 0x40,

	TUNER_ERROR  = 0xFF,
	DVB_S        = 0x11,
	DVB_C        = 0x12,
	DVB_T        = 0x13,
	ATSC		 = 0x14,
	ISDB_T       = 0x15,
	ATSC_C       = 0x16,
	ATSC_T       = 0x17,
	ATSC_3       = 0x18,
	IPTV         = 0x21,
	DVB_OVER_IP  = 0x22,
	OnlineTV     = 0x23,
	/// <summary>
	/// Alias of OnlineTV, so both names are 0x23 and a switch cannot list both.
	/// </summary>
	Internet     = OnlineTV,
	LocalFiles   = 0x31,
	UNKNOW       = 0x41
}
