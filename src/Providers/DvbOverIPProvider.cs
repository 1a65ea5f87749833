using BaseTypes;

namespace Providers
{
	/// <summary>
	/// DVB over IP: a playlist of the multicast/HTTP transport streams of a network head end; the
	/// streams are demultiplexed like a tuner's.
	/// </summary>
	public class DvbOverIPProvider : CustomListProvider
	{
		public DvbOverIPProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
			ProviderParams.m_bDisableSdtParser = false;
		}

		public override AvailableFunctions GetAvailableFunctions()
		{
			return base.GetAvailableFunctions() | AvailableFunctions.Teletext | AvailableFunctions.PossibleChannelNumberFromSID;
		}

		/// <summary>
		/// The streams of the playlist are the transponders to scan: the list is named by its url.
		/// </summary>
		public override Satellite.CTransponderListID GetTransponderListID()
		{
			return new Satellite.CTransponderListID(ETunerType.IPTV, GetChannelListM3uUrl());
		}

		/// <summary>
		/// True when no other DVB over IP source is in the TV sources.
		/// </summary>
		public bool IsOnlyOneProviderTypeWithSameNetBase()
		{
			var list = new System.Collections.Generic.List<Provider>();
			TvSourcesManager._m.PublicGetProviders(list, EGetProvidersType.All);
			foreach (Provider p in list)
			{
				if (p != this && p.GetDeviceID().IsSameNetBase2(GetDeviceID()))
					return false;
			}
			return true;
		}
	}

	public class DvbOverIPProviderType : CustomListProviderType
	{
		public DvbOverIPProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_SingleProvider = new DvbOverIPProvider(devID, this);
		}
	}
}
