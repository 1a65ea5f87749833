/*
 * Utilities for stream and logo addresses. Url2LocalFileName maps an http URL to a file-safe name
 * and back. PackedUrlInfo stores a login and an encoded password inside a channel URL and unpacks
 * them again. MyUrl classifies text as a network URL or a local path and strips credentials for
 * display. CopyOfChannelWithUnpackedUrl2 ties these to playback: it clones a channel, moves
 * user-agent, referer and login data out of the URL into the clone and the provider parameters,
 * and leaves the bare URL in the copy.
 */
using System.Text;
using static NoPCL.API;

namespace Tools
{
    public class Url2LocalFileName
    {
        /// <summary>
        /// Each of these characters is written as '^' followed by its code as two hex digits.
        /// </summary>
        private static string g_BadChars = "<>|/?*\n\r\t\":\\";
        public static string MakeNameForUrl(string url)
        {
            url = url.Substring(7); // http://
            StringBuilder rfn = new StringBuilder();
            // For example '?' becomes ^3F and ':' becomes ^3A.
            foreach (char c in url)
                if (g_BadChars.IndexOf(c) >= 0)
                    rfn.Append(string.Format("^{0:X2}", (int)c));
                else
                    rfn.Append(c);
            // A name longer than 90 characters becomes the MD5 hex of the escaped name, then '_',
            // then its last 80 characters, 113 characters in all. Unpacking such a name does not
            // give back the URL.
            if (rfn.Length > 90)
            {
                string s = rfn.ToString();
                return System.BitConverter.ToString(Owner.Crypt_ComputeMD5(s)).Replace("-", "") + "_" + s.Substring(s.Length - 80);
            }
            return rfn.ToString();
        }
        public static string UnPackFileNameToUrl(string fname)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < fname.Length; ++i)
            {
                if (fname[i] == '^')
                {
                    ++i;
                    if (fname[i] != '^')
                    {
                        const string hc = "0123456789ABCDEF";
                        int x = hc.IndexOf(fname[i]) * 16 + hc.IndexOf(fname[i + 1]);
                        ++i;
                        sb.Append((char)x);
                    }
                    else
                        sb.Append(fname[i]);
                }
                else
                    sb.Append(fname[i]);
            }
            return "http://" + sb.ToString();
        }
    }
    public class PackedUrlInfo
    {
        public string Url = "";
        public string Login = "";
        public string Password = "";

        private string GetSubItem(char key, string item)
        {
            // Writes the key in upper case; the parser accepts either case.
            return string.Format(";{0}{1:X2}{2}", char.ToUpper(key), item.Length, item);
        }
        public string PacketUrl
        {
            get
            {
                // Without a login the plain URL is returned and any password is dropped.
                if (string.IsNullOrEmpty(Login))
                    return Url;
                string r = GetSubItem('l', Login);
                if (!string.IsNullOrEmpty(Password))
                    r += GetSubItem('p', Owner.Crypt_EncodeString(Password));
                if (!string.IsNullOrEmpty(Url))
                    return r + ";u" + Url;
                return r;
            }
        }
        public PackedUrlInfo(string packeturl)
        {
            Password = Login = "";
            if (!string.IsNullOrEmpty(packeturl))
            {
                if (packeturl[0] == ';')
                {
                    int index = 1;
                    do
                    {
                        char key = packeturl[index];
                        char keyl = char.ToLower(key);
                        int slen;
                        switch (keyl)
                        {
                            case 'l':
                                {
                                    slen = GetSubItemLen(key, packeturl, index + 1);
                                    index += 3;
                                    Login = packeturl.Substring(index, slen);
                                    index += slen + 1;
                                }
                                break;
                            case 'p':
                                {
                                    slen = GetSubItemLen(key, packeturl, index + 1);
                                    index += 3;
                                    Password = Owner.Crypt_DecodeString(packeturl.Substring(index, slen));
                                    index += slen + 1;
                                }
                                break;
                            case 'u':
                                Url = packeturl.Substring(index + 1);
                                index = packeturl.Length + 1;
                                break;
                            default:
                                index = packeturl.Length + 1;
                                break;
                        }
                    } while (index < packeturl.Length);
                }
                else
                    Url = packeturl;
            }
            else
                Url = "";
        }
        /// <summary>
        /// Any character that is not a hex digit counts as 0.
        /// </summary>
        private int Char2hex(char v)
        {
            v = char.ToLower(v);
            if (v >= '0' && v <= '9')
                return v - '0';
            if (v >= 'a' && v <= 'f')
                return v - 'a' + 10;
            return 0;
        }
        private int GetSubItemLen(char key, string s, int index)
        {
            // Returns 0 when fewer than two characters follow, which gives an empty value.
            if (s.Length < (index + 2)) return 0;
            return Char2hex(s[index]) * 16 + Char2hex(s[index + 1]);
        }

        public static BaseTypes.Channel CopyOfChannelWithUnpackedUrl2(BaseTypes.Channel ch, List<BaseEngine.ProviderParams> pps)
        {
            if (ch == null) return null;
            BaseTypes.Channel r = ch.CloneMe();
            if(pps != null && r.m_Url != null)
            {
                // The clone's configured IPTV user agent is the default. A user-agent suffix
                // replaces it, and a non-empty result is set on every non-null provider parameter.
                string UserAgent = r.Network != null ? r.Network.m_IptvUserAgent : string.Empty;
                string lowerUrl = Tools.CfgString.ToLower(r.m_Url);
                // Markers are searched for in the text returned by CfgString.ToLower, and the
                // positions found are applied to the original URL. A marker at position 0 is
                // ignored.
                int i = lowerUrl.IndexOf("|user-agent=");
                int j = lowerUrl.IndexOf("|referer=");
                if (i > 0)
                {
                    r.m_Url = ch.m_Url.Substring(0, i);
                    UserAgent = ch.m_Url.Substring(i + "|user-agent=".Length, (j > i ? j : ch.m_Url.Length) - i - "|user-agent=".Length);
                    if (UserAgent.Length > 1 && UserAgent[0] == '"' && UserAgent[UserAgent.Length - 1] == '"')
                        UserAgent = UserAgent.Substring(1, UserAgent.Length - 2);
                }
                if (j > 0)
                {
                    // The URL is cut at whichever marker comes first.
                    if (i <= 0 || j < i)
                        r.m_Url = ch.m_Url.Substring(0, j);
                    string Referer = ch.m_Url.Substring(j + "|Referer=".Length, (i > j ? i : ch.m_Url.Length) - j - "|Referer=".Length);
                    if (r.Network == null) r.Network = new BaseTypes.Channel.NetworkChannelBlock();
                    if (Referer.Length > 1 && Referer[0] == '"' && Referer[Referer.Length - 1] == '"')
                        r.Network.m_IptvReferer = Referer.Substring(1, Referer.Length - 2);
                    else
                        r.Network.m_IptvReferer = Referer;
                }
                if(!string.IsNullOrEmpty(UserAgent))
                {
                    foreach (var pp in pps)
                        if (pp != null)
                            pp.m_UserAgent = UserAgent;
                }
            }
            // Unpacking checks the original URL but unpacks the URL with its suffixes removed.
            if(!string.IsNullOrEmpty(ch.m_Url) && ch.m_Url[0] == ';')
            {
                var pui = new Tools.PackedUrlInfo(r.m_Url);
                r.m_Url = pui.Url;
                // A login sets the LoginPassword flag on the clone and copies the login and
                // password into each non-null provider parameter.
                if(!string.IsNullOrEmpty(pui.Login))
                {
                    r.SetFlag(BaseTypes.EChFlags.LoginPassword, true);
                    if(pps != null)
                        foreach (var pp in pps)
                        {
                            if (pp != null)
                            {
                                pp.m_Login = pui.Login;
                                pp.m_Password = pui.Password;
                            }
                        }
                }
            }
            return r;
        }
    }
    /// <summary>
    /// Helpers for the urls and local paths that channels, lists and logos use.
    /// </summary>
    public static class MyUrl
    {
        /// <summary>
        /// Extensions that ForecastIsUrlGoodForDownload treats as whole media files.
        /// </summary>
        private static readonly string[] g_DownloadExts = { ".mp4", ".mkv", ".avi", ".ts", ".mpg", ".mpeg", ".mov", ".wmv", ".flv", ".webm", ".mp3", ".aac", ".m4a", ".ogg", ".flac", ".wav" };

        /// <summary>
        /// True for "scheme://..." texts (http, https, rtsp, udp ...).
        /// </summary>
        public static bool IsUrlStrict(string s)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            int i = s.IndexOf("://");
            if (i < 2)
                return false;
            for (int k = 0; k < i; k++)
                if (!char.IsLetterOrDigit(s[k]) && s[k] != '+' && s[k] != '-' && s[k] != '.')
                    return false;
            return !s.StartsWith("file://", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True for rooted paths of this machine ("/x", "C:\x", "\\server\x") and file:// urls.
        /// </summary>
        public static bool IsLocalStrict(string s)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            if (s.StartsWith("file://", System.StringComparison.OrdinalIgnoreCase) || s[0] == '/' || s.StartsWith("\\\\"))
                return true;
            // E.g. "C:\x" and "D:/x" count, but "C:x" does not.
            return s.Length > 2 && char.IsLetter(s[0]) && s[1] == ':' && (s[2] == '\\' || s[2] == '/');
        }

        /// <summary>
        /// True when the text is no network url, so it names a file (a channel's marker of a URL
        /// its source gives later, or of no URL, names none).
        /// </summary>
        public static bool IsLocalFile(string s)
        {
            return !string.IsNullOrEmpty(s) && !IsUrlStrict(s) && BaseTypes.Channel.IsReadableUrl(s);
        }

        /// <summary>
        /// Guesses from the url alone whether it points at a whole media file that can be
        /// downloaded (http/ftp and a media file extension), rather than at a live stream.
        /// </summary>
        public static bool ForecastIsUrlGoodForDownload(string url)
        {
            if (!IsUrlStrict(url))
                return false;
            string l = CfgString.ToLower(url);
            if (!l.StartsWith("http://") && !l.StartsWith("https://") && !l.StartsWith("ftp://"))
                return false;
            int q = l.IndexOfAny(new[] { '?', '#', '|' });
            if (q >= 0)
                l = l.Substring(0, q);
            foreach (string e in g_DownloadExts)
                if (l.EndsWith(e))
                    return true;
            return false;
        }

        /// <summary>
        /// Joins a base url and a relative part with one '/'; a part that is a url itself is
        /// returned as it is.
        /// </summary>
        public static string CombineUrl(string baseUrl, string part)
        {
            if (string.IsNullOrEmpty(baseUrl) || IsUrlStrict(part))
                return part ?? "";
            if (string.IsNullOrEmpty(part))
                return baseUrl;
            return baseUrl.TrimEnd('/') + "/" + part.TrimStart('/');
        }

        public static void UnpackUri(string packed, out string url, out string login, out string password)
        {
            PackedUrlInfo p = new PackedUrlInfo(packed);
            url = p.Url;
            login = p.Login;
            password = p.Password;
        }

        /// <summary>
        /// An already packed url keeps only its bare URL, which is then packed with the new login.
        /// With an empty login the result is the bare URL.
        /// </summary>
        public static string PackUri(string url, string login, string password)
        {
            PackedUrlInfo p = new PackedUrlInfo(url);
            p.Login = login ?? "";
            p.Password = password ?? "";
            return p.PacketUrl;
        }

        /// <summary>
        /// The url without a packed login and without "user:password@" before the host, for logs
        /// and captions.
        /// </summary>
        public static string GetUrlWithoutLoginAndPassword(string url)
        {
            if (string.IsNullOrEmpty(url))
                return url;
            url = new PackedUrlInfo(url).Url;
            int i = url.IndexOf("://");
            if (i < 0)
                return url;
            int hostEnd = url.IndexOf('/', i + 3);
            int at = url.LastIndexOf('@', hostEnd < 0 ? url.Length - 1 : hostEnd);
            if (at > i)
                url = url.Substring(0, i + 3) + url.Substring(at + 1);
            return url;
        }

        /// <summary>
        /// The host name of a url, for captions; the text itself when it is no url.
        /// </summary>
        public static string GetHostForUiCaption(string url)
        {
            System.Uri u;
            // Text that is not an absolute URI with a host is returned unchanged.
            if (System.Uri.TryCreate(GetUrlWithoutLoginAndPassword(url), System.UriKind.Absolute, out u) && !string.IsNullOrEmpty(u.Host))
                return u.Host;
            return url;
        }
    }
}
