/*
 * Holds one EPG event and its texts in compact fields, and writes and reads them in a
 * little-endian binary layout. EpgEvent keeps its start as whole seconds from the Year2020Ticks
 * epoch, its duration in seconds, and a 32-bit flag word whose low byte is a content code or
 * event-type marker. Its text slot is null, one EpgEventText or a List of them, guarded by a lock
 * on the event in most methods. EpgEventText packs caption, description and an optional additional
 * description into one string with two stored lengths. Save2 writes a 15-byte event header
 * followed by each text's Save record, and Load2 reads the same layout back through
 * EpgEventText.Load.
 */
using BaseTypes;
using System;
using System.Collections.Generic;
using System.IO;

namespace EPG.Data
{
    /// <summary>
    /// Flag word as the code uses it: bits 0-7 hold the content code or event-type marker and bits
    /// 8-12 hold ParentControl. 0x2000 marks crypted, 0x4000 marks that an additional description
    /// is present, and 0x8000 marks an archive programme. Only the low 16 bits are saved by Save2.
    /// </summary>
    public class EpgEvent : IDisposable
    {
		// ContentCodesMatrix поддерживающие сегменты уровней
		private static bool[] g_contentCodesMatrix = new bool[256];
		/// <summary>
		/// Set once InitContentCodesMatrix has filled both tables; GetContentAsString checks it to
		/// build them on first use.
		/// </summary>
		private static bool g_contentCodesMatrixInited = false;


        /// <summary>
        /// Clears both 256-entry tables, marks each code in tb2 as supported and stores the caption
        /// found at the same position in tb1. The arrays are paired by index, so an entry added to
        /// one must go at the same place in the other. Every code not listed maps to an empty
        /// string.
        /// </summary>
        private static void InitContentCodesMatrix()
        {
            var tb2 = new byte[] {
			// Movie/Drama:
			0x10,
			0x11,
			0x12,
			0x13,
			0x14,
			0x15,
			0x16,
			0x17,
			0x18,
			// News/Current affairs:
			0x20,
			0x21,
			0x22,
			0x23,
			0x24,
			// Show/Game show:
			0x30,
			0x31,
			0x32,
			0x33,
			// Sports:
			0x40,
			0x41,
			0x42,
			0x43,
			0x44,
			0x45,
			0x46,
			0x47,
			0x48,
			0x49,
			0x4A,
			0x4B,
			// Children's / youth programmes:
			0x50,
			0x51,
			0x52,
			0x53,
			0x54,
			0x55,
			// Music / ballet / dance:
			0x60,
			0x61,
			0x62,
			0x63,
			0x64,
			0x65,
			0x66,
			// Arts / culture (without music):
			0x70,
			0x71,
			0x72,
			0x73,
			0x74,
			0x75,
			0x76,
			0x77,
			0x78,
			0x79,
			0x7A,
			0x7B,
			// Social / political issues / economics:
			0x80,
			0x81,
			0x82,
			0x83,
			// Education / science / factual topics:
			0x90,
			0x91,
			0x92,
			0x93,
			0x94,
			0x95,
			0x96,
			0x97,
			// Leisure hobbies:
			0xA0,
			0xA1,
			0xA2,
			0xA3,
			0xA4,
			0xA5,
			0xA6,
			0xA7,
			// Original language / black & white / unpublished / live broadcast:
			0xB0,
			0xB1,
			0xB2,
			0xB3,
		};

            var tb1 = new string[]{
				// Фильм/Драма:
				"movie/drama",
			"detective/thriller",
			"adventure/western/war",
			"science fiction/fantasy/horror",
			"comedy",
			"soap/melodrama/folkloric",
			"romance",
			"serious/classical/religious/historical movie/drama",
			"adult movie/drama",
			// Новости / Актуальные и текущие темы:
			"news/current affairs",
			"news/weather report",
			"news magazine",
			"documentary",
			"discussion/interview/debate",
			// Программа/Игровое шоу:
			"show/game show",
			"game show/quiz/contest",
			"variety show",
			"talk show",
			// Cпорт:
			"sports",
			"special event (Olympic Games, World Cup, etc.)",
			"sports magazines",
			"football/soccer",
			"tennis/squash",
			"team sports",
			"athletics",
			"motor sport",
			"water sport",
			"winter sports",
			"equestrian",
			"martial sports",
			// Детские / юношеские программы:
			"children's/youth programmes",
			"pre-school children's programmes",
			"entertainment programmes for 6 to14",
			"entertainment programmes for 10 to 16",
			"informational/educational/school programmes",
			"cartoons/puppets",
			// Музыка/балет/танец:
			"music/ballet/dance",
			"rock/pop",
			"serious music/classical music",
			"folk/traditional music",
			"jazz",
			"musical/opera",
			"ballet",
			// Искусство / Культура (без музыки):
			"arts/culture",
			"performing arts",
			"fine arts",
			"religion",
			"popular culture/traditional arts",
			"literature",
			"film/cinema",
			"experimental film/video",
			"broadcasting/press",
			"new media",
			"arts/culture magazines",
			"fashion",
			// Общественные / политические вопросы / Экономика:
			"social/political issues/economics",
			"magazines/reports/documentary",
			"economics/social advisory",
			"remarkable people",
			// Образование / Наука / Фактические темы:
			"education/science/factual topics",
			"nature/animals/environment",
			"technology/natural sciences",
			"medicine/physiology/psychology",
			"foreign countries/expeditions",
			"social/spiritual sciences",
			"further education",
			"languages",
			// Досуг / Хобби:
			"leisure hobbies",
			"tourism/travel",
			"handicraft",
			"motoring",
			"fitness and health",
			"cooking",
			"advertisement/shopping",
			"gardening",
			// Исходный язык:
			"original language",
			// Чёрно-белый:
			"black and white",
			// Необработанный:
			"unpublished",
			// Прямая трансляция:
			"live broadcast",
		};

            for (int i = 0; i < 256; i++)
            {
                g_ContentStringMatrix[i] = string.Empty;
                g_contentCodesMatrix[i] = false;
            }

            for (int i = 0; i < tb1.Length; i++)
            {
                int sid = tb2[i];

                g_contentCodesMatrix[sid] = true;
                g_ContentStringMatrix[sid] = tb1[i];
            }

            g_contentCodesMatrixInited = true;
        }


