namespace BaseTypes;

/// <summary>How an archive (catch-up) url of a network channel is built; stored as a byte.</summary>
public enum ECatchupType : byte
{
	None = 0,
	Shift = 1,
	Planeta_tc = 2,
	Flussonic = 3,
	Flussonic_TS = 4,
	Siptv_TvClub = 5,
	XtreamCodes = 6,
	SimpleDataListInStalker = 7
}
