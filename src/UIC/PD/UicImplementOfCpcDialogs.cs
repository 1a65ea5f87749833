using System;
using TALSALIA;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.PD
{
    /// <summary>
    /// The core's dialogs (TALSALIA.PlatformDepended.Dialogs) shown as the UI's popups, always on
    /// the UI thread and in the default dialog window.
    /// </summary>
    public class UicImplementOfCpcDialogs : TALSALIA.PlatformDepended.IDialogs
    {
        static void UI(Action a)
        {
            var s = TALSALIA.PlatformDepended.Sync;
            if (s != null)
                s.UIRunAsync(a);
            else
                a();
        }
        static AppWindow Wnd => AppWindowsManager.DefaultDialogWindow;

        public virtual void MessageBox(string caption, string text, NoPCL.SimpleEventHandler ev)
        {
            UI(() => PopupDialogs.MessageBox.ShowMessageBox(caption, text, ev, Wnd));
        }
        public virtual void ErrorMessageBox(string error)
        {
            UI(() => PopupDialogs.MessageBox.ShowErrorMessageBox(error, Wnd));
        }
        public virtual void ShowPromptDialog(string txt)
        {
            UI(() =>
            {
                if (!PlatformDepended.API.PlatformDialogs.ShowPromptDialog(txt))
                    PopupDialogs.MessageBox.ShowMessageBox("", txt, null, Wnd);
            });
        }
        public virtual void ShowRecordErrorMessage(BaseEngine.ERecordResult rr, string fname)
        {
            switch (rr)
            {
                case BaseEngine.ERecordResult.OK:
                    return;
                case BaseEngine.ERecordResult.ProVersionLimit:
                    UI(() => TALSALIA.PlatformDepended.AppBilling?.CheckAndShowLimitMessage());
                    return;
            }
            ErrorMessageBox(Loc.g.GetString(rr == BaseEngine.ERecordResult.AccessError ? "Record folder" : "Options_Record") + "\n" + fname);
        }
        public virtual void ShowNotSupportError(bool ac3, string typeOrNull)
        {
            string s = Loc.g.GetString("Format not supported");
            if (!string.IsNullOrEmpty(typeOrNull))
                s += ": " + typeOrNull;
            if (ac3)
                UI(() => PopupDialogs.MessageBox.ShowMessageBox(Loc.g.GetString("Caption_Error"), s, () => ShowOptionsAfterError(TALSALIA.PlatformDepended.EOptionsPages.AudioCodecs), Wnd));
            else
                ErrorMessageBox(s);
        }
        public virtual void ShowOptionsAfterError(TALSALIA.PlatformDepended.EOptionsPages page)
        {
            ELeftSideMode m;
            switch (page)
            {
                case TALSALIA.PlatformDepended.EOptionsPages.Guide: m = ELeftSideMode.Options_ProgDvbGuide; break;
                case TALSALIA.PlatformDepended.EOptionsPages.VideoCodecs: m = ELeftSideMode.Options_VideoCodecs; break;
                case TALSALIA.PlatformDepended.EOptionsPages.AudioCodecs: m = ELeftSideMode.Options_AudioCodecs; break;
                default: return;
            }
            UI(() => Wnd?.IUIMainApi_SwitchMode(m, ERightSideMode.NoChange, new DlgPanelInitParams()));
        }
        /// <summary>frames shown in durationMS, as frames per second (scale100ms: the speed factor ×10)</summary>
        public virtual void ShowSpeedResult(int frames, int durationMS, int scale100ms)
        {
            double fps = durationMS > 0 ? frames * 1000.0 / durationMS : 0;
            MessageBox(Loc.g.GetString("Speed test"), string.Format("{0} / {1} ms = {2:0.0} fps (x{3:0.0})", frames, durationMS, fps, scale100ms / 10.0), null);
        }
        public virtual void ShowReminder(TALSALIA.Scheduler.SReminderParams p)
        {
            UI(() => Wnd?.RaisePopupDlgPanel(ELeftSideMode.DoReminder, new DlgPanelInitParams { ObjectParam = p }));
        }
        /// <summary>a channel found on the network: offered for playback</summary>
        public virtual void OnNewNetworkChannel(BaseTypes.Channel channel)
        {
            if (channel == null)
                return;
            MessageBox(Loc.g.GetString("OpenChannel"), channel.m_Caption,
                () => TALSALIA.Engines.Main.SetCurrentChannel(new TALSALIA.Engines.SetChannelParams(channel)));
        }
        public virtual void OnClipDownload(string url)
        {
            UI(() => AppWindowsManager.PlaybackWindow?.OSD?.ShowMsgInfoTextIfPossible(url, OSD.OSDManager.ETextInfoType.Downloading, true, true));
        }
        public virtual void ShowNewVersionNotificator(ExchangeHub.AppUpdate.VersionParams vp)
        {
            UI(() => Wnd?.RaisePopupDlgPanel(ELeftSideMode.NewVersionNotify, new DlgPanelInitParams { ObjectParam = vp }));
        }
    }
}
