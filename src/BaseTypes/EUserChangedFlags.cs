/*
 * Bit flags for user-changed channel settings; LogoSourceMask (96 = 32 | 64) and
 * EpgAliasSourceMask (384 = 128 | 256) each span two bits.
 */
using System;

namespace BaseTypes
{
	[Flags]
	public enum EUserChangedFlags
	{ 
		NoFlags = 0,
		Audio			= 1, 
		Subtitles	    = 2,
		Caption			= 4, 
		Number			= 8,
		Video3D			= 16,
		LogoSourceMask  = 96,
		EpgAliasSourceMask  = 384,
		EpgShift		= 512,
		UserAgent = 1024,
		All				= 0xFFFF, 
		Default = NoFlags
	}
}
