/*
 * Reads Installation.ini in the application root to decide where program data is kept. The storage
 * mode is read once and cached in a static field, and SetDataPathMode can replace it without
 * reading the file. The store path and the custom value are read from the file on every call, with
 * no caching and no exception handling.
 */
using System;

namespace CommonWin32
{
    class InstallationIni
    {
        public enum EDataFolderMode
        {
            Unknow,

            Portable,
            PerUser,
            AllUsers,
            ParamPath,
        };

        private const string INI_FILE = "Installation.ini";
        /// <summary>
        /// Unknow means "not read yet". ReadDataPathMode never returns it, so the file is read only
        /// once, unless SetDataPathMode(Unknow) forces a new read.
        /// </summary>
        private static EDataFolderMode _Mode = EDataFolderMode.Unknow;

        public static EDataFolderMode GetDataPathMode(string approot)
        {
            if (_Mode == EDataFolderMode.Unknow)
                _Mode = ReadDataPathMode(approot);
            return _Mode;
        }

        public static void SetDataPathMode(EDataFolderMode mode)
        {
            _Mode = mode;
        }

        private static EDataFolderMode ReadDataPathMode(string approot)
        {
            try
            {
                Tools.NetIniFile iniFile = new Tools.NetIniFile(new NoPCLImp.PclFolderImp(approot).OpenFileInfo(INI_FILE), true);

                // The value is compared in lower case. A missing key defaults to "All", which
                // gives AllUsers; any other text gives Portable, as does any exception while
                // reading.
                switch (iniFile.ReadString("Main", "StoreType", "All").ToLower())
                {
                    case "all":  return EDataFolderMode.AllUsers;
                    case "path": return EDataFolderMode.ParamPath;
                    case "user": return EDataFolderMode.PerUser;
                    default:     return EDataFolderMode.Portable;
                }
            }
            catch
            {
            }
            return EDataFolderMode.Portable;
        }

        public static string ReadDataFolder(string approot, string defPath)
        {
            Tools.NetIniFile iniFile = new Tools.NetIniFile(new NoPCLImp.PclFolderImp(approot).OpenFileInfo(INI_FILE), true);
            // When StorePath is absent, the caller's defPath is returned unchanged.
            string path = iniFile.ReadString("Main", "StorePath", defPath);
            return path;
        }

        public static string ReadCustomID(string approot)
        {
            Tools.NetIniFile iniFile = new Tools.NetIniFile(new NoPCLImp.PclFolderImp(approot).OpenFileInfo(INI_FILE), false);
            // Returns the Main/Custom value, or an empty string when the key is absent.
            string backupEnabled = iniFile.ReadString("Main", "Custom", "");
            return backupEnabled;
        }
    }
}
