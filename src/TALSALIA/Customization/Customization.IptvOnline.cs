/*
 * Configures a single-provider edition. The constructor disables the internet-TV and external
 * providers, installs its own engine customization, and registers one generic-URL default in token
 * mode with an empty guide URL. It also turns off Pro purchase and new-version notices. The
 * overrides hide only the upgrade item, allow the URL provider to be disabled, and open that
 * provider's dialog for TV sources.
 */
using BaseTypes;
using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using ExchangeHub;
using Providers;
using System.Collections.Generic;
using static UIC.Options;

namespace TALSALIA.Customization
{
    internal class IptvOnline : BaseCustom
    {
        public IptvOnline()
        {
            Providers.Devices.NetProviders.g_InternetTV.m_bEnabled = false;
            GlobalCPC.ExtProvidersMode = GlobalCPC.EExtProvidersMode.None;
            CpcEnginesCustomManager.Current = new IptvOnlineCPC();
            Providers.GenUrlIptvProvider.g_DefaultValues = new List<GenUrlIptvProvider.DefaultValue>();
             // The template holds only the @login@ placeholder and the entry has m_bTokenMode set.
             // The empty third argument gives no guide URL.
             var df = new GenUrlIptvProvider.DefaultValue("FABRIKAM", "https://fabrikam.example/play/@login@/m3u8", "", 480);
            df.m_bTokenMode = true;
            Providers.GenUrlIptvProvider.g_DefaultValues.Add(df);

            Providers.Devices.NetProviders.g_GenUrlIPTV.m_bEnabled = true;
            Providers.Devices.NetProviders.g_GenUrlIPTV.SetCaption("FABRIKAM");

            GlobalUI.IsPossiblePurchasePro = false;
            GlobalCPC.NewVersionNotification = GlobalCPC.ENewVersionNotification.Disabled;
        }

        public override string GetAppEdition()
        {
            return " FABRIKAM";
        }

        public override bool IsHide(EHideFlags f)
        {
            // The base is not called here: every flag except UpgradeToProfessional is reported as
            // visible.
            if (f == EHideFlags.UpgradeToProfessional)
                return true;
            return false;
        }

        public override bool GetDefault_BoolValue(EBool v)
        {
            if (v == EBool.PossibleDisableIptvUrlGenProvider)
                return true;

            return base.GetDefault_BoolValue(v);
        }

        public override bool OnShowTvSources()
        {
            Provider p = ProvidersManager._m.FindProviderForDeviceID(Providers.Devices.NetProviders.g_GenUrlIPTV.m_BaseDeviceID.m_ID);

            if (p == null)
                return base.OnShowTvSources();

            p.GetProviderType().ShowBasicDialog(new ProviderType.ShowBasicDialogParams(new PEWrapper.DialogOwner(null), new MyAfterTVSourceResultAction(p)));
            return true;
        }

        /// <summary>
        /// Installed as the current engine customization by the constructor. It turns SkipTVSTFiles
        /// on, and its empty AddCustomMetaProviders leaves the list unchanged.
        /// </summary>
        public class IptvOnlineCPC : CpcEnginesBaseCustom
        {
            public override bool GetDefault_BoolValue(ECpcBool v)
            {
                if (v == ECpcBool.SkipTVSTFiles)
                    return true;

                return base.GetDefault_BoolValue(v);
            }

            public override void AddCustomMetaProviders(List<Providers.Devices.NetProviders.MetaProvider> list)
            {
            }
        }
    }
}
