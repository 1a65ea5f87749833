using Providers.Devices;
using Providers.OTTBase;
using Providers.SyneNia;

namespace Providers
{
	/// <summary>
	/// The SyneNia service source: account (login, password, parental password), its settings,
	/// stream URLs and guide from the service's API.
	/// </summary>
	public class SyneNiaProviderType : OTTBaseProviderType
	{
		private readonly ApiManager m_Api;

		public SyneNiaProviderType()
			: base(NetProviders.g_SyneNia.m_BaseDeviceID)
		{
			m_Api = new ApiManager(this);
			m_TvProvider = new OTTBaseProvider(GetDeviceIDWT(), this);
		}

		internal override ApiManagerBase GetApiManager()
		{
			return m_Api;
		}

		internal override ApiCommand CreateGuideCommand(OTTBaseProvider p)
		{
			return new SyneNia.API.GuideCommand(m_Api, p);
		}

		/// <summary>
		/// Hint for the TV sources list: the services this API serves.
		/// </summary>
		public static string GetProvidersTextList()
		{
			return NetProviders.g_SyneNia.Caption;
		}

		public override bool IsRequestParentPassword()
		{
			return true;
		}

		public override bool IsPossibleRequestAccountInformation()
		{
			return false;
		}
	}
}
