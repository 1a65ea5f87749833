using System.IO;
using TALSALIA.Managers;
using UIC.UIElementModels;

namespace UIC.DialogPanels.UpdateDlgPanels
{
    /// <summary>
    /// Downloads a skin archive from the URL the user gives (the last one is kept in the ini) and
    /// installs it into the skins folder; PopupOKEvent tells the opener to reload the skin list.
    /// </summary>
    public class DownloadingSkinsDlgPanel : DownloadingBaseDlgPanel
    {
        readonly TextBoxModel _Url;

        public DownloadingSkinsDlgPanel(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            _Url = new TextBoxModel(this, Creator.RootGroup, "URL", Options.OsIni.ReadString("Skins", "DownloadUrl", ""), "SkinUrl");
        }

        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Skin");
        }

        public override string GetOKButtonCaptionOrNull()
        {
            return TALSALIA.Loc.g.GetString("Download");
        }

        public override EResult DoSelfOK(bool isHardwareKey)
        {
            string url = _Url.GetValueFromUI();
            if (string.IsNullOrEmpty(url))
            {
                PlatformDepended.API.UiSounds.PlayError();
                return EResult.NoClose;
            }
            Options.OsIni.WriteString("Skins", "DownloadUrl", url);
            StartDownload(url);
            return EResult.NoClose;
        }

        protected override string OnDownloaded(MemoryStream data)
        {
            string name;
            return SkinManager.ImportSkinFromZipStream2(data, out name) ? null : TALSALIA.Loc.g.GetString("Error");
        }

        protected override void AfterSuccess()
        {
            _Params.PopupOKEvent?.Invoke();
            base.AfterSuccess();
        }
    }
}
