/*
 * Works out and caches each channel's logo in its m_LogoFileNameCache string, and fetches logos
 * for VOD folders. GetImage fills the cache on first use through SetLogoFileNameCache, which
 * chooses between the user's logo folder and the channel's logo URL. Downloads go through
 * LogosDownloader and leave the cache at "!" until the file exists on disk. The cache then holds a
 * full path, a file name inside the user logo folder, or a strict name with a leading '*' that the
 * user folder resolves. AfterChangeLogoFolder clears every cache so the next request works the
 * logo out again.
 */
using BaseTypes;
using ExchangeHub;
using System.IO;

namespace Tools.ChLogos
{
    public class ChannelLogosManager
    {
        /// <summary>
        /// States of m_LogoFileNameCache: null means not yet worked out, "" means the channel has
        /// no logo, and "!" means a download is pending. The methods below compare against these
        /// same literal strings.
        /// </summary>
        public const string CACHE_NOT_INITED = null;
        public const string CACHE_NO_LOGO = "";
        public const string CACHE_WAITING = "!";
        /// <summary>
        /// Queues a download of the channel's logo URL as a plain channel logo, without checking
        /// the age of any local copy.
        /// </summary>
        public static void TryDownload(BaseTypes.Channel ch)
        {
            string url = ch.m_LogoUrl;
            var tp = LogosDownloader.EType.ChLogo;
            var pcl_lfn = LogosDownloader.GetLocalFileNameForHttp(tp, url);
            LogosDownloader._m.AddTask(tp, url, pcl_lfn, ch.m_ID);
        }
        /// <summary>
        /// Returns null for local-file channels, for a missing or pending logo, and on any error,
        /// which is logged. A null or pending cache is worked out again on each call, so the logo
        /// appears once its download has finished. A cache with a directory separator past its
        /// first character is used as a path; any other name is joined to the user logo folder.
        /// </summary>
        public MyImageSource GetImage(Channel ch)
        {
            if (ch == null) return null;
            try
            {
                if (ch.m_TunerType == ETunerType.LocalFiles) return null;
                if (ch.m_LogoFileNameCache == null || ch.m_LogoFileNameCache == "!")
                    SetLogoFileNameCache(ch);
                if (ch.m_LogoFileNameCache == null) return null;
                if (ch.m_LogoFileNameCache == "") return null;
                if (ch.m_LogoFileNameCache == "!") return null;
                if (ch.m_LogoFileNameCache[0] != '*')
                {
                    if (ch.m_LogoFileNameCache.IndexOf(Path.DirectorySeparatorChar) > 0)
                        return CheckSizeAndCreateMyChLogoSource(ch.m_LogoFileNameCache, ch);
                    else
                    {
                        try
                        {
                            return CheckSizeAndCreateMyChLogoSource(Path.Combine(ChannelLogosUserFolder._m.LogosFolder, ch.m_LogoFileNameCache), ch);
                        }
                        catch (Exception exp)
                        {
                            ChList.ChannelList.g_Log.WriteLine(string.Format("GetImage Combine Error! - \"{0}\" - \"{1}\" - ex:{2}", ChannelLogosUserFolder._m.LogosFolder == null ? "NULL" : ChannelLogosUserFolder._m.LogosFolder, ch.m_LogoFileNameCache == null ? "NULL" : ch.m_LogoFileNameCache, exp));
                            return null;
                        }
                    }
                }
                else
                    return ChannelLogosUserFolder._m.GetLogoFromStrictName(ch.m_LogoFileNameCache.Substring(1));
            }
            catch (Exception exp)
            {
                ChList.ChannelList.g_Log.WriteLine(string.Format("GetImage Error! - ex:{0}", "" + exp));
                return null;
            }
        }
        /// <summary>
        /// 102400 bytes; a larger logo file is logged and skipped instead of loaded.
        /// </summary>
        public static long MAX_FILE_SIZE = 100 << 10;
        private MyImageSource CheckSizeAndCreateMyChLogoSource(string fname,BaseTypes.Channel ch)
        {

            long flen = 0;
            try
            {
                // On Windows CPC platforms the file is loaded without the size check.
                if (TALSALIA.Customization.GlobalCPC.IsAnyWindowsCpcPlatform)
                {
                    return MyImageSource.FromFileName(fname);
                }
                flen = new FileInfo(fname).Length;
                if (flen > MAX_FILE_SIZE)
                {
                    if (ChList.ChannelList.g_Log.IsLogEnabled)
                    {
                        // The size is logged in kilobytes, e.g. 153600 bytes shows as 150kb.
                        ChList.ChannelList.g_Log.WriteLine(string.Format("Logo too large - {0} {1}kb - {2} - {3} ", fname, flen >> 10, ch.m_Caption, ch.m_Url == null ? "null" : ch.m_Url));
                    }
                    return null;
                }
            }
            catch (Exception exp)
            {
                ChList.ChannelList.g_Log.WriteLine(string.Format("FileInfo.Length Error! - ex:{0}", exp));
                return null;
            }
            return MyImageSource.FromFileName(fname);
        }
        /// <summary>
        /// Default order when the provider gives no logo source: true means the user folder is
        /// searched by caption before the logo URL is tried.
        /// </summary>
        public static bool bUserLogosMostPriority = true;
        private void SetLogoFileNameCache(BaseTypes.Channel ch)
        {
            bool bUserInPriority = bUserLogosMostPriority;
            BaseTypes.ELogoSourceOfProvider eLogoSource = BaseTypes.ELogoSourceOfProvider.None;
            // A provider's logo source overrides the default: Guide and ChannelList put the URL
            // first, and Local puts the user folder first.
            var p = Providers.ProvidersManager._m.FindProviderForDeviceID(ch.m_ID.m_DevID);
            if (p != null)
            {
                eLogoSource = p.GetLogoSourceOfProvider();
            }
            switch(eLogoSource)
            {
                case ELogoSourceOfProvider.Guide:
                    bUserInPriority = false;
                    break;
                case ELogoSourceOfProvider.ChannelList:
                    bUserInPriority = false;
                    break;
                case ELogoSourceOfProvider.Local:
                    bUserInPriority = true;
                    break;
                default:
                    break;
            }
            if(bUserInPriority)
            {
                string s = ChannelLogosUserFolder._m.LookFileNameByCaption2(ch.m_Caption);
                // The URL is used only when the user folder has no match for the caption.
                if (string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(ch.m_LogoUrl))
                {
                    DownloadLogoHelper(ch);
                }
                else
                    ch.m_LogoFileNameCache = s;
            }
            else
            {
                if (!string.IsNullOrEmpty(ch.m_LogoUrl))
                {
                    DownloadLogoHelper(ch);
                }
                else
                    ch.m_LogoFileNameCache = ChannelLogosUserFolder._m.LookFileNameByCaption2(ch.m_Caption);
            }
            // A lookup that found nothing ends as "", so later calls treat the channel as having
            // no logo instead of searching again. A download left at "!" is retried by GetImage.
            if (ch.m_LogoFileNameCache == null)
                ch.m_LogoFileNameCache = "";
        }

