/*
 * Builds a two-playlist edition on the generic URL provider. Two default entries share one
 * @login@/@password@ pair: the first for live TV, the second for VOD. The provider caption is set
 * to match the first entry. The constructor also disables update notices, the internet-TV
 * provider, external providers and YouTube VOD, and installs a nested engine customization that
 * reports an HTML network answer as an invalid login. MelsatixUniversal keeps all of this and only
 * rewrites the two entries and the edition label.
 */
using Providers;
using Providers.Devices;
using System.Collections.Generic;
using static UIC.Options;

namespace TALSALIA.Customization
{
    /// <summary>
    /// Two-source edition for live and VOD playlists that share one account. It is also the base
    /// for MelsatixUniversal.
    /// </summary>
    class MelsatixTalvaLix : BaseCustom
    {
        public MelsatixTalvaLix()
        {
            GlobalCPC.NewVersionNotification = GlobalCPC.ENewVersionNotification.Disabled;
            Providers.Devices.NetProviders.g_InternetTV.m_bEnabled = false;
            GlobalCPC.ExtProvidersMode = GlobalCPC.EExtProvidersMode.None;
            CpcEnginesCustomManager.Current = new IptvOnlineCPC();
            GlobalCPC.bYoutubeVOD = false;

            Providers.GenUrlIptvProvider.g_DefaultValues = new List<GenUrlIptvProvider.DefaultValue>();
            var df0 = new GenUrlIptvProvider.DefaultValue("tailspin", "http://pl.tailspin.example/@login@/@password@/tv.m3u", "", 480);
            Providers.GenUrlIptvProvider.g_DefaultValues.Add(df0);
            // The order matters: MelsatixUniversal overwrites slots 0 and 1, so this list must
            // keep at least these two entries in this order.
            var df1 = new GenUrlIptvProvider.DefaultValue("vod", "http://pl.tailspin.example/@login@/@password@/vodall.m3u", "", 480);
            Providers.GenUrlIptvProvider.g_DefaultValues.Add(df1);

            Providers.Devices.NetProviders.g_GenUrlIPTV.m_bEnabled = true;
            Providers.Devices.NetProviders.g_GenUrlIPTV.SetCaption("tailspin");
        }

        public override string GetAppEdition()
        {
            return " Tailspin edition";
        }

        public override bool IsHide(EHideFlags f)
        {
            // UrlsInReport, SplashAds and UpgradeToProfessional are hidden. Every other flag
            // returns false without asking the base.
            switch (f)
            {
                case BaseCustom.EHideFlags.UrlsInReport:
                    return true;
                    
                case BaseCustom.EHideFlags.SplashAds:
                    return true;
            }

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

        class IptvOnlineCPC : CpcEnginesBaseCustom
        {
            public override bool GetDefault_BoolValue(ECpcBool v)
            {
                if (v == ECpcBool.SkipTVSTFiles)
                    return true;

                return base.GetDefault_BoolValue(v);
            }

            /// <summary>
            /// An HTML reply where a playlist was expected is reported as a 401 invalid
            /// login/password status. Every other status passes through unchanged.
            /// </summary>
            public override BaseEngine.ENetworkConnectionStatus FilterNetworkStatus(BaseEngine.ENetworkConnectionStatus status)
            {
                if (status == BaseEngine.ENetworkConnectionStatus.NetError_HtmlAnswer)
                    return BaseEngine.ENetworkConnectionStatus.NetError_401InvalidLoginPass;
                return status;
            }
        }
    }

    class MelsatixUniversal : MelsatixTalvaLix
    {
        public MelsatixUniversal()
        {
            // The base constructor runs first and has already built both slots, so indexing 0 and
            // 1 is valid here. The provider caption set by the base stays unchanged.
            Providers.GenUrlIptvProvider.g_DefaultValues[0] = new GenUrlIptvProvider.DefaultValue("IPTV", "http://pl.litware.example/@login@/@password@/tv.m3u", "", 480);
            Providers.GenUrlIptvProvider.g_DefaultValues[1] = new GenUrlIptvProvider.DefaultValue("VOD", "http://pl.litware.example/@login@/@password@/vodall.m3u", "", 480);
        }

        public override string GetAppEdition()
        {
            return " IPTV edition";
        }
    }
}
