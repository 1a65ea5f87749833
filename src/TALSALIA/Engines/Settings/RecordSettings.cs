/*
 * Holds the recording options: target folders, file splitting, minimum file length, stream
 * choices, record formats for TV and radio, and transcoder parameters for TV. SetDefault sets each
 * field. Load calls SetDefault and then overlays values from the Record and RecordTr sections of
 * CpcEnginesOptions.OsIni, and Save writes the same keys back in the same units. GetOldEngine
 * instead overlays values from a legacy AVManager_Record section of a given ini. GetEngineString
 * packs the current state into one double-bar separated string of prefixed values for the engine.
 */
using System;
using System.Text;
using TALSALIA.Customization;
using TALSALIA.Engines;
using NoPCL;
using Tools;

namespace TALSALIA.Engines.Settings
{
    public class RecordSettings
    {
        /// <summary>
        /// Settings for transcoding TV recordings. GetEngineString forwards the bitrates, sizes and
        /// encoder strings unchanged.
        /// </summary>
        public class TranscoderParams
        {
            public string m_VideoEncoder;
            public int m_VideoBitrate;
            public int m_VideoQuality;
            public int m_NewWidth;
            public int m_NewHeight;
            public bool m_bResize;
            public string m_AudioEncoder;
            public int m_AudioBitrate;

            /// <summary>
            /// Compares all eight fields by value, strings included. A null argument throws
            /// NullReferenceException.
            /// </summary>
            public bool IsEqual(TranscoderParams p)
            {
                return m_VideoEncoder == p.m_VideoEncoder && m_VideoBitrate == p.m_VideoBitrate && m_VideoQuality == p.m_VideoQuality && m_NewWidth == p.m_NewWidth && m_NewHeight == p.m_NewHeight && m_bResize == p.m_bResize && m_AudioEncoder == p.m_AudioEncoder && m_AudioBitrate == p.m_AudioBitrate;
            }
        }

        public BaseEngine.ERecordFormat m_TvChannels;
        public BaseEngine.ERecordFormat m_RadioChannels;

        public string m_Folder;
        public string m_SecondFolder;
        public string m_ScreenShortsFolder;
        public string m_AndroidMediaStoreRecordFolder;
        /// <summary>
        /// These initial values only matter before SetDefault runs, which sets them to
        /// GlobalCPC.IsMediaStoreRecordingPossible and true.
        /// </summary>
        public bool m_AndroidMediaStoreMode = true;
        public bool m_AndroidUseExternalDialog = true;
        public long m_SplitBySize;
        public TimeSpan m_SplitByTime;
        public TimeSpan m_MinFileRec;
        public bool m_bAllAudioStreams;
        public bool m_bSubtitles;
        public EScreenshotFormat m_ScreenshotFormat;

        /// <summary>
        /// Read-only view of m_Folder. It does not show the media store folder that GetEngineString
        /// may send instead.
        /// </summary>
        public string RecordPath
        {
            get { return m_Folder; }
        }

        public string RecordPath_ForCustom
        {
            get { return m_Folder; }
            set { m_Folder = value; }
        }

        public enum EScreenshotFormat
        {
            BMP,
            JPG,
            PNG,
            TIFF
        }

        /// <summary>
        /// Section name for the main record keys, and also the name of the subfolder under the data
        /// path used as the last default folder.
        /// </summary>
        internal const string INI_FOLDER = "Record";
        private const string INI_TR_FOLDER = "RecordTr";

        public TranscoderParams m_TvTranscoderParams = new TranscoderParams();

