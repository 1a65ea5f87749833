/*
 * Reads JTV programme guides, in which each channel is an .ndx index plus a .pdt text file sharing
 * one base name, either from a directory or from a zip archive. Both ReadJTV overloads first
 * collect the pairs, then pick one text encoding for the whole import. That encoding is code page
 * 1251 unless DetectEncodingByLargesString, run on the pairs in turn, returns one for the first
 * pair with a long enough title. Each pair is then decoded by RawReadJTVList into events and
 * wrapped in an ImportEpgChannel, which is captioned from the file name, numbered 1, 2, 3 in
 * order, sorted and given durations. A failing channel is skipped without stopping the rest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;

using BaseTypes;

namespace EPG.Data
{
    class JtvImport
    {
        static void Log(string s)
        {
            if (ExchangeHub.TaskManager._m.m_Log.IsLogEnabled)
                ExchangeHub.TaskManager._m.m_Log.WriteLine("JtvImport:" + s);
        }

        /// <summary>
        /// True only when path exists and holds at least one .ndx and one .pdt, without checking
        /// that they pair up. Any I/O error gives false.
        /// </summary>
        public static bool IsGoodDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                    return false;

                return ((Directory.GetFiles(path, "*.ndx").Length > 0) && (Directory.GetFiles(path, "*.pdt").Length > 0));

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The directory and extension are dropped and underscores become spaces, so
        /// "Channel_One.ndx" gives "Channel One".
        /// </summary>
        static string GetCaptionByName(string fname)
        {
            fname = Path.GetFileNameWithoutExtension(fname);
            return fname.Replace("_", " ");
        }

        /// <summary>
        /// One channel's index and text entries in a zip, keyed by their shared base name. Only
        /// pairs with both entries set are kept.
        /// </summary>
        private class FilePair
        {
            public ZipArchiveEntry Ndx;
            public ZipArchiveEntry Pdt;

            public string Name;
        }

        public static EpgImportResult ReadJTV(string path, IProgressDisplay pd, ref string error)
        {
            EpgImportResult ret = new EpgImportResult();

            try
            {
                string[] ndx_files = Directory.GetFiles(path, "*.ndx");
                // A directory with no .ndx files gives an empty result. An error while listing is
                // logged, sets error and returns the channels collected so far.
                if (ndx_files == null || ndx_files.Length == 0) return ret;

                // Progress runs over count+1 steps: one for encoding detection and one per .ndx
                // file.
                if (pd != null)
                    pd.IProgressDisplay_Init(ndx_files.Length + 1);

                Encoding enc = Tools.Encodings.GetEncoding(1251);

                // Определяем кодировку

                foreach (var s in ndx_files)
                {
                    // The first .ndx whose pair yields a detected encoding fixes the encoding for
                    // all channels. Files without a matching .pdt, or without a title over 50
                    // bytes, are passed over.
                    var encj = DetectEncodingByLargesString(s, enc);
                    if (encj != null)
                    {
                        enc = encj;
                        break;
                    }
                }
                if (pd != null) pd.IProgressDisplay_Inc();

                ulong transponderId = 1;

                foreach (string s in ndx_files)
                {
                    try
                    {
                        var lst = RawReadJTVList(s, enc);
                        if (lst != null && lst.Count > 0)
                        {
                            var p = new ImportEpgChannel();
                            p.ChannelsCaptions.Add(GetCaptionByName(s));
                            p.AddAndSortList(lst);
                            // transponderId only advances for channels that are actually added, so
                            // the IDs stay consecutive even when some files yield nothing.
                            p.ChannelID.m_TransponderID = transponderId++;
                            p.GenerationOfDuration();
                            ret.Add(p);
                        }
                    }
                    catch
                    {
                    }

                    if (pd != null) pd.IProgressDisplay_Inc();
                }
            }
            catch (Exception ex)
            {
                Log("JTV reading error!" + ex.Message);
                error = "JTV reading error!";
            }

            return ret;
        }


        public static EpgImportResult ReadJTV(ZipArchive zip, IProgressDisplay pd, ref string error)
        {
            EpgImportResult ret = new EpgImportResult();

            try
            {
                // Entries are indexed by bare file name, so same-named entries in different
                // folders collapse to the last one listed. Sorting the names puts each channel's
                // .ndx directly before its .pdt.
                Dictionary<string, ZipArchiveEntry> EntriesSearcher = new Dictionary<string, ZipArchiveEntry>();

                foreach (var ent in zip.Entries)
                {
                    EntriesSearcher[ent.Name] = ent;
                }

                List<string> el = new List<string>();
                el.AddRange(EntriesSearcher.Keys);
                el.Sort();

                FilePair cur_list = new FilePair();

                List<FilePair> listOfPairs = new List<FilePair>();

                // A .ndx or .pdt whose base name differs from the pending pair (case-sensitive)
                // logs a conflict and starts a new pair, dropping the incomplete one. A pair is
                // stored once both halves are set, and other extensions are ignored. Example:
                // sorted [a.ndx, a.pdt, b.ndx, c.pdt] yields only a, since b lacks its .pdt and c
                // lacks its .ndx.
                for (int i = 0; i < el.Count; ++i)
                {
                    foreach (var kv in EntriesSearcher)
                    {
                        if (el[i] == kv.Key)
                        {
                            string nameWithoutExt = Path.GetFileNameWithoutExtension(kv.Key);
                            string ext = Tools.CfgString.ToLower(Path.GetExtension(kv.Key));

                            if (ext == ".ndx")
                            {
                                if (cur_list.Name == null)
                                    cur_list.Name = nameWithoutExt;
                                else if (cur_list.Name != nameWithoutExt)
                                {
                                    Log("JTV reading conflict " + nameWithoutExt + " " + cur_list.Name);
                                    cur_list = new FilePair();
                                    cur_list.Name = nameWithoutExt;
                                }

                                cur_list.Ndx = kv.Value;
                            }

                            if (ext == ".pdt")
                            {
                                if (cur_list.Name == null)
                                    cur_list.Name = nameWithoutExt;
                                else if (cur_list.Name != nameWithoutExt)
                                {
                                    Log("JTV reading conflict " + nameWithoutExt + " " + cur_list.Name);
                                    cur_list = new FilePair();
                                    cur_list.Name = nameWithoutExt;
                                }

                                cur_list.Pdt = kv.Value;
                            }

                            if (cur_list.Ndx != null && cur_list.Pdt != null)
                            {
                                listOfPairs.Add(cur_list);
                                cur_list = new FilePair();
                            }
                        }
                    }
                }

                if (listOfPairs.Count == 0) return ret;

                if (pd != null)
                    pd.IProgressDisplay_Init(listOfPairs.Count + 1);

                Encoding enc = Tools.Encodings.GetEncoding(1251);

                // Определяем кодировку
                try
                {
                    // Each pair is extracted to memory in turn until one yields an encoding. Any
                    // exception ends detection and keeps 1251.
                    foreach (var vertPair in listOfPairs)
                    {
                        using (var ndxStream = new MemoryStream((int)vertPair.Ndx.Length))
                        {
                            ExchangeHub.FileFunctions.ZipArchiveEntryToStream(vertPair.Ndx, ndxStream);

                            ndxStream.Position = 0;
                            using (MemoryStream pdxrStream = new MemoryStream((int)vertPair.Pdt.Length))
                            {
                                ExchangeHub.FileFunctions.ZipArchiveEntryToStream(vertPair.Pdt, pdxrStream);
                                pdxrStream.Position = 0;

                                var encj = DetectEncodingByLargesString(pdxrStream, ndxStream, enc);
                                if (encj != null)
                                {
                                    enc = encj;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                if (pd != null) pd.IProgressDisplay_Inc();
                ulong transponderId = 1;


                // Each pair is extracted again for reading. A failing pair is skipped but still
                // advances progress.
                foreach (var vertPair in listOfPairs)
                {
                    try
                    {
                        using (MemoryStream ndxStream = new MemoryStream((int)vertPair.Ndx.Length))
                        {
                            ExchangeHub.FileFunctions.ZipArchiveEntryToStream(vertPair.Ndx, ndxStream);

                            ndxStream.Position = 0;
                            using (MemoryStream pdxrStream = new MemoryStream((int)vertPair.Pdt.Length))
                            {
                                ExchangeHub.FileFunctions.ZipArchiveEntryToStream(vertPair.Pdt, pdxrStream);

                                pdxrStream.Position = 0;

                                var lst = RawReadJTVList(pdxrStream, ndxStream, enc, vertPair.Name);

                                if (lst != null && lst.Count > 0)
                                {
                                    var p = new ImportEpgChannel();
                                    p.ChannelsCaptions.Add(GetCaptionByName(vertPair.Name));
                                    p.AddAndSortList(lst);
                                    p.ChannelID.m_TransponderID = transponderId++;
                                    p.GenerationOfDuration();
                                    ret.Add(p);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    if (pd != null) pd.IProgressDisplay_Inc();
                }
            }
            catch (Exception ex)
            {
                Log("JTV reading error!" + ex.Message);
                error = "JTV reading error!";
            }

            return ret;
        }


        /// <summary>
        /// Finds the longest title over 50 bytes whose text ends strictly before the end of the
        /// .pdt, and returns the encoding CodepageDetector picks for its bytes, with defEncoding
        /// passed along. Returns null when the .pdt is 100000 bytes or more, no title qualifies, or
        /// reading fails. Both streams must start at position 0. They stay open, because the
        /// BinaryReaders are not disposed.
        /// </summary>
        private static Encoding DetectEncodingByLargesString(Stream fsPdt, Stream fsNdx, Encoding defEncoding)
        {
            Encoding encEnd = null;
            try
            {
                if (fsPdt.Length < 100000)
                {
                    BinaryReader brPdt = new BinaryReader(fsPdt);
                    BinaryReader brNdx = new BinaryReader(fsNdx);

                    long PdxLen = fsPdt.Length;

                    int MaxLength = 0;
                    int MaxLengthPosion = 0;
                    // The index records have the same layout as the ones RawReadJTVList reads;
                    // only their offsets are used here.
                    int count = brNdx.ReadUInt16();
                    for (int i = 0; i < count; ++i)
                    {
                        brNdx.ReadUInt16();
                        brNdx.ReadInt64();
                        ushort pos = brNdx.ReadUInt16();
                        fsPdt.Position = pos; // Устанавливаем позицию

                        ushort len = brPdt.ReadUInt16();
                        // Это из-за самого большого статистического параметра
                        if (len > 50 && len > MaxLength && (len + pos + 2) < PdxLen)
                        {
                            MaxLength = len;
                            MaxLengthPosion = pos;
                        }
                    }

                    if (MaxLength >= 50)
                    {
                        // Adding 2 skips the 16-bit length field, so the read starts at the
                        // title's first byte.
                        fsPdt.Position = MaxLengthPosion + 2;
                        try
                        {
                            encEnd = ChList.Import.CodepageDetector.GetBytesArrayEncoding(brPdt.ReadBytes(MaxLength), defEncoding);
                        }
                        catch
                        {
                            Log("DetectEncodingByLargesString excep!. Format Error!");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log("DetectEncodingByLargesString excep!" + ex.Message);
            }

            return encEnd;
        }


        /// <summary>
        /// The .pdt name is the .ndx name with its last three characters replaced, so
        /// "/epg/ch1.ndx" becomes "/epg/ch1.pdt". Returns null when either file is missing.
        /// </summary>
        private static Encoding DetectEncodingByLargesString(string NdxFileName, Encoding defEncoding)
        {
            if (!File.Exists(NdxFileName))
                return null;

            string PdtFileName = NdxFileName.Substring(0, NdxFileName.Length - 3) + "pdt";

            if (!File.Exists(PdtFileName))
                return null;

            Encoding encEnd = null;

            try
            {
                using (FileStream fsPdt = new FileStream(PdtFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (FileStream fsNdx = new FileStream(NdxFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    encEnd = DetectEncodingByLargesString(fsPdt, fsNdx, defEncoding);
                }
            }
            catch (Exception ex)
            {
                Log("DetectEncodingByLargesString excep!" + ex.Message);
            }

            return encEnd;
        }

        /// <summary>
        /// For each index record whose text fits inside the .pdt, reads the title in enc and makes
        /// an event with that text and its start time. A .pdt of 100000 bytes or more yields an
        /// empty list. An exception while reading keeps the events read so far. name only appears
        /// in the log line.
        /// </summary>
        private static List<EpgEvent> RawReadJTVList(Stream fsPdt, Stream fsNdx, Encoding enc, string name)
        {
            List<EpgEvent> Ret = new List<EpgEvent>();

            BinaryReader brPdt = null;
            BinaryReader brNdx = null;


            try
            {
                if (fsPdt.Length < 100000)
                {
                    brPdt = new BinaryReader(fsPdt);
                    brNdx = new BinaryReader(fsNdx);

                    long PdxLen = fsPdt.Length;

                    // Index layout: a 16-bit record count, then 12-byte records. Each record holds
                    // a 16-bit field that is skipped, a 64-bit start time and a 16-bit offset into
                    // the .pdt. At that offset the .pdt holds a 16-bit text length followed by the
                    // text.
                    int count = brNdx.ReadUInt16();
                    for (int i = 0; i < count; ++i)
                    {
                        brNdx.ReadUInt16();
                        long TimeLong = brNdx.ReadInt64();
                        ushort pos = brNdx.ReadUInt16();
                        fsPdt.Position = pos; // Устанавливаем позицию

                        ushort len = brPdt.ReadUInt16(); // Длина текста
                        // Records whose text would run past the end of the .pdt are skipped (the last
                        // title ends at the end of the file). Example: pos 10, len 20 needs 10+2+20 <= file length.
                        if ((len + pos + 2) <= PdxLen)
                        {
                            string text = null;

                            try
                            {
                                byte[] arText = brPdt.ReadBytes(len);
                                text = enc.GetString(arText);
                            }
                            catch
                            {
                                Log("RawReadJTVList excep!. Format Error!");
                                // A decoding failure discards every event read so far, so the
                                // caller gets an empty list and adds no channel.
                                Ret.Clear();
                                break; //Ошибка например несоответсствие кодировки
                            }

                            var item = new EpgEvent();
                            item.AddText(new EpgEventText(text));

                            // Время в формате UTC, но по локальному времени
                            item.UtcTimeAsDT = DateTime.SpecifyKind(DateTime.FromFileTimeUtc(TimeLong), DateTimeKind.Local).ToUniversalTime();
                            Ret.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log("RawReadJTVList excep!" + ex.Message);
            }

            if (ExchangeHub.TaskManager._m.m_Log != null && ExchangeHub.TaskManager._m.m_Log.IsLogEnabled)
                Log(String.Format("Imported {0} items from {1}", Ret.Count, name));


            return Ret;
        }

        /// <summary>
        /// Returns an empty list when either file is missing or opening fails. Both streams are
        /// closed after reading.
        /// </summary>
        private static List<EpgEvent> RawReadJTVList(string NdxFileName, Encoding enc)
        {
            List<EpgEvent> Ret = new List<EpgEvent>();

            if (!File.Exists(NdxFileName))
                return Ret;

            string PdtFileName = NdxFileName.Substring(0, NdxFileName.Length - 3) + "pdt";

            if (!File.Exists(PdtFileName))
                return Ret;

            uint UintLng = LanguageID.Default().UIntValue;

            try
            {
                using (FileStream fsPdt = new FileStream(PdtFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (FileStream fsNdx = new FileStream(NdxFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Ret = RawReadJTVList(fsPdt, fsNdx, enc, NdxFileName);
                }
            }
            catch (Exception ex)
            {
                Log("RawReadJTVList excep!" + ex.Message);
            }

            return Ret;
        }
    }


    /// <summary>
    /// Keeps text per language code in StringContent. It is null when empty, a single StringItem
    /// for one entry, and a List&lt;StringItem&gt; once a second entry is added, so the
    /// one-language case needs no list.
    /// </summary>
    class MultiLanguageString
    {
        class StringItem
        {
            public string Text;
            public UInt32 LngID;
        }

        private Object StringContent = null;

        /// <summary>
        /// Always appends a new entry, even when lng32 is already present; merging is done by Add.
        /// </summary>
        public void Set(UInt32 lng32, String s)
        {
            StringItem oned = new StringItem();
            oned.LngID = lng32;
            oned.Text = s;
            if (StringContent == null)
            {
                StringContent = oned;
                return;
            }

            List<StringItem> list;

            if (StringContent is StringItem)
            {
                list = new List<StringItem>();
                list.Add(StringContent as StringItem);
                list.Add(oned);
                StringContent = list;
                return;
            }

            List<StringItem> tag3s_ = StringContent as List<StringItem>;
            if (tag3s_ != null)
            {
                tag3s_.Add(oned);
            }
        }

        /// <summary>
        /// Appends s to an existing entry of the same language with "; " between them, or else adds
        /// a new entry. Example: Add("ru","News") then Add("ru","Sport") gives "News; Sport" in one
        /// entry. A following Add("en","Film") turns the content into a two-item list.
        /// </summary>
        public void Add(string lngIDstr, String s)
        {
            UInt32 lng32 = LanguageID.U32From2Chars(lngIDstr);

            var SoloStr = StringContent as StringItem;

            if (SoloStr != null)
            {
                if (SoloStr.LngID == lng32)
                    SoloStr.Text += "; " + s;
                else
                    Set(lng32, s);

                return;
            }

            var tag3s_ = StringContent as List<StringItem>;

            if (tag3s_ != null)
            {
                for (int i = 0; i < tag3s_.Count; ++i)
                {
                    if (tag3s_[i].LngID == lng32)
                    {
                        tag3s_[i].Text += "; " + s;
                        return;
                    }
                }

                Set(lng32, s);
                return;
            }


            Set(lng32, s);
        }

        /// <summary>
        /// Returns the text of the earliest entry, or an empty string when nothing was set.
        /// </summary>
        public string GetFirst()
        {
            StringItem tag1 = StringContent as StringItem;
            if (tag1 != null)
                return tag1.Text;

            var tag3s = StringContent as List<StringItem>;
            if (tag3s != null)
                return tag3s[0].Text;

            return "";
        }


        /// <summary>
        /// Returns an empty string, not null, when lng32 has no entry.
        /// </summary>
        public string GetValue(UInt32 lng32)
        {
            StringItem tag1 = StringContent as StringItem;

            if (tag1 != null)
            {
                if (tag1.LngID == lng32)
                    return tag1.Text;

                return string.Empty;
            }

            var tag3s = StringContent as List<StringItem>;
            if (tag3s != null)
            {
                foreach (var vse in tag3s)
                {
                    if (vse.LngID == lng32)
                        return vse.Text;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the languages in insertion order, or an empty list when nothing was set.
        /// </summary>
        public List<uint> GetLngList()
        {
            List<uint> ret = new List<uint>();

            StringItem tag1 = StringContent as StringItem;

            if (tag1 != null)
            {
                ret.Add(tag1.LngID);
            }

            var tag3s = StringContent as List<StringItem>;
            if (tag3s != null)
            {
                foreach (var vse in tag3s)
                {
                    ret.Add(vse.LngID);
                }
            }

            return ret;
        }
    }

    class SortedList<T>
    {
    }
}
