using BaseTypes;

namespace Providers.InternetTV
{
	/// <summary>
	/// One entry of an internet TV list.
	/// </summary>
	public class COnlineTvChannel
	{
		public Channel Channel;
		public bool IsRadio;

		public COnlineTvChannel(Channel ch)
		{
			Channel = ch;
			IsRadio = ch.ChannelType == EChannelType.Radio;
		}
	}
}
