using System;
using ExchangeHub;
using ExchangeHub.AppUpdate;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.UIElementModels;

namespace UIC.DialogPanels.UpdateDlgPanels
{
    /// <summary>
    /// Tells about a newer version found on the site (ObjectParam: VersionParams, else the last one
    /// the TaskManager knows): version, date and what changed. OK downloads the installer when the
    /// site names one, else opens the update page; the check box turns the notification off.
    /// </summary>
    public class NewVersionNotificatorDlgPanel : BaseDlgPanel
    {
        readonly VersionParams _Version;
        readonly UIElementModels.CheckBox.BaseModel2 _Notify;

        public NewVersionNotificatorDlgPanel(ContextParams cp, DlgPanelInitParams imps) : base(cp)
        {
            _Version = (imps != null ? imps.ObjectParam as VersionParams : null) ?? TaskManager._m.NewVersionNotificator.GetLastVersionOnSite();

            new LabelModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Last version on site") + " " + _Version.LastVersionOnSite
                + (string.IsNullOrEmpty(_Version.Date) ? "" : " (" + _Version.Date + ")"), true);
            if (_Version.Comments.Count > 0)
                new LabelModel(this, Creator.RootGroup, string.Join("\n", _Version.Comments), false, true);
            UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            _Notify = new UIElementModels.CheckBox.BaseModel2(this, TALSALIA.Loc.g.GetString("New version notification"),
                TaskManager._m.NewVersionNotificator.IsEnabled, Creator.RootGroup);
        }

        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("New version");
        }

        public override string GetOKButtonCaptionOrNull()
        {
            return TALSALIA.Loc.g.GetString(string.IsNullOrEmpty(_Version.InstallerUrl) ? "Button_WebSite" : "Download");
        }

        public override EResult DoSelfOK(bool isHardwareKey)
        {
            SaveNotifyState();
            if (string.IsNullOrEmpty(_Version.InstallerUrl))
                TALSALIA.PlatformDepended.SystemFunctions.OpenURL(StartUrls.MeldaTra_Com_Update);
            else
                OwnerAppWindow.RaisePopupDlgPanel(ELeftSideMode.DownloadInstaller, new DlgPanelInitParams { ObjectParam = _Version });
            return EResult.Normal;
        }

        public override bool OnCancel()
        {
            SaveNotifyState();
            return base.OnCancel();
        }

        void SaveNotifyState()
        {
            bool v = _Notify.GetValueFromUI();
            if (v != TaskManager._m.NewVersionNotificator.IsEnabled)
                TaskManager._m.NewVersionNotificator.SetEnableState(v);
        }
    }
}
