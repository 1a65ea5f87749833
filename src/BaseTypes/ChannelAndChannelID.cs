/*
 * Models a channel and the ID that identifies it. Channel extends Channel0 with optional blocks
 * for network streaming, file metadata, sub streams and extra OTT fields, plus several values
 * bit-packed into single integers. The logo and EPG alias sources are stored as small fields
 * inside m_UserChangedFlags, so scanner or importer updates overwrite them only when the incoming
 * source ranks at least as high. ChannelID packs satellite frequency, polarization, LNB,
 * multistream ID and position into a 64-bit transponder ID, or derives that ID from an MD5 hash of
 * a URL or name. Its comparison methods then order IDs on different subsets of those fields.
 */
using NoPCL;
using System.Diagnostics;

namespace BaseTypes
{
    [DebuggerDisplay("{m_UserChangedFlags}")]
    public class Channel : Channel0
    {

        /// <summary>
        /// Marks a channel ID whose SID is not known. CompareIDes treats an ID with this SID on
        /// either side as matching any SID. SetItvID and the OttID constructor assign it.
        /// </summary>
        public const ushort EMPTY_SID_VALUE = 0xABCD;

        /// <summary>
        /// Optional block holding a sub-channel number and its extra links; a null
        /// Channel.SubStreams means the channel has none.
        /// </summary>
        public class SubStreamsBlock
        {
            public ushort m_SubChannelID = 0;
            public List<AdditionLink> m_AdditionLinks = [];
            /// <summary>
            /// Reuses the target's existing block if it has one and appends the source links to the
            /// target's own list, so the two channels never share one list object. A null source
            /// clears the target block.
            /// </summary>
            public static void Clone(Channel result, SubStreamsBlock? sr)
            {
                if (sr != null)
                {
                    if (result.SubStreams == null)
                        result.SubStreams = new SubStreamsBlock();
                    result.SubStreams.m_SubChannelID = sr.m_SubChannelID;
                    foreach (var ad in sr.m_AdditionLinks)
                        result.SubStreams.m_AdditionLinks.Add(ad);
                }
                else
                    result.SubStreams = null;
            }
        }

        public class NetworkChannelBlock
        {
            public string m_IptvUserAgent = string.Empty;
            public string m_IptvReferer = string.Empty;
            public string m_CatchupSource = string.Empty;
            public ECatchupType m_CatchupType = ECatchupType.None;
            public ushort m_ItvCodePage = 0;
            public ushort m_rawArchiveRecordTime = 0;
            /// <summary>
            /// Stored as whole minutes in a ushort. The setter drops the fraction and clamps at
            /// 65535: 90.7 minutes is stored as 90, and 50 days (72000 minutes) as 65535.
            /// </summary>
            public TimeSpan ArchiveRecordTime { get => TimeSpan.FromMinutes(m_rawArchiveRecordTime); set { double m = value.TotalMinutes; m_rawArchiveRecordTime = (m >= UInt16.MaxValue) ? UInt16.MaxValue : (ushort)m; } }

            /// <summary>
            /// Copies every field from the scanned block, but keeps the current user agent when
            /// manualUserAgent is true, so a user-set agent survives a rescan.
            /// </summary>
            public void UpdateParametersFromScannedChannel(NetworkChannelBlock netblock, bool manualUserAgent)
            {
                m_rawArchiveRecordTime = netblock.m_rawArchiveRecordTime;
                m_CatchupSource = netblock.m_CatchupSource;
                m_CatchupType = netblock.m_CatchupType;
                if (!manualUserAgent)
                    m_IptvUserAgent = netblock.m_IptvUserAgent;
                m_IptvReferer = netblock.m_IptvReferer;
                m_ItvCodePage = netblock.m_ItvCodePage;

            }

            /// <summary>
            /// Copies all six fields into the target's Network block, creating it if missing; a
            /// null source removes the target block.
            /// </summary>
            public static void Clone(Channel result, NetworkChannelBlock? sr)
            {
                if (sr != null)
                {
                    if (result.Network == null)
                        result.Network = new NetworkChannelBlock();
                    result.Network.m_CatchupSource = sr.m_CatchupSource;
                    result.Network.m_CatchupType = sr.m_CatchupType;
                    result.Network.m_IptvUserAgent = sr.m_IptvUserAgent;
                    result.Network.m_IptvReferer = sr.m_IptvReferer;
                    result.Network.m_rawArchiveRecordTime = sr.m_rawArchiveRecordTime;
                    result.Network.m_ItvCodePage = sr.m_ItvCodePage;
                }
                else
                    result.Network = null;
            }
        }

        public class Chapter
        {
            public string? m_Title;
            public int m_PositionInMS;
            public string? m_Performers;
        }


        public class ChaptersList
        {
            public enum ESource { Cue = 0, m4b };
            public ESource m_Source = ESource.Cue;
            public List<Chapter> m_Chapters = [];
        }

        /// <summary>
        /// Places a channel inside one chapter. SetFromChannel appends m_ChapterIndex to the file
        /// URL, so each chapter of one local file gets its own transponder ID.
        /// </summary>
        public class ChapterInfo
        {
            public ChaptersList.ESource m_Source;
            public int m_PositionInMS;
            public int m_DurationInMS;
            public ushort m_ChapterIndex;
        }