        /// <summary>
        /// The record folder falls back in three steps: the customisation default, then the
        /// platform default, then a Record folder created under the data path. Each later step runs
        /// only when the earlier one gave an empty string.
        /// </summary>
        public void SetDefault()
        {
            m_Folder = CpcEnginesCustomManager.Current.GetDefault_RecordPath();
            if (m_Folder == "")
            {
                m_Folder = PlatformDepended.FileSystem.GetDefaultFolder(PlatformDepended.IFileSystem.EFolderType.Record);
            }

            if (m_Folder == "")
            {
                PclFolder path = MyFolders.GetDataPath().OpenOrCreateFolder(INI_FOLDER);
                m_Folder = path.GetPath();
            }

            m_SecondFolder = "";
            // The screenshot folder falls back to the record folder when the platform returns null
            // or empty.
            m_ScreenShortsFolder = PlatformDepended.FileSystem.GetDefaultScreenshotFolder();
            if (string.IsNullOrEmpty(m_ScreenShortsFolder))
            {
                m_ScreenShortsFolder = m_Folder;
            }
            m_AndroidMediaStoreMode = GlobalCPC.IsMediaStoreRecordingPossible;
            m_AndroidMediaStoreRecordFolder = PlatformDepended.FileSystem.GetDefaultMediaStoreRecordFolder();
            m_AndroidUseExternalDialog = true;
            m_ScreenshotFormat = EScreenshotFormat.PNG;

            // Split size is kept in bytes here but stored and sent in megabytes, so any part below
            // one megabyte is dropped on save.
            m_SplitBySize = MyFolders.DefaultSplitSize;
            m_SplitByTime = TimeSpan.Zero;
            m_MinFileRec = TimeSpan.FromSeconds(5);
            m_bAllAudioStreams = false;
            m_bSubtitles = true;
            m_TvChannels = BaseEngine.ERecordFormat.RT_TS;
            m_RadioChannels = BaseEngine.ERecordFormat.RT_MPA;
            m_TvTranscoderParams.m_AudioBitrate = 128;
            m_TvTranscoderParams.m_AudioEncoder = "{00000161-0000-0010-8000-00aa00389b71}";
            m_TvTranscoderParams.m_VideoQuality = 100;
            m_TvTranscoderParams.m_bResize = false;
            m_TvTranscoderParams.m_NewWidth = 1280;
            m_TvTranscoderParams.m_NewHeight = 720;
            m_TvTranscoderParams.m_VideoBitrate = 1500000;
            // Both encoder fields hold brace-wrapped GUID strings that GetEngineString forwards as
            // they are.
            m_TvTranscoderParams.m_VideoEncoder = "{32564d57-0000-0010-8000-00aa00389b71}";
        }

        public void Load()
        {
            NetIniFile ini = CpcEnginesOptions.OsIni;

            // SetDefault runs first so that each read below falls back to a default value when its
            // key is missing.
            SetDefault();

            // On iOS the folder is never read from the ini and keeps its default. Save likewise
            // skips writing it there.
            if (!GlobalCPC.IsAnyIOSPlatform)
            {
                // A non-empty legacy ProgEngine RecordPath is used only when Record Folder is
                // empty or missing. For example, legacy C:\Old with Folder unset gives C:\Old,
                // while Folder D:\New wins over it.
                var recordPathFromProgEngine = ini.ReadString("ProgEngine", "RecordPath", "");
                if (!string.IsNullOrEmpty(recordPathFromProgEngine))
                {
                    var tmp = ini.ReadString(INI_FOLDER, "Folder", "");
                    m_Folder = tmp == "" ? recordPathFromProgEngine : tmp;
                }
                else
                {
                    m_Folder = ini.ReadString(INI_FOLDER, "Folder", m_Folder);
                }
            }

            m_SecondFolder = ini.ReadString(INI_FOLDER, "Folder2", m_SecondFolder);
            m_AndroidMediaStoreRecordFolder = ini.ReadString(INI_FOLDER, "MediaStoreFolder", m_AndroidMediaStoreRecordFolder);
            m_AndroidMediaStoreMode = ini.ReadBool(INI_FOLDER, "MediaStoreMode", m_AndroidMediaStoreMode);
            m_AndroidUseExternalDialog = ini.ReadBool(INI_FOLDER, "UseExternalDialog", m_AndroidUseExternalDialog);

            m_ScreenShortsFolder = ini.ReadString(INI_FOLDER, "SSFolder", m_ScreenShortsFolder);

            // The cast to long happens before the shift, so large megabyte counts do not overflow
            // int: 4096 read from the ini becomes 4096 << 20 = 4294967296 bytes.
            m_SplitBySize = (long)ini.ReadInt(INI_FOLDER, "SplitBySize", (int)(m_SplitBySize >> 20)) << 20;
            // Times are stored as whole seconds, and the default is passed in seconds, so a
            // missing key leaves the value unchanged.
            m_SplitByTime = TimeSpan.FromSeconds(ini.ReadInt(INI_FOLDER, "SplitByTime", (int)m_SplitByTime.TotalSeconds));
            m_MinFileRec = TimeSpan.FromSeconds(ini.ReadInt(INI_FOLDER, "MinRecTime", (int)m_MinFileRec.TotalSeconds));
            m_bAllAudioStreams = ini.ReadBool(INI_FOLDER, "AllAudioStreams", m_bAllAudioStreams);
            m_bSubtitles = ini.ReadBool(INI_FOLDER, "Subtitles", m_bSubtitles);
            // The integer is cast to the enum with no range check, so an unknown number stays as
            // that raw value.
            m_TvChannels = (BaseEngine.ERecordFormat)ini.ReadInt(INI_FOLDER, "TvFormat", (int)m_TvChannels);
            m_RadioChannels = (BaseEngine.ERecordFormat)ini.ReadInt(INI_FOLDER, "RadioFormat", (int)m_RadioChannels);
            m_TvTranscoderParams.m_AudioBitrate = ini.ReadInt(INI_TR_FOLDER, "AudioBitrate", m_TvTranscoderParams.m_AudioBitrate);
            m_TvTranscoderParams.m_AudioEncoder = ini.ReadString(INI_TR_FOLDER, "AudioEncoder", m_TvTranscoderParams.m_AudioEncoder);
            m_TvTranscoderParams.m_VideoQuality = ini.ReadInt(INI_TR_FOLDER, "VideoQuality", m_TvTranscoderParams.m_VideoQuality);
            m_TvTranscoderParams.m_bResize = ini.ReadBool(INI_TR_FOLDER, "DoResize", m_TvTranscoderParams.m_bResize);
            m_TvTranscoderParams.m_NewWidth = ini.ReadInt(INI_TR_FOLDER, "NewWidth", m_TvTranscoderParams.m_NewWidth);
            m_TvTranscoderParams.m_NewHeight = ini.ReadInt(INI_TR_FOLDER, "NewHeight", m_TvTranscoderParams.m_NewHeight);
            m_TvTranscoderParams.m_VideoBitrate = ini.ReadInt(INI_TR_FOLDER, "VideoBitrate", m_TvTranscoderParams.m_VideoBitrate);
            m_TvTranscoderParams.m_VideoEncoder = ini.ReadString(INI_TR_FOLDER, "VideoEncoder", m_TvTranscoderParams.m_VideoEncoder);
        }

