namespace BaseEngine;

/// <summary>Kind of an additional stream url of a channel.</summary>
public enum EAdditionStreamUrlType
{
	Stream2 = 0,
	HlsManifest = 1,
	HlsStreamAudio = 2,
	HlsStreamSubtitles = 3
}