        public class FileMetaDataBlock
        {
            public string? m_Album;
            public string? m_Genres;
            public string? m_Performers;
            public byte m_VolumePeek100;
            public ChaptersList? m_ChaptersInfoNotUsed2;
            public ChapterInfo? m_ChapterInfo;
            /// <summary>
            /// Copies the fields one by one. The ChaptersList and ChapterInfo objects are assigned
            /// by reference, so the clone and the source share them.
            /// </summary>
            public static void Clone(Channel result, FileMetaDataBlock? sr)
            {
                if (sr != null)
                {
                    if (result.FileMetaData == null)
                        result.FileMetaData = new FileMetaDataBlock();
                    result.FileMetaData.m_Album = sr.m_Album;
                    result.FileMetaData.m_Genres = sr.m_Genres;
                    result.FileMetaData.m_Performers = sr.m_Performers;
                    result.FileMetaData.m_VolumePeek100 = sr.m_VolumePeek100;
                    result.FileMetaData.m_ChaptersInfoNotUsed2 = sr.m_ChaptersInfoNotUsed2;
                    result.FileMetaData.m_ChapterInfo = sr.m_ChapterInfo;

                }
                else
                    result.FileMetaData = null;
            }
        }

        /// <summary>
        /// Each string holds a list joined with DIV_CHAR.
        /// </summary>
        public class OttExtFieldsBlock
        {
            public const char DIV_CHAR = '❚';

            public string LanguageIDs = "";
            public string ExtGenres = "";

            /// <summary>
            /// Splitting an empty string returns an array with one empty element, not an empty
            /// array.
            /// </summary>
            public string[] LanguageIDArray { get => LanguageIDs.Split(DIV_CHAR); }
            public string[] ExtGenresArray { get => ExtGenres.Split(DIV_CHAR); }

            /// <summary>
            /// Copies both joined strings into a new or existing target block; a null source clears
            /// it.
            /// </summary>
            public static void Clone(Channel result, OttExtFieldsBlock? sr)
            {
                if (sr != null)
                {
                    if (result.OttExtFields == null)
                        result.OttExtFields = new OttExtFieldsBlock();
                    result.OttExtFields.LanguageIDs = sr.LanguageIDs;
                    result.OttExtFields.ExtGenres = sr.ExtGenres;
                }
                else
                    result.OttExtFields = null;
            }
        }


        /// <summary>
        /// A null block means the channel has no data of that kind. The Clone helpers and
        /// UpdateParametersFromScannedOrImporterChannel create or clear these blocks to match the
        /// source.
        /// </summary>
        public NetworkChannelBlock? Network;
        public FileMetaDataBlock? FileMetaData;
        public SubStreamsBlock? SubStreams;
        public OttExtFieldsBlock? OttExtFields;


        public string m_Url = null!;
        public ushort m_ChCounter = 0;
        public ushort m_SkipCounter = 0;
        public uint m_ImportTime = 0;
        public ushort m_IndexInSourceList = 0; // применяется в сканере импортированных ТВ каналов
        public EpgAlias? m_EpgAlias;  // применяется в сканере каналов, может быть NULL
        public sbyte m_EpgShiftRaw = 0; // кол-во секунд сдвига, указанных в конфиге, хранится в единицах * 30
        /// <summary>
        /// Each raw unit is 30 minutes. The setter divides by 30 and truncates: 90 minutes stores
        /// 3, and 45 minutes stores 1. The sbyte range limits the shift to -128..127 units.
        /// </summary>
        public TimeSpan m_EpgShift { get => TimeSpan.FromMinutes(m_EpgShiftRaw * 30); set => m_EpgShiftRaw = (sbyte)(value.TotalMinutes / 30); }
        /// <summary>
        /// The same shift in seconds: a raw value of 3 gives 3 * 1800 = 5400.
        /// </summary>
        public int m_EpgShiftSec { get => m_EpgShiftRaw * (30 * 60); }
        /// <summary>
        /// Equals the clamp used by NetworkChannelBlock.ArchiveRecordTime: 65535 minutes.
        /// </summary>
        public static TimeSpan MAX_ARCHIVE_SIZE = TimeSpan.FromMinutes(UInt16.MaxValue);

        /// <summary>
        /// Nine favorite-list bits kept in bits 23..31 of m_FlagsRaw. Shifting a uint left by 23
        /// discards everything above its low 9 bits, so wider values cannot spill. Marking any
        /// favorite resets m_SkipCounter.
        /// </summary>
        public uint Favorites { get => (uint)((m_FlagsRaw >> 23) & 0x1FF); set { m_FlagsRaw = (m_FlagsRaw & ~(0x1ffu << 23)) | value << 23; if (value != 0) m_SkipCounter = 0; } }
        /// <summary>
        /// Reads bits 1..8 of the favorites mask. The setter keeps bit 0 and writes the byte above
        /// it: a value of 0x05 sets favorites bits 1 and 3.
        /// </summary>
        public byte OldFavorites1_9 { get => (byte)((Favorites >> 1) & 0xFF); set => Favorites = (Favorites & 1) | (((uint)value) << 1); }
        /// <summary>
        /// Bit 0 of the favorites mask; the setter uses only the lowest bit of the value.
        /// </summary>
        public byte OldFavorites0 { get => (byte)((Favorites >> 0) & 1); set => Favorites = (Favorites & ~1u) | (uint)(value & 1); }

        /// <summary>
        /// bit_index selects favorites bit 23 + bit_index, so only 0..8 land inside the favorites
        /// field. For example, index 2 writes bit 25. Setting a bit also resets m_SkipCounter, as
        /// the Favorites setter does.
        /// </summary>
        public void SetFavorites(int bit_index, bool v)
        {
            var negativeMask = (uint)~((1u << (23 + bit_index)));
            m_FlagsRaw = (m_FlagsRaw & negativeMask) | ((v ? 1u : 0u) << (23 + bit_index));
            if (v)
                m_SkipCounter = 0;
        }