        /// <summary>
        /// Scratch buffer that Load2 reads each event header into; being static, it is one array
        /// shared by all instances.
        /// </summary>
        static byte[] g_Tmp = new byte[50];

        /// <summary>
        /// Null, a single EpgEventText, or a List&lt;EpgEventText&gt; in insertion order; AddText
        /// moves it from one shape to the next.
        /// </summary>
        object TextContent;

        public int DurationSec;

        /// <summary>
        /// Seconds since Year2020Ticks. A value of zero or less counts as unset for IsTimeInited,
        /// and UtcEndTimeSec adds DurationSec to it.
        /// </summary>
        public int UtcTimeSec;
        const long Year2020Ticks = 637134336000000000;
        const long TicksToSeconds = 10000000;

        public uint m_ContentFlags32;

        /// <summary>
        /// Lock object for TextContent, which is the event itself.
        /// </summary>
        object csString { get { return this; } }

        public bool IsTimeInited { get { return UtcTimeSec > 0; } }
        public int UtcEndTimeSec { get { return UtcTimeSec + DurationSec; } }

        /// <summary>
        /// Subtracts the epoch and divides by ten million ticks per second, truncating toward zero;
        /// e.g. an instant 90.7 seconds after the epoch gives 90. The int result reaches about 68
        /// years either side.
        /// </summary>
        public static int DataTime2Seconds(DateTime time)
        {
            return (int)((time.Ticks - Year2020Ticks) / TicksToSeconds);
        }

        /// <summary>
        /// Reverse of DataTime2Seconds, always marked Utc; sub-second parts dropped on the way in
        /// are not restored.
        /// </summary>
        public static DateTime Seconds2DataTime(int timeSec)
        {
            return new DateTime(Year2020Ticks + TicksToSeconds * timeSec, DateTimeKind.Utc);
        }

        public DateTime UtcTimeAsDT
        {
            get
            {
                return new DateTime(Year2020Ticks + TicksToSeconds * UtcTimeSec, DateTimeKind.Utc);
            }
            // Uses value.Ticks as is, so a local or unspecified DateTime is stored as if it were
            // UTC, without conversion.
            set
            {
                UtcTimeSec = DataTime2Seconds(value);
            }
        }
        public DateTime UtcEndTimeAsDT
        {
            get
            {
                return new DateTime(Year2020Ticks + TicksToSeconds * (UtcTimeSec + DurationSec), DateTimeKind.Utc);
            }
        }


