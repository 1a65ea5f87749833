/*
 * Provides file and folder helpers: byte-by-byte file comparison, copying and moving folder trees
 * through the PclFolder/PclFile layer, zip extraction and creation, and small stream utilities.
 * Copy and move handle subfolders before the files of the current folder, stop at the first
 * failure and return a text naming what failed, or null on success. Both zip extraction paths
 * resolve each entry's target and skip any entry that IsInsideFolder places outside the
 * destination. Errors are logged or swallowed rather than thrown, so callers learn of failure only
 * from return values or the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using TALSALIA;
using ExchangeHub;
using NoPCL;

namespace Tools
{
    public class MyFileFunctions
    {
        /// <summary>
        /// Returns true only when both files exist, have equal length and match byte for byte; any
        /// exception gives false. Files of 3 and 4 bytes return false before any byte is read.
        /// </summary>
        public static bool CompareFiles(PclFile fname1, PclFile fname2)
        {
            try
            {
                if (!fname1.IsExists())
                    return false;
                if (!fname2.IsExists())
                    return false;

                using (Stream stream1 = fname1.OpenExistsStreamForRead())
                {
                    using (Stream stream2 = fname2.OpenExistsStreamForRead())
                    {
                        long l = stream1.Length;
                        if (l != stream2.Length)
                            return false;
                        // Counting down from the shared length reads exactly that many bytes from
                        // each stream, so no end-of-stream check is needed.
                        for (long i = l; i>0; i--)
                            if (stream1.ReadByte() != stream2.ReadByte())
                                return false;
                    }
                    // Runs after the inner using has closed stream2, so AfterCloseLastStream sees
                    // the stream already closed; fname1's call likewise follows its own using.
                    fname2.AfterCloseLastStream();
                }
                fname1.AfterCloseLastStream();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the files directly inside the folder and does not descend into subfolders. The
        /// first failure silently ends the loop and leaves the remaining files in place.
        /// </summary>
        public static void RemoveAllFilesInDirectory(PclFolder path)
        {
            try
            {
                string[] arr = path.GetShortFileNames("*.*");
                foreach (string fname in arr)
                {
                    path.OpenFileInfo(fname).DeleteFile();
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies sr's files into dest and, when recursion is set, first mirrors every subfolder
        /// into a matching folder created under dest. Returns null on success, or a text describing
        /// the first failure, after which nothing more is copied.
        /// </summary>
        public static string CopyAllDirectory(PclFolder sr, PclFolder dest, bool recursion)
        {
            if (recursion) 
            {
                string[] arr = sr.GetDirectoriesShortNames();
                foreach (string spath in arr)
                {
                    // Skips the self and parent entries so recursion cannot loop back onto the
                    // same or a higher folder.
                    if (spath != "." && spath != "..")
                    {
                        PclFolder di = dest.OpenOrCreateFolder(spath);
                        try
                        {
                            string res = CopyAllDirectory(sr.OpenDirInfo(spath), di, recursion);
                            if (res != null)
                                return res;
                        }
                        catch
                        {
                            // A throw from the recursive call is reported as "subfolder to
                            // destination"; failures that SafeFileCopy catches come back as its
                            // own string through res instead.
                            return spath + " to " + di;
                        }
                    }
                }
            }
            string[] arr2 = sr.GetShortFileNames("*.*");
            foreach (string fname in arr2)
            {
                string res = SafeFileCopy(sr, dest, fname, true);
                if (res != null)
                    return res;
            }
            return null;
        }

        /// <summary>
        /// Moves the whole tree from sr into dest and then deletes sr. Recursion is depth first, so
        /// each subfolder is emptied and deleted before its parent's files are moved and the parent
        /// itself is removed. A missing source counts as success and returns null.
        /// </summary>
        public static string MoveAllDirectoryAndDelFolder(PclFolder sr, PclFolder dest)
        {
            if (!sr.DirectoryExists())
                return null;
            string[] arr = sr.GetDirectoriesShortNames();
            foreach (string spath in arr)
            {
                if (spath != "." && spath != "..")
                {
                    PclFolder di = dest.OpenOrCreateFolder(spath);
                    try
                    {
                        string res = MoveAllDirectoryAndDelFolder(sr.OpenDirInfo(spath), di);
                        if (res != null)
                            return res;
                    }
                    catch
                    {
                        return spath + " to " + di;
                    }
                }
            }
            try
            {
                string[] arr2 = sr.GetShortFileNames("*.*");
                foreach (string fname in arr2)
                {
                    string res = SafeFileMove(sr, dest, fname, true);
                    if (res != null)
                        return res;
                }
                // Reached only when every file moved, since any failure string returns earlier; by
                // then the recursive calls have already deleted the subfolders.
                sr.DeleteDirectory();
            }
            catch
            {
                // A failure listing the files or deleting the folder is reported only as "error",
                // without a path.
                return "error";
            }
            return null;
        }

        /// <summary>
        /// Works on full paths built from each folder's GetPath plus the name, using System.IO.File
        /// directly. A missing source is not an error and returns null. File.Move without an
        /// overwrite flag throws when the destination exists, which shows up as the "source &gt;
        /// destination" string.
        /// </summary>
        public static string SafeFileMove(PclFolder sr, PclFolder dest, string fname, bool waitFinal)
        {
            string semiFull = Path.Combine(sr.GetPath(), fname);
            string destFname = Path.Combine(dest.GetPath(), fname);
            try
            {
                if (File.Exists(semiFull))
                    File.Move(semiFull, destFname);
            }
            catch
            {
                return semiFull + " > " + destFname;
            }
            return null;
        }

        /// <summary>
        /// With waitFinal the copy is made by opening both files and copying the bytes here;
        /// otherwise PclFile.CopyTo does it. A missing source returns null; any exception returns
        /// "long source name &gt; long destination name".
        /// </summary>
        public static string SafeFileCopy(PclFolder sr, PclFolder dest, string fname, bool waitFinal)
        {
            PclFile sfile = sr.OpenFileInfo(fname);
            PclFile dfile = dest.OpenFileInfo(fname);
            try
            {
                if (sfile.IsExists())
                {
                    if (waitFinal)
                    {
                        using (Stream s = dfile.CreateStreamForWrite())
                        {
                            using (Stream _in = sfile.OpenExistsStreamForRead())
                                MyCopyTo(_in, s);
                            // Called once the read stream's using has ended but while the write
                            // stream is still open; the destination's call follows after its own
                            // using closes.
                            sfile.AfterCloseLastStream();
                        }
                        dfile.AfterCloseLastStream();
                    }
                    else
                        sfile.CopyTo(dfile);
                }
            }
            catch
            {
                return sfile.GetLongFileName() + " > " + dfile.GetLongFileName();
            }
            return null;
        }

        private static void MyCopyTo(Stream input, Stream output)
        {
            input.CopyTo(output);
        }

        /// <summary>
        /// Setting XmlResolver to null stops the reader from fetching external resources, such as
        /// DTDs or external entities, that the XML refers to.
        /// </summary>
        public static XmlReader CreateXmlReader(TextReader s)
        {
            XmlTextReader reader = new XmlTextReader(s);
            reader.XmlResolver = null;
            return reader;
        }

        /// <summary>
        /// Opens the archive from disk and hands it to the overload below. Failure to open or read
        /// it is logged and gives false.
        /// </summary>
        public static bool ExtractZip(string zipFileName, string destPath)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(zipFileName))
                    return ExtractZip(zip, destPath);
            }
            catch (Exception ex)
            {
                TaskManager._m.m_Log.WriteLine("zip Extract error! " + ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Returns true once every entry has been visited, even if some entries failed, because
        /// per-entry errors are only logged. It returns false when enumerating the entries throws,
        /// or at once when an entry has an empty name, which also leaves the later entries
        /// unextracted.
        /// </summary>
        public static bool ExtractZip(ZipArchive zip, string destPath)
        {
            bool res = false;
            try
            {
                foreach (var zipEntry in zip.Entries)
                {
                    try
                    {
                        string fullname = zipEntry.FullName;
                        if (string.IsNullOrEmpty(fullname))
                            return false;
                        // Zip names use '/' and a trailing '/' marks a folder entry; "a/b/"
                        // becomes destPath plus a, b and a trailing separator, which is trimmed
                        // below.
                        bool isdir = fullname[fullname.Length - 1] == '/';
                        fullname = fullname.Replace('/', Path.DirectorySeparatorChar);
                        fullname = Path.Combine(destPath, fullname);
                        // An entry such as "../x.txt" resolves outside destPath, so it is logged
                        // and skipped instead of written.
                        if (!IsInsideFolder(destPath, fullname))
                        {
                            TaskManager._m.m_Log.WriteLine("unzip error! " + zipEntry.FullName + " - entry is outside of the destination folder");
                            continue;
                        }
                        if (isdir)
                        {
                            fullname = fullname.Substring(0, fullname.Length - 1);
                            if (!Directory.Exists(fullname))
                                Directory.CreateDirectory(fullname);
                        }
                        else
                        {
                            string parentDir = Path.GetDirectoryName(fullname);
                            if (!string.IsNullOrEmpty(parentDir))
                                Directory.CreateDirectory(parentDir);
                            // Existing files at the target are overwritten.
                            zipEntry.ExtractToFile(fullname, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        TaskManager._m.m_Log.WriteLine("unzip error! " + zipEntry.FullName + " - " + ex.Message);
                    }
                }
                res = true;
            }
            catch (Exception ex)
            {
                TaskManager._m.m_Log.WriteLine("zip Extract error! " + ex.Message);
            }
            return res;
        }

        /// <summary>
        /// Requires a seekable stream: its Length sizes the buffer and Position is reset to 0, so
        /// bytes already read by the caller are included. An empty stream yields an empty array.
        /// </summary>
        public static string[] ReadAllLines(Stream stream)
        {
            List<string> lines = new List<string>();

            using (MemoryStream ms = new MemoryStream((int)stream.Length))
            {
                stream.Position = 0;
                stream.CopyTo(ms);
                ms.Position = 0;
                using (StreamReader tsr = new StreamReader(ms))
                    while (!tsr.EndOfStream)
                        lines.Add(tsr.ReadLine());
            }

            return lines.ToArray();
        }

        /// <summary>
        /// Writes the whole stream from position 0, replacing any existing destFile; errors are
        /// only logged.
        /// </summary>
        public static void StreamToFile(Stream _in, string destFile)
        {
            try
            {
                using (FileStream _out = new FileStream(destFile, FileMode.Create, FileAccess.Write))
                {
                    _in.Position = 0;
                    _in.CopyTo(_out);
                }
            }
            catch (Exception ex)
            {
                UILog.Log("StreamToFile Error! " + ex.ToString());
            }
        }

        /// <summary>
        /// Per-entry extraction for ZipStreamToFolder. Unlike ExtractZip it treats both '/' and
        /// '\\' as separators and as folder markers, and an empty name is handled as a file.
        /// Directory creation errors are ignored; file errors are logged.
        /// </summary>
        private static void ExtractToFile(ZipArchiveEntry en, string destfolder)
        {
            char last = en.FullName.Length > 0 ? en.FullName[en.FullName.Length - 1] : ' ';
            bool isdir = last == '/' || last == '\\';
            string fname = en.FullName.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
            string fileName = Path.Combine(destfolder, fname);
            if (!IsInsideFolder(destfolder, fileName))
            {
                UILog.Log("ExtractToFile Error! Entry is outside of the destination folder: " + en.FullName);
                return;
            }
            if (isdir)
            {
                // Drops the trailing separator left from the folder entry's name before creating
                // it.
                string ser = fileName.Remove(fileName.Length - 1);
                try
                {
                    Directory.CreateDirectory(ser);
                }
                catch { }
            }
            else
            {
                try
                {
                    string startdir = Path.GetDirectoryName(fileName);
                    if (!Directory.Exists(startdir))
                        Directory.CreateDirectory(startdir);
                    en.ExtractToFile(fileName, true);
                }
                catch (Exception ex)
                {
                    UILog.Log("ExtractToFile Error! " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form, so ".." segments collapse, then checks the target
        /// starts with the root plus a separator; the separator keeps "C:\out" from matching
        /// "C:\outside\x". For base "C:\out" and path "C:\out\..\evil.txt" the target is
        /// "C:\evil.txt", so the result is false. The comparison is ordinal and therefore
        /// case-sensitive; an empty base means the current folder, and any exception gives false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            try
            {
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
                if (!Path.EndsInDirectorySeparator(root))
                    root += Path.DirectorySeparatorChar;
                string target = Path.GetFullPath(path);
                return target.StartsWith(root, StringComparison.Ordinal);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the archive from the caller's stream and leaves the stream open. Returns null on
        /// success or the exception message; per-entry failures are logged inside ExtractToFile and
        /// never reach the result.
        /// </summary>
        public static string ZipStreamToFolder(string destfolder, Stream stream)
        {
            try
            {
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
                    foreach (ZipArchiveEntry en in zip.Entries)
                        MyFileFunctions.ExtractToFile(en, destfolder);
            }
            catch (Exception ex)
            {
                UILog.Log("ZipStreamToFolder Error! " + ex.ToString());
                return ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Adds each listed file with an entry name relative to folder, leaving the stream open.
        /// One failing file is logged and ends the loop, so later files are left out.
        /// </summary>
        public static void ZipFolderToStream(string folder, List<string> files, Stream stream)
        {
            try
            {
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                    foreach (string longFname in files)
                        ZipFileHelper(zip, folder, longFname);
            }
            catch (Exception ex)
            {
                UILog.Log("ZipFolderToStream Error! " + ex.ToString());
            }
        }

        public static void ZipFolderToStream(string folder, Stream stream)
        {
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                ZipFolderToStream(folder, folder, zip);
        }

        /// <summary>
        /// Recurses into subfolders before adding this folder's files, while root_folder stays
        /// fixed so entry names keep their full relative path. An exception is logged and abandons
        /// only the rest of the current folder level.
        /// </summary>
        private static void ZipFolderToStream(string folder, string root_folder, ZipArchive zip)
        {
            try
            {
                string[] srcdirs = Directory.GetDirectories(folder);
                foreach (string longFname in srcdirs)
                    ZipFolderToStream(longFname, root_folder, zip);

                string[] files = Directory.GetFiles(folder);
                foreach (string longFname in files)
                    ZipFileHelper(zip, root_folder, longFname);
            }
            catch (Exception ex)
            {
                UILog.Log("ZipStreamToFolder Error! " + ex.ToString());
            }
        }

        /// <summary>
        /// Cuts the root prefix by length: root "C:\data" and file "C:\data\sub\a.txt" give
        /// "\sub\a.txt", then "sub\a.txt". The entry name keeps the platform separator.
        /// </summary>
        private static void ZipFileHelper(ZipArchive zip, string root_folder, string longFname)
        {
            string shortFname = longFname.Substring(root_folder.Length);
            if (shortFname[0] == Path.DirectorySeparatorChar)
                shortFname = shortFname.Substring(1);
            using (Stream zipFile = zip.CreateEntry(shortFname).Open())
                using (FileStream os = File.OpenRead(longFname))
                    os.CopyTo(zipFile);
        }

        /// <summary>
        /// Returns userFName if it does not exist, otherwise tries "name (1).ext", "name (2).ext"
        /// and so on in the same folder. For an existing "C:\r\rec.ts" the next candidate is
        /// "C:\r\rec (1).ts". After "name (99).ext" the loop stops and returns that name even if it
        /// exists.
        /// </summary>
        public static string GenUniqFileName(string userFName)
        {
            string fname;
            int i = 0;
            do
            {
                if (i == 0)
                    fname = userFName;
                else
                {
                    string name = Path.GetFileNameWithoutExtension(userFName);
                    fname = string.Format("{0} ({1}){2}", name, i, Path.GetExtension(userFName));
                    fname = Path.Combine(Path.GetDirectoryName(userFName), fname);
                }
                i++;
            } while (File.Exists(fname) && i < 100);
            return fname;
        }
    }
}
