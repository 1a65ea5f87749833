/*
 * Declares a 64-bit flags set of channel-list capabilities, and the modes for updating a channel
 * list.
 */
using System;

namespace ChList;

[Flags]
public enum EListCaps : long
{
	N = 0,
	Open = 1,
	OpenNewWindow = 2,
	RecordInBackGround = 4,
	Rename = 8,
	Favorites = 16,
	OpenFileByOtherApp = 32,
	RedoUndo = 64,
	MoveTo = 128,
	CopyTo = 256,
	Delete = 512,
	Undelete = 1024,
	Copy = 2048,
	Paste = 4096,
	Cut = 8192,
	ChannelPropertesDlg = 16384,
	SortBy = 32768,
	GroupBy = 65536,
	ListPropertesDlg = 131072,
	NewFolderChannel = 262144,
	Renumber = 524288,
	OpenYoutubeChannel = 1048576,
	Shuffle = 2097152,
	SkipCounter = 4194304,
	Repeat = 16777216,
	DislikedPresent = 33554432,
	SatellitePresent = 67108864,
	NoVideoChannels = 134217728,
	/// <summary>
	/// From bit 28 on, values are written as 1L shifts; bits 31 to 34 exceed int, which is why the
	/// enum's base type is long.
	/// </summary>
	Sortable = 1L << 28,
	RenameChannel = 1L << 29,
	FavoritesMenu = 1L << 30,
	RecordList = 1L << 31,
	ProgramGuide = 1L << 32,
	GuideDatesList = 1L << 33,
	AddTreeMenu = 1L << 34,
}

/// <summary>
/// Picks how an update is applied: with a dialog, without one, or adding only new entries.
/// </summary>
public enum EUpdateChannelsMode
{
	UpdateDialog,
	UpdateWithoutDialog,
	OnlyAddNew
}