        public TimeSpan DurationAsTS { get { return TimeSpan.FromSeconds(DurationSec); } }

        /// <summary>
        /// True for any nonzero low byte, including the fake markers 1 and 2 and the 0xC0 meta-text
        /// code.
        /// </summary>
        public bool IsContentPresent { get { return (m_ContentFlags32 & 0xFF) != 0; } }
        public bool IsFakeEventForDayHeader { get { return (m_ContentFlags32 & 0xFF) == EXT_CONTENT_FLAGS_EVENT_TYPE_FakeEventForDayHeader; } }
        public bool IsCrypted { get { return (m_ContentFlags32 & (uint)ExtFlags.CryptedFlag) != 0; } }


        /// <summary>
        /// Save2 writes only the bits under this mask.
        /// </summary>
        const uint EXT_CONTENT_FLAGS_BASE = 0xFFFF;
        const uint EXT_CONTENT_FLAGS_EVENT_TYPE_MASK = 0x70000;
        const uint EXT_CONTENT_FLAGS_EVENT_TYPE_NORMAL = 0;
        const uint EXT_CONTENT_FLAGS_EVENT_TYPE_FakeEventForDayHeader = 1;
        const uint EXT_CONTENT_FLAGS_EVENT_TYPE_FakeEventForArchive = 2;

        public bool IsMetaText { get { return (m_ContentFlags32 & 0xFF) == 0xC0; } }

        /// <summary>
        /// The setter first clears the archive bit together with every bit above the low 15, then
        /// sets 0x8000 when value is true; e.g. 0x1550 stays 0x1550 on false and becomes 0x9550 on
        /// true.
        /// </summary>
        public bool IsArchive { get { return (m_ContentFlags32 & (uint)ExtFlags.ArchiveProgramFlag) != 0; } set { m_ContentFlags32 &= 0x7FFF; if (value) m_ContentFlags32 |= (uint)ExtFlags.ArchiveProgramFlag; } }


        /// <summary>
        /// Bits 8-12 hold 0-31. The setter keeps the bits in 0xE0FF, which also drops everything
        /// above bit 15, and ORs in value &lt;&lt; 8 unmasked. A value above 31 therefore reaches
        /// the crypted, addition-description and archive bits; e.g. setting 5 on 0x50 gives 0x550.
        /// </summary>
        public int ParentControl { get { return (int)(m_ContentFlags32 & 0x1F00) >> 8; } set { m_ContentFlags32 = (m_ContentFlags32 & 0xE0FFu) | ((uint)value << 8); } }

        /// <summary>
        /// Each constructed event increments g_DebugCounter and each Dispose decrements it, so the
        /// counter tracks events not yet disposed.
        /// </summary>
        public EpgEvent()
        {
            g_DebugCounter++;
        }

        /// <summary>
        /// Marker 1 in the low byte makes IsFakeEventForDayHeader true; time and duration stay
        /// zero, so IsTimeInited is false.
        /// </summary>
        public static EpgEvent CreateFakeEventForDayHeader(string caption)
        {
            EpgEvent dh = new EpgEvent { m_ContentFlags32 = EXT_CONTENT_FLAGS_EVENT_TYPE_FakeEventForDayHeader };
            dh.AddText(new EpgEventText(caption));
            return dh;
        }

        public static TimeSpan g_ArchiveListStep = TimeSpan.FromMinutes(60);

        /// <summary>
        /// Copies time, duration and every flag bit. A single text is shared by reference, while a
        /// list is copied into a new list holding the same text objects. Adding a text to the clone
        /// therefore leaves the original's slot unchanged.
        /// </summary>
        public EpgEvent Clone()
        {
            EpgEvent ev = new EpgEvent();
            ev.UtcTimeSec = this.UtcTimeSec;
            ev.DurationSec = this.DurationSec;
            ev.m_ContentFlags32 = m_ContentFlags32;

            lock (csString)
            {
                if (TextContent is EpgEventText)
                {
                    ev.TextContent = TextContent;
                    return ev;
                }

                if (TextContent is List<EpgEventText> lstText)
                {
                    ev.TextContent = new List<EpgEventText>(lstText);
                }
            }

            return ev;
        }

