using BaseTypes;

namespace Providers
{
	/// <summary>
	/// The IPTV client source: one M3U/XSPF playlist at a URL or in a file.
	/// </summary>
	public class IptvProvider : CustomListProvider
	{
		public IptvProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
		}
	}

	public class IptvProviderType : CustomListProviderType
	{
		public IptvProviderType(DeviceIDWT devID)
			: base(devID)
		{
			if (GetType() == typeof(IptvProviderType))
				m_SingleProvider = new IptvProvider(devID, this);
		}

		public override bool IsDefaultCaptionByHost()
		{
			return true;
		}
	}
}