        public void Save()
        {
            NetIniFile ini = CpcEnginesOptions.OsIni;

            // Matches Load: on iOS the Folder key in the ini is left as it is.
            if (!GlobalCPC.IsAnyIOSPlatform)
            {
                ini.WriteString(INI_FOLDER, "Folder", m_Folder);
            }
            ini.WriteString(INI_FOLDER, "Folder2", m_SecondFolder);
            ini.WriteString(INI_FOLDER, "SSFolder", m_ScreenShortsFolder);
            ini.WriteString(INI_FOLDER, "MediaStoreFolder", m_AndroidMediaStoreRecordFolder);
            ini.WriteBool(INI_FOLDER, "MediaStoreMode", m_AndroidMediaStoreMode);
            ini.WriteBool(INI_FOLDER, "UseExternalDialog", m_AndroidUseExternalDialog);

            // Writes megabytes. For example, 2147483648 bytes is saved as 2048, and Load shifts it
            // back to bytes.
            ini.WriteInt(INI_FOLDER, "SplitBySize", (int)(m_SplitBySize >> 20));
            ini.WriteInt(INI_FOLDER, "SplitByTime", (int)m_SplitByTime.TotalSeconds);
            ini.WriteInt(INI_FOLDER, "MinRecTime", (int)m_MinFileRec.TotalSeconds);
            ini.WriteBool(INI_FOLDER, "AllAudioStreams", m_bAllAudioStreams);
            ini.WriteBool(INI_FOLDER, "Subtitles", m_bSubtitles);
            ini.WriteInt(INI_FOLDER, "TvFormat", (int)m_TvChannels);
            ini.WriteInt(INI_FOLDER, "RadioFormat", (int)m_RadioChannels);
            ini.WriteInt(INI_TR_FOLDER, "AudioBitrate", m_TvTranscoderParams.m_AudioBitrate);
            ini.WriteString(INI_TR_FOLDER, "AudioEncoder", m_TvTranscoderParams.m_AudioEncoder);
            ini.WriteInt(INI_TR_FOLDER, "VideoQuality", m_TvTranscoderParams.m_VideoQuality);
            ini.WriteBool(INI_TR_FOLDER, "DoResize", m_TvTranscoderParams.m_bResize);
            ini.WriteInt(INI_TR_FOLDER, "NewWidth", m_TvTranscoderParams.m_NewWidth);
            ini.WriteInt(INI_TR_FOLDER, "NewHeight", m_TvTranscoderParams.m_NewHeight);
            ini.WriteInt(INI_TR_FOLDER, "VideoBitrate", m_TvTranscoderParams.m_VideoBitrate);
            ini.WriteString(INI_TR_FOLDER, "VideoEncoder", m_TvTranscoderParams.m_VideoEncoder);
        }

