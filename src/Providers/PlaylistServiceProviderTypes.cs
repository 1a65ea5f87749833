using BaseTypes;
using Providers.Devices;

namespace Providers
{
	/// <summary>
	/// Services that give their channels as a playlist at a URL from the user's account page:
	/// each is an IPTV source of its own kind (own caption and icon in the TV sources).
	/// </summary>
	public class PlaylistServiceProviderType : CustomListProviderType
	{
		public PlaylistServiceProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_SingleProvider = new IptvProvider(devID, this);
		}
	}

	public class EdemTvProviderType : PlaylistServiceProviderType
	{
		public EdemTvProviderType(DeviceIDWT devID) : base(devID) { }
	}

	public class TorrentTVProviderType : PlaylistServiceProviderType
	{
		public TorrentTVProviderType() : base(VirtualDevID.g_BaseTorrentTVDeviceID) { }
	}

	public class TolkunTVProviderType : PlaylistServiceProviderType
	{
		public TolkunTVProviderType() : base(NetProviders.g_TolkunTV.m_BaseDeviceID) { }
	}

	public class NascheTVProviderType : PlaylistServiceProviderType
	{
		public NascheTVProviderType() : base(NetProviders.g_NascheTV.m_BaseDeviceID) { }
	}

	public class RodnoeTVProviderType : PlaylistServiceProviderType
	{
		public RodnoeTVProviderType() : base(NetProviders.g_RodnoeTV.m_BaseDeviceID) { }
	}

	public class OttClubProviderType : PlaylistServiceProviderType
	{
		public OttClubProviderType() : base(NetProviders.g_OttClub.m_BaseDeviceID) { }
	}

	public class MegogoProviderType : PlaylistServiceProviderType
	{
		public MegogoProviderType(DeviceIDWT devID) : base(devID) { }
	}

	public class CustomORSProviderType : PlaylistServiceProviderType
	{
		public CustomORSProviderType(DeviceIDWT devID) : base(devID) { }
	}
}
