namespace Providers.OTTBase
{
	/// <summary>
	/// Events of the OTT sources.
	/// </summary>
	public static class OTTEvents
	{
		/// <summary>
		/// The guide of one channel was just updated.
		/// </summary>
		public delegate void EpgChannelUpdatedEventHandler(BaseTypes.ChannelID id);
	}
}