        /// <summary>
        /// Overlays values from the legacy AVManager_Record section of the given ini, keeping the
        /// current value for each missing key. It does not call SetDefault. The legacy split size
        /// goes through the same megabyte shift.
        /// </summary>
        public void GetOldEngine(NetIniFile ini)
        {
            const string oldFolder = "AVManager_Record";

            m_Folder = ini.ReadString(oldFolder, "RecordDir", m_Folder);

            m_SecondFolder = ini.ReadString(oldFolder, "RecordDir1", m_SecondFolder);
            m_SplitBySize = (long)ini.ReadInt(oldFolder, "RecordSplit", (int)(m_SplitBySize >> 20)) << 20;
            m_SplitByTime = TimeSpan.FromSeconds(ini.ReadInt(oldFolder, "RecordSplitByTime", (int)m_SplitByTime.TotalSeconds));
            m_MinFileRec = TimeSpan.FromSeconds(ini.ReadInt(oldFolder, "MinFileRec", (int)m_MinFileRec.TotalSeconds));
            m_bAllAudioStreams = ini.ReadBool(oldFolder, "AllAudioStreams", m_bAllAudioStreams);
            m_bSubtitles = ini.ReadBool(oldFolder, "Subtitles", m_bSubtitles);
            m_TvChannels = (BaseEngine.ERecordFormat)ini.ReadInt(oldFolder, "TvChannelsRecType", (int)m_TvChannels);
            m_RadioChannels = (BaseEngine.ERecordFormat)ini.ReadInt(oldFolder, "RadioRecType", (int)m_RadioChannels);
        }

        /// <summary>
        /// Each value follows a three-letter prefix with no separator, and entries are joined by a
        /// double bar. For example, folder D:\Rec, no second folder, split 2048 MB, no time split
        /// and a 5 second minimum give fl1D:\Rec\||fl2||sbs2048||sbt0||mir5 when
        /// API.DirectorySeparatorChar is a backslash.
        /// </summary>
        public string GetEngineString()
        {
            var s = new StringBuilder();

            // The media store folder replaces the record folder only when it is non-empty and
            // media store mode is on. m_Folder itself is left unchanged.
            string m_Folder_ToParam = (!string.IsNullOrEmpty(m_AndroidMediaStoreRecordFolder) && m_AndroidMediaStoreMode)
                ? m_AndroidMediaStoreRecordFolder
                : m_Folder;

            // A trailing separator is added only when it is missing, so D:\Rec and D:\Rec\ give
            // the same result. An empty folder stays empty.
            if (!string.IsNullOrEmpty(m_Folder_ToParam) && m_Folder_ToParam[m_Folder_ToParam.Length - 1] != API.DirectorySeparatorChar)
                m_Folder_ToParam = m_Folder_ToParam + API.DirectorySeparatorChar;
            var m_SecondFolder_ToParam = m_SecondFolder;
            if (!string.IsNullOrEmpty(m_SecondFolder_ToParam) && m_SecondFolder_ToParam[m_SecondFolder_ToParam.Length - 1] != API.DirectorySeparatorChar)
                m_SecondFolder_ToParam = m_SecondFolder_ToParam + API.DirectorySeparatorChar;

            s.AppendFormat("fl1{0}||fl2{1}||sbs{2}||sbt{3}||mir{4}", m_Folder_ToParam, m_SecondFolder_ToParam, (int)(m_SplitBySize >> 20), (int)m_SplitByTime.TotalSeconds, (int)m_MinFileRec.TotalSeconds);
            // Booleans are sent as 1 or 0, and enums as their integer values.
            s.AppendFormat("||ass{0}||sub{1}||tvf{2}||rdf{3}", m_bAllAudioStreams ? 1 : 0, m_bSubtitles ? 1 : 0, (int)m_TvChannels, (int)m_RadioChannels);
            s.AppendFormat("||tab{0}||tae{1}||tvq{2}||tdr{3}||tnw{4}||tnh{5}", m_TvTranscoderParams.m_AudioBitrate, m_TvTranscoderParams.m_AudioEncoder, m_TvTranscoderParams.m_VideoQuality, m_TvTranscoderParams.m_bResize ? 1 : 0, m_TvTranscoderParams.m_NewWidth, m_TvTranscoderParams.m_NewHeight);
            s.AppendFormat("||tvb{0}||tve{1}", m_TvTranscoderParams.m_VideoBitrate, m_TvTranscoderParams.m_VideoEncoder);

            return s.ToString();
        }
    }
}
