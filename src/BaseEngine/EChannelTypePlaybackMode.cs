namespace BaseEngine;

/// <summary>What kind of content a graph plays.</summary>
public enum EChannelTypePlaybackMode
{
	None = 0,
	TvChannel = 1,
	TVChannel = TvChannel,
	RadioChannel = 2,
	VideoFile = 3,
	AudioFile = 4
}
