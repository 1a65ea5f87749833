namespace BaseEngine;

/// <summary>Container of a recording; stored as an int in the ini.</summary>
public enum ERecordFormat
{
	RT_TS = 0,
	RT_MPEG = 1,
	RT_MPA = 2,
	RT_MP4 = 3,
	RT_MKV = 4,
	RT_WMV = 5,
	RT_WMA = 6,
	RT_FLV = 7
}
