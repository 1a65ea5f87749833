namespace UIC.ChannelList
{
	/// <summary>
	/// Layout constants of the channel rows; Dimentions imports it (using static), no member is read yet.
	/// </summary>
	public static class ChannelLayout
	{
	}
}
