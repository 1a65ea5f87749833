using System;

namespace TALSALIA.Customization;

/// <summary>
/// The low three bits hold a single customer mode from 1 to 6, not independent flags, so read them
/// by masking with 0x7 and comparing; higher bits are real flags.
/// </summary>
[Flags]
public enum EEngineCustomMode // ProgDVB / WWW
{
	None         = 0x00000,
	ccVelrenor     = 0x00001,
	ccEvlano      = 0x00002,
	/// <summary>
	/// 3 equals ccVelrenor | ccEvlano, so HasFlag(ccVelrenor) is also true for this mode.
	/// </summary>
	ccVelvavel_ibc = 0x00003,
	ccAnyCustom  = 0x00004,
	ccProgMusic  = 0x00005,
	ccVostok     = 0x00006,

	ProgDVBVideoWindow = 0x4000,
	WinGetStateInMainThread = 0x8000,
	DisableModules = 0x10000,
	DisableRemoteControlModules = 0x20000,
	BmpSubtilesInFileFormat = 0x40000,
	NotForceAPforRadio = 0x80000,
	NotCreateGraph =	0x400000
}

public enum EProgTVCustomMode // ProgDVB / Win
{
	GalnoTor,
	PelroFen = GalnoTor
}