        /// <summary>
        /// Null becomes the text itself, a single text becomes a two-item list with the old text
        /// first, and a list gets the text appended; duplicates are kept.
        /// </summary>
        public void AddText(EpgEventText text)
        {
            List<EpgEventText> lst;

            lock (csString)
            {
                if (TextContent == null)
                {
                    TextContent = text;
                    return;
                }

                if (TextContent is EpgEventText)
                {
                    lst = new List<EpgEventText>();
                    lst.Add(TextContent as EpgEventText);
                    lst.Add(text);
                    TextContent = lst;
                }
                else if (TextContent is List<EpgEventText> lstText)
                {
                    lstText.Add(text);
                }
            }
        }

        /// <summary>
        /// Starts at startTime, lasts g_ArchiveListStep (3600 seconds while that static is
        /// unchanged) and carries marker 2, so IsGeneredForArchive is true.
        /// </summary>
        public static EpgEvent GenerationForFakeArchive(DateTime startTime)
        {
            var ev = new EpgEvent
            {
                UtcTimeAsDT = startTime,
                DurationSec = (int)g_ArchiveListStep.TotalSeconds,
                m_ContentFlags32 = EXT_CONTENT_FLAGS_EVENT_TYPE_FakeEventForArchive
            };
            ev.AddText(new EpgEventText("")); // дружим с логикой проверки наличия меты в EPG.
            return ev;
        }

        public bool IsGeneredForArchive { get { return (m_ContentFlags32 & 0xFF) == EXT_CONTENT_FLAGS_EVENT_TYPE_FakeEventForArchive; } }


