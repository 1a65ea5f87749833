namespace BaseEngine;

/// <summary>Kind of a playback, from the engine's time-shift status.</summary>
public enum EPlaybackType
{
	PT_Channel = 0,
	PT_ChannelWithoutTimeShift = 1,
	PT_File = 2
}
