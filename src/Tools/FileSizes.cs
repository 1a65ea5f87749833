using System.IO;
using NoPCL;

namespace Tools
{
    /// <summary>
    /// How much disk the application's data takes, by kind.
    /// </summary>
    public class FileSizes
    {
        public long ChannelsBase;
        public long GuideBase;
        public long Logos;
        public long Logs;
        public long RecordedFiles;
        public long TimeshiftFiles;

        private static long FolderSize(string path)
        {
            long size = 0;
            try
            {
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                    foreach (string f in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                        size += new FileInfo(f).Length;
            }
            catch
            {
            }
            return size;
        }

        public static FileSizes Collect(PclFolder logs, PclFolder records, PclFolder timeshift)
        {
            return new FileSizes
            {
                ChannelsBase = FolderSize(MyFolders.GetChannelsPath().GetPath()),
                GuideBase = FolderSize(MyFolders.GetDataPath().OpenOrCreateFolder("EPG")?.GetPath()),
                Logos = FolderSize(ExchangeHub.LogosDownloader.GetRootFolder().GetPath()),
                Logs = FolderSize(logs?.GetPath()),
                RecordedFiles = FolderSize(records?.GetPath()),
                TimeshiftFiles = FolderSize(timeshift?.GetPath())
            };
        }
    }
}
