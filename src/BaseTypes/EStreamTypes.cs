/*
 * Numbers stream kinds; PrimaryAudio and DVBSubtitles are aliases sharing values 1 and 2.
 */
namespace BaseTypes;

public enum EStreamTypes
{
	Audio = 1,
	Subtitle = 2,
	CaSystem = 5,
	Teletext = 7,
	HlsAudio = 64,
	HlsSubtitles = 65,
	PrimaryAudio = Audio,
	DVBSubtitles = Subtitle,
}
