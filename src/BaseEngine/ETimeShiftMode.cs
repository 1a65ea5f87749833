namespace BaseEngine;

/// <summary>Which channels get a time-shift buffer; stored as an int in the ini.</summary>
public enum ETimeShiftMode
{
	NoBuffer = 0,
	OneChannel = 1,
	CurrentOnly = OneChannel,
	AllChannels = 2
}
