namespace BaseTypes;

/// <summary>Playback path of a channel; stored as a byte (Channel.m_PlaybackTag) and in the ini files.</summary>
public enum EPlayerWay : byte
{
	Normal = 0,
	MediaPlayer = 1,
	MediaCodec = 2,
	OpenMAX = 3,
	ExoPlayer = 4,
	LibVLC = 5,
	FFmpegTvSoftware = 6,
	FFmpegTvHardware = 7,
	MediaPlayerPlusTS = 8,
	MediaPlayerPlusHls = 9,
	ExternalPlayer = 10,
	ExternalPlayerPlus = 11,
	TryExternalPlayer = 12,
	Amcodec = 13,
	DirectShowDecoder = 14,
	ChromecastPlus = 15,
	AudioSPDIF = 16,
	Apple_VideoToolbox = 17,
	MPEG_API = 18,
	InEngine = 19
}
