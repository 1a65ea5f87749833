/*
 * Holds the timeshift buffer options: storage type, mode, buffer size, folder, icon generation, an
 * archive event flag and a maximum record speed. Load starts from SetDefault and overlays the TS
 * section of CpcEnginesOptions.OsIni, and Save writes that section back. GetOldEngine reads a
 * legacy SoftwareRender section, and GetEngineString packs the values into a double-bar separated
 * string. The buffer size is held in bytes but stored and sent in megabytes.
 */
using System;
using System.IO;
using TALSALIA.Customization;
using TALSALIA.Engines;
using Tools;

namespace TALSALIA.Engines.Settings
{
    public class TimeshiftSettings
    {
        private const string INI_FOLDER = "TS";
        public long m_TsBufferSize;
        public BaseEngine.ETimeShiftMode m_TsMode;
        public BaseEngine.ETimeshiftStoreType m_TsStorageType;
        public string m_TsFolder;
        public bool m_bEnableTimeShiftIconsGeneration;
        public bool m_bUseTimershitEventIfArchive;
        public int m_MaxRecordSpeed;
        /// <summary>
        /// SetDefault copies this static value into each instance, so it must be set before
        /// SetDefault or Load for it to take effect.
        /// </summary>
        public static bool g_DefaultEnableTimeShiftIconsGeneration;

        /// <summary>
        /// Needs a storage type other than None and a buffer larger than 5 * 2 * 1024 * 1024 =
        /// 10485760 bytes, so exactly 10 MB counts as disabled.
        /// </summary>
        public bool IsTimeshiftEnabled
        {
            get { return m_TsStorageType != BaseEngine.ETimeshiftStoreType.None && m_TsBufferSize > 5 * 2 * 1024 * 1024; }
        }

        public void SetDefault()
        {
            m_MaxRecordSpeed = 5 * 1000 * 1024;
            m_TsMode = BaseEngine.ETimeShiftMode.OneChannel;
            m_TsStorageType = CpcEnginesCustomManager.Current.GetTimeshiftStoreType();
            //200 Mb
            m_TsBufferSize = 200 << 20;
            m_TsFolder = "";
            m_bEnableTimeShiftIconsGeneration = g_DefaultEnableTimeShiftIconsGeneration;
            m_bUseTimershitEventIfArchive = false;
        }

        public void Load()
        {
            SetDefault();

            NetIniFile ini = CpcEnginesOptions.OsIni;
            m_MaxRecordSpeed = ini.ReadInt(INI_FOLDER, "MaxRecordSpeed", m_MaxRecordSpeed);
            m_TsMode = (BaseEngine.ETimeShiftMode)ini.ReadInt(INI_FOLDER, "Mode", (int)m_TsMode);
            m_TsStorageType = (BaseEngine.ETimeshiftStoreType)ini.ReadInt(INI_FOLDER, "StorageType", (int)m_TsStorageType);
            // The stored storage type is kept only when the customisation manager reports Memory.
            // Any other reported type replaces the ini value.
            if ((CpcEnginesCustomManager.Current.GetTimeshiftStoreType() != BaseEngine.ETimeshiftStoreType.Memory))
            {
                m_TsStorageType = CpcEnginesCustomManager.Current.GetTimeshiftStoreType();
            }
            // The value is read as megabytes into the long field, then shifted to bytes: Size=300
            // gives 314572800.
            m_TsBufferSize = ini.ReadInt(INI_FOLDER, "Size", (int)(m_TsBufferSize >> 20));
            m_TsBufferSize <<= 20;

            m_TsFolder = ini.ReadString(INI_FOLDER, "Folder", m_TsFolder);
            // A path ending in timeshift.dat or timeshift.ts, in any letter case, is cut back to
            // its folder.
            string s = Path.GetFileName(m_TsFolder).ToLower();
            if (s == "timeshift.dat" || s == "timeshift.ts")
                m_TsFolder = Path.GetDirectoryName(m_TsFolder);
            m_bEnableTimeShiftIconsGeneration = ini.ReadBool(INI_FOLDER, "GenIcons", m_bEnableTimeShiftIconsGeneration);
            m_bUseTimershitEventIfArchive = ini.ReadBool(INI_FOLDER, "UseTimershitEventIfArchive", m_bUseTimershitEventIfArchive);
        }