        /// <summary>
        /// Packs the video geometry: zoom in bits 0..15, ratio in bits 16..31, letterbox in byte 6
        /// and 3D format in byte 7. Each accessor masks out only its own bits.
        /// </summary>
        internal UInt64 m_VideoGeoRaw = 0;
        public ushort m_Zoom { get => (ushort)(m_VideoGeoRaw & 0xFFFF); set => m_VideoGeoRaw = (m_VideoGeoRaw & 0xFFFFFFFFFFFF0000) | value; }
        public ushort m_RatioRaw { get => (ushort)((m_VideoGeoRaw >> 16) & 0xFFFF); set => m_VideoGeoRaw = (m_VideoGeoRaw & 0xFFFFFFFF0000FFFF) | (((UInt64)value) << 16); }
        public ELetterBox m_LetterBox { get => (ELetterBox)((m_VideoGeoRaw >> (8 * 6)) & 0xFF); set => m_VideoGeoRaw = (m_VideoGeoRaw & 0xFF00FFFFFFFFFFFF) | (((UInt64)value) << (8 * 6)); }

        /// <summary>
        /// Another view of the same bits 16..31 as m_RatioRaw, wrapped in a Ratio.
        /// </summary>
        public Ratio m_Ratio { get => new Ratio((ushort)((m_VideoGeoRaw >> 16) & 0xFFFF)); set => m_VideoGeoRaw = (m_VideoGeoRaw & 0xFFFFFFFF0000FFFF) | (((UInt64)value.Value) << 16); }

        public E3DFormat m_3DFormat { get => (E3DFormat)(m_VideoGeoRaw >> (8 * 7) & 0xFF); set => m_VideoGeoRaw = (m_VideoGeoRaw & 0x00FFFFFFFFFFFFFF) | (((UInt64)value) << (8 * 7)); }

        /// <summary>
        /// Holds the logo URL; SetLogoUrl stores null rather than an empty string. m_LogoUrl
        /// returns this value as is, so it can be null despite its non-nullable type.
        /// </summary>
        public string? m__LogoUrl;
        public string m_LogoUrl { get => m__LogoUrl!; }
        /// <summary>
        /// SetLogoUrl clears this whenever it accepts a new logo URL.
        /// </summary>
        public string? m_LogoFileNameCache;
        public ChannelDescription? m_TextDescription;

        /// <summary>
        /// These three getters return an empty string when no description object exists. Their
        /// setters create the object only for a non-empty value, so assigning an empty string to a
        /// channel without a description does nothing.
        /// </summary>
        public string m_Description { get => m_TextDescription != null ? m_TextDescription.m_Description! : ""; set { if (m_TextDescription == null) { if (!string.IsNullOrEmpty(value)) m_TextDescription = new(); else return; } m_TextDescription.m_Description = value; } }
        public string m_WebSite { get => m_TextDescription != null ? m_TextDescription.m_WebSite! : ""; set { if (m_TextDescription == null) { if (!string.IsNullOrEmpty(value)) m_TextDescription = new(); else return; } m_TextDescription.m_WebSite = value; } }
        public string m_FormatPack { get => m_TextDescription != null ? m_TextDescription.m_FormatPack! : ""; set { if (m_TextDescription == null) { if (!string.IsNullOrEmpty(value)) m_TextDescription = new(); else return; } m_TextDescription.m_FormatPack = value; } }

        /// <summary>
        /// Reads and writes m_FolderName.
        /// </summary>
        public string m_ItvGenre { get => m_FolderName!; set => m_FolderName = value; }

        /// <summary>
        /// IsReadableUrl treats a URL equal to this marker as not readable.
        /// </summary>
        public static string CHANNEL_DELAYED_URL { get { return "CHANNEL_DELAYED_URL"; } }
        public static string CHANNEL_NO_ACCESS_URL { get { return "CHANNEL_DELAYED_URL"; } }

        public int m_TempPositionInTreeOrScannerTag = 0;
        public uint m_PositionInDataFile = 0;

        public Channel(ChannelID id)
        {
            m_ID = id;
        }

        public Channel() { }

        /// <summary>
        /// Returns true at the first difference found. It checks the ID through CompareIDes (an
        /// EMPTY_SID_VALUE SID matches any SID), then the caption and original number unless the
        /// user changed them, then the folder. After that it checks whether both channels have Mpeg
        /// and DVB blocks, and finally asks each block. The presence checks run first, so
        /// newCh.Mpeg! and newCh.DVB! are non-null when the block methods are called.
        /// </summary>
        public bool IsNeedUpdateAfterPmtUpdate(Channel0 newCh)
        { // определить, нуждается ли канал в уточнении параметров с помощью данных из PMT 
            if (m_ID.CompareIDes(newCh.m_ID) != 0)
                return true;
            if (((m_UserChangedFlags & EUserChangedFlags.Caption) == 0) && (m_Caption != newCh.m_Caption))
                return true;
            if (newCh.IsOriginalNumberPossible && ((m_UserChangedFlags & EUserChangedFlags.Number) == 0) && this.StrictOriginalChannelNumber != newCh.m_OriginalChannelNumberOrFilePositionInSeconds)
                return true;

            if (m_FolderName != newCh.m_FolderName)
                return true;

            if ((Mpeg != null) != (newCh.Mpeg != null))
                return true;
            if ((DVB != null) != (newCh.DVB != null))
                return true;
            if ((Mpeg != null) && Mpeg.IsNeedUpdateAfterPmtUpdate(newCh.Mpeg!))
                return true;
            if ((DVB != null) && DVB.IsNeedUpdateAfterPmtUpdate(newCh.DVB!))
                return true;
            return false;
        }


