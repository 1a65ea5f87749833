namespace TALSALIA.Engines.SystemPlayers
{
	/// <summary>
	/// InEngine is 0, so it is the default.
	/// </summary>
	public enum EUIPlayerType
	{
		InEngine = 0, // same ProgDVB--WWW engine, by default
		MediaPlayerPlusTS = 1,
		MediaPlayerPlusHLS,
		Chromecast,
		ExternalPlayer
	}
}