        public void Save()
        {
            NetIniFile ini = CpcEnginesOptions.OsIni;
            ini.WriteInt(INI_FOLDER, "MaxRecordSpeed", m_MaxRecordSpeed);
            ini.WriteInt(INI_FOLDER, "Mode", (int)m_TsMode);
            ini.WriteInt(INI_FOLDER, "StorageType", (int)m_TsStorageType);
            ini.WriteInt(INI_FOLDER, "Size", (int)(m_TsBufferSize >> 20));
            ini.WriteString(INI_FOLDER, "Folder", m_TsFolder);
            ini.WriteBool(INI_FOLDER, "GenIcons", m_bEnableTimeShiftIconsGeneration);
            ini.WriteBool(INI_FOLDER, "UseTimershitEventIfArchive", m_bUseTimershitEventIfArchive);
        }

        public void GetOldEngine(NetIniFile ini)
        {
            m_MaxRecordSpeed = ini.ReadInt("SoftwareRender", "MaxRecordSpeed", m_MaxRecordSpeed);
            m_TsBufferSize = ini.ReadInt("SoftwareRender", "BufferSize", (int)(m_TsBufferSize >> 20));

            var storageType = (BaseEngine.ETimeshiftStoreType)ini.ReadInt("SoftwareRender", "TsStorageType", -1);
            // A missing key yields -1, which is neither Memory nor File. Storage then falls back
            // to Memory and the size is reset to 200 MB, whatever size was stored.
            if (storageType != BaseEngine.ETimeshiftStoreType.Memory && storageType != BaseEngine.ETimeshiftStoreType.File)
            {
                storageType = BaseEngine.ETimeshiftStoreType.Memory;
                m_TsBufferSize = 200;
            }

            m_TsStorageType = storageType;
            m_TsMode = (BaseEngine.ETimeShiftMode)ini.ReadInt("SoftwareRender", "TimeShiftStrategy2", (int)m_TsMode);
            // Sizes below 2 MB are raised to 2 before the shift, so 0 or a negative value becomes
            // 2097152 bytes.
            if (m_TsBufferSize < 2)
            {
                m_TsBufferSize = 2;
            }
            m_TsBufferSize <<= 20;
            m_TsFolder = ini.ReadString("SoftwareRender", "FileName", m_TsFolder);
        }

        public string GetEngineString()
        {
            string s = "";
            int bufSize = (int)(m_TsBufferSize >> 20);
            if (m_TsStorageType == BaseEngine.ETimeshiftStoreType.File)
            {
                // Path.Combine returns m_TsFolder alone when it is rooted, so an absolute folder
                // replaces the data path, and a relative one goes under the ts subfolder.
                s = System.IO.Path.Combine(System.IO.Path.Combine(MyFolders.GetDataPath().GetPath(), "ts"), m_TsFolder);
                // A bare drive such as C: gets a trailing separator so that it names the root of
                // that drive.
                if (s.Length == 2 && s[1] == ':')
                    s = s + System.IO.Path.DirectorySeparatorChar;
            }

            // Storage other than File sends an empty tfn value. For example, the defaults with
            // Memory storage and icons off give
            // tsz200||tsm<mode>||tst<type>||tfn||ico0||mrs5120000.
            return string.Format("tsz{0}||tsm{1}||tst{2}||tfn{3}||ico{4}||mrs{5}", bufSize, (int)m_TsMode, (int)m_TsStorageType, s, m_bEnableTimeShiftIconsGeneration ? 1 : 0, m_MaxRecordSpeed);
        }
    }
}
