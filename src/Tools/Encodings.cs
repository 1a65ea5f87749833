/*
 * Turns code page numbers into Encoding objects and fills parallel caption and code page lists for
 * encoding pickers. Both list builders clear the caller's lists, put "Auto" with code page 0
 * first, and report the index of the current code page. Negative or unlisted values select index
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Providers;
using TALSALIA;
using TALSALIA.Customization;

namespace Tools
{
    public class Encodings
    {
        /// <summary>
        /// Returns UTF-8 instead of throwing when the platform cannot supply the requested code
        /// page, and logs the failing number.
        /// </summary>
        public static Encoding GetEncoding(int codepage)
        {
            Encoding enc = null;
            try
            {
                enc = Encoding.GetEncoding(codepage);
            }
            catch
            {
                ProvidersManager._m.g_Log.WriteLine("Codepage error! " + codepage.ToString());
                enc = Encoding.UTF8;
            }
            return enc;
        }

        public static void GetCodePages(int currentCodepage, out int current_index,
            List<string> captions, List<int> codepages)
        {
            if (currentCodepage < 0)
            {
                currentCodepage = 0;
            }

            codepages.Clear();
            captions.Clear();

            // Fixed entries come first. The loop below skips any code page already listed, so each
            // appears once.
            captions.Add(@"Auto"); codepages.Add(0);
            captions.Add(@"UTF8"); codepages.Add(65001);
            captions.Add(@"Unicode"); codepages.Add(1200);
            captions.Add(@"Win-1250 Central European"); codepages.Add(1250);
            captions.Add(@"Win-1251 Cyrillic"); codepages.Add(1251);
            captions.Add(@"Win-1252 Western European"); codepages.Add(1252);
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
            {
                // Adds an entry with an empty caption and code page -1. Negative current values
                // are clamped to 0, so this entry is never reported as selected.
                captions.Add(@""); codepages.Add(-1);
            }

            var enc = Encoding.GetEncodings();
            foreach (EncodingInfo info in enc)
            {
                try
                {
                    int codepage_now = info.CodePage;

                    // Linear lookup. Entries that throw while being read are skipped silently.
                    if (codepages.IndexOf(codepage_now) >= 0)
                    {
                        continue;
                    }

                    captions.Add(info.Name);
                    codepages.Add(codepage_now);
                }
                catch
                {
                }
            }

            current_index = codepages.IndexOf(currentCodepage);
            if (current_index < 0) { current_index = 0; }
        }

        public static void GetEngineCodePages(int currentCodepage, out int current_index,
            List<string> captions, List<int> codepages)
        {
            if (currentCodepage < 0)
            {
                currentCodepage = 0;
            }

            codepages.Clear();
            captions.Clear();

            captions.Add(@"Auto"); codepages.Add(0);

            // Code pages in names_force are captioned with DisplayName alone. Others get the part
            // of Name after the first hyphen as a prefix, e.g. "windows-1251" gives "1251 "
            // followed by its display name.
            int[] names_force = { 65001, 1200, 932 };
            // Output order follows this array, and code pages the platform does not report are
            // left out.
            int[] list_codepages = { 65001, 1200, 1250, 1251, 1252, 1253, 1254, 1255, 1256, 1257, 1258, 28591, 28592, 28593, 28594, 28595, 28596, 28597, 28598, 28599, 28600, 28601, 28602, 28603, 28604, 28605, 28606, 936, 20936, 20269, 932 };

            Dictionary<int, string> names = new Dictionary<int, string>();
            var enc = Encoding.GetEncodings();
            foreach (EncodingInfo info in enc)
            {
                try
                {
                    int codepage = info.CodePage;
                    if (Array.IndexOf(names_force, codepage) >= 0)
                    {
                        names[codepage] = info.DisplayName;
                        continue;
                    }
                    string name = info.Name;
                    int sep = name.IndexOf('-');
                    if (sep > 0) { name = name.Substring(sep + 1).Trim(); }
                    names[codepage] = string.Format("{0} {1}", name, info.DisplayName);
                }
                catch
                {
                }
            }

            foreach (int codepage in list_codepages)
            {
                string name;
                if (names.TryGetValue(codepage, out name))
                {
                    captions.Add(name);
                    codepages.Add(codepage);
                }
            }

            // The current value must be one of the listed pages, otherwise "Auto" is selected.
            current_index = codepages.IndexOf(currentCodepage);
            if (current_index < 0) { current_index = 0; }
        }
    }
}
