/*
 * Configures a single-account edition. The internet-TV and external providers are turned off, and
 * the Pro state is marked as custom-registered while purchasing is disabled. The default language
 * file is set and channel numbering is forced. One generic URL playlist default is registered, and
 * a separate VOD list template uses the same login and password placeholders. The overrides hide
 * two items, force a one-column list and allow the URL provider to be disabled.
 */
using Providers;
using Providers.Devices;
using System.Collections.Generic;
using static UIC.Options;

namespace TALSALIA.Customization
{
    class Obvanor : BaseCustom
    {
        public Obvanor()
        {
            Providers.Devices.NetProviders.g_InternetTV.m_bEnabled = false;
            GlobalUI.IsAdsVersion2 = false;
            UIC.Options.ProVersionRegistred = UIC.Options.EProVersionRegistredState.CustomPro;
            global::TALSALIA.Customization.GlobalCPC.ExtProvidersMode = GlobalCPC.EExtProvidersMode.None;
            CpcEnginesCustomManager.Current = new IptvOnlineCPC();
            global::TALSALIA.Loc.DEFAULT_LANG = "Russian.txt";

            Providers.GenUrlIptvProvider.g_DefaultValues = new List<GenUrlIptvProvider.DefaultValue>();
            var df0 = new GenUrlIptvProvider.DefaultValue("Personal Account", "http://pl.tailspin.example/@login@/@password@/tv.m3u", "", 480);
            Providers.GenUrlIptvProvider.g_DefaultValues.Add(df0);
            // The VOD address is kept in g_VogListTemplate rather than as a second default entry,
            // so only one account entry is offered.
            Providers.GenUrlIptvProvider.g_VogListTemplate = "http://pl.tailspin.example/@login@/@password@/vodall.m3u";

            Providers.Devices.NetProviders.g_GenUrlIPTV.SetCaption("Personal Account");
            GlobalUI.IsPossiblePurchasePro = false;
            // Sets the default numbering strategy to Force on the shared ChListOptions instance.
            ChList.ChListOptions._m.m_DefaultChNumberStrategy = ChList.ChListOptions.EChNumberStrategy.Force;
            global::TALSALIA.Customization.GlobalCPC.NewVersionNotification = GlobalCPC.ENewVersionNotification.Disabled;
        }

        public override string GetAppEdition()
        {
            return " Contoso Edition Pro";
        }

        public override bool IsHide(EHideFlags f)
        {
            // Only UrlsInReport and UpgradeToProfessional are hidden, and the base is never
            // consulted.
            switch (f)
            {
                case BaseCustom.EHideFlags.UrlsInReport:
                    return true;

                case EHideFlags.UpgradeToProfessional:
                    return true;
            }
            return false;
        }

        public override bool GetDefault_BoolValue(EBool v)
        {
            switch (v)
            {
                case EBool.PossibleDisableIptvUrlGenProvider:
                    return true;

                case EBool.ForceOneColumnList:
                    return true;
            }

            return base.GetDefault_BoolValue(v);
        }

        /// <summary>
        /// Engine customization that turns SkipTVSTFiles on and adds nothing to the meta provider
        /// list.
        /// </summary>
        class IptvOnlineCPC : CpcEnginesBaseCustom
        {
            public override bool GetDefault_BoolValue(ECpcBool v)
            {
                if (v == ECpcBool.SkipTVSTFiles)
                    return true;

                return base.GetDefault_BoolValue(v);
            }

            public override void AddCustomMetaProviders(List<NetProviders.MetaProvider> list)
            {
            }
        }
    }
}