        public static TimeSpan TTL_ChannelLogos = TimeSpan.FromDays(7);
        /// <summary>
        /// Only a network URL is downloaded. Any other logo text, such as a file name or a '*'
        /// strict name, is stored as the cache and interpreted by GetImage.
        /// </summary>
        private void DownloadLogoHelper(Channel ch)
        {
            if (MyUrl.IsUrlStrict(ch.m_LogoUrl))
                DownloadLogo(ch);
            else
                ch.m_LogoFileNameCache = ch.m_LogoUrl;
        }
        /// <summary>
        /// Returns the local file when it exists and stores its full name as the cache; otherwise
        /// sets the cache to "!" and returns null. A file older than TTL_ChannelLogos is still
        /// returned while a fresh download is queued. When the cache was already "!", no second
        /// task is queued, so repeated GetImage calls during one download add no tasks. YouTube
        /// channels use their own downloader type.
        /// </summary>
        private static NoPCL.PclFile DownloadLogo(BaseTypes.Channel ch)
        {
            // A channel already known to have no logo is not fetched.
            if (ch.m_LogoFileNameCache == "") return null;
            LogosDownloader.EType tp = LogosDownloader.EType.ChLogo;
            if (ch.m_ID.m_DevID.NetProviderID == Providers.Devices.ENetProvID.YouTube)
                tp = LogosDownloader.EType.YouTube;
            NoPCL.PclFile pcl_lfn = LogosDownloader.GetLocalFileNameForHttp(tp, ch.m_LogoUrl);
            bool bWasPending = ch.m_LogoFileNameCache == "!";
            SetLogoFileNameCacheToSubFolder(ch, pcl_lfn);
            bool bFileIsOld, bFileExists;
            LogosDownloader.TryTakeLocalName(pcl_lfn, TTL_ChannelLogos, out bFileIsOld, out bFileExists);
            if (bFileIsOld && !bWasPending)
            {
                LogosDownloader._m.AddTask(tp, ch.m_LogoUrl, pcl_lfn, ch.m_ID);
            }
            if (bFileExists)
            {
                SetLogoFileNameCacheToSubFolder(ch, pcl_lfn);
                ch.m_LogoFileNameCache = pcl_lfn.GetLongFileName();
                return pcl_lfn;

            }
            ch.m_LogoFileNameCache = "!";
            return null;
        }
        public static NoPCL.PclFile DownloadOrTakeLogo2(BaseTypes.Channel ch,string logofolder)
        {
            // Expects a non-empty m_LogoUrl. Text with "://" after its first character is
            // downloaded. When a folder is given, a '*' name is kept as it is and any other name
            // is joined to logofolder. Without a folder, the current cache is opened under the
            // downloader's root folder.
            if (ch.m_LogoFileNameCache == "") return null;
            string url = ch.m_LogoUrl;
            if (url.IndexOf("://") > 0)
            {
                return DownloadLogo(ch);

            }
            else if(!string.IsNullOrEmpty(logofolder))
            {
                //file from list or remote
                if (url[0] == '*')
                    ch.m_LogoFileNameCache = url;
                else
                    ch.m_LogoFileNameCache = Path.Combine(logofolder,url);
                return NoPCL.API.Owner.File_FromUri(ch.m_LogoFileNameCache);
            }
            else
            {
                return LogosDownloader.GetRootFolder().OpenFileInfo(ch.m_LogoFileNameCache);
            }
        }
        /// <summary>
        /// Follows the same scheme for a VOD folder, with three differences: the cache holds the
        /// path relative to the downloader root, a queued task carries the folder instead of a
        /// channel id, and a missing download leaves the cache null instead of "!".
        /// </summary>
        public static NoPCL.PclFile DownloadOrTakeFolderLogo(VOD.VodSources.VodChListFolder vod, string urlOrFileName,string logofolder)
        {
            if (string.IsNullOrEmpty(urlOrFileName)) return null;
            LogosDownloader.EType tp = LogosDownloader.EType.ChLogo;
            if (urlOrFileName.IndexOf("://") > 0)
            {
                NoPCL.PclFile pcl_lfn = LogosDownloader.GetLocalFileNameForHttp(tp, urlOrFileName);
                SetLogoFileNameCacheToSubFolder(ref vod.m_LogoFileNameCache,pcl_lfn);
                bool bFileIsOld, bFileExists;
                LogosDownloader.TryTakeLocalName(pcl_lfn, TTL_ChannelLogos, out bFileIsOld, out bFileExists);
                if (bFileIsOld)
                {
                    LogosDownloader._m.AddTask(tp, urlOrFileName, pcl_lfn, default(BaseTypes.ChannelID), null,
                        vod);
                }
                if (bFileExists)
                {
                    SetLogoFileNameCacheToSubFolder(ref vod.m_LogoFileNameCache, pcl_lfn);
                    return pcl_lfn;
                }
                vod.m_LogoFileNameCache = null;
                return null;
            }
            else
            {
                if (!string.IsNullOrEmpty(logofolder))
                {
                    vod.m_LogoFileNameCache = Path.Combine(logofolder, urlOrFileName);
                    return NoPCL.API.Owner.File_FromUri(vod.m_LogoFileNameCache);
                }
                return LogosDownloader.GetRootFolder().OpenFileInfo(vod.m_LogoFileNameCache);
            }
        }
        /// <summary>
        /// Cuts off the root folder path and the separator after it, e.g. root /logos and file
        /// /logos/ch/a.png give ch/a.png.
        /// </summary>
        private static void SetLogoFileNameCacheToSubFolder(ref string LogoFileNameCache,NoPCL.PclFile file)
        {
            LogoFileNameCache = file.GetLongFileName().Substring(LogosDownloader.GetRootFolder().GetPath().Length + 1);
        }
        /// <summary>
        /// Stores the full long file name, not a relative one.
        /// </summary>
        private static void SetLogoFileNameCacheToSubFolder(BaseTypes.Channel ch, NoPCL.PclFile file)
        {
            ch.m_LogoFileNameCache = file.GetLongFileName();
        }
        public static void AfterChangeLogoFolder()
        {
            // Setting the cache to null makes the next GetImage or IsChannelHaveLinkToLogo work
            // the logo out again against the new folder.
            foreach (var ch in ChList.ChannelList._m.GetSubChannelListProc(ChList.Storage.ESubListType.All, null))
            {
                ch.m_LogoFileNameCache = null;
            }
        }
        /// <summary>
        /// True when the channel has a logo URL, or when its cache is or becomes non-empty; a
        /// pending "!" counts as a link. The cache is computed here only when a user logo folder is
        /// set.
        /// </summary>
        public static bool IsChannelHaveLinkToLogo(Channel ch)
        {
            if (ch.m_TunerType == ETunerType.LocalFiles) return false;
            if (!string.IsNullOrEmpty(ch.m_LogoUrl)) return true;
            if (ch.m_LogoFileNameCache == null)
            {
                if (!string.IsNullOrEmpty(ChannelLogosUserFolder._m.LogosFolder))
                    _m.SetLogoFileNameCache(ch);
            }
            return (ch.m_LogoFileNameCache != null && ch.m_LogoFileNameCache != "");
        }


        /// <summary>
        /// Shared instance; the static helpers reach the instance methods through it.
        /// </summary>
        public static ChannelLogosManager _m = new ChannelLogosManager();
    }
}