        public void UpdateParametersFromScannedOrImporterChannel(Channel channel, bool isImport, ELogoSourceOfProvider logoSourceOfProvider)
        { // параметры из отсканированного (полностью, или не полностью) канала соТВ
            // The base class updates its fields first; the code below then handles the parts that
            // Channel adds.
            base.UpdateParametersFromScannedOrImporterChannel(channel, isImport, logoSourceOfProvider);
            m_IndexInSourceList = channel.m_IndexInSourceList;
            m_Url = channel.m_Url;

            if (channel.Network != null)
            {
                if (Network == null)
                    Network = new NetworkChannelBlock();
                // The UserAgent flag makes the block keep a user-set agent instead of taking the
                // scanned one.
                Network.UpdateParametersFromScannedChannel(channel.Network, (m_UserChangedFlags & EUserChangedFlags.UserAgent) == EUserChangedFlags.UserAgent);
            }
            else
                Network = null;

            if (channel.SubStreams != null)
            {
                if (SubStreams == null)
                    SubStreams = new SubStreamsBlock();
                // Takes the scanned channel's list object itself, so both channels share it
                // afterwards. m_SubChannelID is not touched here.
                SubStreams.m_AdditionLinks = channel.SubStreams.m_AdditionLinks;
            }
            else
                SubStreams = null;

            // Builds a new ChannelDescription from the scanned one instead of keeping a reference
            // to its instance.
            if (channel.m_TextDescription != null)
                m_TextDescription = new ChannelDescription(channel.m_TextDescription);
            else
                m_TextDescription = null;

            // Unlike CloneMe, this shares the scanned channel's block object instead of copying
            // its strings.
            OttExtFields = channel.OttExtFields;

            // SetEpgAlias ignores the alias when the stored source outranks the scanned one.
            SetEpgAlias(channel.EpgAliasSourceType, channel.m_EpgAlias);

            // IGNORE leaves the logo untouched. Otherwise append mode is on, so an empty scanned
            // URL from the same source cannot erase the stored logo.
            if (logoSourceOfProvider != ELogoSourceOfProvider.IGNORE)
                SetLogoUrl(channel.LogoSourceTypeByUser, channel.m_LogoUrl, true, logoSourceOfProvider);

            // A shift the user set by hand survives the update; the 3D format below follows the
            // same rule.
            if (!IsUserChangedFlag(EUserChangedFlags.EpgShift))
                m_EpgShiftRaw = channel.m_EpgShiftRaw;

            if ((m_UserChangedFlags & EUserChangedFlags.Video3D) == 0)
                m_3DFormat = channel.m_3DFormat;
        }

        /// <summary>
        /// Starts from ToNormalChannel, copies the Channel-level fields, and then lets each block's
        /// Clone helper create, fill or clear the matching block on the result.
        /// </summary>
        public Channel CloneMe()
        {
            Channel result = ToNormalChannel();
            result.m_Url = m_Url;
            result.m_ChCounter = m_ChCounter;
            result.m_SkipCounter = m_SkipCounter;
            result.m_EpgShiftRaw = m_EpgShiftRaw;
            result.m_EpgAlias = m_EpgAlias;
            result.m_IndexInSourceList = this.m_IndexInSourceList;

            result.m_VideoGeoRaw = m_VideoGeoRaw;
            result.m__LogoUrl = m__LogoUrl;
            result.m_LogoFileNameCache = m_LogoFileNameCache;

            NetworkChannelBlock.Clone(result, Network);
            FileMetaDataBlock.Clone(result, FileMetaData);
            SubStreamsBlock.Clone(result, SubStreams);
            OttExtFieldsBlock.Clone(result, this.OttExtFields);

            // The description object is assigned by reference, so the clone and the original share
            // it; m_EpgAlias above is shared the same way.
            result.m_TextDescription = m_TextDescription;
            return result;
        }

        public static bool IsPidPresent(int pid)
        {
            // Values 0..3 and below count as no PID.
            return pid > 3;
        }
        /// <summary>
        /// Requires both an equal transponder ID and an equal whole device ID; the SID is ignored.
        /// </summary>
        public bool IsSameTransponder(Channel0 ch)
        {
            return ch.m_ID.m_TransponderID == m_ID.m_TransponderID &&
                ch.m_ID.m_DevID.All == m_ID.m_DevID.All;
        }


        public static string GetEmptyName()
        {
            return "no name";
        }
        /// <summary>
        /// Null or empty counts as empty. Names shorter than 7 characters never match, while
        /// GetEmptyName's "no name" is exactly 7 and does. For example, "no name 12" returns true
        /// and "noname" returns false.
        /// </summary>
        public static bool IsEmptyName(string s)
        {
            if (string.IsNullOrEmpty(s))
                return true;
            if (s.Length < 7)
                return false;
            return s.Substring(0, 7) == "noname " || s.Substring(0, 7) == "no name";
        }

