using System;
using System.Collections.Generic;
using System.IO;
using NoPCL;

namespace Tools
{
    /// <summary>
    /// Backup and reset of the settings: the config files of the data folder (*.ini, *.txt,
    /// *.tvst) with the channel folder go into one zip and back; logs are zipped for a report.
    /// </summary>
    public static class ExportImport
    {
        private static readonly string[] g_ConfigMasks = { "*.ini", "*.txt", "*.tvst" };

        private static List<string> ConfigFiles(PclFolder data)
        {
            List<string> files = new List<string>();
            string root = data.GetPath();
            foreach (string m in g_ConfigMasks)
                files.AddRange(Directory.GetFiles(root, m));
            string channels = MyFolders.GetChannelsPath(data).GetPath();
            if (Directory.Exists(channels))
                files.AddRange(Directory.GetFiles(channels, "*", SearchOption.AllDirectories));
            return files;
        }

        /// <summary>
        /// Null on success, else the error text.
        /// </summary>
        public static string ExportConfigsAndChannels(PclFolder data, Stream dest)
        {
            try
            {
                MyFileFunctions.ZipFolderToStream(data.GetPath(), ConfigFiles(data), dest);
                return null;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Unpacks an exported zip over the data folder; null on success, else the error text.
        /// </summary>
        public static string ImportConfigsAndChannelsFromZip(PclFolder data, Stream source)
        {
            return MyFileFunctions.ZipStreamToFolder(data.GetPath(), source);
        }

        /// <summary>
        /// Deletes the config files of the data folder, so the next start uses the defaults.
        /// </summary>
        public static void RemoveConfigs(PclFolder data)
        {
            foreach (string m in g_ConfigMasks)
                foreach (string f in Directory.GetFiles(data.GetPath(), m))
                    try { File.Delete(f); } catch { }
        }

        /// <summary>
        /// Zips the logs folder into stream, or into dest when stream is null.
        /// </summary>
        public static bool ExportLogs(PclFolder logs, PclFile dest, Stream streamOrNull)
        {
            try
            {
                if (streamOrNull != null)
                    MyFileFunctions.ZipFolderToStream(logs.GetPath(), streamOrNull);
                else
                    using (Stream s = dest.CreateStreamForWrite())
                        MyFileFunctions.ZipFolderToStream(logs.GetPath(), s);
                return true;
            }
            catch (Exception e)
            {
                TALSALIA.UILog.Log("ExportLogs " + e.Message);
                return false;
            }
        }
    }
}
