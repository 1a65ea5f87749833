/*
 * Converts the tuning enumerations for roll-off, FEC, pilot and modulation to and from text, and
 * defines plain data holders for transponders, delivery systems and MIS stream lists. The
 * converters are static lookups that share no state. Each "FromString" method maps unrecognized
 * text to a fallback value instead of failing, while the "AsString" methods give empty or null for
 * a value they do not list. TransponderInfo carries its own copy and comparison logic, and the
 * other two classes are public fields that their users fill in.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BaseEngine;
using NoPCL;
using NoPCLImp;
using System.Resources;


namespace BaseTypes
{
    /// <summary>
    /// Every method here works only on its arguments and keeps no state.
    /// </summary>
    public class Values
    {
        /// <summary>
        /// Any value other than None and __RESERVED counts as 3D, so an enum member added later is
        /// treated as 3D without a change here.
        /// </summary>
        public static bool Is3D(E3DFormat f)
        {
            return f != E3DFormat.None && f != E3DFormat.__RESERVED;
        }

        /// <summary>
        /// A value outside the four listed members falls through the switch and yields
        /// string.Empty.
        /// </summary>
        public static string RollOffAsString(ERollOffValues roff)
        {
            string retVal = string.Empty;

            switch (roff)
            {
                case ERollOffValues.NotDefined: retVal = "Not defined"; break;
                case ERollOffValues.r20: retVal = ".20"; break;
                case ERollOffValues.r25: retVal = ".25"; break;
                case ERollOffValues.r35: retVal = ".35"; break;
            }

            return retVal;
        }

        /// <summary>
        /// Reverses RollOffAsString for its four strings. Matching is exact and case-sensitive, and
        /// any other text, including "", maps to NotDefined.
        /// </summary>
        public static ERollOffValues RollOffFromString(string rolloff)
        {
            if (rolloff == "Not defined")
            {
                return ERollOffValues.NotDefined;
            }
            else if (rolloff == ".20")
            {
                return ERollOffValues.r20;
            }
            else if (rolloff == ".25")
            {
                return ERollOffValues.r25;
            }
            else if (rolloff == ".35")
            {
                return ERollOffValues.r35;
            }
            else
            {
                return ERollOffValues.NotDefined;
            }
        }

        /// <summary>
        /// Produces ratio text such as "3/4". A value not listed in the switch leaves str at null,
        /// so callers must be ready for a null result.
        /// </summary>
        public static string FecAsString(EFecValues fec)
        {
            string str = null;

            switch (fec)
            {
                case EFecValues.FEC_AUTO: str = "auto"; break;
                case EFecValues.FEC_1_2: str = "1/2"; break;
                case EFecValues.FEC_2_3: str = "2/3"; break;
                case EFecValues.FEC_3_4: str = "3/4"; break;
                case EFecValues.FEC_3_5: str = "3/5"; break;
                case EFecValues.FEC_4_5: str = "4/5"; break;
                case EFecValues.FEC_5_6: str = "5/6"; break;
                case EFecValues.FEC_5_11: str = "5/11"; break;
                case EFecValues.FEC_7_8: str = "7/8"; break;
                case EFecValues.FEC_8_9: str = "8/9"; break;
                case EFecValues.FEC_9_10: str = "9/10"; break;
                case EFecValues.FEC_1_4: str = "1/4"; break;
                case EFecValues.FEC_1_3: str = "1/3"; break;
                case EFecValues.FEC_2_5: str = "2/5"; break;
            }

            return str;
        }

        /// <summary>
        /// Matches the ratio strings exactly and case-sensitively, and anything unmatched returns
        /// FEC_AUTO. For example, FecAsString(FEC_AUTO) gives "auto", which has no branch here, so
        /// it lands on FEC_AUTO through the final else.
        /// </summary>
        public static EFecValues FecFromString(string fec)
        {
            if (fec == "1/2")
            {
                return EFecValues.FEC_1_2;
            }
            else if (fec == "2/3")
            {
                return EFecValues.FEC_2_3;
            }
            else if (fec == "3/4")
            {
                return EFecValues.FEC_3_4;
            }
            else if (fec == "3/5")
            {
                return EFecValues.FEC_3_5;
            }
            else if (fec == "4/5")
            {
                return EFecValues.FEC_4_5;
            }
            else if (fec == "5/6")
            {
                return EFecValues.FEC_5_6;
            }
            else if (fec == "5/11")
            {
                return EFecValues.FEC_5_11;
            }
            else if (fec == "7/8")
            {
                return EFecValues.FEC_7_8;
            }
            else if (fec == "8/9")
            {
                return EFecValues.FEC_8_9;
            }
            else if (fec == "9/10")
            {
                return EFecValues.FEC_9_10;
            }
            else if (fec == "1/4")
            {
                return EFecValues.FEC_1_4;
            }
            else if (fec == "1/3")
            {
                return EFecValues.FEC_1_3;
            }
            else if (fec == "2/5")
            {
                return EFecValues.FEC_2_5;
            }
            else
            {
                return EFecValues.FEC_AUTO;
            }
        }

        /// <summary>
        /// Matches "Not defined", "Off" and "On" exactly; any other text returns NotDefined.
        /// </summary>
        public static EPilotValues PilotFromString(string pilot)
        {
            if (pilot == "Not defined")
            {
                return EPilotValues.NotDefined;
            }
            else if (pilot == "Off")
            {
                return EPilotValues.Off;
            }
            else if (pilot == "On")
            {
                return EPilotValues.On;
            }
            else
            {
                return EPilotValues.NotDefined;
            }
        }

        /// <summary>
        /// A value not listed in the switch leaves the result as string.Empty.
        /// </summary>
        public static string PilotAsString(EPilotValues pilot)
        {
            string str = string.Empty;

            switch (pilot)
            {
                case EPilotValues.NotDefined: str = "Not definded"; break;
                case EPilotValues.Off: str = "Off"; break;
                case EPilotValues.On: str = "On"; break;
            }

            return str;
        }

        /// <summary>
        /// True only for 16APSK, 32APSK and the two NBC variants. Every other value, NotDefined
        /// included, returns false.
        /// </summary>
        public static bool IsDvbS2(EModulationValues m)
        {
            return (m == EModulationValues.m16APSK) || (m == EModulationValues.m32APSK) || (m == EModulationValues.mNBC_8PSK) || (m == EModulationValues.mNBC_QPSK);
        }

        /// <summary>
        /// Builds a new array on each call, so a caller may modify it without affecting others.
        /// NotDefined comes first.
        /// </summary>
        public static EModulationValues[] GetAllModulations()
        {
            return new EModulationValues[] {
            EModulationValues.NotDefined,
            EModulationValues.m16QAM,
            EModulationValues.m32QAM, 
            EModulationValues.m64QAM, 
            EModulationValues.m128QAM, 
            EModulationValues.m256QAM,
            EModulationValues.mQPSK,
            EModulationValues.mBPSK,
            EModulationValues.mOQPSK,
            EModulationValues.m8VSB,
            EModulationValues.m16VSB,
            EModulationValues.m16APSK,
            EModulationValues.m32APSK,
            EModulationValues.mNBC_QPSK,
            EModulationValues.mNBC_8PSK

            };
        }

        public static EModulationValues ModulationFromString(string m)
        {
            // Upper-casing and trimming let lower-case input and the padded output of
            // ModulationAsString parse back: " 16-QAM" trims to "16-QAM" and returns m16QAM. m
            // must not be null, since ToUpper is called on it directly.
            m = m.ToUpper().Trim();

            if (m == "16-QAM") { return EModulationValues.m16QAM; }
            else if (m == "32-QAM") { return EModulationValues.m32QAM; }
            else if (m == "64-QAM") { return EModulationValues.m64QAM; }
            else if (m == "128-QAM") { return EModulationValues.m128QAM; }
            else if (m == "256-QAM") { return EModulationValues.m256QAM; }
            else if (m == "M-AUTO") { return EModulationValues.NotDefined; }
            else if (m == "QPSK") { return EModulationValues.mQPSK; }
            else if (m == "BPSK") { return EModulationValues.mBPSK; }
            else if (m == "OQPSK") { return EModulationValues.mOQPSK; }
            else if (m == "8VSB") { return EModulationValues.m8VSB; }
            else if (m == "16VSB") { return EModulationValues.m16VSB; }
            else if (m == "16APSK") { return EModulationValues.m16APSK; }
            else if (m == "32APSK") { return EModulationValues.m32APSK; }
            else if (m == "NBC_QPSK") { return EModulationValues.mNBC_QPSK; }
            else if (m == "NBC_8PSK") { return EModulationValues.mNBC_8PSK; }
            else
                return EModulationValues.NotDefined;
        }

        /// <summary>
        /// ui picks display text over the configuration form. NotDefined gives "Auto" for the UI
        /// and "M-AUTO" otherwise, and the NBC values use a hyphen for the UI and an underscore
        /// otherwise; ModulationFromString recognizes the non-UI forms. The 16, 32 and 64-QAM
        /// strings carry a leading space, which makes them the same seven characters wide as
        /// "128-QAM".
        /// </summary>
        public static string ModulationAsString(EModulationValues qam, bool ui)
        {
            string str = string.Empty;

            switch (qam)
            {
                case EModulationValues.NotDefined: str = ui ? "Auto" : "M-AUTO"; break;
                case EModulationValues.m16QAM: str = " 16-QAM"; break;
                case EModulationValues.m32QAM: str = " 32-QAM"; break;
                case EModulationValues.m64QAM: str = " 64-QAM"; break;
                case EModulationValues.m128QAM: str = "128-QAM"; break;
                case EModulationValues.m256QAM: str = "256-QAM"; break;
                case EModulationValues.mQPSK: str = "QPSK"; break;
                case EModulationValues.mBPSK: str = "BPSK"; break;
                case EModulationValues.mOQPSK: str = "OQPSK"; break;
                case EModulationValues.m8VSB: str = "8VSB"; break;
                case EModulationValues.m16VSB: str = "16VSB"; break;
                case EModulationValues.m16APSK: str = "16APSK"; break;
                case EModulationValues.m32APSK: str = "32APSK"; break;
                case EModulationValues.mNBC_QPSK: str = ui == true ? "NBC-QPSK" : "NBC_QPSK"; break;
                case EModulationValues.mNBC_8PSK: str = ui == true ? "NBC-8PSK" : "NBC_8PSK"; break;
            }

            return str;
        }
    }

    /// <summary>
    /// Holds the tuning parameters of one transponder or stream, plus a name, a group, a URL and a
    /// free Tag. Assign copies all of them, and StrictSame compares only the tuning part.
    /// </summary>
    public class TransponderInfo
    {
        /// <summary>
        /// m_Tag is not set here and keeps its default of null. The two packed values are reset
        /// through their Value members.
        /// </summary>
        public TransponderInfo()
        {
            m_Frequency = 0;
            m_SymbolRate = 0;
            m_IsVertPol = false;
            m_DvbModulationPack.Value = 0;
            m_ChName = "";
            m_GroupName = "";
            m_Url = null;
            m_S2Ext.Value = 0;
        }

        /// <summary>
        /// Copies every field from tr by assignment, m_Tag included, so tr must not be null. The
        /// Tag object ends up referenced by both instances.
        /// </summary>
        public void Assign(TransponderInfo tr)
        {
            m_ChName = tr.m_ChName;
            m_GroupName = tr.m_GroupName;
            m_Frequency = tr.m_Frequency;
            m_SymbolRate = tr.m_SymbolRate;
            m_IsVertPol = tr.m_IsVertPol;
            m_DvbModulationPack = tr.m_DvbModulationPack;
            m_Url = tr.m_Url;
            m_S2Ext = tr.m_S2Ext;
            m_Tag = tr.m_Tag;
        }

        /// <summary>
        /// Names, group and Tag are ignored. A URL counts only when both sides have one, so a null
        /// URL matches any non-null URL. String != compares contents here, not references.
        /// </summary>
        public bool StrictSame(TransponderInfo tr)
        {
            if (m_Frequency != tr.m_Frequency)
            {
                return false;
            }

            if (m_SymbolRate != tr.m_SymbolRate)
            {
                return false;
            }

            if (m_IsVertPol != tr.m_IsVertPol)
            {
                return false;
            }

            if (m_DvbModulationPack.Value != tr.m_DvbModulationPack.Value)
            {
                return false;
            }

            if (m_S2Ext.Value != tr.m_S2Ext.Value)
            {
                return false;
            }

            if (m_Url != null && tr.m_Url != null)
            {
                if (m_Url != tr.m_Url)
                {
                    return false;
                }
            }

            return true;
        }

        public string m_ChName;
        public string m_GroupName;

        public int m_Frequency;
        public int m_SymbolRate;
        public bool m_IsVertPol;
        /// <summary>
        /// Equality in StrictSame looks only at the Value member of this field and of m_S2Ext.
        /// </summary>
        public DvbModulationPack m_DvbModulationPack;
        public S2ExtParams m_S2Ext;
        public string m_Url; //for RTSP
        public object m_Tag;
    }

    /// <summary>
    /// Describes one delivery system entry. The fields are public and set by callers, with no
    /// defaults beyond the language's zero and null.
    /// </summary>
    public class DeliverySystemInfo
    {
        public ushort m_NID;
        public ushort m_TID;

        public string m_Name;
        /// <summary>
        /// Several frequencies per entry; null until a caller assigns the array.
        /// </summary>
        public int[] m_Freq;

        public int m_SymbolRate;
        public EModulationValues m_Modulation;

        // true if sat vert pol
        // not used else
        public bool m_IsVertialPolarization;
        // for DVB-S setting only 
        public bool m_IsCircual;

        // DVB-S or DVB-S2 same
        public bool m_IsDvbS2;
        public EFecValues m_FEC;

        // DVB-S2 only
        public ERollOffValues m_RollOff;

        public ETunerType m_TunerType;
        public int m_SatPosition;
    }

    /// <summary>
    /// The constructor does not create m_Streams, so it stays null until assigned.
    /// </summary>
    public class MisInfo
    {
        public MisInfo()
        {
        }

        public bool m_bIsDVB;
        public List<byte> m_Streams;
    }


}
