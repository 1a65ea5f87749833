using Providers.OTTBase;

namespace Providers.KartinaTV.API
{
	/// <summary>
	/// {server}/xml/logout of the session.
	/// </summary>
	class LogoutCommand : LogoutBaseCommand
	{
		internal LogoutCommand(ApiManagerBase m)
			: base(m)
		{
		}

		protected override string MakeUrl()
		{
			return string.Format("{0}/xml/logout?{1}={2}", ApiManagerBase.GetProviderType().ApiServerUrl, ApiManagerBase.m_Session2.m_SidName, ApiManagerBase.m_Session2.m_SID);
		}
	}
}
