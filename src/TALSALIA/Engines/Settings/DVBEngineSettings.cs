/*
 * Holds the DVB tuner options, including a nested USALS positioner block, and moves them between
 * these fields and the "DVBSettings" section of CpcEnginesOptions.OsIni. Load first calls
 * SetDefault and then reads each key, passing the current field value as the fallback, so a
 * missing key keeps its default. Save writes the same keys back. GetOldEngine reads a subset of
 * these values from the "Options" and "Usals" sections of an ini the caller supplies.
 * GetEngineString packs the options into a "||"-separated string of three-letter tags, each
 * followed by a number.
 */
using System;

namespace TALSALIA.Engines.Settings
{
    public class DVBEngineSettings
    {
        //////////////////////////////////////////////////////////////////
        /// <summary>
        /// settings
        /// </summary>
        public SUsalsSettings m_Usals = new SUsalsSettings();
        /// <summary>
        /// Latitude and longitude are doubles in memory but are stored in the ini as integers
        /// scaled by DBL_CONVERT. The positioner delay is stored in whole milliseconds.
        /// </summary>
        public class SUsalsSettings
        {
            public bool m_bEnabled;
            public double m_Latitude;
            public double m_Longitude;
            public TimeSpan m_PositionerDelayPerDegree;
        }
        public bool m_bRefreshChannelForDVBChannel;
        public bool m_bRefreshChannelForNetworkChannel;
        public bool m_bSendDiseqCommandEveryLock;
        public bool m_bLockTunerEveryChannelChange;
        public TimeSpan m_AdditionDelayAfterSetTransponder;
        public int m_MinSymbolRate;
        public bool m_bPlayTimePatParser;
        public bool m_bPlayTimePmtParser;
        public bool m_bEnableCI;
        public bool m_bDualTunerEnabled;
        public TALSALIA.Scanner.ENitMode m_NitMode;
        /// <summary>
        /// Scale for storing coordinates as integers: 12.5 is written as 1250000, and 1250000 /
        /// 100000 reads back as 12.5. The int cast truncates, so 12.500009 is also stored as
        /// 1250000 and reads back as 12.5; digits past the fifth decimal are dropped.
        /// </summary>
        private const double DBL_CONVERT = 100000d;
        private const string INI_FOLDER = "DVBSettings";
        //////////////////////////////////////////////////////////////////
        public void SetDefault()
        {
            // SetDefault does not touch m_bRefreshChannelForDVBChannel or
            // m_AdditionDelayAfterSetTransponder. On a new instance they are false and
            // TimeSpan.Zero, and those values then serve as their Load fallbacks.
            m_bLockTunerEveryChannelChange = false;
            m_bSendDiseqCommandEveryLock=false;
            m_bDualTunerEnabled = true;
            m_MinSymbolRate = 0;
            m_bEnableCI = true;
            m_Usals.m_bEnabled = false;
            m_Usals.m_PositionerDelayPerDegree = TimeSpan.FromSeconds(1);
            m_Usals.m_Longitude = 0.0;
            m_Usals.m_Latitude = 0.0;

             
            m_bPlayTimePmtParser = true;
            m_bPlayTimePatParser = false;
            m_bRefreshChannelForNetworkChannel = true;
            m_NitMode = TALSALIA.Scanner.ENitMode.UseOnlyNitInSpecialCase;
        }
        public void Load()
        {
            Tools.NetIniFile ini = CpcEnginesOptions.OsIni;
            // Defaults must be set before the reads because every read uses the current field
            // value as its fallback. Without this, a missing key would keep whatever an earlier
            // Load or GetOldEngine left behind.
            SetDefault();

            m_bLockTunerEveryChannelChange = ini.ReadBool(INI_FOLDER, "LockTunerEveryChannelChange", m_bLockTunerEveryChannelChange);
            m_bSendDiseqCommandEveryLock = ini.ReadBool(INI_FOLDER, "SendDiseqCommandEveryLock", m_bSendDiseqCommandEveryLock);
            m_MinSymbolRate = ini.ReadInt(INI_FOLDER, "MinSymbolRate", m_MinSymbolRate);
            m_bRefreshChannelForNetworkChannel = ini.ReadBool(INI_FOLDER, "RefreshLevelNetwork", m_bRefreshChannelForNetworkChannel);
            m_bRefreshChannelForDVBChannel = ini.ReadBool(INI_FOLDER, "ResfeshLeve", m_bRefreshChannelForDVBChannel);
            m_bDualTunerEnabled = ini.ReadBool(INI_FOLDER, "DualTuner", m_bDualTunerEnabled);
            m_bEnableCI = ini.ReadBool(INI_FOLDER, "EnableCI", m_bEnableCI);
            m_bPlayTimePmtParser = ini.ReadBool(INI_FOLDER, "PlayTimePmtParser", m_bPlayTimePmtParser);
            m_bPlayTimePatParser = ini.ReadBool(INI_FOLDER, "PlayTimePatParser", m_bPlayTimePatParser);

            // The fallback is the current delay truncated to whole milliseconds, and the integer
            // that is read is turned back into a TimeSpan.
            m_AdditionDelayAfterSetTransponder = TimeSpan.FromMilliseconds(ini.ReadInt(INI_FOLDER, "AdditionDelayAfterSetTransponder", (int)m_AdditionDelayAfterSetTransponder.TotalMilliseconds));
            // The stored integer is cast directly to ENitMode, and the cast accepts any number,
            // including one with no named member.
            m_NitMode = (TALSALIA.Scanner.ENitMode)ini.ReadInt(INI_FOLDER, "NitMode", (int)m_NitMode);

            /////////////////////////
            m_Usals.m_bEnabled = ini.ReadBool(INI_FOLDER, "Enable", m_Usals.m_bEnabled);
            // Example: a stored 1250000 gives 12.5 degrees. With no key present, the scaled
            // current value is the fallback, so the value survives unchanged up to the fifth
            // decimal.
            m_Usals.m_Latitude = (double)(ini.ReadInt(INI_FOLDER, "Latitude", (int)(m_Usals.m_Latitude * DBL_CONVERT))) / DBL_CONVERT;
            m_Usals.m_Longitude = (double)(ini.ReadInt(INI_FOLDER, "Longitude", (int)(m_Usals.m_Longitude * DBL_CONVERT))) / DBL_CONVERT;
            m_Usals.m_PositionerDelayPerDegree = TimeSpan.FromMilliseconds(ini.ReadInt(INI_FOLDER, "DelayPerDegree", (int)m_Usals.m_PositionerDelayPerDegree.TotalMilliseconds));
        }
        /// <summary>
        /// Only writes values into the ini object, using the same key strings as Load; this method
        /// does not call ini.Save.
        /// </summary>
        public void Save()
        {
            Tools.NetIniFile ini = CpcEnginesOptions.OsIni;
            ini.WriteBool(INI_FOLDER, "LockTunerEveryChannelChange", m_bLockTunerEveryChannelChange);
            ini.WriteBool(INI_FOLDER, "SendDiseqCommandEveryLock", m_bSendDiseqCommandEveryLock);
            ini.WriteInt(INI_FOLDER, "MinSymbolRate", m_MinSymbolRate);
            ini.WriteBool(INI_FOLDER, "RefreshLevelNetwork", m_bRefreshChannelForNetworkChannel);
            ini.WriteBool(INI_FOLDER, "ResfeshLeve", m_bRefreshChannelForDVBChannel);
            ini.WriteBool(INI_FOLDER, "EnableCI", m_bEnableCI);
            ini.WriteBool(INI_FOLDER, "DualTuner", m_bDualTunerEnabled);
            ini.WriteBool(INI_FOLDER, "PlayTimePmtParser", m_bPlayTimePmtParser);
            ini.WriteBool(INI_FOLDER, "PlayTimePatParser", m_bPlayTimePatParser);
            ini.WriteInt(INI_FOLDER, "AdditionDelayAfterSetTransponder", (int)m_AdditionDelayAfterSetTransponder.TotalMilliseconds);

            ini.WriteBool(INI_FOLDER, "Enable", m_Usals.m_bEnabled);
            ini.WriteInt(INI_FOLDER, "Latitude", (int)(m_Usals.m_Latitude * DBL_CONVERT));
            ini.WriteInt(INI_FOLDER, "Longitude", (int)(m_Usals.m_Longitude * DBL_CONVERT));
            ini.WriteInt(INI_FOLDER, "DelayPerDegree", (int)m_Usals.m_PositionerDelayPerDegree.TotalMilliseconds);
            ini.WriteInt(INI_FOLDER, "NitMode", (int)m_NitMode);
        }
        /// <summary>
        /// The first two flags fall back to a fixed false and the rest fall back to their current
        /// values, so what a missing key keeps depends on whether SetDefault or Load ran first.
        /// Dual tuner, NIT mode and the coordinates are not read here. The positioner delay is read
        /// from "Options", while the USALS enable flag comes from "Usals".
        /// </summary>
        public void GetOldEngine(Tools.NetIniFile ini)
        {
            m_bLockTunerEveryChannelChange = ini.ReadBool("Options", "LockTunerEveryChannelChange", false);
            m_bSendDiseqCommandEveryLock = ini.ReadBool("Options", "SendDiseqCommandEveryLock", false);
            m_MinSymbolRate = ini.ReadInt("Options", "MinSymbolRate", m_MinSymbolRate);
            m_bRefreshChannelForNetworkChannel = ini.ReadBool("Options", "ResfeshLevelNetwork", m_bRefreshChannelForNetworkChannel);
            m_bRefreshChannelForDVBChannel = ini.ReadBool("Options", "ResfeshLeve", m_bRefreshChannelForDVBChannel);
            m_bEnableCI = ini.ReadBool("Options", "EnableCI", m_bEnableCI);
            m_bPlayTimePmtParser = ini.ReadBool("Options", "PlayTimePmtParser", m_bPlayTimePmtParser);
            m_bPlayTimePatParser = ini.ReadBool("Options", "PlayTimePatParser", m_bPlayTimePatParser);
            m_AdditionDelayAfterSetTransponder = TimeSpan.FromMilliseconds(ini.ReadInt("Options", "AdditionDelayAfterSetTransponder", (int)m_AdditionDelayAfterSetTransponder.TotalMilliseconds));

            m_Usals.m_bEnabled = ini.ReadBool("Usals", "Enable", m_Usals.m_bEnabled);
            m_Usals.m_PositionerDelayPerDegree = TimeSpan.FromMilliseconds(ini.ReadInt("Options", "PositionerDelayPerDegree", (int)m_Usals.m_PositionerDelayPerDegree.TotalMilliseconds));
        }
        /// <summary>
        /// With the values a new instance has after SetDefault, the result is
        /// "ltc0||sdc0||msr0||eci1||use0||pdd1||log0||lat0||pmt1||pat0||nrf1||drf0". Longitude
        /// (log) comes before latitude (lat).
        /// </summary>
        public string GetEngineString()
        {
            int b1 = m_bLockTunerEveryChannelChange ? 1 : 0;
            int b2 = m_bSendDiseqCommandEveryLock ? 1 : 0;
            int b3 = m_bEnableCI ? 1 : 0;
            int b4 = m_Usals.m_bEnabled ? 1 : 0;
            int b5 = m_bPlayTimePmtParser ? 1 : 0;
            int b6 = m_bPlayTimePatParser ? 1 : 0;
            int b7 = m_bRefreshChannelForNetworkChannel ? 1 : 0;
            int b8 = m_bRefreshChannelForDVBChannel ? 1 : 0;


            // The positioner delay is sent in whole seconds, truncated, so 1500 ms gives pdd1. The
            // coordinates keep the DBL_CONVERT scaling, so a latitude of 12.5 appears as
            // lat1250000.
            return string.Format("ltc{0}||sdc{1}||msr{2}||eci{3}||use{4}||pdd{5}||log{6}||lat{7}||pmt{8}||pat{9}||nrf{10}||drf{11}",
                b1, b2, m_MinSymbolRate,
                b3, b4,
                (int)m_Usals.m_PositionerDelayPerDegree.TotalSeconds,
                (int)(m_Usals.m_Longitude * DBL_CONVERT), (int)(m_Usals.m_Latitude * DBL_CONVERT) , b5, b6, b7, b8);
        }
    }
}
