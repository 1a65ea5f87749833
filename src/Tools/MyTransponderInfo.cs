/*
 * Extension methods that turn tuning parameters into short captions: a longer form for a stored
 * transponder and a shorter one for a channel. Both divide frequency and symbol rate by 1000 with
 * integer division. Each adds the multi-input stream or PLP number only when its control flag is
 * set and the id is above zero. ATSC types show the URL instead of numbers.
 */
using BaseTypes;

namespace Tools
{
    public static class TransponderInfoExt
    {
        /// <summary>
        /// DVB-S gives e.g. "11778 Mhz - V - 27500" for 11778000 and 27500000, with " [S2]"
        /// appended when the modulation is DVB-S2. DVB-T and ISDB-T put the channel name first when
        /// there is one.
        /// </summary>
        public static string GetTransponderCaption(this TransponderInfo tr, ETunerType type)
        {
            string r = "";
            switch (type)
            {
                case ETunerType.DVB_S:
                    r = (tr.m_Frequency / 1000).ToString() + (tr.m_IsVertPol ? " Mhz - V - " : " Mhz - H - ") + (tr.m_SymbolRate / 1000).ToString();
                    if (tr.m_S2Ext.MultiInputStreamIDCtl && tr.m_S2Ext.MultiInputStreamID > 0)
                        r += " MIS#" + tr.m_S2Ext.MultiInputStreamID.ToString();
                    if (Values.IsDvbS2(tr.m_DvbModulationPack.Modulation))
                        r += " [S2]";
                    break;
                case ETunerType.DVB_C:
                    {
                        // Keeps the remainder as three digits, e.g. 346125 gives "346.125 Mhz";
                        // the modulation text ends the caption.
                        return string.Format("{0}.{1:000} Mhz - {2} - {3}", tr.m_Frequency / 1000, tr.m_Frequency % 1000, tr.m_SymbolRate / 1000, Values.ModulationAsString(tr.m_DvbModulationPack.Modulation, true));
                    }
                case ETunerType.DVB_T:
                case ETunerType.ISDB_T:
                    r = (tr.m_Frequency / 1000).ToString() + " Mhz - " + (tr.m_SymbolRate / 1000).ToString();
                    if (tr.m_S2Ext.MultiInputStreamIDCtl && tr.m_S2Ext.MultiInputStreamID > 0)
                        r += " PLP#" + tr.m_S2Ext.MultiInputStreamID.ToString();
                    if (!string.IsNullOrEmpty(tr.m_ChName))
                        r = tr.m_ChName + ": " + r;
                    break;
                case ETunerType.ATSC_C:
                case ETunerType.ATSC_T:
                case ETunerType.ATSC_3:
                    if (string.IsNullOrEmpty(tr.m_ChName))
                        r = tr.m_Url;
                    else
                        r = string.Format("{0} [{1}]", tr.m_Url, tr.m_ChName);
                    break;
                default:
                    r = (tr.m_Frequency / 1000).ToString() + " - " + (tr.m_SymbolRate / 1000).ToString();
                    break;
            }
            return r;
        }
    }
    public static class ChannelsInfoExt
    {
        /// <summary>
        /// Returns an empty string when the channel has no DVB block, for any type not listed, and
        /// for an ATSC URL that Channel.IsReadableUrl rejects. Unlike the transponder form there is
        /// no "Mhz" and no S2 tag, and DVB-C shares the terrestrial format, e.g. "11778 - V -
        /// 27500".
        /// </summary>
        public static string GetTransponderCaption(this BaseTypes.Channel ch)
        {
            string r = string.Empty;
            if (ch.DVB != null)
            {
                switch (ch.m_TunerType)
                {
                    case ETunerType.DVB_S:
                        {
                            string rr = (ch.DVB.m_Frequency / 1000).ToString() + (ch.DVB.m_IsVertPol ? " - V - " : " - H - ") + (ch.DVB.m_SymbolRate / 1000).ToString();
                            if (ch.DVB.m_S2Ext.MultiInputStreamIDCtl && ch.DVB.m_S2Ext.MultiInputStreamID > 0)
                                return rr + string.Format(" MIS#{0}", ch.DVB.m_S2Ext.MultiInputStreamID);
                            return rr;
                        }
                    case ETunerType.DVB_C:
                    case ETunerType.DVB_T:
                    case ETunerType.ISDB_T:
                        {
                            string rr = (ch.DVB.m_Frequency / 1000).ToString() + " - " + (ch.DVB.m_SymbolRate / 1000).ToString();
                            if (ch.DVB.m_S2Ext.MultiInputStreamIDCtl && ch.DVB.m_S2Ext.MultiInputStreamID > 0)
                                return rr + string.Format(" PLP#{0}", ch.DVB.m_S2Ext.MultiInputStreamID);
                            return rr;
                        }
                    case ETunerType.ATSC:
                        return string.Format("{0}", ch.DVB.m_Frequency / 1000);
                    case ETunerType.ATSC_C:
                    case ETunerType.ATSC_T:
                    case ETunerType.ATSC_3:
                        if (false == BaseTypes.Channel.IsReadableUrl(ch.m_Url)) return string.Empty;
                        return ch.m_Url;
                    default:
                        break;
                }
            }
            return string.Empty;
        }
    }
}
