/*
 * Describes the network and local-file channel sources the program offers, and decides per device
 * ID how each one behaves. Each source is a shared MetaProvider holding a caption and a base
 * device ID. GetTotalAllList assembles the platform-dependent set, GetAllList filters it and
 * appends sources registered at run time, and GetSimpleCaption and CreateMetaProvider search that
 * result. Static predicates answer behaviour questions (OTT, VOD, multi-instance, repeat, shuffle
 * and so on) by switching on the NetProviderID, GetSortNetProviderIndex turns an ID into a UI sort
 * key, and CreateProviderTypeDeviceID builds the matching ProviderType handler, falling back on
 * the tuner type. The shared state is the static descriptors (whose captions are localized and
 * cached on first read), the run-time list and the two ITV URLs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Net.Sockets;

using TALSALIA;
using TALSALIA.Customization;
using Providers.IPTV;

namespace Providers.Devices
{
    /// <summary>
    /// Static-only holder: every member except the nested types is static, so all callers share one
    /// set of descriptors and one run-time list.
    /// </summary>
    public class NetProviders
    {
        /// <summary>
        /// Descriptor of one source: a display caption plus the base device ID that identifies the
        /// provider, with an enabled flag. The static instances below are shared, so anything that
        /// changes one (reading Caption included) is seen by every holder; CreateMetaProvider hands
        /// out copies instead.
        /// </summary>
        public class MetaProvider
        {
            /// <summary>
            /// Raw caption as given; a leading '.' marks a key that is replaced with localized text
            /// on first read.
            /// </summary>
            private string m_Caption;
            public string Caption
            {
                // Localizes lazily. Null or empty yields "", and a caption without a leading '.'
                // is returned as is. A known '.'-key is translated and written back into
                // m_Caption, so later reads skip the lookup. Example: ".Audio Books" becomes
                // Loc.g.GetString("Audio Books") on the first read and stays that text afterwards.
                // A '.'-prefixed caption that matches no case is returned unchanged, dot included.
                get
                {
                    if( String.IsNullOrEmpty(m_Caption) )
                        return "";

                    if (m_Caption[0] == '.')
                    {
                        // Only the exact strings below are translated; the IPTV client caption
                        // comes from its own Loc helper instead of the generic GetString lookup.
                        switch (m_Caption)
                        {
                            case ".IPTV Client":
                                m_Caption = Loc.GetIptvClientCaption();
                                break;

                            case ".IPTV Blind search":
                                m_Caption = Loc.g.GetString("IPTV blind search");
                                break;

                            case ".Files in Folder":
                                m_Caption = Loc.g.GetString("FilesInFolder");
                                break;

                            case ".My Music Folder":
                                m_Caption = Loc.g.GetString("My Music folder");
                                break;

                            case ".My Video Folder":
                                m_Caption = Loc.g.GetString("My Video folder");
                                break;

                            case ".Audio Books":
                                m_Caption = Loc.g.GetString("Audio Books");
                                break;

                            case ".List of movies":
                                m_Caption = Loc.g.GetString("List of movies");
                                break;
                        }
                    }
                    return m_Caption;
                }
            }

            /// <summary>
            /// Overwrites the stored caption; a '.'-key set here is localized at the next Caption
            /// read.
            /// </summary>
            public void SetCaption(string s)
            {
                this.m_Caption = s;
            }

            /// <summary>
            /// Public and reassignable: CreateMetaProvider overwrites it on its copy, so the copy
            /// carries the caller's exact device ID while keeping the template's caption.
            /// </summary>
            public BaseTypes.DeviceIDWT m_BaseDeviceID;

            /// <summary>
            /// Left at false by the two caption constructors; only the copy constructor sets it,
            /// taking the source's value.
            /// </summary>
            public bool m_bEnabled;

            public MetaProvider(string caption, BaseTypes.DeviceIDWT id)
            {
                this.m_Caption = caption;
                this.m_BaseDeviceID = id;
            }

            /// <summary>
            /// Builds the base ID from the fixed first argument 1, the provider sub ID and the
            /// tuner type, which defaults to IPTV; YouTube, DVB over IP, SAT&gt;IP and the
            /// local-file entries pass another type.
            /// </summary>
            public MetaProvider(string caption, ENetProvID subid, BaseTypes.ETunerType tunerType = BaseTypes.ETunerType.IPTV)
            {
                this.m_Caption = caption;
                this.m_BaseDeviceID = new BaseTypes.DeviceIDWT(1, subid, tunerType);
            }

            /// <summary>
            /// Copy constructor used by CreateMetaProvider. It takes over the stored caption (still
            /// the '.'-key if the source has never been read), the base ID and the enabled flag, so
            /// the copy can be changed without touching the shared static descriptor.
            /// </summary>
            public MetaProvider(MetaProvider v)
            {
                this.m_Caption = v.m_Caption;
                this.m_BaseDeviceID = v.m_BaseDeviceID;
                this.m_bEnabled = v.m_bEnabled;
            }

            /// <summary>
            /// Delegates to the static IsMultiInstanceDevice with this descriptor's base ID.
            /// </summary>
            public bool IsMultiInstance()
            {
                return IsMultiInstanceDevice(m_BaseDeviceID.m_ID);
            }
        }

        /// <summary>
        /// Shared descriptors, one per provider. Those built from an ENetProvID get an IPTV tuner
        /// type unless a third argument says otherwise; those built from VirtualDevID fields take
        /// that whole ID as it is.
        /// </summary>
        public static MetaProvider g_Iptv = new MetaProvider(".IPTV Client", ENetProvID.IPTV);
        public static MetaProvider g_PresetM3uIptv = new MetaProvider("Preset M3U IPTV", ENetProvID.PresetM3uIptv);
        /// <summary>
        /// GetTotalAllList offers Internet TV only when at least one of the ITV URLs is set.
        /// </summary>
        public static MetaProvider g_InternetTV = new MetaProvider("Internet TV", VirtualDevID.g_InternetTVDeviceID);
        public static MetaProvider g_InternetDemoList = new MetaProvider("Demo list", VirtualDevID.g_InternetTVShortDemoDeviceID);
        public static MetaProvider g_MediaClient = new MetaProvider("ProgDVB Client", ENetProvID.MediaClient);
        public static MetaProvider g_KartinaTv = new MetaProvider("Kartina TV", VirtualDevID.g_KartinaTvDeviceID);
        public static MetaProvider g_RodinaTV = new MetaProvider("Rodina TV", VirtualDevID.g_RodinaTvDeviceID);
        public static MetaProvider g_TorrentTV = new MetaProvider("Torrent TV", VirtualDevID.g_BaseTorrentTVDeviceID);
        public static MetaProvider g_YouTube = new MetaProvider("YouTube", ENetProvID.YouTube, BaseTypes.ETunerType.OnlineTV);
        public static MetaProvider g_DvbOverIP = new MetaProvider("DVB Over IP", ENetProvID.DvbOverIP, BaseTypes.ETunerType.DVB_OVER_IP);
        public static MetaProvider g_SatIP = new MetaProvider("SAT>IP Satellite", ENetProvID.SatIP, BaseTypes.ETunerType.DVB_OVER_IP);
        public static MetaProvider g_OttClub = new MetaProvider("OTT Club", ENetProvID.OttClub);
        public static MetaProvider g_ShuraTV = new MetaProvider("Shura TV", ENetProvID.ShuraTV);
        public static MetaProvider g_SovokTV = new MetaProvider("Sovok TV", ENetProvID.SovokTV);
        public static MetaProvider g_TolkunTV = new MetaProvider("Tolkun.TV", ENetProvID.TolkunTV);
        public static MetaProvider g_NascheTV = new MetaProvider("Nasche TV", ENetProvID.NascheTV);
        public static MetaProvider g_RodnoeTV = new MetaProvider("Rodnoe TV", ENetProvID.RodnoeTV);
        public static MetaProvider g_EdemTv = new MetaProvider("Edem TV", ENetProvID.EdemTV);
        public static MetaProvider g_PelroFen = new MetaProvider("PelroFen", ENetProvID.PelroFen);
        public static MetaProvider g_PlanetaTV = new MetaProvider("PlanetaTV", ENetProvID.PlanetaTV);
        public static MetaProvider g_TVClub = new MetaProvider("TVClub", ENetProvID.TVClub);
        public static MetaProvider g_Megogo = new MetaProvider("Megogo", ENetProvID.Megogo);
        public static MetaProvider g_Stalker = new MetaProvider("Ministra(Stalker)", ENetProvID.Stalker);
        /// <summary>
        /// Captions starting with '.' here and in the local-file entries are localization keys
        /// resolved by Caption.
        /// </summary>
        public static MetaProvider g_VodList = new MetaProvider(".List of movies",ENetProvID.VodList);
        public static MetaProvider g_CustomORS = new MetaProvider("ORF", ENetProvID.CustomORS);
        public static MetaProvider g_TricolorTV = new MetaProvider("Tricolor Multiscreen", ENetProvID.TricolorTV);
        public static MetaProvider g_FendeVel = new MetaProvider("FendeVel", ENetProvID.FendeVel);
        public static MetaProvider g_IptvOrgJson = new MetaProvider("iptv-org json", ENetProvID.IptvOrgJson);
        public static MetaProvider g_IptvOrgM3u = new MetaProvider("iptv-org", ENetProvID.IptvOrgM3u);
        public static MetaProvider g_VodFilesFolder = new MetaProvider(".Files in Folder", ENetProvID.VodFilesFolder);

        /// <summary>
        /// GetTotalAllList adds Custom URL IPTV unconditionally; its later INI-enabled check skips
        /// it when an entry with the same net base is already listed.
        /// </summary>
        public static MetaProvider g_GenUrlIPTV = new MetaProvider("Custom URL IPTV", ENetProvID.GenUrlIPTV);
        public static MetaProvider g_Template = new MetaProvider("M3U Template", ENetProvID.Template);

        public static MetaProvider g_BlindSearchIPTV
            = new MetaProvider(".IPTV Blind search",
            ENetProvID.BlindSearchIPTV, BaseTypes.ETunerType.IPTV);

        public static MetaProvider g_XtreamCodes = new MetaProvider("Xtream Codes", ENetProvID.XtreamCodes);
        public static MetaProvider g_SyneNia = new MetaProvider("SyneNia", ENetProvID.SyneNia);
        public static MetaProvider g_VelrenorTV = new MetaProvider("VelrenorTV", ENetProvID.VelrenorTV);

        /// <summary>
        /// Sources registered at run time by DynamicAddMetaProvider. GetAllList appends them after
        /// filtering, so the device filter never removes them.
        /// </summary>
        private static List<MetaProvider>
        g_DynamicMedaProvidersList = new List<MetaProvider>();

        /// <summary>
        /// Registers a source at run time. If an entry of the current full list matches devID by
        /// CompareDeviceIDDependedFromProvider, that shared entry itself is stored and name is
        /// ignored; otherwise a new descriptor with name and devID is stored. Nothing checks for an
        /// earlier registration, so repeated calls append again, and a matched entry can then show
        /// up twice in GetAllList: once from the base list and once from here.
        /// </summary>
        public static void DynamicAddMetaProvider(BaseTypes.DeviceIDWT devID, string name)
        {
            foreach( MetaProvider providerItem in GetTotalAllList() )
            {
                if( devID.m_ID.CompareDeviceIDDependedFromProvider(providerItem.m_BaseDeviceID.m_ID) )
                {
                    g_DynamicMedaProvidersList.Add(providerItem);
                    return;
                }
            }
            MetaProvider pr = new MetaProvider(name,devID);

            g_DynamicMedaProvidersList.Add(pr);
        }

        /// <summary>
        /// Public and set outside this class; only their emptiness is read here.
        /// </summary>
        public static string m_ItvRadioUrl, m_ItvTvUrl;

        /// <summary>
        /// True only when both URLs are null or empty; one non-empty URL is enough to list Internet
        /// TV.
        /// </summary>
        public static bool IsItvUrlsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(m_ItvTvUrl) && string.IsNullOrEmpty(m_ItvRadioUrl);
            }
        }

        /// <summary>
        /// Builds a new list on every call, so callers may change it freely. Custom engine
        /// providers come first, then the fixed sources in display order, some gated by platform,
        /// beta type or feature flags, and the template manager receives the list last. The shared
        /// descriptor instances themselves are placed in the list, not copies.
        /// </summary>
        private static List<MetaProvider> GetTotalAllList()
        {
            var allList = new List<MetaProvider>();
            CpcEnginesCustomManager.Current.AddCustomMetaProviders(allList);

            allList.Add(g_Iptv);

            if (!IsItvUrlsEmpty)
                allList.Add(g_InternetTV);

            // The demo list needs both a platform other than Windows_ProgDVB and "ShortDemo" among
            // the list IDs.
            if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB && Array.IndexOf(Providers.InternetTV.ListIDManager.g_ListIDArray, "ShortDemo") >= 0)
                allList.Add(g_InternetDemoList);

            allList.Add(g_MediaClient);

            allList.Add(g_KartinaTv);
            allList.Add(g_DvbOverIP);

            // SAT>IP is listed everywhere except Android, where it needs the Plus beta type.
            if (GlobalCPC.CpcPlatform != ECpcPlatform.Android || GlobalCPC.BetaType == GlobalCPC.EBetaType.Plus)
                allList.Add(g_SatIP);

            allList.Add(g_OttClub);
            allList.Add(g_ShuraTV);
            allList.Add(g_SovokTV);
            allList.Add(g_GenUrlIPTV);
            allList.Add(g_TolkunTV);

            // Nasche TV and Rodnoe TV are left out on Windows_ProgDVB.
            if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
            {
                allList.Add(g_NascheTV);
                allList.Add(g_RodnoeTV);
            }

            allList.Add(g_XtreamCodes);
            allList.Add(g_SyneNia);
            allList.Add(g_EdemTv);
            allList.Add(g_PelroFen);

            allList.Add(g_Stalker);
            allList.Add(g_FendeVel);

            allList.Add(g_VodFilesFolder);
            allList.Add(g_IptvOrgJson);
            allList.Add(g_IptvOrgM3u);

            allList.Add(g_LocalFiles_Recorded);
            allList.Add(g_LocalFiles_PlaybackList);
            allList.Add(g_LocalFiles_MyMusicFolder);
            allList.Add(g_LocalFiles_MyVideoFolder);
            allList.Add(g_LocalFiles_AudioBooks);

            if (GlobalCPC.bYoutubeSupported)
            {
                allList.Add(g_YouTube);
            }

            allList.Add(g_VodList);

            // Guards against a second Custom URL IPTV entry: it is appended only when the INI
            // enables it and no listed entry shares its net base under IsSameNetBase2.
            if (EnabledNetDevicesList.IsEnabledCustomDeviceInIni(g_GenUrlIPTV.m_BaseDeviceID.m_ID))
            {
                bool bInList = false;
                foreach (var p in allList)
                {
                    if (p.m_BaseDeviceID.m_ID.IsSameNetBase2(g_GenUrlIPTV.m_BaseDeviceID.m_ID))
                    {
                        bInList = true;
                        break;
                    }
                }
                if (!bInList)
                    allList.Add(g_GenUrlIPTV);
            }

            // Runs after every fixed entry, so the template manager sees the complete list.
            TvSourcesTemplates.TvSourcesTemplateManager.GetMetaProvider(allList);

            return allList;
        }

        /// <summary>
        /// Matches 16 provider IDs by NetProviderID alone, without first testing IsNetDevice as
        /// IsServiceDevice does.
        /// </summary>
        public static bool IsOttProvider(BaseTypes.DeviceID devID)
        {
            return devID.NetProviderID == ENetProvID.KartinaTv ||
                devID.NetProviderID == ENetProvID.RodinaTV ||
                devID.NetProviderID == ENetProvID.SyneNia ||
                devID.NetProviderID == ENetProvID.OttClub ||
                devID.NetProviderID == ENetProvID.ShuraTV ||
                devID.NetProviderID == ENetProvID.SovokTV ||
                devID.NetProviderID == ENetProvID.TolkunTV ||
                devID.NetProviderID == ENetProvID.NascheTV ||
                devID.NetProviderID == ENetProvID.XtreamCodes ||
                devID.NetProviderID == ENetProvID.EdemTV ||
                devID.NetProviderID == ENetProvID.PelroFen ||
                devID.NetProviderID == ENetProvID.PlanetaTV ||
                devID.NetProviderID == ENetProvID.TVClub ||
                devID.NetProviderID == ENetProvID.Megogo ||
                devID.NetProviderID == ENetProvID.Stalker ||
                devID.NetProviderID == ENetProvID.FendeVel;
        }

        // Local Files Eg:Music, ..
        public static bool IsServiceDevice(BaseTypes.DeviceID devID)
        {
            // Only net devices of the playback-list or recorded-files providers count; the music,
            // video and audiobook folder providers return false even though they are also local
            // files.
            return devID.IsNetDevice &&
                   (devID.NetProviderID == ENetProvID.LocalFiles_PlaybackListFiles
                || devID.NetProviderID == ENetProvID.LocalFiles_RecordedFiles);
        }

        /// <summary>
        /// VodList and VodFilesFolder are VOD for every ID. For Kartina, Rodina, GenUrl and
        /// YouTube, only their dedicated VOD virtual device ID is VOD. Stalker, Xtream Codes and
        /// FendeVel decide for themselves.
        /// </summary>
        public static bool IsVodDeviceID(BaseTypes.DeviceID id)
        {
            // Providers not in the switch return false; each per-provider Compare check needs a
            // result of 0.
            switch (id.NetProviderID)
            {
                case ENetProvID.VodList:
                    return true;

                case ENetProvID.Stalker:
                    return StalkerProviderType.IsVodDeviceID(id);

                case ENetProvID.XtreamCodes:
                    return XtreamCodesProviderType.IsVodDeviceID(id);

                case ENetProvID.KartinaTv:
                    return id.Compare( VirtualDevID.g_KartinaVodDeviceID.m_ID) == 0;

                case ENetProvID.RodinaTV:
                    return id.Compare(VirtualDevID.g_RodinaVodDeviceID.m_ID) == 0;
 
                case ENetProvID.GenUrlIPTV:
                    return id.Compare(VirtualDevID.g_GetUrlVod.m_ID) == 0;

                case ENetProvID.YouTube:
                    return id.Compare(VirtualDevID.g_YouTubeVodDeviceID.m_ID) == 0;

                case ENetProvID.FendeVel:
                    return FendeVelProviderType.IsVodDeviceID(id);

                case ENetProvID.VodFilesFolder:
                    return true;
            }
            return false;
        }

        #region Downloader VOD
        /// <summary>
        /// defaultExt is always set to ".mp4", also when the result is false; the answer itself is
        /// just IsVodDeviceID on the channel's device ID.
        /// </summary>
        public static bool IsVodRecordOverDownloadClip(BaseTypes.ChannelID id, out string defaultExt)
        {
            defaultExt = ".mp4";

            return IsVodDeviceID(id.m_DevID);
        }
        #endregion

        /// <summary>
        /// Lists the providers that may exist as several independent instances;
        /// MetaProvider.IsMultiInstance answers through this. Every other NetProviderID, including
        /// OTT providers such as Kartina TV, returns false.
        /// </summary>
        public static bool IsMultiInstanceDevice(BaseTypes.DeviceID devID)
        {
            switch (devID.NetProviderID)
            {
                case ENetProvID.IPTV:
                case ENetProvID.YouTube:
                case ENetProvID.Old_M3uList:
                case ENetProvID.DvbOverIP:
                case ENetProvID.SatIP:
                case ENetProvID.XtreamCodes:
                case ENetProvID.Stalker:
                case ENetProvID.VodList:
                case ENetProvID.FendeVel:
                case ENetProvID.VodFilesFolder:
                case ENetProvID.LocalFiles_MyMusicFolder:
                case ENetProvID.LocalFiles_AudioBooks:
                case ENetProvID.LocalFiles_MyVideoFolder:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True for the listed providers and the three local-folder providers, false for the rest;
        /// for Template, the template manager decides per device ID.
        /// </summary>
        public static bool IsRequestDialogForAddNew(BaseTypes.DeviceID devID)
        {
            switch (devID.NetProviderID)
            {
                case ENetProvID.InternetTV:
                case ENetProvID.IPTV:
                case ENetProvID.MediaClient:
                case ENetProvID.KartinaTv:
                case ENetProvID.RodinaTV:
                case ENetProvID.YouTube:
                case ENetProvID.Old_M3uList:
                case ENetProvID.DvbOverIP:
                case ENetProvID.SatIP:
                case ENetProvID.SyneNia:
                case ENetProvID.OttClub:
                case ENetProvID.ShuraTV:
                case ENetProvID.SovokTV:
                case ENetProvID.GenUrlIPTV:
                case ENetProvID.BlindSearchIPTV:
                case ENetProvID.NascheTV:
                case ENetProvID.RodnoeTV:
                case ENetProvID.XtreamCodes:
                case ENetProvID.EdemTV:
                case ENetProvID.PelroFen:
                case ENetProvID.Stalker:
                case ENetProvID.VodList:
                case ENetProvID.TricolorTV:
                case ENetProvID.FendeVel:
                case ENetProvID.VodFilesFolder:
                case ENetProvID.IptvOrgM3u:
                    return true;

                case ENetProvID.Template:
                    return TvSourcesTemplates.TvSourcesTemplateManager.IsRequestDialogForAddNew( devID );

                case ENetProvID.LocalFiles_MyMusicFolder:
                case ENetProvID.LocalFiles_MyVideoFolder:
                case ENetProvID.LocalFiles_AudioBooks:
                    
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A non-net device always needs an EPG scan. Among net devices, only DVB over IP and the
        /// blind IPTV search do; every other provider returns false.
        /// </summary>
        public static bool IsNeedEpgScanForGuideUpdate(BaseTypes.DeviceID deviceID)
        {
            if( deviceID.IsNetDevice )
            {
                switch( deviceID.NetProviderID )
                {
                case ENetProvID.DvbOverIP:
                case ENetProvID.BlindSearchIPTV:
                    return true;

                default:
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only YouTube devices are skipped.
        /// </summary>
        public static bool IsSkipForImportHistory(BaseTypes.DeviceID devID)
        {
            return devID.NetProviderID == ENetProvID.YouTube;
        }

        /// <summary>
        /// Shuffle applies to the music folder only, while repeat below also covers the video
        /// folder and the playback list.
        /// </summary>
        public static bool IsNeedShufflePlayback(BaseTypes.DeviceID devID)
        {
            return devID.NetProviderID == ENetProvID.LocalFiles_MyMusicFolder;
        }

        public static bool IsNeedRepeat(BaseTypes.DeviceID devID)
        {
            return devID.NetProviderID == ENetProvID.LocalFiles_MyMusicFolder ||
                   devID.NetProviderID == ENetProvID.LocalFiles_MyVideoFolder ||
                   devID.NetProviderID == ENetProvID.LocalFiles_PlaybackListFiles;
        }
       
        /// <summary>
        /// Skip counting applies to the music folder only.
        /// </summary>
        public static bool IsNeedSkipCounter(BaseTypes.DeviceID devID)
        {
           return devID.NetProviderID == ENetProvID.LocalFiles_MyMusicFolder;
        }

        /// <summary>
        /// The audiobook, video and music folder providers keep a current-playback flag;
        /// IsNeedQuickSafeFilePosition picks the same three.
        /// </summary>
        public static bool IsNeedCurrentPlaybackFlag(BaseTypes.DeviceID devID)
        {
            return devID.NetProviderID == ENetProvID.LocalFiles_AudioBooks ||
                    devID.NetProviderID == ENetProvID.LocalFiles_MyVideoFolder ||
                    devID.NetProviderID == ENetProvID.LocalFiles_MyMusicFolder;
        }

        public static bool IsNeedQuickSafeFilePosition(BaseTypes.DeviceID devID)
        {
            return devID.NetProviderID == ENetProvID.LocalFiles_AudioBooks ||
                    devID.NetProviderID == ENetProvID.LocalFiles_MyVideoFolder ||
                    devID.NetProviderID == ENetProvID.LocalFiles_MyMusicFolder;
        }

        /// <summary>
        /// Returns the full list after the optional device filter, followed by the run-time
        /// registered sources. Because GetTotalAllList builds a fresh list, removing entries here
        /// never affects later calls.
        /// </summary>
        internal static List<MetaProvider> GetAllList()
        {
            var totalList = GetTotalAllList();

            if (EnabledNetDevicesList.g_DeviceFilter != null)
            {
                // RemoveAt(i--) keeps the index on the element that slid into the removed slot.
                // Example: with [A, B, C] and B rejected at i = 1, i drops to 0, the loop raises
                // it to 1 again, and C, now at index 1, is checked next.
                for (int i = 0; i < totalList.Count; i++)
                {
                    if (!EnabledNetDevicesList.g_DeviceFilter.IDeviceFilter_IsGood(totalList[i].m_BaseDeviceID.m_ID))
                        totalList.RemoveAt(i--);
                }
            }

            // Appended after filtering, so dynamic entries bypass the device filter.
            totalList.AddRange(g_DynamicMedaProvidersList);

            return totalList;
        }

        /// <summary>
        /// Returns the Caption of the first GetAllList entry that matches, or "" when none does.
        /// Reading Caption here can localize and cache it on the shared descriptor. Here the list
        /// entry is the receiver of CompareDeviceIDDependedFromProvider, while CreateMetaProvider
        /// and DynamicAddMetaProvider call it on the incoming ID.
        /// </summary>
        public static string GetSimpleCaption(BaseTypes.DeviceID devID)
        {
            foreach (MetaProvider l in GetAllList())
            {
                if ( l.m_BaseDeviceID.m_ID.CompareDeviceIDDependedFromProvider(devID))
                    return l.Caption;
            }

            return "";
        }

        /// <summary>
        /// Returns a new descriptor for devID: a copy of the first list entry it matches, or, with
        /// no match, a copy of a default chosen by tuner type. Passing a list avoids rebuilding
        /// GetAllList on repeated calls; null means it is built now. Tuner types without a default,
        /// such as DVB_S, give null.
        /// </summary>
        internal static MetaProvider CreateMetaProvider(BaseTypes.DeviceIDWT devID, List<MetaProvider> allListOrNull)
        {
            MetaProvider l = null;
            foreach (MetaProvider l2 in allListOrNull == null ? GetAllList() : allListOrNull)
            {
                if( devID.m_ID.CompareDeviceIDDependedFromProvider(l2.m_BaseDeviceID.m_ID) )
                {
                    l = new MetaProvider(l2);
                    break;
                }
            }

            if( l == null )
            {
                // Fallbacks by tuner type: IPTV maps to the IPTV client, OnlineTV to Internet TV,
                // DVB_OVER_IP to DVB over IP, and LocalFiles to the playback list.
                switch (devID.m_TunerType)
                {
                case BaseTypes.ETunerType.IPTV:
                    l = new MetaProvider(g_Iptv);
                    break;
                case BaseTypes.ETunerType.OnlineTV:
                    l = new MetaProvider(g_InternetTV);
                    break;
                case BaseTypes.ETunerType.DVB_OVER_IP:
                    l = new MetaProvider(g_DvbOverIP);
                    break;
                case BaseTypes.ETunerType.LocalFiles:
                    l = new MetaProvider(g_LocalFiles_PlaybackList);
                    break;
                }
            }

            // The copy keeps the template's caption and enabled flag but takes the caller's full
            // ID in place of the template's base ID.
            if (l != null)
            {
                l.m_BaseDeviceID = devID;
            }
            return l;
        }

        //================================================================================
        // For UI
        public static int SI_MASK = 0xff00;
        /// <summary>
        /// Group bases for GetSortNetProviderIndex; each provider's key is its group base plus a
        /// small offset. Example: Edem TV gives SI_OTT_MASK + 2 = 0x802.
        /// </summary>
        private static int SI_IPTV_MASK = 0x100;
        private static int SI_TEMPLATE_M3U_MASK = 0x200;
        /// <summary>
        /// 0x400 - 1 = 0x3FF, the top of the template range. The iptv-org entries sit just below it
        /// at 0x3FD and 0x3FE, above every Template key, which is at most 0x264.
        /// </summary>
        private static int SI_TEMPLATE_M3U_MAX = SI_PORTAL_MASK-1;
        private const int SI_PORTAL_MASK = 0x400;
        private static int SI_OTT_MASK = 0x800;// OTT Clubs

        /// <summary>
        /// 0x900 puts the local folders after every OTT key (0x801 to 0x80F) and before the other
        /// group, which starts at 0x1001.
        /// </summary>
        private static int SI_LOCAL_MASK = 0x900;
        private static int SI_OTHER_MASK = 0x1000;

        /// <summary>
        /// 0xFFFFF is the catch-all key; Media Client uses one less, 0xFFFFE.
        /// </summary>
        private static int SI_LAST = 0xfffff;

        /// <summary>
        /// Returns the UI sort key for a device. A custom engine override wins unless it returns
        /// int.MinValue. Non-net devices get -1 and Custom URL IPTV gets -2. Net providers not in
        /// the switch fall through to tuner-type keys: 0x202 for DVB_OVER_IP, 0x201 for OnlineTV,
        /// 0x100 for IPTV, and SI_LAST otherwise.
        /// </summary>
        public static int GetSortNetProviderIndex(BaseTypes.DeviceIDWT devID)
        {
            int iRest = CpcEnginesCustomManager.Current.GetSortNetProviderIndex(devID);
            if (iRest != int.MinValue)
                return iRest;

            if (!devID.m_ID.IsNetDevice)
            {
                return -1;
            }

            switch (devID.m_ID.NetProviderID)
            {
                case ENetProvID.FendeVel:
                    return SI_OTT_MASK + 1;

                case ENetProvID.EdemTV:
                    return SI_OTT_MASK + 2;
                case ENetProvID.SyneNia:
                    return SI_OTT_MASK + 3;
                case ENetProvID.KartinaTv:
                    return SI_OTT_MASK + 4;
                case ENetProvID.Megogo:
                    return SI_OTT_MASK + 5;
                case ENetProvID.PelroFen:
                    return SI_OTT_MASK + 6;
                case ENetProvID.NascheTV:
                    return SI_OTT_MASK + 7;
                case ENetProvID.RodinaTV:
                    return SI_OTT_MASK + 8;
                case ENetProvID.RodnoeTV:
                    return SI_OTT_MASK + 9;
                case ENetProvID.ShuraTV:
                    return SI_OTT_MASK + 10;
                case ENetProvID.SovokTV:
                    return SI_OTT_MASK + 11;
                case ENetProvID.TolkunTV:
                    return SI_OTT_MASK + 12;
                case ENetProvID.TVClub:
                    return SI_OTT_MASK + 13;
                case ENetProvID.OttClub:
                    return SI_OTT_MASK + 14;
                case ENetProvID.PlanetaTV:
                    return SI_OTT_MASK + 15;

                //==================================
                case ENetProvID.BlindSearchIPTV:
                    return SI_OTHER_MASK + 1;
                // YouTube and Torrent TV share the key 0x1002, so this key alone does not order
                // them against each other.
                case ENetProvID.YouTube:
                    return SI_OTHER_MASK + 2;
                case ENetProvID.TorrentTV:
                    return SI_OTHER_MASK + 2;
                case ENetProvID.DvbOverIP:
                    return SI_OTHER_MASK + 3;
                case ENetProvID.SatIP:
                    return SI_OTHER_MASK + 5;
                case ENetProvID.TricolorTV:
                    return SI_OTHER_MASK + 6;
                //=============

                case ENetProvID.Old_M3uList:
                    return SI_IPTV_MASK + 1;

                case ENetProvID.GenUrlIPTV:
                    return -2;

                //=================================================
                case ENetProvID.Stalker:
                    return SI_PORTAL_MASK + 1;
                case ENetProvID.XtreamCodes:
                    return SI_PORTAL_MASK + 2;
                case ENetProvID.VodList:
                    return SI_PORTAL_MASK + 3;
                case ENetProvID.VodFilesFolder:
                    return SI_PORTAL_MASK + 4;
                case ENetProvID.LocalFiles_MyMusicFolder:
                    return SI_LOCAL_MASK + 1;
                case ENetProvID.LocalFiles_MyVideoFolder:
                    return SI_LOCAL_MASK + 2;
                case ENetProvID.LocalFiles_AudioBooks:
                    return SI_LOCAL_MASK + 3;

                // Template keys depend on the template's DLL ID, via DetectTvstIndex.
                case ENetProvID.Template:
                    {
                        var e = DetectTvstIndex(devID.DllID);
                        return e;
                    }

                //=================================================
                case ENetProvID.IptvOrgJson:
                    return SI_TEMPLATE_M3U_MAX - 2;

                case ENetProvID.IptvOrgM3u:
                    return SI_TEMPLATE_M3U_MAX - 1;

                case ENetProvID.MediaClient:
                    return SI_LAST - 1;
            }

            if (devID.m_TunerType == BaseTypes.ETunerType.DVB_OVER_IP)
                return SI_TEMPLATE_M3U_MASK + 2;

            if (devID.m_TunerType == BaseTypes.ETunerType.OnlineTV)
                return SI_TEMPLATE_M3U_MASK + 1;

            if (devID.m_TunerType == BaseTypes.ETunerType.IPTV)
                return SI_IPTV_MASK;

            return SI_LAST;
        }

        /// <summary>
        /// Template families recognized from the DLL ID; Unknow covers everything else.
        /// </summary>
        private enum ETVSTID
        {
            Unknow,
            SlyNet,
            M3uptCom,
            Wink,
            IPTVru,
            Ngrch
        }

        /// <summary>
        /// Maps a DLL ID to a family by fixed ranges and single values; any ID outside them is
        /// Unknow. Example: 0x7F12 lies in 0x7F10 to 0x7F1F and yields SlyNet.
        /// </summary>
        private static ETVSTID DetectETVSTID(int id)
        {
            if (id >= 0x7F10 && id <= 0x7F1F)
                return ETVSTID.SlyNet;

            if (id == 0x7F21)
                return ETVSTID.M3uptCom;

            if (id == 0x7F22)
                return ETVSTID.Wink;

            if (id >= 0x7F28 && id <= 0x7F2A)
                return ETVSTID.IPTVru;

            if (id >= 0x7F31 && id <= 0x7F34)
                return ETVSTID.Ngrch;

            return ETVSTID.Unknow;
        }

        /// <summary>
        /// Turns the family into a Template sort key inside the 0x200 group. Continuing the
        /// example, SlyNet gives 0x200 + 2 = 0x202. M3uptCom has no case, so, like Unknow, it gets
        /// 0x200 + 100 = 0x264.
        /// </summary>
        private static int DetectTvstIndex(int id)
        {
            switch (DetectETVSTID(id))
            {
            case ETVSTID.Ngrch:
                return SI_TEMPLATE_M3U_MASK + 1;

            case ETVSTID.SlyNet:
                return SI_TEMPLATE_M3U_MASK + 2;

            case ETVSTID.Wink:
                return SI_TEMPLATE_M3U_MASK + 3;

            case ETVSTID.IPTVru:
                return SI_TEMPLATE_M3U_MASK + 4;
            }
            return SI_TEMPLATE_M3U_MASK + 100;
        }
        //================================================================================

        // Factory method
        public static ProviderType CreateProviderTypeDeviceID(BaseTypes.DeviceIDWT devID)
        {
            // Net devices are dispatched by NetProviderID to their handler type. Old_M3uList
            // breaks out into the tuner-type switch below, as does any provider without a case.
            // Some handlers are built without devID.
            if (devID.m_ID.IsNetDevice)
            {
                switch (devID.m_ID.NetProviderID)
                {
                case ENetProvID.Old_M3uList:
                    break;
                case ENetProvID.KartinaTv:
                    return new KartinaTvProviderType();
                case ENetProvID.RodinaTV:
                    return new RodinaTvProviderType();
                case ENetProvID.RodnoeTV: return new RodnoeTVProviderType();
                case ENetProvID.OttClub: return new OttClubProviderType();
                case ENetProvID.ShuraTV: return new ShuraTVProviderType();
                case ENetProvID.SovokTV: return new SovokTvProviderType();
                case ENetProvID.NascheTV: return new NascheTVProviderType();
                case ENetProvID.InternetTV: //1
                    return new InternetTVProviderType();

                case ENetProvID.TorrentTV:
                    return new TorrentTVProviderType();

                case ENetProvID.TolkunTV:
                    return new TolkunTVProviderType();

                case ENetProvID.IptvOrgJson:
                    return new IptvOrgJsonProviderType();

                case ENetProvID.IptvOrgM3u:
                    return new IptvOrgM3uProviderType();

                case ENetProvID.XtreamCodes:
                    return new XtreamCodesProviderType(devID);

                case ENetProvID.SyneNia:
                    return new SyneNiaProviderType();

                case ENetProvID.FendeVel:
                    return new FendeVelProviderType(devID);

                case ENetProvID.VodFilesFolder:
                    return new VOD.VodSources.VodFilesFolder.VodFilesFolderProviderType(devID);

                case ENetProvID.YouTube:
                    return new YouTubeProviderType(devID);

                case ENetProvID.GenUrlIPTV:
                    return new GenUrlIptvProviderType(devID);

                case ENetProvID.MediaClient:
                    return new ProgMediaClientProviderType();

                case ENetProvID.IPTV:
                    return new IptvProviderType(devID);

                case ENetProvID.BlindSearchIPTV:
                    return new BlindSearchIPTVProviderType(devID);

                case ENetProvID.DvbOverIP:
                    return new DvbOverIPProviderType(devID);

                case ENetProvID.SatIP:
                    return new SatIpProviderType(devID);

                case ENetProvID.EdemTV:
                    return new EdemTvProviderType(devID);

                case ENetProvID.PelroFen:
                    return new PelroFenProviderType(devID);

                case ENetProvID.PresetM3uIptv:
                    return new PresetM3uIPTVProviderType(devID);
                case ENetProvID.PlanetaTV:
                    // PlanetaTV is served by the PelroFen handler type.
                    return new PelroFenProviderType(devID);

                case ENetProvID.TVClub:
                    return new TVClubProviderType(devID);

                case ENetProvID.Megogo:
                    return new MegogoProviderType(devID);

                case ENetProvID.Stalker:
                    return new StalkerProviderType(devID);
                case ENetProvID.VodList:
                    return new VOD.VodSources.VODList.VodListProviderType(devID);

                case ENetProvID.CustomORS:
                    return new CustomORSProviderType(devID);

                case ENetProvID.TricolorTV:
                    return new TricolorTVProviderType();

                case ENetProvID.VelrenorTV:
                    return new VelrenorTvProviderType(devID);

                case ENetProvID.LocalFiles_RecordedFiles:
                    return new LocalFiles.RecordedFilesProviderType(devID);

                case ENetProvID.LocalFiles_PlaybackListFiles:
                    return new LocalFiles.FilesPlaybackListProviderType(devID);

                case ENetProvID.LocalFiles_MyMusicFolder:
                    return new LocalFiles.MyMusicFolderProviderType(devID);

                case ENetProvID.LocalFiles_AudioBooks:
                    return new LocalFiles.AudioBooksProviderType(devID);

                case ENetProvID.LocalFiles_MyVideoFolder:
                    return new LocalFiles.MyVideoFolderProviderType(devID);

                // The only null result: a Template device whose template FindTemplate cannot
                // locate is logged and yields null, so callers must handle null.
                case ENetProvID.Template:
                        var templ=TvSourcesTemplates.TvSourcesTemplateManager.FindTemplate(devID.m_ID);

                        if (templ == null)
                        {
                            ProvidersManager._m.g_Log.WriteLine("Error! To template for provider.");
                            return null;
                        }

                        return new TemplateM3uListProviderType(devID, templ);

                }
            }

            // Reached by non-net devices and by net providers not handled above; any tuner type
            // not listed gets a DvbTunerProviderType.
            switch( devID.m_TunerType )
            {
            case BaseTypes.ETunerType.DVB_S:
                return new SatelliteTunerProviderType(devID);

            case BaseTypes.ETunerType.IPTV:
                return new IptvProviderType(devID);

            case BaseTypes.ETunerType.DVB_OVER_IP:
                return new DvbOverIPProviderType(devID);

            case BaseTypes.ETunerType.OnlineTV:
                return new InternetTVProviderType();
             }

            return new DvbTunerProviderType(devID);
        }

        // Ids
        public static MetaProvider g_LocalFiles_Recorded = new MetaProvider("Recorded", ENetProvID.LocalFiles_RecordedFiles, BaseTypes.ETunerType.LocalFiles);
        /// <summary>
        /// Declared last, yet set before any method can run: static field initializers run in
        /// textual order during type initialization, and none of the earlier initializers reads
        /// these fields.
        /// </summary>
        public static MetaProvider g_LocalFiles_PlaybackList = new MetaProvider("PlaybackList", ENetProvID.LocalFiles_PlaybackListFiles, BaseTypes.ETunerType.LocalFiles);
        /// <summary>
        /// The '.'-captions here are localized by Caption; Recorded and PlaybackList are plain text
        /// and returned as given.
        /// </summary>
        public static MetaProvider g_LocalFiles_MyMusicFolder = new MetaProvider(".My Music Folder", ENetProvID.LocalFiles_MyMusicFolder, BaseTypes.ETunerType.LocalFiles);
        public static MetaProvider g_LocalFiles_AudioBooks = new MetaProvider(".Audio Books", ENetProvID.LocalFiles_AudioBooks, BaseTypes.ETunerType.LocalFiles);
        public static MetaProvider g_LocalFiles_MyVideoFolder = new MetaProvider(".My Video Folder", ENetProvID.LocalFiles_MyVideoFolder, BaseTypes.ETunerType.LocalFiles);
       
    }
}
