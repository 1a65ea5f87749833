namespace BaseTypes;

/// <summary>Audio codec sub type of a language stream (ChannelLngStream.m_SubType).</summary>
public enum EAudioSubTypes
{
	MPEG = 0,
	MP3 = 1,
	AC3_Unknow = 2,
	AC3_Plus = 3,
	AAC_Unknow = 4,
	AAC_ADTS = 5,
	AAC_LATM = 6,
	AAC_Plus = 7,
	WMA = 8,
	WMA9Voice = 9,
	Vorbis = 10,
	FLV = 11,
	AES3 = 12
}
