/*
 * Names the playback engines, numbered implicitly from None = 0 to LibVLC = 9.
 */
namespace TALSALIA.Engines
{
	public enum EPlaybackEngineType
	{
		None,
		ProgDvbEngine,
		MediaPlayer,
		Chromecast,
		ChromecastPlus,
		ExternalPlayer,
		ExternalPlayerPlus,
		ExternalPlayerAfterBack,
		UiExoPlayer,
		LibVLC
	}
}
