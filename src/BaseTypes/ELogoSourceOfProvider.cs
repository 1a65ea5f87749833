namespace BaseTypes;

/// <summary>Where a provider takes its channel logos from.</summary>
public enum ELogoSourceOfProvider
{
	None = 0,
	Local = 1,
	ChannelList = 2,
	Guide = 3,
	IGNORE = 0xFF
}
