namespace BaseEngine;

/// <summary>How a channel is set on a graph.</summary>
public enum ESetChildChannelMode
{
	Normal = 0,
	Child = 1,
	Root = 2,
	Current = 3,
	BackgroundRecord = 4,
	Background2 = 5,
	OnlyTestForChild = 6,
	UpdateChannelLngStreams = 7,
	UpdateChannelCaption = 8
}
