/*
 * Finds and caches the application's folders: data root, logs, channels and application folder,
 * and prepares the record folder. The data root defaults to the platform app-data folder but is
 * redirected by a "datapath.ini" in that default folder, which SetDataFolderForNextStart writes or
 * deletes. The ini is read only while _RootPath is still null, so a change takes effect on a later
 * start. CheckDirectories creates the expected layout (Channels, Transponders, Transponders\IPTV)
 * and resets the cached channels folder so it follows the checked root.
 */
using System;
using System.IO;
using static TALSALIA.PlatformDepended;
using NoPCL;
using NoPCLImp;
using TALSALIA.Customization;

namespace Tools
{
    public class MyFolders
    {
        /// <summary>
        /// Cleared by the first CheckDirectories call, so GetDataPath validates a root at most once
        /// per process.
        /// </summary>
        private static bool bIsNotPathChecked = true;

        public const string CommonIniFileName = "ProgTV.ini";
        public const string OsDependedMaskIniFileName = "ProgTV.*.ini";
        /// <summary>
        /// Builds "ProgTV." plus the device model id plus ".ini", a name that
        /// OsDependedMaskIniFileName matches.
        /// </summary>
        public static string OsDependedIniFileName
        {
            get
            {
                // generate platform depended config file name
                return Path.GetFileNameWithoutExtension(CommonIniFileName) +
                    "." + TALSALIA.PlatformDepended.PlatformDeviceInfo.GetDeviceModelID() +
                    Path.GetExtension(CommonIniFileName);
            }
        }

        public const string ProgResources = "ProgResources";
        public const string ProgResourcesImages = ProgResources+@"\Images";
        public static string ProgResourcesLoc = ProgResources + @"\Localization";
        public static bool IsSdcardMode = false;


        
        /// <summary>
        /// On first use, reads [Main] path from datapath.ini and adopts it only if CheckDirectories
        /// succeeds there. If no check has run yet, the default root is checked, and on failure
        /// MyDocuments is used without checking it. When the ini folder failed its check the flag
        /// is already cleared, so the default root is returned unchecked.
        /// </summary>
        public static PclFolder GetDataPath()
        {
            if (_RootPath == null)
            {
                _RootPath = TALSALIA.PlatformDepended.FileSystem.GetDefaultAppDataFolder();

                try
                {
                    // special case: use changed location for application data
                    PclFile desirableFile = _RootPath.OpenFileInfo("datapath.ini");
                    if (desirableFile.IsExists())
                    {
                        var lockrootPathIni = new NetIniFile(desirableFile, 
                            true, null);
                        var str = lockrootPathIni.ReadString("Main", "path", "");
                        if (!string.IsNullOrEmpty(str))
                        {
                            // The folder built from the ini path is used only for the check; the
                            // stored root comes from Folder_FromPath.
                            var desFolder = new PclFolderImp(str);
                            if (CheckDirectories(desFolder))
                            {
                                _RootPath = API.Owner.Folder_FromPath(str);
                            }
                        }
                    }
                }
                catch 
                {
                }
            }

            if (bIsNotPathChecked)
                if (!CheckDirectories(_RootPath))
                    _RootPath = API.Owner.Folder_FromPath(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));

            return _RootPath;
        }

