using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tools.ChLogos
{
    /// <summary>
    /// The user's own folder of channel logos: picture files named after the channels. The folder
    /// is kept in the OS ini file; Init2 indexes its files by normalized name.
    /// </summary>
    public class ChannelLogosUserFolder
    {
        public static ChannelLogosUserFolder _m = new ChannelLogosUserFolder();

        private const string INI_FOLDER = "ChList";
        private static readonly string[] g_Exts = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp" };
        private Dictionary<string, string> m_Files;
        private string m_Folder;

        public string LogosFolder
        {
            get
            {
                if (m_Folder == null)
                    m_Folder = TALSALIA.Engines.Settings.CpcEnginesOptions.OsIni.ReadString(INI_FOLDER, "UserLogosPath", "");
                return m_Folder;
            }
            set
            {
                m_Folder = value ?? "";
                TALSALIA.Engines.Settings.CpcEnginesOptions.OsIni.WriteString(INI_FOLDER, "UserLogosPath", m_Folder);
                m_Files = null;
            }
        }

        private static string Normalize(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s ?? "")
                if (char.IsLetterOrDigit(c))
                    sb.Append(char.ToLowerInvariant(c));
            return sb.ToString();
        }

        /// <summary>
        /// Reads the folder again (after it or its files changed).
        /// </summary>
        public void Init2()
        {
            m_Folder = null;
            Dictionary<string, string> files = new Dictionary<string, string>();
            try
            {
                string folder = LogosFolder;
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                    foreach (string f in Directory.GetFiles(folder))
                    {
                        if (Array.IndexOf(g_Exts, Path.GetExtension(f).ToLowerInvariant()) < 0)
                            continue;
                        string key = Normalize(Path.GetFileNameWithoutExtension(f));
                        if (key.Length > 0 && !files.ContainsKey(key))
                            files.Add(key, Path.GetFileName(f));
                    }
            }
            catch
            {
            }
            m_Files = files;
        }

        /// <summary>
        /// The file name (in LogosFolder) of the logo for a channel caption, or null.
        /// </summary>
        public string LookFileNameByCaption2(string caption)
        {
            if (m_Files == null)
                Init2();
            string r;
            return m_Files.TryGetValue(Normalize(caption), out r) ? r : null;
        }

        /// <summary>
        /// The picture of a file name of the folder, or null when there is none.
        /// </summary>
        public MyImageSource GetLogoFromStrictName(string name)
        {
            if (string.IsNullOrEmpty(LogosFolder) || string.IsNullOrEmpty(name))
                return null;
            string f = Path.Combine(LogosFolder, name);
            return File.Exists(f) ? MyImageSource.FromFileName(f) : null;
        }
    }
}
