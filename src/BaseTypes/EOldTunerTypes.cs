namespace BaseTypes;

/// <summary>Tuner numbers of the old channel files and of the engine text protocol; TunerTypes.FromOld maps them.</summary>
public enum EOldTunerTypes : byte
{
	DVB_S = 0,
	DVB_C = 1,
	DVB_T = 2,
	ATSC = 3,
	ISDB_T = 4,
	IPTV = 5,
	DVB_OVER_IP = 6,
	OnlineTV = 7,
	LocalFiles = 8,
	UNKNOW = 9,
	TUNER_ERROR = 0xFF
}
