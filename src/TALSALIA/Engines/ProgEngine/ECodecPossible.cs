/*
 * Codec capability bit flags: audio codecs use bits 0 to 4 and video codecs bits 8 to 10.
 */
using System;

namespace TALSALIA.Engines.ProgEngine;

[Flags]
public enum ECodecPossible // должен быть совместим с EUserChangedFlags!
{
	/// <summary>
	/// NotInited is 0x0FFFFFFF, every bit below 28 set, so HasFlag is true for every codec;
	/// ECP_NONE is bit 28, outside that range.
	/// </summary>
	NotInited		= 268435455,
	ECP_NONE		= 268435456,
	ECP_AUDIO_MPG	= 0x0001,
	ECP_AUDIO_AAC	= 0x0002,
	ECP_AUDIO_AC3	= 0x0004,

	ECP_AUDIO_EAC3	= 0x0008,
	ECP_AUDIO_AC3_SPDIF = 0x0010,

	ECP_VIDEO_MPEG2	= 0x0100,
	ECP_VIDEO_H264	= 0x0200,
	ECP_VIDEO_H265	= 0x0400,
}
