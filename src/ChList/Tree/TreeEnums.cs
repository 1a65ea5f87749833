/*
 * Enumerations for channel-tree display: number columns as flags, grouping, sorting, tree flags
 * and layout style.
 */
using System;

namespace ChList.Tree;

[Flags]
public enum EChannelNumberMode
{
	None = 0,
	Numbers = 1,
	SatPositions = 2,
	Bitrates = 4,
	NoEpgStateAndNumbersField = 8,
}

/// <summary>
/// Several names are aliases: NoGroups and GroupsCountN_NoGroup equal None (4), GroupsCountN equals
/// ProviderName (2), GroupsFromColumn equals Folder (8).
/// </summary>
public enum EGroupType
{
	Source = 0,
	NetworkName2 = 1,
	ProviderName = 2,
	Transponder = 3,
	None = 4,
	ImportedTime = 5,
	HostOrIP = 6,
	Genre = 7,
	Folder = 8,
	Performers = 9,
	Album = 10,
	NoGroups = None,
	GroupsCountN_NoGroup = None,
	GroupsCountN = ProviderName,
	GroupsFromColumn = Folder,
}

public enum ESortType
{
	/// <summary>
	/// Unsort is -1 and value 6 is unassigned; Genre through Album share values 7 to 10 with the
	/// same names in EGroupType.
	/// </summary>
	Unsort = -1,
	Caption = 0,
	Number = 1,
	Type = 2,
	Popularity = 3,
	AsInSource = 4,
	Time = 5,
	Genre = 7,
	Folder = 8,
	Performers = 9,
	Album = 10,
	DEFAULT_AS_IN_SOURCE = AsInSource,
}

[Flags]
public enum ETreeFlags
{
	None = 0,
	CompactStyle = 1,
}

public enum ETreeLayoutStyle
{
	Normal,
	LargeNormal,
	Grid,
	Compact,
	NotUseChannelLogos
}