        /// <summary>
        /// Always copies time, duration and the whole flag word from ev, then reports only whether
        /// the text differs. Texts match as two single texts with equal m_Text, or two lists of
        /// equal length whose m_Text match pairwise in order; lengths and language ids are not
        /// compared. With no current text the result is always true, even if ev has none either. On
        /// a change the event takes ev's text object by reference.
        /// </summary>
        public bool AddAndUpdate(EpgEvent ev)
        {
            bool isChanged = false;

            UtcTimeSec = ev.UtcTimeSec;
            DurationSec = ev.DurationSec;
            m_ContentFlags32 = ev.m_ContentFlags32;

            lock (csString)
            {
                if (TextContent is EpgEventText text)
                {
                    // проверяем, изменился ли текст
                    if (!(ev.TextContent is EpgEventText ntext))
                    {
                        isChanged = true;
                    }
                    else
                    {
                        isChanged = ntext.m_Text != text.m_Text;
                    }
                }
                else if (TextContent is List<EpgEventText> dt)
                {
                    if (!(ev.TextContent is List<EpgEventText> ndt))
                    {
                        isChanged = true;
                    }
                    else
                    {
                        var count = dt.Count;
                        isChanged = count != ndt.Count;

                        if (!isChanged)
                        {
                            for (int i = 0; i < ndt.Count; i++)
                            {
                                if (dt[i].m_Text != ndt[i].m_Text)
                                {
                                    isChanged = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    isChanged = true;
                }

                if (isChanged)
                {
                    TextContent = ev.TextContent;
                }
            }

            return isChanged;
        }

        /// <summary>
        /// A single text is returned whatever its language. In a list, the first text whose LngID32
        /// equals id.UIntValue wins, otherwise the first entry. With no text a new empty
        /// EpgEventText comes back, so Caption and Description yield empty strings, not null.
        /// </summary>
        public EpgEventText GetDefaultEpgText(LanguageID id)
        {
            lock (csString)
            {
                if (TextContent is EpgEventText text)
                {
                    return text;
                }
                else if (TextContent is List<EpgEventText> lstText)
                {
                    foreach (var txt in lstText)
                    {
                        if (txt.LngID32 == id.UIntValue)
                            return txt;
                    }

                    return lstText[0];
                }
            }

            return new EpgEventText();
        }

        public string GetDefaultCaption(LanguageID id)
        {
            return GetDefaultEpgText(id).Caption;
        }

        public string GetDefaultDescription(LanguageID id)
        {
            return GetDefaultEpgText(id).Description;
        }

        public static string[] g_ContentStringMatrix = new string[256];

        /// <summary>
        /// With the addition-description flag set, returns an additional description instead of a
        /// genre. A single text gives its own; from a list, the first non-empty one in the
        /// requested language wins, then the first non-empty one in any language, else an empty
        /// string. Otherwise the low byte indexes the genre table, e.g. 0x550 gives index 0x50,
        /// "children's/youth programmes"; unlisted codes give an empty string.
        /// </summary>
        public string GetContentAsString(LanguageID id)
        {
            if ((m_ContentFlags32 & (uint)ExtFlags.additionDescriptionFlag) != 0)
            {
                if (TextContent is EpgEventText text)
                {
                    return text.AdditionDescription;
                }
                else if (TextContent is List<EpgEventText> lstText)
                {
                    foreach (var txt in lstText)
                    {
                        if (txt.LngID32 == id.UIntValue && !string.IsNullOrEmpty(txt.AdditionDescription))
                            return txt.AdditionDescription;
                    }

                    foreach (var txt in lstText)
                    {
                        if (!string.IsNullOrEmpty(txt.AdditionDescription))
                            return txt.AdditionDescription;
                    }
                }

                return string.Empty;
            }

            if (!g_contentCodesMatrixInited)
                InitContentCodesMatrix();

            var index = m_ContentFlags32 & 0xFF;
            return g_ContentStringMatrix[index];
        }


        enum ExtFlags
        {
            ArchiveProgramFlag = 0x8000,
            additionDescriptionFlag = 0x4000,
            CryptedFlag = 0x2000,
        }

        /// <summary>
        /// The ushort cast keeps only the low 16 bits, so the flag is added and anything above bit
        /// 15 is dropped; e.g. 0x10050 becomes 0x4050.
        /// </summary>
        public void SetAdditionDescriptorFlag()
        {
            m_ContentFlags32 = (ushort)(m_ContentFlags32 | (uint)ExtFlags.additionDescriptionFlag);
        }

        /// <summary>
        /// Adds every nonzero LngID32 of the event's texts as a key with value 0. The caller's
        /// dictionary is extended, not cleared, so calls over many events collect the union of
        /// their languages.
        /// </summary>
        public void GetLanguageList(Dictionary<uint, int> result)
        {
            lock (csString)
            {
                if (TextContent is EpgEventText text)
                {
                    if (text.LngID32 != 0)
                        result[text.LngID32] = 0;
                }
                else
                {
                    List<EpgEventText> lstText = TextContent as List<EpgEventText>;
                    if (lstText != null)
                    {
                        foreach (var t in lstText)
                        {
                            if (t.LngID32 != 0)
                                result[t.LngID32] = 0;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns a new list each call, which the caller may change freely; the EpgEventText
        /// objects inside are still the event's own.
        /// </summary>
        public List<EpgEventText> SlowAllTexts()
        {
            List<EpgEventText> result = new List<EpgEventText>();

            lock (csString)
            {
                if (TextContent is EpgEventText text)
                {
                    result.Add(text);
                }
                else
                {
                    List<EpgEventText> lstText = TextContent as List<EpgEventText>;
                    if (lstText != null)
                    {
                        result.AddRange(lstText);
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Writes 8-byte start ticks, 4-byte duration in milliseconds, 2-byte low flag bits and a
        /// 1-byte text count, then each text's Save record. BinaryWriter writes little-endian,
        /// matching Load2's manual decoding. Flag bits above 15 are not written.
        /// </summary>
        public bool Save2(BinaryWriter bw)
        {
            bw.Write(UtcTimeAsDT.Ticks);
            // The multiplication is in UInt32, so DurationSec must stay below 4294967 to fit; e.g.
            // 3600 is written as 3600000.
            bw.Write((UInt32)DurationSec * 1000);

            bw.Write((UInt16)(m_ContentFlags32 & EXT_CONTENT_FLAGS_BASE));

            lock (csString)
            {
                if (TextContent is EpgEventText text)
                {
                    bw.Write((byte)1);
                    text.Save(bw);
                }
                else if (TextContent is List<EpgEventText> lstText)
                {
                    // The count is one byte, so at most 255 texts fit. A single text is written
                    // with count 1 and no text with 0; Load2 maps count 1 back to a single text,
                    // even when it came from a one-item list.
                    bw.Write((byte)lstText.Count);
                    foreach (var txt in lstText)
                    {
                        txt.Save(bw);
                    }
                }
                else
                    bw.Write((byte)0);
            }

            return true;
        }

        /// <summary>
        /// Reads the 15-byte header in one call and decodes each field by hand in little-endian
        /// order. The ticks pass through the UtcTimeAsDT setter and end up as whole seconds from
        /// the epoch, and the milliseconds are divided by 1000. Any exception, such as
        /// EndOfStreamException on a short stream or an out-of-range tick count, returns false, and
        /// fields already assigned keep their new values.
        /// </summary>
        public bool Load2(BinaryReader br)
        {
            try
            {
                br.BaseStream.ReadExactly(g_Tmp, 0, 15);

                UInt64 ticks = (UInt64)g_Tmp[7] << 56 | (UInt64)g_Tmp[6] << 48 | (UInt64)g_Tmp[5] << 40 | (UInt64)g_Tmp[4] << 32 |
                    (UInt64)g_Tmp[3] << 24 | (UInt64)g_Tmp[2] << 16 | (UInt64)g_Tmp[1] << 8 | g_Tmp[0];

                UtcTimeAsDT = new DateTime((long)ticks);

                ulong durationSec = (UInt32)g_Tmp[11] << 24 | (UInt32)g_Tmp[10] << 16 | (UInt32)g_Tmp[9] << 8 | g_Tmp[8];
                DurationSec = (int)(durationSec / 1000);

                // Only 16 flag bits come from the stream, so the higher bits end up clear.
                m_ContentFlags32 = (ushort)(g_Tmp[13] << 8 | g_Tmp[12]);

                int len = g_Tmp[14];

                lock (csString)
                {
                    // The count byte picks the shape: 1 gives a single text, more gives a list, 0
                    // leaves no text. Whenever a text's Load reports an additional description,
                    // the addition-description bit is set so GetContentAsString returns that text.
                    if (len == 1)
                    {

                        EpgEventText text = new EpgEventText();
                        TextContent = text;

                        var qqq = text.Load(br);

                        if (qqq)
                            m_ContentFlags32 |= (uint)ExtFlags.additionDescriptionFlag;
                    }
                    else if (len > 1)
                    {
                        List<EpgEventText> lstTexts = new List<EpgEventText>(len);

                        for (int i = 0; i < len; i++)
                        {
                            var txt = new EpgEventText();

                            var qqq = txt.Load(br);

                            if (qqq)
                                m_ContentFlags32 |= (uint)ExtFlags.additionDescriptionFlag;

                            lstTexts.Add(txt);
                        }

                        TextContent = lstTexts;
                    }
                    else
                    {
                        TextContent = null;
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only decrements g_DebugCounter; the texts are not disposed here.
        /// </summary>
        public void Dispose()
        {
            g_DebugCounter--;
        }

        // debug int
        public static int g_DebugCounter = 0;

    }

    /// <summary>
    /// Caption, Description and AdditionDescription are consecutive slices of m_Text: the first
    /// m_CaptionLen chars, then m_DescriptionLen chars, then the rest. Lengths count UTF-16 chars
    /// and are cut to 16 bits by the constructors.
    /// </summary>
    public class EpgEventText : IDisposable
    {

        /// <summary>
        /// Header buffer for Load; being static, it is one array shared by all instances.
        /// </summary>
        static byte[] g_Tmp = new byte[10];


        // В этом поле хранится название и его описание.. без пробелов и иже с ними модификаций. Символ перевода строки недопустим!
        // При этом длины под-строчек хранятся отдельно, да.
        internal String m_Text;

        // это длина того что является Name;
        internal UInt16 m_CaptionLen;

        // это длина того что является Description;
        internal UInt16 m_DescriptionLen;

        /// <summary>
        /// Compared with LanguageID.UIntValue in EpgEvent lookups; GetLanguageList skips 0.
        /// </summary>
        public UInt32 LngID32;


        /// <summary>
        /// Clamped to the text length, so a caption length larger than the text yields the whole
        /// text.
        /// </summary>
        public string Caption { get { return m_Text.Substring(0, Math.Min(m_CaptionLen, m_Text.Length)); } }
        public string Description
        {
            get
            {
                // If the text is shorter than caption plus description, Description and
                // AdditionDescription both return empty rather than a partial slice; e.g. lengths
                // 5 and 10 on a 12-char text give empty.
                if (m_Text.Length >= m_CaptionLen + m_DescriptionLen)
                    return m_Text.Substring(m_CaptionLen, m_DescriptionLen);
                return "";
            }
        }
        public string AdditionDescription
        {
            get
            {
                if (m_Text.Length >= m_CaptionLen + m_DescriptionLen)
                    return m_Text.Substring(m_CaptionLen + m_DescriptionLen);
                return "";
            }
        }

        public EpgEventText()
        {
            m_Text = string.Empty;
            m_CaptionLen = 0;
            m_DescriptionLen = 0;
        }

        public EpgEventText(string c)
        {
            m_Text = c;
            m_CaptionLen = (UInt16)c.Length;
            m_DescriptionLen = 0;
        }

        public EpgEventText(string c, string d)
        {
            m_Text = c + d;
            m_CaptionLen = (UInt16)c.Length;
            m_DescriptionLen = (UInt16)d.Length;
        }

        public EpgEventText(String text, int captionLen, int descrLen)
        {
            m_Text = text;
            m_CaptionLen = (UInt16)captionLen;
            m_DescriptionLen = (UInt16)descrLen;
        }

        /// <summary>
        /// Description takes everything after the caption. A captionLen above text.Length makes the
        /// difference negative, which wraps in the UInt16 cast, and Description then returns empty.
        /// </summary>
        public EpgEventText(String text, int captionLen)
        {
            m_Text = text;
            m_CaptionLen = (UInt16)captionLen;
            m_DescriptionLen = (UInt16)(text.Length - captionLen);
        }

        /// <summary>
        /// adddescr follows the description and becomes AdditionDescription, since only the first
        /// two lengths are stored.
        /// </summary>
        public EpgEventText(string c, string d, string adddescr)
        {
            m_Text = c + d + adddescr;
            m_CaptionLen = (UInt16)c.Length;
            m_DescriptionLen = (UInt16)d.Length;
        }

        /// <summary>
        /// After this m_Text is null, so Caption, Description and AdditionDescription would throw,
        /// while Save writes a zero-length text.
        /// </summary>
        public void Dispose()
        {
            m_Text = null;
        }

        /// <summary>
        /// записывает данные в файл. Кодировка для текста всегда UTF8
        /// </summary>
        /// <param name="bw"></param>
        public void Save(BinaryWriter bw)
        {
            // Writes 4-byte LngID32, 2-byte UTF-8 byte length, then 2-byte caption and description
            // lengths in chars, then the bytes. Byte and char lengths differ for non-ASCII text;
            // Load decodes back to chars before the lengths apply. The text must stay within 65535
            // UTF-8 bytes for its length to fit.
            bw.Write(LngID32);
            int textlength = 0;
            byte[] bytes = null;
            if (m_Text != null)
            {
                bytes = System.Text.Encoding.UTF8.GetBytes(m_Text);
                textlength = bytes.Length;
            }
            bw.Write((UInt16)textlength);
            bw.Write((UInt16)m_CaptionLen);
            bw.Write((UInt16)m_DescriptionLen);
            if (textlength > 0)
                bw.Write(bytes);
        }

        /// <summary>
        /// Читает данные. Формат текста известен - UTF8..
        /// </summary>
        /// <param name="br"></param>
        /// <returns></returns>
        public bool Load(BinaryReader br)
        {
            // Reads the fixed 10-byte header, then exactly textlength bytes; a short stream throws
            // EndOfStreamException to the caller, which Load2 turns into false.
            br.BaseStream.ReadExactly(g_Tmp, 0, 10);

            LngID32 = (uint)g_Tmp[3] << 24 | (uint)g_Tmp[2] << 16 | (uint)g_Tmp[1] << 8 | g_Tmp[0];
            UInt16 textlength = (UInt16)(g_Tmp[5] << 8 | g_Tmp[4]);
            m_CaptionLen = (UInt16)(g_Tmp[7] << 8 | g_Tmp[6]);
            m_DescriptionLen = (UInt16)(g_Tmp[9] << 8 | g_Tmp[8]);

            byte[] textBytes = new byte[textlength];
            br.BaseStream.ReadExactly(textBytes);
            m_Text = System.Text.Encoding.UTF8.GetString(textBytes);

            // True when the text has characters beyond caption and description, i.e. an additional
            // description; e.g. lengths 5 and 10 with 20 decoded chars give true, with 15 false.
            return m_Text.Length > m_CaptionLen + m_DescriptionLen;
        }

    }
}
