/*
 * Builds the IPTV table list from playlist files. The user folder is scanned first, and the
 * application folder only when TransponderList.NeedCheckAppFolder allows it. Each file that is not
 * a local copy yields one ListInfo whose ID is its file name without extension.
 */
using System;
using System.Collections.Generic;
using NoPCL;
using BaseTypes;
using Providers.IPTV;

namespace Providers.Satellite.TranspondersBase
{
    class M3uFormatMuxTables
    {
        private static void ScanM3uFromDirectory(List<ListInfo> list, PclFolder dir)
        {
            try
            {
                // The pattern also matches extensions that only start with ".m3u", such as
                // ".m3u8". Any exception, including one from a null folder, ends the scan silently
                // and keeps the entries already added.
                string[] files = dir.GetShortFileNames("*.m3u*");
                foreach (string s in files)
                {
                    if (!M3uLocalCopes.IsLocalCopy(s))
                    {
                        ListInfo item = new ListInfo();
                        string name = System.IO.Path.GetFileNameWithoutExtension(s);
                        // A name like "Europe - Sports" splits at the first " - " into region
                        // "Europe" and city "Sports". A name that lacks " - " or starts with it
                        // becomes the whole caption.
                        int ind = name.IndexOf(" - ");
                        if (ind > 0)
                        {
                            item.m_Region = name.Substring(0, ind).Trim();
                            item.m_City = name.Substring(ind + 2).Trim();
                        }
                        else
                        {
                            item.Caption = name;
                        }
                        item.m_ID = new CTransponderListID(ETunerType.IPTV, System.IO.Path.GetFileNameWithoutExtension(s));
                        list.Add(item);
                    }
                }
            }
            catch
            {
            }
        }

        public static void LoadTranspondersListInfoLists(List<ListInfo> list)
        {
            // The list is cleared first. A file name present in both folders is listed twice,
            // because the two scans are not merged.
            list.Clear();
            PclFolder InitialPath = MuxTablesManager._m.GetTranspondersPath2(ETunerType.IPTV, false);
            PclFolder UserPath = MuxTablesManager._m.GetTranspondersPath2(ETunerType.IPTV, true);

            ScanM3uFromDirectory(list, UserPath);
            if (TransponderList.NeedCheckAppFolder(0, UserPath, InitialPath))
                ScanM3uFromDirectory(list, InitialPath);
        }
    }
}
