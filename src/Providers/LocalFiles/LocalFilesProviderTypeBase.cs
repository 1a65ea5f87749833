/*
 * A provider type wrapping one provider, which is exposed only for matching request flags. It also
 * provides a platform rule deciding whether a channel's file may be deleted.
 */
using System.Collections.Generic;
using BaseTypes;
using Providers.Devices;

namespace Providers.LocalFiles
{
    public class LocalFilesProviderTypeBase : ProviderType
	{
		public LocalFilesProviderTypeBase(DeviceIDWT baseDevID)
			: base(baseDevID)
		{
		}

		/// <summary>
		/// A service device is returned only for Service requests, and any other device only for
		/// ScanAndUpdateProviderOnly requests.
		/// </summary>
		public override List<Provider> GetProvidersOfTuner(EGetProvidersType type)
		{
			var result = new List<Provider>();
			if (m_SingleProvider != null)
			{
				if (NetProviders.IsServiceDevice(GetDeviceID()))
				{
					if ((type & EGetProvidersType.Service) != 0)
					{
						result.Add(m_SingleProvider);
					}
				}
				else
				{
					if ((type & EGetProvidersType.ScanAndUpdateProviderOnly) != 0)
					{
						result.Add(m_SingleProvider);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Windows platforms always allow deletion; elsewhere, only local files of the
		/// recorded-files provider may be deleted.
		/// </summary>
		public static bool IsPossibleDeleteForFile(BaseTypes.Channel ch)
		{
			if (TALSALIA.Customization.GlobalCPC.IsAnyWindowsCpcPlatform)
			{
				return true;
			}

			return ch.m_TunerType == BaseTypes.ETunerType.LocalFiles && ch.m_ID.m_DevID.NetProviderID == Devices.ENetProvID.LocalFiles_RecordedFiles;
		}
	}
}
