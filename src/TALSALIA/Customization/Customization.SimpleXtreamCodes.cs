/*
 * Edition bound to the g_XtreamCodes device. It switches that provider on and the internet-TV one
 * off, builds the default provider parameters from BaseDomain, and sends the TV-sources screen to
 * the dialog of the provider it finds.
 */
using BaseTypes;
using Providers;
using Providers.Devices;

namespace TALSALIA.Customization
{
    class SimpleXtreamCodes : BaseCustom
    {
        string BaseDomain = "http://srv.adatum.example";

        public SimpleXtreamCodes()
        {
            Providers.Devices.NetProviders.g_InternetTV.m_bEnabled = false;
            Providers.Devices.NetProviders.g_XtreamCodes.m_bEnabled = true;

            // Field initializers run before the constructor body, so BaseDomain is already set
            // when the host with port 8880 is built.
            CpcEnginesCustomManager.g_DefaultProviderParams = new CpcEnginesCustomManager.DefaultProviderParams()
            {
                DeviceID = Providers.Devices.NetProviders.g_XtreamCodes.m_BaseDeviceID.m_ID,
                Host = BaseDomain+":8880",
                Caption = "adatum"
            };
        }

        /// <summary>
        /// The lookup uses the g_XtreamCodes device. With no matching provider, the base handling
        /// runs.
        /// </summary>
        public override bool OnShowTvSources()
        {
            Provider p = ProvidersManager._m.FindProviderForDeviceID(Providers.Devices.NetProviders.g_XtreamCodes.m_BaseDeviceID.m_ID);

            if (p == null)
                return base.OnShowTvSources();

            p.GetProviderType().ShowBasicDialog(new ProviderType.ShowBasicDialogParams(new PEWrapper.DialogOwner(null), new MyAfterTVSourceResultAction(p)));
            return true;
        }
    }
}
