/*
 * Default installer hooks: nothing installs or deletes, and GetFileNameForDownload returns null,
 * so callers get no download path.
 */
namespace UIC.PlatformDepended
{
     public class IInstaller
    {
        public virtual void InstallApk(string fname)
        {
        }
        public virtual string GetFileNameForDownload(string basename)
        {
            return null;
        }

        public virtual void DeleteDownloadedFilesOnAppStart()
        {
        }
    }
}
