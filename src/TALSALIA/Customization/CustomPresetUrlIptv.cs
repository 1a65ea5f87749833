/*
 * Provides customizations that tie the application to a single preset IPTV source. Each
 * constructor installs its own engine-side customization into CpcEnginesCustomManager.Current,
 * disables the generic internet TV provider, sets up its own provider, and turns off new-version
 * notifications. When the TV sources screen is requested, they open that provider's basic dialog
 * and use MyAfterTVSourceResultAction, so confirming the dialog queues a channel and EPG update.
 * If the provider is not found, they fall back to the base panel switch. InfinityCustomCPC is a
 * separate engine-side customization that Manager pairs with its own customization.
 */
using Providers;
using static Providers.Devices.NetProviders;
using System.Collections.Generic;

using UIC.LeftSide;
using UIC;
using UIC.AppWindows;

namespace TALSALIA.Customization
{
    class PresetUrlIptvCustom : BaseCustom
    {
        /// <summary>
        /// Every instance overwrites these global settings again. The caption set here is also the
        /// text that GetAppEdition returns.
        /// </summary>
        public PresetUrlIptvCustom()
        {
            CpcEnginesCustomManager.Current = new PresetUrlIptvCustomCPC();
            Providers.Devices.NetProviders.g_InternetTV.m_bEnabled = false;
            Providers.PresetM3uIPTVProvider.g_PresetCaption = "Provider test";
            Providers.PresetM3uIPTVProvider.g_PresetM3uUrl = "http://provider.example";

            GlobalCPC.NewVersionNotification = GlobalCPC.ENewVersionNotification.Disabled;
        }

        public override string GetAppEdition()
        {
            return Providers.PresetM3uIPTVProvider.g_PresetCaption;
        }

        /// <summary>
        /// Hides only the TV sources screen on first start. Every other flag returns false, so
        /// Dislike and PhoneStatePermission, which the base hides, are shown here.
        /// </summary>
        public override bool IsHide(EHideFlags f)
        {
            switch (f)
            {
                case EHideFlags.TvSourcesOnFirstStart:
                    return true;
            }
            return false;
        }

        public virtual void AddCustomMetaProviders(List<MetaProvider> list) { }
        public virtual void GetForcedDevices(List<BaseTypes.DeviceIDWT> forceEnabledList) { }

        public override bool OnShowTvSources()
        {
            // Finds the live provider instance by the preset's base device ID; a null result means
            // the provider is not registered.
            var p=ProvidersManager._m.FindProviderForDeviceID(g_PresetM3uIptv.m_BaseDeviceID.m_ID);
            if (p == null)
                return base.OnShowTvSources();

            p.GetProviderType().ShowBasicDialog(new ProviderType.ShowBasicDialogParams(
                new TALSALIA.PEWrapper.DialogOwner(null),
                new MyAfterTVSourceResultAction(p)));

            return true;
        }

        private class PresetUrlIptvCustomCPC : CpcEnginesBaseCustom
        {
            public override void AddCustomMetaProviders(List<MetaProvider> list)
            {
                // Re-enables the preset provider and disables internet TV each time the engine
                // builds its provider list, before adding the preset.
                g_PresetM3uIptv.m_bEnabled = true;
                g_InternetTV.m_bEnabled = false;
                list.Add(g_PresetM3uIptv);
            }

            public override void GetForcedDevices(List<BaseTypes.DeviceIDWT> forceEnabledList)
            {
                // Forces the preset's base device into the enabled set.
                forceEnabledList.Add(g_PresetM3uIptv.m_BaseDeviceID);
            }
        }
    }

    class BaseGenUrlIptvCustom : BaseCustom
    {
        public BaseGenUrlIptvCustom()
        {
            CpcEnginesCustomManager.Current = new BaseGenUrlIptvCustomCPC();

            // Replaces any earlier default list with a single IPTV entry whose URL template
            // carries login and password placeholders.
            Providers.GenUrlIptvProvider.g_DefaultValues = new System.Collections.Generic.List<Providers.GenUrlIptvProvider.DefaultValue>();
            Providers.GenUrlIptvProvider.g_DefaultValues.Add(new Providers.GenUrlIptvProvider.DefaultValue("IPTV", "http://iptv.example:8080/get.php?username=@login@&password=@password@&type=m3u_plus&output=hls", "", 480));
            Providers.Devices.NetProviders.g_InternetTV.m_bEnabled = false;
            Providers.Devices.NetProviders.g_GenUrlIPTV.m_bEnabled = true;
            GlobalCPC.NewVersionNotification = GlobalCPC.ENewVersionNotification.Disabled;
        }

        /// <summary>
        /// Hides only URLs in reports; every other flag, including Dislike, returns false.
        /// </summary>
        public override bool IsHide(EHideFlags f)
        {
            switch (f)
            {
                case EHideFlags.UrlsInReport:
                    return true;
            }
            return false;
        }

        public override bool OnShowTvSources()
        {
            // Same flow as the preset variant, but looks up the URL-generating IPTV provider
            // instead.
            var p = ProvidersManager._m.FindProviderForDeviceID(g_GenUrlIPTV.m_BaseDeviceID.m_ID);
            if (p == null)
                return base.OnShowTvSources();

            p.GetProviderType().ShowBasicDialog(new ProviderType.ShowBasicDialogParams(
                new TALSALIA.PEWrapper.DialogOwner(null),
                new TALSALIA.Customization.BaseCustom.MyAfterTVSourceResultAction(p)));

            return true;
        }

        private class BaseGenUrlIptvCustomCPC : CpcEnginesBaseCustom
        {
            public override void AddCustomMetaProviders(List<MetaProvider> list)
            {
                list.Add(g_GenUrlIPTV);
            }
        }
    }

    class InfinityCustomCPC : CpcEnginesBaseCustom
    {
        /// <summary>
        /// Makes ExoPlayer the default for VOD playback and adds the URL-generating IPTV provider
        /// to the engine's list.
        /// </summary>
        public override BaseTypes.EPlayerWay GetDefault_PlaybackWay_VOD() { return BaseTypes.EPlayerWay.ExoPlayer; }

        public override void AddCustomMetaProviders(List<MetaProvider> list)
        {
            list.Add(g_GenUrlIPTV);
        }
    }
}
