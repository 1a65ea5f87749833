/*
 * Sets up an edition around the generic URL IPTV provider. The constructor installs a single
 * playlist and guide template, switches the internet-TV provider off and the generic URL provider
 * on, and hooks a handler onto channel import. Before imported channels are applied, that handler
 * drops unwanted channels, forces a 16:9 ratio, sets logos for some "Sports Pass" channels, then
 * sorts and renumbers what is left. The other overrides set defaults for colour scheme, font size,
 * update locations, hidden items, boolean options, the error hint and guide mode. They also send
 * the TV-sources screen to the provider's basic dialog.
 */
using BaseTypes;
using ChList;
using Providers;
using System;
using System.Collections.Generic;
using static UIC.Options;

namespace TALSALIA.Customization
{
    class InfinityCustom : BaseCustom
    {
        public InfinityCustom()
        {
            GlobalUI.IsAdsVersion2 = false;
            // The list is replaced rather than appended to, so this is the only default entry
            // offered. Both the playlist and the guide template carry the @login@ and @password@
            // placeholders.
            Providers.GenUrlIptvProvider.g_DefaultValues = new List<GenUrlIptvProvider.DefaultValue>();
            Providers.GenUrlIptvProvider.g_DefaultValues.Add(new GenUrlIptvProvider.DefaultValue("Northwind", "http://streams.northwind.example:8080/get.php?username=@login@&password=@password@&type=m3u_plus&output=ts", "http://streams.northwind.example:8080/xmltv.php?username=@login@&password=@password@", 480));

            Providers.Devices.NetProviders.g_InternetTV.m_bEnabled = false;
            Providers.Devices.NetProviders.g_GenUrlIPTV.m_bEnabled = true;

            // The event is static and the handler is added in the constructor, so each
            // InfinityCustom instance adds one more subscription; nothing here removes it.
            ChList.ChannelList.OnAsyncImportChannelBeforeImport += ImportChannelBeforeImport;
        }

        /// <summary>
        /// Edits _params.Channels in place, so the caller sees the filtered and renumbered list. A
        /// null list returns at once and is left as it was.
        /// </summary>
        void ImportChannelBeforeImport(ImportChannelsParams _params)
        {
            if (_params.Channels == null)
                return;

            string[] skipFolders = new string[]
            { 	"4K LIVE TV", "AFRICAN TEST", "ARABIC TEST", "ARGENTINA", "AUSTRALIA", "BRASIL", "CHILE", "COLOMBIA", "DOMINICAN",
                "ECUADOR & BOLIVIA", "FRANCE & BELGIUM TEST", "GERMAN/DUTCH", "GREECE", "HONDURAS", "INDIA & PAKISTAN Test",
                "ITALIA TEST", "NICARAGUA", "PERU", "PHILLIPINES", "PORTUGUESE", "SALVADOR & COSTA RICA", "SOUTH AFRICA SUPERSPORTS (TEST)",
                "VENEZUELA & PARAGUAY","SPAIN", "PHILIPPINES", "PANAMA & URUGUAY"
            };
            // Lowered skip names go into a sorted dictionary used as a set, which makes the folder
            // test case-insensitive. Add throws on a duplicate key, so each name must stay unique
            // after lowering.
            SortedDictionary<string, bool> temp = new SortedDictionary<string, bool>();
            foreach (string name in skipFolders)
                temp.Add(name.ToLower(), true);

            List<Channel> channels = new List<BaseTypes.Channel>();
            for (int i = 0; i < _params.Channels.Count; i++)
            {
                Channel config = _params.Channels[i];
                bool test;

                // A channel is dropped if its folder is null or empty, if its caption starts with
                // "-=", or if its lowered folder is in the skip set. The empty-folder test comes
                // first, so ToLower is never called on a null folder name.
                if (string.IsNullOrEmpty(config.m_FolderName) || (config.m_Caption != null && config.m_Caption.IndexOf("-=") == 0) || temp.TryGetValue(config.m_FolderName.ToLower(), out test))
                {
                    // Decrementing i before the removal makes the loop check the same index again,
                    // which now holds the next channel. For example, removing item 3 of 10 leaves
                    // the new item 3 to be checked next.
                    _params.Channels.RemoveAt(i--);
                    continue;
                }

                // Every kept channel gets 16:9, Sports Pass channels included, because this runs
                // before the folder test below.
                config.m_Ratio = new Ratio(16, 9);

                if (config.m_FolderName == "Sports Pass")
                {
                    // The logo key is the lowered first word of the caption: "NBA Game 1" gives
                    // "nba". A caption with no space, or with a space at position 0, keeps the
                    // whole lowered caption.
                    string logo = (config.m_Caption ?? "").ToLower();
                    int pos = logo.IndexOf(' ');
                    if (pos > 0)
                        logo = logo.Substring(0, pos);

                    // Only these four keys get a logo URL built from the key. Other Sports Pass
                    // channels keep whatever logo they already had.
                    if (logo == "nba" || logo == "nfl" || logo == "nlb" || logo == "nhl")
                        config.SetLogoUrl(EChangesSourceType.ChannelList, string.Format("http://northwind.vendor.example/logos/{0}.jpg", logo), true,  BaseTypes.ELogoSourceOfProvider.None);
                    continue;
                }
            }

            // Sorting by m_IndexInSourceList puts the kept channels back in source order.
            // List.Sort is not stable, so channels with equal indices may swap places.
            _params.Channels.Sort(Compare);
            channels.Sort(Compare);

            _params.Channels.AddRange(channels);

            // After filtering, indices are rewritten to 0..n-1, which closes the gaps left by
            // removed channels. The ushort cast wraps past 65535 channels.
            for (int i = 0; i < _params.Channels.Count; i++)
                _params.Channels[i].m_IndexInSourceList = (ushort)i;
        }