        /// <summary>
        /// An empty path or the default folder deletes the ini so the next start uses the default;
        /// any other path is written to [Main] path. Errors are ignored, and the current _RootPath
        /// is not changed.
        /// </summary>
        public static void SetDataFolderForNextStart(string path)
        {
            var defroot = TALSALIA.PlatformDepended.FileSystem.GetDefaultAppDataFolder();
            PclFile desirableFile = defroot.OpenFileInfo("datapath.ini");
            if (string.IsNullOrEmpty(path) || path == defroot.GetPath())
            {
                try
                {
                    if (desirableFile.IsExists())
                        desirableFile.DeleteFile();
                }
                catch { }
            }
            else
            {
                try
                {
                    var lockrootPathIni = new NetIniFile(desirableFile, 
                        true, null);
                    lockrootPathIni.WriteString("Main", "path", path);
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns the cached log folder without creating it, so it stays null until GetLogsPath
        /// has run.
        /// </summary>
        public static PclFolder PublicLogPath
        {
            get { return _LogPath; }
        }

        /// <summary>
        /// Tries the configured log path, then the platform's default logs folder, then "Logs"
        /// under the data root. Only a non-null result is cached, so after total failure the next
        /// call tries again.
        /// </summary>
        public static PclFolder GetLogsPath()
        {
            if (_LogPath == null)
            {
                string configLogPath = TALSALIA.Engines.Settings.CpcEnginesOptions.GetConfigLogPath();
                if (string.IsNullOrEmpty(configLogPath))
                {
                    configLogPath = TALSALIA.PlatformDepended.FileSystem.GetDefaultLogsFolder();
                    if (!string.IsNullOrEmpty(configLogPath))
                        _LogPath = new PclFolderImp(configLogPath);
                    if (_LogPath == null)
                    {
                        try
                        {
                            _LogPath = (GetDataPath()).OpenOrCreateFolder("Logs");
                        }
                        catch { }
                        if (_LogPath == null)
                            Console.WriteLine("Error in logs directory crating");
                    }
                }
                else
                    _LogPath = new PclFolderImp(configLogPath);
            }
            return _LogPath;
        }
        private static PclFolder _LogPath = null;

        /// <summary>
        /// root is used only on the first call; later calls return the cached folder whatever root
        /// is passed. CheckDirectories clears the cache first so it is rebuilt under the root being
        /// checked.
        /// </summary>
        public static PclFolder GetChannelsPath(PclFolder root = null)
        {
            if (root == null)
                root = GetDataPath();
            if (_ChannelsPath == null)
            {
                _ChannelsPath = root.OpenOrCreateFolder("Channels");
            }
            return _ChannelsPath;
        }
        private static PclFolder _RootPath;
        private static PclFolder _ChannelsPath = null;

        /// <summary>
        /// On Windows platforms this is the executable's base folder; elsewhere it is the data
        /// root.
        /// </summary>
        public static PclFolder GetApplicationPath()
        {
            if (GlobalCPC.IsAnyWindowsCpcPlatform)
                return new PclFolderImp(System.AppDomain.CurrentDomain.BaseDirectory);
            return GetDataPath();
        }

        /// <summary>
        /// An empty subfolder checks rootfolder itself. OpenOrCreateFolder runs outside the try, so
        /// its exceptions reach the caller.
        /// </summary>
        private static bool CheckOrCreateDirecotry(PclFolder rootfolder, string subfolder)
        {
            if (!string.IsNullOrEmpty(subfolder))
                rootfolder = rootfolder.OpenOrCreateFolder(subfolder);
            try
            {
                if (!rootfolder.DirectoryExists())
                    rootfolder.CreateDirectory();
            }
            catch (Exception ex)
            {
                Console.WriteLine("CheckOrCreateDirectory Error! " + ex.ToString());
                return false;
            }
            return true;
        }

        public static bool CheckOrInitTvSourcesTemplateDirectory(PclFolder root, bool force = false)
        {
            return true;
        }

        /// <summary>
        /// Writes content to TvSourcesTemplates/&lt;name&gt;.tvst as UTF-8, turning each '|' into
        /// CRLF, so "a|b" becomes two lines. Errors are ignored.
        /// </summary>
        public static void InstallTvstFile(string name, string content)
        {
            try
            {
                NoPCL.PclFolder folder = GetDataPath().OpenOrCreateFolder("TvSourcesTemplates");
                NoPCL.PclFile fcopy = folder.OpenFileInfo(name + ".tvst");
                string res = content.Replace("|", "\r\n");
                fcopy.WriteAllTextUtf8(res);
            }
            catch {  }
        }

        private static bool CheckDirectories(PclFolder root)
        {
            // Clearing the flag first means even a failed check counts as done for GetDataPath.
            bIsNotPathChecked = false;
            _ChannelsPath = null;
            if (!CheckOrCreateDirecotry(root, "")) return false;
            GetChannelsPath(root);
            PclFolder trp = root.OpenOrCreateFolder("Transponders");
            if (trp != null)
            {
                // special directory for IPTV sources
                if (!CheckOrCreateDirecotry(trp, "")) return false;
                if (!CheckOrCreateDirecotry(trp, "IPTV")) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true at once if the record folder exists; otherwise builds its path one
        /// component at a time, creating missing parts, and reports whether it exists afterwards.
        /// </summary>
        public static bool CheckAndCreateRecordPath()
        {
            if (Directory.Exists(TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath))
                return true;
            try
            {
                // An empty or one-character record path creates nothing.
                if (TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath.Length > 1)
                {
                    string root = GetDataPath().GetPath();
                    string[] comps = TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath.Split(API.DirectorySeparatorChar); //we using "/" as a link to root file or sdcard folder
                    string curpath = "";
                    for (int i = 0; i < comps.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(comps[i]))
                        {
                            if (curpath.Length > 0)
                                curpath += API.DirectorySeparatorChar;
                            else
                                if (GlobalCPC.IsAnyIOSPlatform)
                                    curpath = Path.DirectorySeparatorChar.ToString();
                            curpath += comps[i];
                            int len = Math.Min(root.Length, curpath.Length);
                            // Components that are still a prefix of the data root are skipped.
                            // With '\\' as separator and root "C:\Data", "C:" is skipped while
                            // "C:\Data\Rec" is longer than root and is created if missing.
                            if (!(curpath.Length <= len && len > 1 && root.Substring(0, len) == curpath.Substring(0, len)))
                                try
                                {
                                    if (!Directory.Exists(curpath))
                                        Directory.CreateDirectory(curpath);
                                }
                                catch { }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return Directory.Exists(TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath);
        }

        /// <summary>
        /// Returns the part of fname after folder when fname starts with folder and is strictly
        /// longer; otherwise "". Folder "D:\Rec" and fname "D:\Rec\a.ts" give "\a.ts".
        /// </summary>
        public static string GetFileNameInFolder(string folder, string fname)
        {
            if (string.IsNullOrEmpty(fname))
                return "";
            if (string.IsNullOrEmpty(folder) || folder.Length >= fname.Length)
                return "";
            if (fname.Substring(0, folder.Length) == folder)
                return fname.Substring(folder.Length);
            return "";
        }

        /// <summary>
        /// Tries RecordPath, then m_SecondFolder, and keeps fname unchanged if neither matches. A
        /// leading separator is removed, so "D:\Rec\a.ts" becomes "a.ts".
        /// </summary>
        public static string RemoveRecordPathIfNeed(string fname)
        {
            string fn = GetFileNameInFolder(TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath, fname);
            if (string.IsNullOrEmpty(fn))
            {
                fn = GetFileNameInFolder(TALSALIA.Engines.Settings.EnginesSettings.Record.m_SecondFolder, fname);
                if (string.IsNullOrEmpty(fn))
                    fn = fname;
            }
            if (!string.IsNullOrEmpty(fn) && fn[0] == Path.DirectorySeparatorChar)
                fn = fn.Substring(1);
            return fn;
        }

        public static long DefaultSplitSize = 0;
    }
}
