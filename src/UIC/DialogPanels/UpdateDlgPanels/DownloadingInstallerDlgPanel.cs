using System.IO;
using ExchangeHub.AppUpdate;

namespace UIC.DialogPanels.UpdateDlgPanels
{
    /// <summary>
    /// Downloads the installer of a new version (url, else ObjectParam's VersionParams.InstallerUrl)
    /// into the platform's download file (fileName, else the URL's file name) and hands it to the
    /// platform installer.
    /// </summary>
    public class DownloadingInstallerDlgPanel : DownloadingBaseDlgPanel
    {
        readonly string _Url;
        string _FileName;

        public DownloadingInstallerDlgPanel(ContextParams cp, DlgPanelInitParams imps, string url, string fileName) : base(cp, imps)
        {
            _Url = !string.IsNullOrEmpty(url) ? url : (_Params.ObjectParam as VersionParams)?.InstallerUrl;
            _FileName = fileName;
            if (string.IsNullOrEmpty(_Url))
            {
                _Status.SetText(TALSALIA.Loc.g.GetString("Error"));
                _Status.SetErrorColor();
            }
        }

        public override void AfterCreateLeftPanel()
        {
            StartDownload(_Url);
        }

        protected override string OnDownloaded(MemoryStream data)
        {
            string baseName = string.IsNullOrEmpty(_FileName) ? Path.GetFileName(new System.Uri(_Url).LocalPath) : _FileName;
            string fname = PlatformDepended.API.Installer.GetFileNameForDownload(baseName) ?? Path.Combine(Path.GetTempPath(), baseName);
            using (var f = File.Create(fname))
                data.CopyTo(f);
            _FileName = fname;
            return null;
        }

        protected override void AfterSuccess()
        {
            PlatformDepended.API.Installer.InstallApk(_FileName);
            base.AfterSuccess();
        }

        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Download");
        }

        public override string GetOKButtonCaptionOrNull()
        {
            return NO_OK_BUTTON;
        }
    }
}
