namespace BaseTypes;

/// <summary>Channel flags, the low byte of Channel0.m_FlagsRaw.</summary>
[System.Flags]
public enum EChFlags : byte
{
	NONE = 0,
	Scrambled = 0x01,
	Unused_Favorite0 = 0x02,
	Selected = 0x04,
	AdultChannel = 0x08,
	LoginPassword = 0x10,
	IsDynamicEpg = 0x20,
	IsCurrentPlaybackFile = 0x40,
	/// <summary>Flags set by the user, kept when a channel is updated from a scan or an import.</summary>
	ManualFlagsMask = Unused_Favorite0 | AdultChannel | IsCurrentPlaybackFile
}