        public EChangesSourceType EpgAliasSourceType
        {
            // Bits 7 and up under EpgAliasSourceMask hold the EPG alias source. A higher
            // EChangesSourceType has priority.
            get { return (EChangesSourceType)(((int)m_UserChangedFlags & (int)(EUserChangedFlags.EpgAliasSourceMask)) >> 7); }
            set
            {
                var f = (EUserChangedFlags)((int)value << 7);
                m_UserChangedFlags = m_UserChangedFlags & ~EUserChangedFlags.EpgAliasSourceMask | f;
            }
        }
        /// <summary>
        /// Accepts the alias when the stored source is lower than or equal to type, so a source of
        /// the same rank can overwrite it. It then records type as the new source, which makes
        /// later calls from lower sources return false.
        /// </summary>
        public bool SetEpgAlias(EChangesSourceType type, EpgAlias? al)
        {
            if (EpgAliasSourceType <= type)
            {
                m_EpgAlias = al;
                var f = (EUserChangedFlags)((int)type << 7);
                m_UserChangedFlags = m_UserChangedFlags & ~EUserChangedFlags.EpgAliasSourceMask | f;
                return true;
            }
            return false;
        }

        public bool IsUserChangedFlag(EUserChangedFlags flag)
        {
            return (m_UserChangedFlags & flag) != 0;
        }

        /// <summary>
        /// Clears every bit of flag and then sets them all or none, so this also works for
        /// multi-bit masks.
        /// </summary>
        public void SetUserChangedFlag(EUserChangedFlags flag, bool v)
        {
            m_UserChangedFlags = (m_UserChangedFlags & ~flag) | (v ? flag : 0);
        }


        /// <summary>
        /// The device ID and tuner type are always set. LNB and position live in transponder ID
        /// bits, so they are written only for DVB-S.
        /// </summary>
        public void SetShortProviderID(ShortProviderID sp, ETunerType tuner_type)
        {
            m_ID.m_DevID = sp.m_DeviceID;
            m_TunerType = tuner_type;
            if (m_TunerType == ETunerType.DVB_S)
            {
                m_ID.LnbPort = sp.m_Lnb;
                m_ID.Position = sp.m_Position;
            }

        }

        /// <summary>
        /// Uses this channel's tuner type to decide whether LNB port and position must also match.
        /// </summary>
        public bool IsSameShortProviderID(Channel ch)
        {
            if (m_ID.m_DevID.Compare(ch.m_ID.m_DevID) != 0)
                return false;
            if (m_TunerType == ETunerType.DVB_S)
            {
                if (m_ID.LnbPort != ch.m_ID.LnbPort || m_ID.Position != ch.m_ID.Position)
                    return false;
            }
            return true;
        }

        public bool SetLogoUrl(EChangesSourceType type, string? url, bool appendMode, ELogoSourceOfProvider providerLogoMode)
        { // если канал добавляется в избранное из списка провайдера IPTV с отличающимся URL иконки (например, к старому иконка от provider кто-то добавил по белке, а provider вернул уже обновленную иконку), то старая иконка будет перезаписана и больше не сможет быть перезаписана, т.к. добавление из списка нового URL иконки будет игнорироваться. Отключить перезапись только при избранном нельзя, т.к. 1) в БД 3 вроде как навсегда уже сброошенной переменной для хранения этого режима и надо будет менять структуру БД; 2) пользователь или пишет НЕ добавлять в избранное причины, или ставит запрет избранного редактирования (что как бы подразумевает запрет вообще любого редактирования). Поэтому придумал альтернативный способ - отключать перезапись при появлении в БД иконки НЕ от provider (т.е. LogoSourceTypeByUser EChangesSourceType.ChannelList или Automatic). Изменения не затрагивают работу кнопки "сброс канала" в клиенте, т.к. там по-любому LogoUrl стирается в NULL
            EChangesSourceType logoSourceTypeByUser = LogoSourceTypeByUser;
            // With no logo stored, a recorded ChannelList or Automatic source counts as None, so
            // any source can fill the empty logo.
            if (string.IsNullOrEmpty(m__LogoUrl))
            {
                if (logoSourceTypeByUser == EChangesSourceType.ChannelList || logoSourceTypeByUser == EChangesSourceType.Automatic)
                    logoSourceTypeByUser = EChangesSourceType.None;
            }

            // Accepts the URL in three cases: the stored source ranks strictly lower than type;
            // the stored source is ChannelList, type is Automatic and the provider mode is Guide;
            // or the sources are equal and this is not an append of an empty URL.
            if ((logoSourceTypeByUser < type) ||
                (logoSourceTypeByUser == EChangesSourceType.ChannelList && type == EChangesSourceType.Automatic && providerLogoMode == ELogoSourceOfProvider.Guide) ||
                (logoSourceTypeByUser == type && (!appendMode || !string.IsNullOrEmpty(url))))
            {
                // An empty URL is stored as null. The cached file name is dropped because it
                // belonged to the previous URL.
                m__LogoUrl = string.IsNullOrEmpty(url) ? null : url;
                m_LogoFileNameCache = null;
                // The logo source occupies the flag bits from bit 5, under LogoSourceMask.
                var f = (EUserChangedFlags)((int)type << 5);
                m_UserChangedFlags = m_UserChangedFlags & ~EUserChangedFlags.LogoSourceMask | f;
                return true;
            }
            return false;
        }

        public EChangesSourceType LogoSourceTypeByUser
        {
            // The logo source is kept in bits 5 and up under LogoSourceMask.
            get { return (EChangesSourceType)(((int)m_UserChangedFlags & (int)(EUserChangedFlags.LogoSourceMask)) >> 5); }
            set
            {
                var f = (EUserChangedFlags)((int)value << 5);
                m_UserChangedFlags = m_UserChangedFlags & ~EUserChangedFlags.LogoSourceMask | f;
            }
        }

