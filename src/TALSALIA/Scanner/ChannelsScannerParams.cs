using System.Collections.Generic;
using BaseTypes;

namespace TALSALIA.Scanner
{
	/// <summary>
	/// What a scan runs on: the provider (its device and transponder list) and, for blind
	/// searches, the transponders to probe in place of the provider's own.
	/// </summary>
	public class ChannelsScannerParams
	{
		public Providers.Provider m_Provider;
		public List<TransponderInfo> m_TransponderList;

		public ChannelsScannerParams(Providers.Provider provider)
		{
			m_Provider = provider;
		}
	}
}
