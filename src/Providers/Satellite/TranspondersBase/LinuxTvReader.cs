/*
 * Turns one linuxtv-style scan file into transponder lines written to a text file. Bracketed
 * headers start a new TransponderInfo, and FREQUENCY and MODULATION keys fill it in. Each
 * transponder is added to ResultList when the next header appears or the file ends. The output
 * starts with a "region:All" line followed by one line per transponder.
 */
using System;
using System.Collections.Generic;
using NoPCLImp;
using BaseTypes;

namespace Providers.Satellite.TranspondersBase
{
    class LinuxTvReader
    {
        public static void LoadTranspondersList()
        {
            List<ListInfo> info_list = new List<ListInfo>();
            PclFileImp file = new PclFileImp(@"D:\temp\linuxtv\us-ATSC-center-frequencies-8VSB");
            List<TransponderInfo> ResultList = new List<TransponderInfo>();
            TransponderInfo CurrentTransponder = null;
            #region read
            if (info_list != null)
            {
                ListInfo item = new ListInfo();
                item.Caption = file.GetShortFileName2();
                info_list.Add(item);
            }
            string[] lines = file.ReadAllLines(null);
            foreach (string l in lines)
            {
                string ln = l.Trim();
                if (ln.Length == 0)
                    continue;
                if (ln[0] == '#')
                    continue;
                // The text between '[' and the last ']' becomes the channel name, except the
                // literal "CHANNEL", which leaves the name unset.
                if (ln[0] == '[')
                {
                    string s = ln.Substring(1);
                    int i = s.LastIndexOf(']');
                    if (i >= 0)
                        s = s.Substring(0, i);
                    if (ResultList != null)
                        if (CurrentTransponder != null)
                            ResultList.Add(CurrentTransponder);
                    CurrentTransponder = new TransponderInfo();
                    if (s != "CHANNEL")
                        CurrentTransponder.m_ChName = s;
                    continue;
                }

                string[] ar = ln.Split('=');

                // Lines without exactly one '=' are skipped; keys are compared upper-cased and
                // values are trimmed.
                if (ar.Length != 2)
                    continue;

                string id = ar[0].Trim().ToUpper();
                string ar1 = ar[1].Trim();

                switch (id)
                {
                    // These keys, like any other unmatched key, are ignored.
                    case "DELIVERY_SYSTEM": break;
                    case "INVERSION": break;
                    case "FREQUENCY":
                        CurrentTransponder.m_Frequency = Tools.MyStrings.SafeToInt(ar1);
                        continue;
                    case "MODULATION":
                        CurrentTransponder.m_DvbModulationPack.Modulation = GetModulation(ar1);
                        continue;
                    default:
                        break;
                }
            }
            if (ResultList != null)
                if (CurrentTransponder != null)
                    ResultList.Add(CurrentTransponder);

            #endregion

            List<string> lines_out = new List<string>();
            lines_out.Add("region:All");
            foreach (TransponderInfo transp in ResultList)
            {
                // Frequency is divided by 1000 and rounded to nearest, so 57028615 becomes 57029.
                // The second field is always 5381, and the third is the modulation text.
                string line = string.Format("{0},{1},{2}", (transp.m_Frequency + 500) / 1000, 5381, BaseTypes.Values.ModulationAsString(transp.m_DvbModulationPack.Modulation, false));
                lines_out.Add(line);
            }
            System.IO.File.WriteAllLines(@"d:\result.txt", lines_out.ToArray());
        }

        /// <summary>
        /// Only the exact, case-sensitive value "VSB/8" maps to m8VSB; everything else gives
        /// NotDefined.
        /// </summary>
        private static EModulationValues GetModulation(string value)
        {
            if (value == "VSB/8")
                return EModulationValues.m8VSB;
            return EModulationValues.NotDefined;
        }
    }
}
