using System.Collections.Generic;
using System.Text;

namespace Tools
{
    /// <summary>
    /// The media format text of a stream or channel (m_FormatData, m_FormatPack): "key=value"
    /// pairs separated by ';' with the keys c (container), v (video codec), a (audio codec) and b
    /// (bitrate in bits per second).
    /// </summary>
    public class StreamMediaFormatUnpack
    {
        public string m_Container = "";
        public string m_VideoCodec = "";
        public string m_AudioCodec = "";
        public int m_Bitrate;

        private static List<KeyValuePair<string, string>> Split(string pack)
        {
            List<KeyValuePair<string, string>> r = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(pack))
                foreach (string item in pack.Split(';'))
                {
                    int eq = item.IndexOf('=');
                    if (eq > 0)
                        r.Add(new KeyValuePair<string, string>(item.Substring(0, eq).Trim(), item.Substring(eq + 1).Trim()));
                }
            return r;
        }

        public static StreamMediaFormatUnpack Unpack(string pack)
        {
            StreamMediaFormatUnpack r = new StreamMediaFormatUnpack();
            foreach (var kv in Split(pack))
                switch (kv.Key)
                {
                    case "c": r.m_Container = kv.Value; break;
                    case "v": r.m_VideoCodec = kv.Value; break;
                    case "a": r.m_AudioCodec = kv.Value; break;
                    case "b": r.m_Bitrate = MyStrings.SafeToInt(kv.Value); break;
                }
            return r;
        }

        public static int GetBitrate(string pack)
        {
            return Unpack(pack).m_Bitrate;
        }

        /// <summary>
        /// The pack with its bitrate replaced (0 removes it).
        /// </summary>
        public static string SetBitrate(string pack, int bitrate)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var kv in Split(pack))
                if (kv.Key != "b")
                    sb.Append(kv.Key).Append('=').Append(kv.Value).Append(';');
            if (bitrate != 0)
                sb.Append("b=").Append(bitrate).Append(';');
            return sb.ToString();
        }
    }
}
