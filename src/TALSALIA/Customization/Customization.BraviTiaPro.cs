/*
 * Edition setup whose constructor replaces the default provider parameters, so a new provider
 * defaults to the g_XtreamCodes device with a preset host and caption.
 */
using Providers.Devices;

namespace TALSALIA.Customization
{
    class BraviTiaProCustom : BaseCustom
    {
        public BraviTiaProCustom()
        {
            CpcEnginesCustomManager.g_DefaultProviderParams = new CpcEnginesCustomManager.DefaultProviderParams()
            {
                DeviceID = Providers.Devices.NetProviders.g_XtreamCodes.m_BaseDeviceID.m_ID,
                Host = "http://woodgrove.example:8000",
                Caption = "Woodgrove"
            };
        }
    }
}
