using BaseTypes;
using Providers.OTTBase;
using Providers.TVClub;

namespace Providers
{
	/// <summary>
	/// The TV Club service: channel list and stream URLs from its API (token from login and
	/// password), at the API server of the source settings.
	/// </summary>
	public class TVClubProviderType : OTTBaseProviderType
	{
		public TVClubProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_TvProvider = new OTTBaseProvider(devID, this);
		}

		internal override ApiManagerBase GetApiManager()
		{
			return TVClubApiManager._m;
		}

		internal override ApiCommand CreateChannelListCommand(OTTBaseProvider p)
		{
			return new Providers.TVClub.API.ChannelListCommand(p);
		}

		public override bool IsRequestParentPassword()
		{
			return true;
		}

		public override bool IsRequestSetup()
		{
			return string.IsNullOrEmpty(m_Login);
		}
	}
}
