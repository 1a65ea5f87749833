/*
 * Imports an electronic programme guide from a file or stream, and supplies small helpers for
 * entity escaping, XMLTV time stamps, and event-argument and parameter types. ReadEpgFile is the
 * entry point. It opens a buffered stream when none is given, and DetectType picks the format from
 * magic bytes, the file extension or the first bytes of text. The matching reader then unwraps
 * gzip, xz or zip, and passes XML to CommonReadXmlFile or JTV data to JtvImport. The static
 * bUseXmlReaderAlways switch is shared by all these readers and decides whether XML is parsed
 * straight from a stream or from a temporary file. Results from the JTV and zip branches also go
 * through PreImportItems2 with the import parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using NoPCL;

namespace EPG.Data
{
    public class EpgStrings
    {
        /// <summary>
        /// Each listed entity is replaced in one pass. Because "&amp;amp;" is decoded after
        /// "&amp;lt;" and "&amp;gt;", "&amp;amp;lt;" comes out as "&amp;lt;" rather than "&lt;".
        /// Characters not listed pass through unchanged.
        /// </summary>
        public static string FromOnlineTV(string s)
        {
            return s.Replace("&lt;", "<")
                    .Replace("&gt;", ">")
                    .Replace("&amp;", "&")
                    .Replace("&quot;", "\"")
                    .Replace("&apos;", "'")
                    .Replace("&raquo", "»")
                    .Replace("&laquo;", "«");
        }

        public static string ToWeb(string s)
        {
            // "&" must be escaped first, otherwise the "&" inside each entity added by the later
            // replacements would be escaped again ("<" would end up as "&amp;lt;").
            return s.Replace("&", "&amp;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;")
                .Replace("'", "&apos;")
                .Replace("\"", "&quot;")
                .Replace("»", "&raquo;")
                .Replace("«", "&laquo;");
        }

        public static string FromWeb(string s)
        {
            // Text with no '&' cannot contain any of the entities, so it is returned as is and the
            // seven Replace calls are skipped.
            if (s.IndexOf('&') < 0) return s;
            // "&amp;" is decoded after "&lt;" and "&gt;", so "&amp;lt;" becomes "&lt;" and not
            // "<". Any entity not listed is left unchanged.
            return s.Replace("&lt;", "<")
                .Replace("&gt;", ">")
                .Replace("&amp;", "&")
                .Replace("&apos;", "'")
                .Replace("&quot;", "\"")
                .Replace("&raquo;", "»")
                .Replace("&laquo;", "«");
        }

        /// <summary>
        /// Перевод даты из задданной в XML_TV формат.
        /// </summary>
        public static string XmltTV_DateTime2StringUtc(DateTime dtUtc)
        {
            // The date and time fields are written from dtUtc unchanged, so the suffix is the UTC
            // offset +0000 whatever the local zone (XMLTV readers subtract the suffix offset).
            var tzSpan = TimeSpan.Zero;
            // For a negative offset the sign becomes '-', and the absolute hours and minutes are
            // written after it.
            var isneg = tzSpan.Ticks < 0;
            if (isneg) tzSpan = -tzSpan;

            // Example: 2024-03-05 07:08:09 UTC gives "20240305070809 +0000".
            return String.Format("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2} {6}{7:d2}{8:d2}"
                , dtUtc.Year, dtUtc.Month, dtUtc.Day, dtUtc.Hour, dtUtc.Minute, dtUtc.Second
                , isneg ? "-" : "+", tzSpan.Hours, tzSpan.Minutes);
        }
    }

    /// <summary>
    /// Событие при изменении/добавлении данных в EPG
    /// </summary>
    public class EpgDataChangedEventArgs
    {
        public BaseTypes.ChannelID ChannelID;
        public EpgEvent Event;
        public Boolean bIsNewItem;

        public EpgDataChangedEventArgs()
        {

        }

        /// <summary>
        /// Fills all three fields. The parameterless constructor leaves ChannelID and Event at
        /// their defaults and bIsNewItem false.
        /// </summary>
        public EpgDataChangedEventArgs(bool isNew, BaseTypes.ChannelID id, EpgEvent ev)
        {
            this.ChannelID = id;
            this.Event = ev;
            this.bIsNewItem = isNew;
        }
    }

    /// <summary>
    /// Событие при изменении каналов
    /// </summary>
    public class EpgChannelChangedEventArgs
    {
        public BaseTypes.ChannelID ChannelID;


        public EpgChannelChangedEventArgs()
        {
        }

        public EpgChannelChangedEventArgs(BaseTypes.ChannelID id)
        {
            this.ChannelID = id;
        }

    }

    public class NewEpgEventParams
    {
        public BaseTypes.ChannelID ChannelID;
        public int TID;
        public int NID_SourceID;
        public Boolean FromEIT;
    }

    public class Import
    {
        /// <summary>
        /// Shared by every import path and true by default. When true, all XML is parsed by
        /// XmlTVImportXmlReader straight from a stream, and zip entries of at most 100000 bytes are
        /// unpacked to memory. When false, XML goes first through U8XmlReader from a file, with
        /// streams and zip entries copied to a temporary file beforehand.
        /// </summary>
        public static bool bUseXmlReaderAlways = true;

        /// <summary>
        /// Unknow makes ReadEpgFile report "Format not supported".
        /// </summary>
        private enum EType
        {
            Unknow,
            GZ2,
            Zip,
            xmltv,
            jtv,
            XZ
        }

        /// <summary>
        /// Needs a seekable stream, because it rewinds to 0 both before and after reading so the
        /// chosen reader starts at the first byte. Only 20 bytes are read into the 100-byte buffer;
        /// the rest, and any bytes a short stream cannot supply, stay zero. Magic numbers are tried
        /// before the name, so a gzip file named .xml is still handled as gzip. fname may be null,
        /// and then only the bytes decide.
        /// </summary>
        static EType DetectType(Stream reader, string fname)
        {
            byte[] buf = new byte[100];
            reader.Position = 0;
            reader.Read(buf, 0, 20);
            reader.Position = 0;

            //PK^C^D -> Zip
            if ((buf[0] == 0x50) && (buf[1] == 0x4B) && (buf[2] == 0x03) && (buf[3] == 0x04))
                return EType.Zip;

            //Gz
            if ((buf[0] == 0x1F) && (buf[1] == 0x8B) && (buf[2] == 0x08))
                return EType.GZ2;

            //Xz
            if ((buf[0] == 0xFD) && (buf[1] == 0x37) && (buf[2] == 0x7A) && (buf[3] == 0x58) && (buf[4] == 0x5A))
                return EType.XZ;

            if (fname != null)
            {
                // The extension is compared in lower case, so "CH1.NDX" counts as JTV. A lone .ndx
                // or .pdt name is enough here, because ReadEpgFile then reads every pair in that
                // file's directory.
                string ext = Tools.CfgString.ToLower(Path.GetExtension(fname));
                if ((ext == ".ndx") || (ext == ".pdt"))
                    return EType.jtv;

                if ((ext == ".xml") || (ext == ".xmltv"))
                    return EType.xmltv;

                //gzip 
                if (ext == ".gz")
                    return EType.GZ2;

                //Xz
                if (ext == ".xz")
                    return EType.XZ;
            }

            // As a last resort, the 20 bytes are decoded as UTF-8 and lower-cased. An XML
            // declaration or a "<tv " root within them means XMLTV, which also covers a file that
            // starts directly with its <tv> element.
            string iis = Tools.CfgString.ToLower(Encoding.UTF8.GetString(buf));

            if (iis.IndexOf("<?xml") >= 0) return EType.xmltv;
            if (iis.IndexOf("<tv ") >= 0) return EType.xmltv;

            return EType.Unknow;
        }


        /// <summary>
        /// Rewinds, then parses the gzip content as XMLTV through a decompressing GZipStream.
        /// Disposing that wrapper at the end of the using also disposes reader, because leaveOpen
        /// is not set.
        /// </summary>
        static EpgImportResult ReadGzXmlTv(Stream reader, IProgressDisplay pd, ref string error, EpgImportParams prm)
        {
            reader.Position = 0;

            using (var gzStr = new System.IO.Compression.GZipStream(reader, System.IO.Compression.CompressionMode.Decompress))
            {
                return CommonReadXmlFile(gzStr, null, prm, pd);
            }
        }

        /// <summary>
        /// Parses the xz-decompressed content as XMLTV. Unlike the gzip path it does not rewind, so
        /// it starts from the position DetectType left, which is 0.
        /// </summary>
        static EpgImportResult ReadXzXmlTv(Stream reader, IProgressDisplay pd, ref string error, EpgImportParams prm)
        {
            using (var gzStr = new SharpCompress.Compressors.Xz.XZStream(reader))
            {
                return CommonReadXmlFile(gzStr, null, prm, pd);
            }
        }

        /// <summary>
        /// Entries over 100000 bytes, or any entry when bUseXmlReaderAlways is false, are extracted
        /// to a temporary file. Smaller ones go to a MemoryStream sized to the entry. In the
        /// temporary-file path an exception is logged and null is returned.
        /// </summary>
        static EpgImportResult ReadXmlTvFromZip(System.IO.Compression.ZipArchiveEntry ent, IProgressDisplay pd, EpgImportParams prm)
        {
            EpgImportResult res = null;

            if ((ent.Length > 100000) || !bUseXmlReaderAlways)
            {
                PclFile tmpfile = NoPCL.API.Owner.File_GetTempFile();

                try
                {
                    using (Stream tmpfileStream = tmpfile.CreateStreamForWrite())
                    {
                        ExchangeHub.FileFunctions.ZipArchiveEntryToStream(ent, tmpfileStream);

                        if (pd != null)
                            pd.IProgressDisplay_Inc();

                        // With the default stream reader, the temporary file is parsed while still
                        // open, after rewinding. Otherwise it is closed first and handed over as a
                        // file.
                        if (bUseXmlReaderAlways)
                        {
                            tmpfileStream.Position = 0;
                            res = CommonReadXmlFile(tmpfileStream, null, prm, pd);
                        }
                    }

                    tmpfile.AfterCloseLastStream();

                    if (!bUseXmlReaderAlways)
                    {
                        res = CommonReadXmlFile(null, tmpfile, prm, pd);
                    }
                }
                catch (Exception ex)
                {
                    ExchangeHub.TaskManager._m.m_Log.WriteLine(String.Format("Error! ReadXmlTvFromZip/File{0}", ex.Message));
                }

                // The temporary file is deleted whether or not parsing succeeded, and a failure to
                // delete is ignored.
                try
                {
                    tmpfile.DeleteFile();
                }
                catch
                {
                }
            }
            else
            {
                // The cast to int cannot overflow, because this branch only takes entries of at
                // most 100000 bytes.
                using (MemoryStream ms = new MemoryStream((int)ent.Length))
                {
                    ExchangeHub.FileFunctions.ZipArchiveEntryToStream(ent, ms);
                    ms.Position = 0;
                    if (pd != null) pd.IProgressDisplay_Inc();
                    res = CommonReadXmlFile(ms, null, prm, pd);
                }
            }

            return res;
        }


        /// <summary>
        /// Builds a folder under the system temp path, named "ProgJTVExtractor" plus the binary
        /// form of the current UTC time. It removes any folder already there and creates a new one.
        /// Returns the path with no trailing separator, or null when creation fails.
        /// </summary>
        static string GetTempDirecotry()
        {
            string basedir = System.IO.Path.GetTempPath();

            // Appends the separator so the folder name is not glued onto the last segment of the
            // temp path.
            if (basedir[basedir.Length - 1] != NoPCL.API.DirectorySeparatorChar)
                basedir = basedir + NoPCL.API.DirectorySeparatorChar;

            string UniqueFolderStr = "ProgJTVExtractor" + System.DateTime.UtcNow.ToBinary().ToString();

            string baseTmpStoragePath = basedir + UniqueFolderStr;

            try
            {
                if (System.IO.Directory.Exists(baseTmpStoragePath))
                    System.IO.Directory.Delete(baseTmpStoragePath, true);
            }
            catch
            {
            }

            try
            {
                System.IO.Directory.CreateDirectory(baseTmpStoragePath);
            }
            catch
            {
                return null;
            }

            return baseTmpStoragePath;
        }

        /// <summary>
        /// Reads a zip given either as an open stream or, when stream is null, by the path of
        /// zipFile. In the path case, entry names are decoded with code page 866. Returns null for
        /// an empty archive. Any exception also returns null and sets error.
        /// </summary>
        static EpgImportResult ReadFromZip(PclFile zipFile, Stream stream, IProgressDisplay pd, ref string error, EpgImportParams prm)
        {
            try
            {
                System.Text.Encoding enc = Tools.Encodings.GetEncoding(866);
                using (var zip = (stream == null) ? System.IO.Compression.ZipFile.Open(zipFile.GetLongFileName(), System.IO.Compression.ZipArchiveMode.Read, enc) : new System.IO.Compression.ZipArchive(stream))
                {
                    int NdxCounter = 0;
                    int PdtCounter = 0;

                    System.IO.Compression.ZipArchiveEntry en_stored = null;

                    // Scans entries in archive order, and the first .xml or .xmltv entry is parsed
                    // and returned at once. Otherwise the scan stops as soon as at least one .ndx
                    // and one .pdt have been seen. Example: [readme.txt, a.ndx, a.pdt, b.xml]
                    // stops at a.pdt and is read as JTV, so b.xml is never reached.
                    foreach (var en1 in zip.Entries)
                    {
                        en_stored = en1;
                        string ext1 = Tools.CfgString.ToLower(Path.GetExtension(en1.Name));
                        if (ext1 == ".ndx") NdxCounter++;
                        if (ext1 == ".pdt") PdtCounter++;

                        if ((ext1 == ".xml") || (ext1 == ".xmltv"))
                        {
                            return ReadXmlTvFromZip(en1, pd, prm);
                        }

                        if ((NdxCounter > 0) && (PdtCounter > 0)) break;
                    }

                    if ((NdxCounter > 0) && (PdtCounter > 0)) return JtvImport.ReadJTV(zip, pd, ref error);

                    // With no XML entry and no JTV pair, the last entry of the archive is tried as
                    // XMLTV. For [notes.txt, guide.dat] that is guide.dat.
                    if (en_stored != null)
                        return ReadXmlTvFromZip(en_stored, pd, prm);
                }
            }
            catch (Exception ex)
            {
                error = "Unzipping file error!";
                ExchangeHub.TaskManager._m.m_Log.WriteLine("Error! Crash in ReadFromZip. " + ex.Message + "\n" + (ex.InnerException == null ? "" : ex.InnerException.ToString()));
            }

            return null;
        }


        /// <summary>
        /// A stream supplied by the caller takes priority and is left open. Otherwise file is
        /// opened and wrapped in a BufferedStream, and both are disposed at the end. url only
        /// supplies the name for extension detection when file is null. Any exception is logged and
        /// gives null. error receives a message for unsupported or undersized input and from the
        /// zip and JTV readers.
        /// </summary>
        public static EpgImportResult ReadEpgFile(PclFile file, Stream stream, string url, IProgressDisplay pd, ref string error, EpgImportParams prm)
        {
            EpgImportResult ret = null;

            Stream Incapsulate = null;
            Stream IncapsulateOriginal = null;

            try
            {
                Incapsulate = stream;

                if (Incapsulate == null)
                {
                    IncapsulateOriginal = file.OpenExistsStreamForRead();
                    Incapsulate = new BufferedStream(IncapsulateOriginal);
                }

                // Only input opened here is size-checked: fewer than 100 bytes is rejected as
                // unsupported, while a caller's stream is never measured.
                if ((stream == null) && (Incapsulate.Length < 100))
                {
                    ExchangeHub.TaskManager._m.m_Log.WriteLine("Error! ReaderEpg Size too small ");
                    error = TALSALIA.Loc.g.GetString("Format not supported");
                }
                else
                {
                    EType FileType = DetectType(Incapsulate, (file == null) ? url : file.GetShortFileName2());

                    // GetTotalMemory(true) forces a collection first, so the logged figure is the
                    // growth caused by the import. The shift by 20 turns bytes into whole MB; for
                    // example, 5,500,000 bytes gives 5.
                    long Mem1 = GC.GetTotalMemory(true);

                    switch (FileType)
                    {
                        case EType.xmltv:
                            ret = CommonReadXmlFile(Incapsulate, file, prm, pd);
                            break;
                        case EType.GZ2:
                            ret = ReadGzXmlTv(Incapsulate, pd, ref error, prm);
                            break;
                        case EType.XZ:
                            ret = ReadXzXmlTv(Incapsulate, pd, ref error, prm);
                            break;
                        case EType.jtv:
                            // This case reads every .ndx/.pdt pair in the directory of file, so it
                            // needs file rather than a url. The opened stream is closed first,
                            // because JtvImport opens the files itself.
                            Incapsulate.Close();
                            ret = JtvImport.ReadJTV(Path.GetDirectoryName(file.GetLongFileName()) + NoPCL.API.DirectorySeparatorChar, pd, ref error);
                            // The JTV and zip results go through PreImportItems2 with the URL,
                            // alias and provider from prm, plus a flag for whether a provider is
                            // set. The XML readers receive prm directly instead.
                            ret = EPG.EpgInstance.PreImportItems2(ret, prm.m_Url, prm.m_Alias, prm._ProviderOrNull, prm._ProviderOrNull != null);
                            break;
                        case EType.Zip:
                            // When no stream was supplied, ReadFromZip reopens the archive by
                            // path, so the buffered stream opened here is closed first. A caller's
                            // stream is left open and read directly.
                            if (stream == null)
                                Incapsulate.Close();
                            ret = ReadFromZip(file, stream, pd, ref error, prm);
                            ret = EPG.EpgInstance.PreImportItems2(ret, prm.m_Url, prm.m_Alias, prm._ProviderOrNull, prm._ProviderOrNull != null);
                            break;
                        default:
                            error = TALSALIA.Loc.g.GetString("Format not supported");
                            break;
                    }

                    System.GC.Collect();
                    long Mem2 = System.GC.GetTotalMemory(false);
                    ExchangeHub.TaskManager._m.m_Log.WriteLine("Import add mem (MB) :" + ((Mem2 - Mem1) >> 20));
                }
            }
            catch (Exception ex)
            {
                ExchangeHub.TaskManager._m.m_Log.WriteLine("Error! ReaderEpg Crash " + ex.Message);
                ret = null;
            }

            // Only streams this method opened are disposed. Each disposal is guarded so that a
            // failure there cannot replace the result. AfterCloseLastStream is called on file once
            // its underlying stream is released.
            if ((Incapsulate != null) && (Incapsulate != stream))
            {
                try
                {
                    if (Incapsulate != null)
                        Incapsulate.Dispose();
                }
                catch
                {

                }

                try
                {
                    if (IncapsulateOriginal != null)
                    {
                        IncapsulateOriginal.Dispose();
                        file.AfterCloseLastStream();
                    }
                }
                catch
                {

                }
            }

            return ret;
        }

        /// <summary>
        /// Разделил для возможного использования раздельно
        /// </summary>
        static EpgImportResult CommonReadXmlFile(Stream stream, PclFile file, EpgImportParams prm, IProgressDisplay pd)
        {
            EpgImportResult ret = null;

            // With the default setting this block is skipped, and only XmlTVImportXmlReader below
            // runs. Otherwise U8XmlReader is tried first, on file when one is given or else on a
            // temporary copy of stream. A null result, including one left by an exception, falls
            // back to XmlTVImportXmlReader.
            if (!bUseXmlReaderAlways)
            {
                if (file != null)
                {
                    EPG.Data.Xml.U8XmlReader r22 = new EPG.Data.Xml.U8XmlReader(pd);
                    ret = r22.ReadXmlFile(file, prm);
                }
                else
                {
                    DateTime tstart = DateTime.UtcNow;

                    PclFile tmpfile = NoPCL.API.Owner.File_GetTempFile();

                    try
                    {
                        using (Stream tmpfileStream = tmpfile.CreateStreamForWrite())
                        {
                            stream.CopyTo(tmpfileStream);
                            pd.IProgressDisplay_Inc();
                        }

                        tmpfile.AfterCloseLastStream();
                        ExchangeHub.TaskManager._m.m_Log.WriteLine("Write file for U3 import " + ((int)(DateTime.UtcNow - tstart).TotalMilliseconds).ToString());

                        EPG.Data.Xml.U8XmlReader r12 = new EPG.Data.Xml.U8XmlReader(pd);
                        ret = r12.ReadXmlFile(tmpfile, prm);
                    }
                    catch (Exception ex)
                    {
                        ExchangeHub.TaskManager._m.m_Log.WriteLine(String.Format("Error! ReadXmlTvFromZip/File{0}", ex.Message));
                    }

                    try
                    {
                        tmpfile.DeleteFile();
                    }
                    catch
                    {
                    }
                }
            }

            if (ret == null)
            {
                if (!bUseXmlReaderAlways)
                {
                    ExchangeHub.TaskManager._m.m_Log.WriteLine("Use XmlReader");
                }

                EPG.Data.Xml.XmlTVImportXmlReader r = new EPG.Data.Xml.XmlTVImportXmlReader(pd);
                ret = r.ReadXmlFile(stream, file, prm);
            }

            return ret;
        }
    }


    /// <summary>
    /// Carries the source URL, the alias and the provider (null when there is none), which the
    /// readers and PreImportItems2 receive.
    /// </summary>
    public class EpgImportParams
    {
        public BaseTypes.EpgAliasFileID m_Alias;
        public Providers.Provider _ProviderOrNull;
        public string m_Url;
    }

    /// <summary>
    /// The import result is the list of channels itself. Each ImportEpgChannel holds its captions,
    /// ID and sorted events.
    /// </summary>
    public class EpgImportResult : List<ImportEpgChannel>
    {
        public static EpgImportResult RequestOnlyChannels(Providers.Provider p)
        {
            EpgImportResult ret = new EpgImportResult();
            return ret;
        }

        public void AssignStateWithoutList(EpgImportResult res)
        {
        }
    }
}