        /// <summary>
        /// Both ushort values are promoted to int before subtracting, so the result cannot overflow
        /// and its sign gives the order.
        /// </summary>
        public int Compare(Channel n1, Channel n2)
        {
            return (n1.m_IndexInSourceList - n2.m_IndexInSourceList);
        }

        public override EColorScheme GetDefault_ColorScheme()
        {
            return EColorScheme.Black;
        }

        public override int GetDefault_FontSize()
        {
            return 85;
        }

        public override string GetDefault_Update_HistoryUrlOrNull()
        {
            return "http://northwind.vendor.example/xtv.northwind.txt";
        }

        public override string GetDefault_Update_BaseNameOrNull()
        {
            return "http://northwind.vendor.example/apk/progtv.std.{0}.Northwind.apk";
        }

        /// <summary>
        /// The listed flags are decided here. TimelineTV is the one flag forced visible (false);
        /// any other flag falls back to the base rule.
        /// </summary>
        public override bool IsHide(EHideFlags f)
        {
            switch (f)
            {
                case BaseCustom.EHideFlags.SplashAds:
                    return true;

                case BaseCustom.EHideFlags.NotAskParentControlPswForTvSources:
                    return true;

                case BaseCustom.EHideFlags.OpenURL:
                    return true;

                case BaseCustom.EHideFlags.Site:
                    return true;

                case BaseCustom.EHideFlags.ChListManual_PAM:
                    return true;

                case BaseCustom.EHideFlags.AboutMe_SupportEmail:
                    return true;

                case BaseCustom.EHideFlags.AboutMe_Rate:
                    return true;

                case BaseCustom.EHideFlags.AboutMe_Credits:
                    return true;

                case BaseCustom.EHideFlags.TimelineTV:
                    return false;

                case BaseCustom.EHideFlags.Grid_nowLine:
                    return true;

                case BaseCustom.EHideFlags.HideDisableOfNotifications:
                    return true;
            }
            return base.IsHide(f);
        }

        public override bool GetDefault_BoolValue(EBool v)
        {
            switch (v)
            {
                case EBool.GuideIfFirstInContextMenu:
                    return true;

                case EBool.ForceUpdateAllOnStart:
                    return true;

                case EBool.HighVisibleColorScheme:
                    return true;
            }
            return base.GetDefault_BoolValue(v);
        }

        public override string GetUrlErrorHint()
        {
            return "Channel temporarily offline";
        }


        public override UIC.OptionsElements.EpgGridSettings.EGuideMode GetDefault_EpgGridMode()
        {
            return UIC.OptionsElements.EpgGridSettings.EGuideMode.GridTV;
        }

        /// <summary>
        /// If a provider exists for the generic URL IPTV device, its basic dialog opens and true
        /// reports the request as handled. If there is none, the base handling runs.
        /// </summary>
        public override bool OnShowTvSources()
        {
            Provider p = ProvidersManager._m.FindProviderForDeviceID(Providers.Devices.NetProviders.g_GenUrlIPTV.m_BaseDeviceID.m_ID);

            if (p == null)
                return base.OnShowTvSources();

            p.GetProviderType().ShowBasicDialog(new ProviderType.ShowBasicDialogParams(new PEWrapper.DialogOwner(null), new MyAfterTVSourceResultAction(p)));
            return true;
        }
    }
}
