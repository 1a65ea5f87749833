/*
 * Reads and writes the comma-separated transponder lines kept in INI-style tables, and builds the
 * ListInfo entries that name the available tables. TransponderToIniString writes fields in the
 * order that LoadTranspondersFromIni parses for DVB_S: frequency, polarization, symbol rate in
 * thousands, FEC code, then optional modulation and flag tokens. LoadIniFilesFolders,
 * LoadTransponderListInfoFromAllIniSat and LoadTranspondersListInfoListsNewTerristeral2 produce
 * ListInfo entries whose m_ID later selects a table. That ID is either a file or key name, or a
 * lowercased "region##city" key. All methods are static and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using NoPCL;
using Tools;
using static ChList.Import.M3uFormat;
using System.IO;
using BaseTypes;
using Providers.IPTV;


namespace Providers.Satellite.TranspondersBase
{
    class IniTransponderBaseReader
    {
        /// <summary>
        /// For a vertical QPSK transponder stored with frequency 11766000, symbol rate 27500000 and
        /// FEC 3/4, this builds "11766000,V,27500,34". The frequency is written as stored. The
        /// symbol rate is divided by 1000 with integer truncation, so 27500999 is written as 27500,
        /// which the reader multiplies back to 27500000.
        /// </summary>
        public static string TransponderToIniString(BaseTypes.TransponderInfo tr, ETunerType type)
        {
            // Any FEC value not listed below, FEC_AUTO included, falls through to this "34"
            // default, which LoadTranspondersFromIni reads back as FEC_3_4.
            string fec = "34";
            switch (tr.m_DvbModulationPack.FEC)
            {
                case BaseTypes.EFecValues.FEC_1_2: fec = "12"; break;
                case BaseTypes.EFecValues.FEC_2_3: fec = "23"; break;
                case BaseTypes.EFecValues.FEC_3_4: fec = "34"; break;
                case BaseTypes.EFecValues.FEC_3_5: fec = "35"; break;
                case BaseTypes.EFecValues.FEC_4_5: fec = "45"; break;
                case BaseTypes.EFecValues.FEC_5_6: fec = "56"; break;
                case BaseTypes.EFecValues.FEC_5_11: fec = "511"; break;
                case BaseTypes.EFecValues.FEC_7_8: fec = "78"; break;
                case BaseTypes.EFecValues.FEC_8_9: fec = "89"; break;
                case BaseTypes.EFecValues.FEC_9_10: fec = "910"; break;
                case BaseTypes.EFecValues.FEC_1_4: fec = "14"; break;
                case BaseTypes.EFecValues.FEC_1_3: fec = "13"; break;
                case BaseTypes.EFecValues.FEC_2_5: fec = "25"; break;
            }

            string res = string.Format("{0},{1},{2},{3}", tr.m_Frequency, tr.m_IsVertPol ? "V" : "H", tr.m_SymbolRate / 1000, fec);
            // Modulation, pilot and roll-off are written only for non-QPSK transponders, so a QPSK
            // line ends after the FEC field. Pilot and roll-off values other than the ones matched
            // below add nothing.
            if (tr.m_DvbModulationPack.Modulation != BaseTypes.EModulationValues.mQPSK)
            {
                res += "," + BaseTypes.Values.ModulationAsString(tr.m_DvbModulationPack.Modulation, false);
                switch (tr.m_DvbModulationPack.Pilot)
                {
                    case BaseTypes.EPilotValues.On: res += ",p:on"; break;
                    case BaseTypes.EPilotValues.Off: res += ",p:off"; break;
                    default: break;
                }

                switch (tr.m_DvbModulationPack.RollOff)
                {
                    case BaseTypes.ERollOffValues.r20: res += ",r:20"; break;
                    case BaseTypes.ERollOffValues.r25: res += ",r:25"; break;
                    case BaseTypes.ERollOffValues.r35: res += ",r:35"; break;
                    default: break;
                }
            }
            // ",mis" is appended only for DVB_S tables with an S2 modulation and the multi-input
            // stream flag set. It lands after any modulation, pilot and roll-off fields, where the
            // reader's token loop starts at the sixth field.
            if (type == ETunerType.DVB_S && Values.IsDvbS2(tr.m_DvbModulationPack.Modulation))
            {
                if (tr.m_S2Ext.MultiInputStreamIDCtl == true)
                    res += ",mis";
            }
            return res;
        }

        /// <summary>
        /// Appends one ListInfo per "*.ini" file in folder. The entry is named from keys "1" and
        /// "2" of the tuner-specific section, and its table ID is the file name without extension.
        /// A null or missing folder appends nothing.
        /// </summary>
        public static void LoadIniFilesFolders(ETunerType type, List<ListInfo> list, PclFolder folder)
        {
            // DVB_S and every type not listed use "SATTYPE". DVB_T and ISDB_T share "TERTYPE",
            // DVB_C uses "CABTYPE" and ATSC uses "TYPE".
            string type_string = "SATTYPE";
            switch (type)
            {
                case ETunerType.DVB_C: type_string = "CABTYPE"; break;
                case ETunerType.DVB_T: type_string = "TERTYPE"; break;
                case ETunerType.ISDB_T: type_string = "TERTYPE"; break;
                case ETunerType.ATSC: type_string = "TYPE"; break;
            }

            if (folder != null && folder.DirectoryExists())
            {
                string[] files = folder.GetShortFileNames("*.ini");
                foreach (string s in files)
                {
                    NetIniFile ini = new NetIniFile(folder.OpenFileInfo(s), false, null);
                    ListInfo item = new ListInfo();
                    if (type == ETunerType.ATSC)
                    {
                        // ATSC entries take key "1" through the Caption setter, which stores it as
                        // m_Region and clears m_City; a missing key gives an empty caption.
                        item.Caption = ini.ReadString(type_string, "1", "");
                    }
                    else if (type == ETunerType.ISDB_T || type == ETunerType.DVB_T)
                    {
                        // For terrestrial files with keys "Bavaria" and "Munich", m_Region becomes
                        // "Bavaria - " with the separator kept in it, and m_City becomes "Munich".
                        // A missing key "2" gives "noname".
                        item.m_Region = ini.ReadString(type_string, "1", "") + " - ";
                        item.m_City += ini.ReadString(type_string, "2", "noname");
                    }
                    else
                    {
                        // DVB_S, DVB_C and any other type use only key "2", or "noname" when it is
                        // absent.
                        item.m_Region += ini.ReadString(type_string, "2", "noname");
                    }
                    item.m_ID = new CTransponderListID(type, Path.GetFileNameWithoutExtension(s));
                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// Reads the "List" section of a Windows-1252 file, treating each key as a DVB_S table ID
        /// and its value as the caption. An entry is appended for each key not already used as an
        /// ID by the entries present before the call.
        /// </summary>
        public static void LoadTransponderListInfoFromAllIniSat(PclFile file, List<ListInfo> list)
        {

            NetIniFile file1 = new NetIniFile(file, false, Tools.Encodings.GetEncoding(1252));

            Dictionary<string, string> values = file1.ReadSection("List");
            // Only entries present on entry are compared, not ones added by this loop; keys within
            // one section are already distinct in the dictionary.
            int old_count = list.Count;
            foreach (string key in values.Keys)
            {
                // found stays true only while no earlier entry has this key as its ID; the loop
                // stops at the first match.
                bool found = true;
                for (int i = 0; i < old_count && found; i++)
                {
                    if (list[i].m_ID.GetIDForTransponderListsBase() == key)
                        found = false;
                }
                if (found)
                {
                    ListInfo item = new ListInfo();
                    item.m_ID = new CTransponderListID(ETunerType.DVB_S, key);
                    item.Caption = values[key];
                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// Reads "list.txt" for ATSC, or "all.list" for any other type, as blocks separated by
        /// blank lines, each with a "region:" line and an optional "city:" line. Each block with a
        /// non-empty region becomes one entry, with its ID built by GetRegionID. A missing file
        /// gives an empty list.
        /// </summary>
        public static List<ListInfo> LoadTranspondersListInfoListsNewTerristeral2(ETunerType type, PclFolder folder)
        {
            List<ListInfo> res = new List<ListInfo>();
            string file_name = type == ETunerType.ATSC ? "list.txt" : "all.list";
            PclFile file = folder.OpenFileInfo(file_name);
            if (file.IsExists())
            {
                try
                {
                    using (Stream stream = file.OpenExistsStreamForRead())
                    {
                        using (TextReader reader = new StreamReader(stream))
                        {
                            // region and city hold the current block. A later line of the same
                            // kind replaces the earlier value, and a city with no region is
                            // dropped when the block ends.
                            string region = "";
                            string city = "";
                            while (true)
                            {
                                string line = reader.ReadLine();
                                // ReadLine returns null at end of stream. Null is kept, not
                                // trimmed, so the branch below still emits the last block and then
                                // breaks.
                                if (line != null)
                                    line = line.Trim();
                                if (string.IsNullOrEmpty(line))
                                {
                                    if (!string.IsNullOrEmpty(region))
                                    {
                                        ListInfo item = new ListInfo();
                                        item.m_Region = region;
                                        item.m_City = city;
                                        item.m_ID = ListInfo.GetRegionID(type, region, city);
                                        res.Add(item);
                                    }
                                    region = "";
                                    city = "";
                                    if (line == null)
                                        break;
                                }
                                else
                                {
                                    // Prefixes match case-insensitively and need at least one
                                    // character after the colon. The value keeps any spaces after
                                    // the colon, so "Region: Alps" gives " Alps", while a bare
                                    // "region:" is ignored.
                                    if (line.Length > 7 && Tools.CfgString.ToLower(line.Substring(0, 7)) == "region:")
                                    {
                                        region = line.Substring(7);
                                    }
                                    else if (line.Length > 5)
                                    {
                                        if (Tools.CfgString.ToLower(line.Substring(0, 5)) == "city:")
                                            city = line.Substring(5);
                                    }
                                }
                            }
                        }
                    }
                    // If an exception occurs, this call is skipped and the exception is swallowed
                    // below; the entries added so far are still returned.
                    file.AfterCloseLastStream();
                }
                catch { }
            }
            return res;
        }

        /// <summary>
        /// Appends one TransponderInfo to ResultList for each non-empty line under keys "1" to
        /// "count" of a Windows-1252 section. Key "0" holds count, and a missing key reads as 0, so
        /// nothing is added. The section is TrListStrID in all-list mode, otherwise "ATSC" for ATSC
        /// tuners and "DVB" for every other type.
        /// </summary>
        internal static void LoadTranspondersFromIni(PclFile file, List<BaseTypes.TransponderInfo> ResultList, bool all_list_mode, string TrListStrID, ETunerType tunerType)
        {
            NetIniFile file1 = new NetIniFile(file, false, Tools.Encodings.GetEncoding(1252));
            string sect = all_list_mode ? TrListStrID : ((tunerType == ETunerType.ATSC) ? "ATSC" : "DVB");

            int count = file1.ReadInt(sect, "0", 0);
            for (int i = 1; i <= count; i++)
            {
                string line = file1.ReadString(sect, i.ToString(), "");
                // Everything from the first ';' on is a comment, so "11766,V,27500,34;note" is
                // parsed as four fields.
                int index = line.IndexOf(';');
                if (index > -1)
                    line = line.Substring(0, index);
                line = line.Trim();
                if (line.Length > 0)
                {
                    // The leading fields are read by position with no length check. DVB_T and
                    // ISDB_T need five fields, DVB_C three, DVB_S three with a non-empty second
                    // field, and ATSC two. Shorter lines throw, and this method does not catch the
                    // exception.
                    string[] split = line.Split(',');
                    for (int j = 0; j < split.Length; j++)
                    {
                        split[j] = split[j].Trim();
                    }

                    BaseTypes.TransponderInfo tr = new BaseTypes.TransponderInfo();

                    #region switch
                    switch (tunerType)
                    {
                        case ETunerType.DVB_T:
                        case ETunerType.ISDB_T:
                            tr.m_ChName = split[0];
                            // Values below 10000 are taken as thousands: 474 becomes 474000 and
                            // 474.5 becomes 474500, while 474000 is kept as is.
                            double f = Tools.CfgString.ToDouble(split[1]);
                            if (f < 10000)
                                f = f * 1000;
                            tr.m_Frequency = (int)f;
                            // The fifth field is a bandwidth code stored in m_SymbolRate. "2k"
                            // gives 2000000, "6" or "0" gives 6000000, "7" or "1" gives 7000000,
                            // and anything else gives 8000000.
                            switch (split[4])
                            {
                                case "2k": tr.m_SymbolRate = 2000000; break;
                                case "6":
                                case "0": tr.m_SymbolRate = 6000000; break;
                                case "7":
                                case "1": tr.m_SymbolRate = 7000000; break;
                                default: tr.m_SymbolRate = 8000000; break;
                            }
                            break;

                        case ETunerType.DVB_C:
                            tr.m_Frequency = (int)Tools.CfgString.ToDouble(split[0]);
                            tr.m_SymbolRate = Tools.MyStrings.SafeToInt(split[1]);
                            // Rates below 1000000 are taken as thousands, so 6900 becomes 6900000;
                            // the DVB_S and ATSC cases apply the same rule.
                            if (tr.m_SymbolRate < 1000000)
                                tr.m_SymbolRate = tr.m_SymbolRate * 1000;
                            // The third field is the QAM order; any value other than 16, 32, 64,
                            // 128 or 256 leaves the modulation NotDefined.
                            int m = Tools.MyStrings.SafeToInt(split[2]);
                            tr.m_DvbModulationPack.Modulation = EModulationValues.NotDefined;
                            switch (m)
                            {
                                case 16: tr.m_DvbModulationPack.Modulation = EModulationValues.m16QAM; break;
                                case 32: tr.m_DvbModulationPack.Modulation = EModulationValues.m32QAM; break;
                                case 64: tr.m_DvbModulationPack.Modulation = EModulationValues.m64QAM; break;
                                case 128: tr.m_DvbModulationPack.Modulation = EModulationValues.m128QAM; break;
                                case 256: tr.m_DvbModulationPack.Modulation = EModulationValues.m256QAM; break;
                            }
                            break;

                        case ETunerType.DVB_S:
                            {
                                // Every DVB_S line starts with the automatic S2 extension value
                                // before any tokens are read.
                                tr.m_S2Ext = S2ExtParams.GetAutoPlpValue();

                                tr.m_Frequency = (int)Tools.CfgString.ToDouble(split[0]);
                                // Frequencies below 40000 are taken as thousands, so 11766 becomes
                                // 11766000, the form TransponderToIniString writes back.
                                if (tr.m_Frequency < 40000)
                                    tr.m_Frequency = tr.m_Frequency * 1000;

                                tr.m_DvbModulationPack.Modulation = BaseTypes.EModulationValues.mQPSK;

                                // Only the first character of the polarization field counts,
                                // case-sensitively: 'V' and 'R' mean vertical, and anything else,
                                // such as 'H' or 'L', means horizontal.
                                char c = split[1][0];
                                tr.m_IsVertPol = c == 'V' || c == 'R';

                                tr.m_SymbolRate = Tools.MyStrings.SafeToInt(split[2]);
                                tr.m_DvbModulationPack.RollOff = ERollOffValues.NotDefined;
                                tr.m_DvbModulationPack.Pilot = EPilotValues.NotDefined;
                                if (tr.m_SymbolRate < 1000000)
                                    tr.m_SymbolRate = tr.m_SymbolRate * 1000;
                                // FEC stays FEC_AUTO when the fourth field is absent or not one of
                                // the codes below; "91" is accepted as a second spelling of 9/10.
                                tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_AUTO;
                                if (split.Length > 3)
                                {
                                    switch (split[3])
                                    {
                                        case "12": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_1_2; break;
                                        case "23": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_2_3; break;
                                        case "34": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_3_4; break;
                                        case "35": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_3_5; break;
                                        case "45": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_4_5; break;
                                        case "56": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_5_6; break;
                                        case "511": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_5_11; break;
                                        case "78": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_7_8; break;
                                        case "89": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_8_9; break;
                                        case "910": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_9_10; break;
                                        case "91": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_9_10; break;
                                        case "14": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_1_4; break;
                                        case "13": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_1_3; break;
                                        case "25": tr.m_DvbModulationPack.FEC = BaseTypes.EFecValues.FEC_2_5; break;
                                    }
                                    if (split.Length >= 5)
                                    {
                                        // The name is upper-cased before comparison. "S2" is
                                        // treated as NBC_8PSK, and an unknown name keeps the QPSK
                                        // default set above.
                                        string mod = Tools.CfgString.ToUpper(split[4]);
                                        if (mod == "S2")
                                            tr.m_DvbModulationPack.Modulation = BaseTypes.EModulationValues.mNBC_8PSK;
                                        if (mod == "NBC_8PSK")
                                            tr.m_DvbModulationPack.Modulation = BaseTypes.EModulationValues.mNBC_8PSK;
                                        if (mod == "NBC_QPSK")
                                            tr.m_DvbModulationPack.Modulation = BaseTypes.EModulationValues.mNBC_QPSK;
                                        if (mod == "16APSK")
                                            tr.m_DvbModulationPack.Modulation = BaseTypes.EModulationValues.m16APSK;
                                        if (mod == "32APSK")
                                            tr.m_DvbModulationPack.Modulation = BaseTypes.EModulationValues.m32APSK;
                                        if (mod == "QPSK")
                                            tr.m_DvbModulationPack.Modulation = BaseTypes.EModulationValues.mQPSK;
                                        // Tokens from the sixth field on are matched
                                        // case-insensitively and in any order. A later pilot or
                                        // roll-off token overrides an earlier one, and unknown
                                        // tokens are ignored.
                                        for (int i1 = 5; i1 < split.Length; i1++)
                                        {
                                            string s1 = Tools.CfgString.ToLower(split[i1]);
                                            if (s1 == "mis")
                                                tr.m_S2Ext = S2ExtParams.GetAutoPlpValue();
                                            else if (s1 == "p:on")
                                                tr.m_DvbModulationPack.Pilot = BaseTypes.EPilotValues.On;
                                            else if (s1 == "p:off")
                                                tr.m_DvbModulationPack.Pilot = BaseTypes.EPilotValues.Off;
                                            else if (s1 == "p:notdefined")
                                                tr.m_DvbModulationPack.Pilot = BaseTypes.EPilotValues.NotDefined;
                                            else if (s1 == "r:notdefined")
                                                tr.m_DvbModulationPack.RollOff = BaseTypes.ERollOffValues.NotDefined;
                                            else if (s1 == "r:20")
                                                tr.m_DvbModulationPack.RollOff = BaseTypes.ERollOffValues.r20;
                                            else if (s1 == "r:25")
                                                tr.m_DvbModulationPack.RollOff = BaseTypes.ERollOffValues.r25;
                                            else if (s1 == "r:35")
                                                tr.m_DvbModulationPack.RollOff = BaseTypes.ERollOffValues.r35;
                                        }
                                    }
                                }
                            }
                            break;
                        case ETunerType.ATSC:
                            tr.m_Frequency = (int)Tools.CfgString.ToDouble(split[0]);
                            tr.m_DvbModulationPack.Modulation = EModulationValues.NotDefined;
                            tr.m_SymbolRate = Tools.MyStrings.SafeToInt(split[1]);
                            if (tr.m_SymbolRate < 1000000)
                                tr.m_SymbolRate = tr.m_SymbolRate * 1000;
                            if (split.Length > 2)
                            {
                                // Only the input is upper-cased before it is compared with
                                // ModulationAsString of each value from GetAllModulations. The
                                // first equal string wins, and no match leaves NotDefined.
                                string smod = Tools.CfgString.ToUpper(split[2]);
                                foreach (EModulationValues mod in Values.GetAllModulations())
                                {
                                    if (smod == BaseTypes.Values.ModulationAsString(mod, false))
                                    {
                                        tr.m_DvbModulationPack.Modulation = mod;
                                        break;
                                    }
                                }
                            }
                            break;
                    }
                    #endregion

                    // Tuner types without a case above still add a transponder with default
                    // values.
                    ResultList.Add(tr);
                }
            }
        }
    }
}