        /// <summary>
        /// An empty URL counts as readable. A leading '?', '*' or '#', or a URL equal to
        /// CHANNEL_DELAYED_URL, makes it unreadable.
        /// </summary>
        public static bool IsReadableUrl(string? url)
        {
            if (string.IsNullOrEmpty(url))
                return true;
            if (url[0] == '?')
                return false;
            if (url[0] == '*')
                return false;
            if (url[0] == '#')
                return false;
            if (url == CHANNEL_DELAYED_URL)
                return false;
            return true;
        }
        /// <summary>
        /// True for a leading '?' or '*', which IsReadableUrl also rejects.
        /// </summary>
        public static bool IsCrypterUrl(string? url)
        {
            if (string.IsNullOrEmpty(url))
                return false;
            if (url[0] == '?')
                return true;
            if (url[0] == '*')
                return true;
            return false;
        }

        /// <summary>
        /// Returns an empty string for null or unreadable URLs and the URL itself otherwise.
        /// </summary>
        public static string GetIfsReadableUrl(string? url)
        {
            if (url == null)
                return "";
            if (IsReadableUrl(url) == false)
                return "";
            return url;
        }

        /// <summary>
        /// Reads zero when the channel has no Network block. Setting zero on such a channel does
        /// not create the block; any other value does.
        /// </summary>
        public TimeSpan ArchiveRecordTime { get => Network != null ? Network.ArchiveRecordTime : TimeSpan.Zero; set { if ((value != TimeSpan.Zero) && (Network == null)) Network = new NetworkChannelBlock(); if (Network != null) Network.ArchiveRecordTime = value; } }
    };

    public struct ChannelID : IComparable<ChannelID>
    {
        public UInt16 m_SID;
        public DeviceID m_DevID;
        public UInt64 m_TransponderID;
        public const bool g_bOldStyleIptvIDGeneration = false;

        /// <summary>
        /// Folds the 16-byte MD5 digest into 8 bytes by XORing byte i with byte i+8. h[7]^h[15]
        /// ends up as the most significant byte and h[0]^h[8] as the least. The same string always
        /// yields the same ID, but the DVB-S accessors read meaningless bits from a hashed ID.
        /// </summary>
        internal void GenTransponderID(string url)
        {
            var h = API.Owner.Crypt_ComputeMD5(url);
            m_TransponderID = (UInt64)(h[7] ^ h[15]);
            m_TransponderID = (m_TransponderID << 8) | (UInt64)(h[6] ^ h[14]);
            m_TransponderID = (m_TransponderID << 8) | (UInt64)(h[5] ^ h[13]);
            m_TransponderID = (m_TransponderID << 8) | (UInt64)(h[4] ^ h[12]);
            m_TransponderID = (m_TransponderID << 8) | (UInt64)(h[3] ^ h[11]);
            m_TransponderID = (m_TransponderID << 8) | (UInt64)(h[2] ^ h[10]);
            m_TransponderID = (m_TransponderID << 8) | (UInt64)(h[1] ^ h[9]);
            m_TransponderID = (m_TransponderID << 8) | (UInt64)(h[0] ^ h[8]);
        }

        /// <summary>
        /// Orders by transponder ID, then device ID, then SID. An EMPTY_SID_VALUE on either side
        /// makes the SIDs compare equal, so hashed IDs without a known SID match any SID on the
        /// same transponder and device.
        /// </summary>
        public int CompareIDes(ChannelID id)
        {
            if (m_TransponderID > id.m_TransponderID)
                return 1;
            if (m_TransponderID < id.m_TransponderID)
                return -1;

            if (m_DevID.All != id.m_DevID.All)
                return (int)(m_DevID.All - id.m_DevID.All);

            if (m_SID == Channel.EMPTY_SID_VALUE || id.m_SID == Channel.EMPTY_SID_VALUE)
                return 0;
            return m_SID - id.m_SID;
        }
        /// <summary>
        /// Orders by SID, then device, then transponder. The transponder's low 31 bits (the
        /// frequency) are masked off, but bit 31 (polarization) and the bits above still count.
        /// </summary>
        public int CompareIDWithoutFreq(ChannelID other)
        {
            if (m_SID != other.m_SID)
                return m_SID - other.m_SID;
            if (m_DevID.All != other.m_DevID.All)
                return (int)(m_DevID.All - other.m_DevID.All);
            if ((m_TransponderID & 0xFFFFFFFF80000000) > (other.m_TransponderID & 0xFFFFFFFF80000000))
                return 1;
            if ((m_TransponderID & 0xFFFFFFFF80000000) < (other.m_TransponderID & 0xFFFFFFFF80000000))
                return -1;
            return 0;
        }
        /// <summary>
        /// Same order as CompareIDes, but without the EMPTY_SID_VALUE wildcard: the SIDs must be
        /// equal.
        /// </summary>
        public int CompareIDstrict(ChannelID other)
        {
            if (m_TransponderID > other.m_TransponderID)
                return 1;
            if (m_TransponderID < other.m_TransponderID)
                return -1;
            if (m_DevID.All != other.m_DevID.All)
                return (int)(m_DevID.All - other.m_DevID.All);
            if (m_SID != other.m_SID)
                return m_SID - other.m_SID;
            return 0;
        }
        /// <summary>
        /// Sorting therefore uses CompareIDes, including its SID wildcard.
        /// </summary>
        public int CompareTo(ChannelID other)
        {
            return CompareIDes(other);
        }

