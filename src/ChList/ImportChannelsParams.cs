using System.Collections.Generic;
using BaseTypes;

namespace ChList
{
	/// <summary>One import of a provider's channels into the channel base, and its result counters.</summary>
	public class ImportChannelsParams
	{
		public readonly Providers.Provider m_Provider;
		public List<Channel> Channels;
		public readonly EUpdateChannelsMode m_Mode;
		/// <summary>Channels of the source that are not in Channels are removed from the base.</summary>
		public readonly bool m_bRemoveOld;
		public readonly ShortProviderID m_ScanPoint;
		public readonly uint m_DevID;
		public int NewChannelsCounter;
		public int RemovedChannelsCounter;

		public ImportChannelsParams(Providers.Provider provider, List<Channel> channels, EUpdateChannelsMode mode, bool bRemoveOld)
		{
			m_Provider = provider;
			Channels = channels;
			m_Mode = mode;
			m_bRemoveOld = bRemoveOld;
			if (provider != null)
				m_ScanPoint = provider.GetShortProviderID();
			else if (channels != null && channels.Count > 0)
				m_ScanPoint = new ShortProviderID(channels[0]);
			m_DevID = m_ScanPoint != null ? m_ScanPoint.m_DeviceID.All : 0;
		}
	}
}
