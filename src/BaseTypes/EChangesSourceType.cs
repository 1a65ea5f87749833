namespace BaseTypes;

/// <summary>
/// Who set a channel's logo or guide alias; kept in two bits of EUserChangedFlags, and a higher
/// value has priority.
/// </summary>
public enum EChangesSourceType
{
	None = 0,
	Automatic = 1,
	ChannelList = 2,
	Manual = 3
}