        /// <summary>
        /// Ignores the SID and the frequency bits and compares the remaining transponder bits, then
        /// the device ID.
        /// </summary>
        public int CompareIDWithoutFreqForAtscEPG(ChannelID other)
        {
            if ((m_TransponderID & 0xFFFFFFFF80000000) > (other.m_TransponderID & 0xFFFFFFFF80000000))
                return 1;
            if ((m_TransponderID & 0xFFFFFFFF80000000) < (other.m_TransponderID & 0xFFFFFFFF80000000))
                return -1;
            if (m_DevID.All != other.m_DevID.All)
                return (int)(m_DevID.All - other.m_DevID.All);
            return 0;
        }

        /// <summary>
        /// Produces 30 characters, with dots at positions 8 and 25. Device 0x12, transponder 0x1F
        /// and SID 0x2A give "00000012.000000000000001F.002A".
        /// </summary>
        public string GetAsString()
        {
            return string.Format("{0:X8}.{1:X16}.{2:X4}", m_DevID.All, m_TransponderID, m_SID);
        }

        /// <summary>
        /// Accepts the 30-character hex form written by GetAsString, or a braced form. Fields are
        /// written as parsing proceeds, so a false return can leave the ID partly changed.
        /// </summary>
        public bool PutFromString(string s)
        {
            if (s.Length < 30)
                return false;
            // The hex form holds the device at offset 0, the transponder at 9 and the SID at 26.
            if (s[8] == '.')
            {
                if (UInt32.TryParse(s.Substring(0, 8), System.Globalization.NumberStyles.HexNumber, null, out m_DevID.All) == false)
                    return false;
                if (UInt64.TryParse(s.Substring(9, 16), System.Globalization.NumberStyles.HexNumber, null, out m_TransponderID) == false)
                    return false;
                if (UInt16.TryParse(s.Substring(26, 4), System.Globalization.NumberStyles.HexNumber, null, out m_SID) == false)
                    return false;
                return true;
            }

            // The braced form holds three decimal numbers before " dev " (SID, then two values
            // XORed into the transponder ID) and three after it (tuner type, sub ID, and a number
            // for the DLL ID).
            if (s[0] == '{')
            {
                var bs = s.IndexOf('{');
                var be = s.IndexOf('}');
                var bd = s.IndexOf(" dev ");
                if (bs < 0 || bd < bs || be < bd)
                    return false;
                var srcID = s.Substring(bs + 1, bd - bs - 1).Split(',');
                if (srcID.Length != 3)
                    return false;
                if (UInt16.TryParse(srcID[0], out m_SID) == false)
                    return false;
                if (UInt64.TryParse(srcID[1], out m_TransponderID) == false)
                    return false;
                if (UInt64.TryParse(srcID[2], out UInt64 v))
                    m_TransponderID ^= v;
                else
                    return false;
                UInt32 TunerType = 0;
                UInt16 subID = 0;
                var srcDev = s.Substring(bd + 5, be - bd - 5).Split(',');
                if (UInt32.TryParse(srcDev[0], out TunerType) == false)
                    return false;
                if (UInt16.TryParse(srcDev[1], out subID) == false)
                    return false;
                // v is reused to hold the third device number.
                if (UInt64.TryParse(srcDev[2], out UInt64 v1))
                    v = v1;
                else
                    return false;
                // The DLL ID gets its high bit 0x8000 unless the tuner type is network or file;
                // the low 15 bits come from v. A network tuner with v = 0x12345 gives 0x2345.
                m_DevID.DllID = TunerTypes.IsNet((ETunerType)TunerType) || TunerTypes.IsFile((ETunerType)TunerType) ? (UInt16)(0) : (UInt16)(0x8000);
                m_DevID.DllID += (UInt16)(v & (0x7FFF));
                m_DevID.SubID = subID;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks only the length and the positions of the two dots that GetAsString writes, not
        /// the hex digits.
        /// </summary>
        public static bool IsChannelID(string line)
        {
            if (line == null || line.Length != 30)
                return false;
            return (line[8] == '.') && (line[25] == '.');
        }

        /// <summary>
        /// A SID of 0 means empty, whatever the transponder and device.
        /// </summary>
        public bool IsEmpty() { return m_SID == 0; }
        public void SetEmpty() { m_SID = 0; }

        /// <summary>
        /// For DVB-S only the low 31 frequency bits are checked, because the upper bits hold
        /// polarization, LNB and position.
        /// </summary>
        public bool IsTransportIdInited(ETunerType type)
        {
            if (type == ETunerType.DVB_S)
                return (m_TransponderID & 0x7FFFFFFF) != 0;
            else
                return m_TransponderID != 0;
        }

        /// <summary>
        /// SetFromChannel passes the folder name as the country. The SID becomes EMPTY_SID_VALUE,
        /// so comparisons through CompareIDes match any SID.
        /// </summary>
        public void SetItvID(string country, string name)
        {
            GenTransponderID(country + "_" + name);
            m_SID = Channel.EMPTY_SID_VALUE;
        }

        public void SetDvbOverIPID(string url, UInt16 sid)
        {
            GenTransponderID(url);
            m_SID = sid;
        }

        /// <summary>
        /// Prefixing the folder with "~" makes the same name in different folders hash to different
        /// IDs.
        /// </summary>
        public void SetIptvID(string name, string folder, UInt16 sid)
        {
            if (!string.IsNullOrEmpty(folder))
                name = folder + "~" + name;
            GenTransponderID(name);
            m_SID = sid;
        }

        /// <summary>
        /// Layout: frequency in bits 0..30, vertical polarization in bit 31, LNB in bits 32..39,
        /// MIS_ID in bits 40..47 and position in bits 48..63. The same layout is read back by the
        /// Frequency, IsVertPol, LnbPort and Position accessors.
        /// </summary>
        public void SetDvbChannelID(int freq, bool isvert, byte lnb, UInt16 position, UInt16 sid, byte MIS_ID)
        {
            m_TransponderID = (UInt64)freq;
            m_TransponderID += (UInt64)position << (16 * 3);
            m_TransponderID += (UInt64)MIS_ID << (8 * 5);
            m_TransponderID += (UInt64)lnb << (8 * 4);
            m_TransponderID += (UInt64)(isvert ? 1 : 0) << (8 * 3 + 7);
            m_SID = sid;
        }

        /// <summary>
        /// Rebuilds the ID by tuner type. The lnb and position arguments are used only in the final
        /// DVB branch. Only the UNKNOW branch sets m_DevID; every other branch keeps this struct's
        /// current device ID.
        /// </summary>
        public void SetFromChannel(Channel ch, int lnb, int position)
        {
            if (ch.m_TunerType == ETunerType.IPTV)
                this.SetIptvID(ch.m_Caption, ch.m_FolderName, ch.m_ID.m_SID);
            else if (ch.m_TunerType == ETunerType.OnlineTV)
                this.SetItvID(ch.m_FolderName, ch.m_Caption);
            else if (ch.m_TunerType == ETunerType.UNKNOW)
            {
                this.m_SID = ch.m_ID.m_SID;
                this.m_DevID = ch.m_ID.m_DevID;
                this.m_TransponderID = ch.m_ID.m_TransponderID;
            }
            else if (ch.m_TunerType == ETunerType.LocalFiles)
            {
                // Adding the chapter index gives each chapter of one file its own transponder ID.
                if (ch.FileMetaData != null && ch.FileMetaData.m_ChapterInfo != null)
                    GenTransponderID(ch.m_Url + ch.FileMetaData.m_ChapterInfo.m_ChapterIndex.ToString());
                else
                    GenTransponderID(ch.m_Url);
                this.m_SID = ch.m_ID.m_SID;
            }
            else if (ch.m_TunerType == ETunerType.DVB_OVER_IP)
            {
                GenTransponderID(ch.m_Url);
                this.m_SID = ch.m_ID.m_SID;
            }
            else
            {
                // Packs the transponder ID with the same layout as SetDvbChannelID, taking
                // frequency, polarization and multistream ID from the channel's DVB block.
                var ldvb = ch.DVB;
                this.m_TransponderID = (UInt64)ldvb.m_Frequency;
                this.m_TransponderID += (UInt64)position << (16 * 3);
                this.m_TransponderID += (UInt64)ldvb.m_S2Ext.MultiInputStreamID << (8 * 5);
                this.m_TransponderID += (UInt64)lnb << (8 * 4);
                this.m_TransponderID += (UInt64)(ldvb.m_IsVertPol ? 1 : 0) << (8 * 3 + 7);
                this.m_SID = ch.m_ID.m_SID;
            }
        }

        /// <summary>
        /// Bit 31 of the transponder ID.
        /// </summary>
        public bool IsVertPol
        {
            get { return ((m_TransponderID & 0x80000000) >> 31) != 0; }
            set { m_TransponderID = (m_TransponderID & 0xFFFFFFFF7FFFFFFF) | (value ? 0x80000000UL : 0); }
        }

        /// <summary>
        /// The low 31 bits of the transponder ID; the setter keeps bit 31 and everything above it.
        /// </summary>
        public Int32 Frequency
        {
            get { return (Int32)(m_TransponderID & 0x7FFFFFFF); }
            set { m_TransponderID = (m_TransponderID & 0xFFFFFFFF80000000) | (UInt64)value; }
        }
        /// <summary>
        /// Bits 48..63 of the transponder ID.
        /// </summary>
        public UInt16 Position
        {
            get { return (UInt16)((m_TransponderID & 0xFFFF000000000000) >> (8 * 6)); }
            set { m_TransponderID = (m_TransponderID & 0x0000FFFFFFFFFFFF) | ((UInt64)value << (8 * 6)); }
        }
        /// <summary>
        /// Bits 32..39 of the transponder ID.
        /// </summary>
        public Byte LnbPort
        {
            get { return (Byte)((m_TransponderID & 0x000000FF00000000) >> (8 * 4)); }
            set { m_TransponderID = (m_TransponderID & 0xffffff00ffffffff) | ((UInt64)value << (8 * 4)); }
        }

        /// <summary>
        /// Wraps the whole transponder ID, so OTT IDs and transponder IDs share the same 64 bits.
        /// </summary>
        public OttID OttID { get => new OttID(this.m_TransponderID); set => m_TransponderID = value.m_Value; }

        /// <summary>
        /// The SID is set to EMPTY_SID_VALUE, so an ID built from an OttID matches any SID in
        /// CompareIDes.
        /// </summary>
        public ChannelID(OttID id, DeviceID devid)
        {
            this.m_DevID = devid;
            this.m_TransponderID = id.m_Value;
            m_SID = Channel.EMPTY_SID_VALUE;
        }
    };
}
