/*
 * Provider enums: properties-dialog kind, available-function flags and provider-query flags.
 */
using System;

namespace Providers;

public enum EChannelPropertesDlgType
{
	Unknown,
	DvbChannel
}

[Flags]
public enum AvailableFunctions
{
	None		= 0,

	Mosaic								= 1,
	DiseqPositioner						= 2,
	VOD									= 4,
	CAM									= 8,
	DvbScan								= 16,
	DynamicUrl							= 32,
	Teletext							= 64,
	SubChannels							= 128,
	Transponders						= 256,
	PossibleChannelNumberFromSID		= 512,
	Plugins								= 1024,
	SavePlaylist						= 2048,
	Subtitles							= 4096,
	TsDemux								= 8192,
	DvbTuner							= 16384,
	Modules								= 32768,
	UpdateAfterNewTransponderFiles		= 65536,
	HideTranspondersInScanner			= 131072,
	Guide								= 262144,
	VisibleUrl							= 524288,

	/// <summary>
	/// Combines Modules, TsDemux and Subtitles: 32768 + 8192 + 4096 = 45056; each is a single bit,
	/// so + gives the same as |.
	/// </summary>
	NetworkTSFucnions =	32768 + 8192 + 4096,
	/// <summary>
	/// Sets all 28 low bits, so HasFlag is true for every flag above, the highest being 524288.
	/// </summary>
	ALL = 0x0FFFFFFF
}

[Flags]
public enum EGetProvidersType
{
	None				= 0,
	VOD					= 2,
	Disabled			= 8,
	ScanAndUpdateProviderOnly = 16,
	Service				= 32,

	/// <summary>
	/// NormalProviders2 = 2 | 16 = 18; All = 2 | 8 | 16 | 32 = 58.
	/// </summary>
	NormalProviders2	= VOD | ScanAndUpdateProviderOnly,
	All					= VOD | Disabled | ScanAndUpdateProviderOnly | Service
}
