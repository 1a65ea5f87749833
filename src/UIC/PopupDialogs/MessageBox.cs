using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.UIElementModels;

namespace UIC.PopupDialogs
{
    /// <summary>
    /// Message box panel (ELeftSideMode.MessageBox): caption, text, OK; with an OK event it is a
    /// question with Cancel, and OK runs the event. The static functions raise it.
    /// </summary>
    public class MessageBox : BaseDlgPanel
    {
        /// <summary>set when the app must close with no exit question (sleep timer, customizations)</summary>
        public static bool _bForceCloseWithoutDialog;

        readonly DlgPanelInitParams _Params;

        public MessageBox(ContextParams p, DlgPanelInitParams pip) : base(p)
        {
            _Params = pip;
            new LabelModel(this, Creator.RootGroup, pip.DialogText ?? "", true, true, false);
        }
        public override string GetCaption()
        {
            return _Params.Caption ?? "";
        }
        public override string GetOKButtonCaptionOrNull()
        {
            return Loc.g.GetString("Button_OK");
        }
        public override string GetCancelCaption()
        {
            return _Params.PopupOKEvent == null ? null : Loc.g.GetString("Button_Cancel");
        }
        public override string GetCustomButtonCaptionOrNull()
        {
            return _Params.PopupCustomText;
        }
        public override bool DoCustomButton()
        {
            _Params.PopupCustomEvent?.Invoke();
            return true;
        }
        public override EResult DoSelfOK(bool isHardwareKey)
        {
            _Params.PopupOKEvent?.Invoke();
            return EResult.Normal;
        }

        /// <summary>
        /// Shows text in wnd's popup; onOk (may be null) runs when the user answers OK.
        /// </summary>
        public static void ShowMessageBox(string caption, string text, NoPCL.SimpleEventHandler onOk, AppWindow wnd)
        {
            var ip = new DlgPanelInitParams();
            ip.Caption = caption;
            ip.DialogText = text;
            ip.PopupOKEvent = onOk;
            (wnd ?? AppWindowsManager.DefaultDialogWindow).RaisePopupDlgPanel(ELeftSideMode.MessageBox, ip);
        }
        public static void ShowErrorMessageBox(string text, AppWindow wnd)
        {
            ShowMessageBox(Loc.g.GetString("Caption_Error"), text, null, wnd);
        }
        /// <summary>
        /// Shows the error text the engine left (for example after its devices were set), if any.
        /// </summary>
        public static void TestErrorMessageText()
        {
            var api = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi;
            string s = api?.OsWrapper?.GetErrorMessageText();
            if (!string.IsNullOrEmpty(s))
                ShowErrorMessageBox(s, AppWindowsManager.DefaultDialogWindow);
        }
        /// <summary>
        /// Closes the app, asking first when the exit question is on (Options.ExitDialog).
        /// </summary>
        public static void CloseApplicationDialog()
        {
            if (_bForceCloseWithoutDialog || !Options.ExitDialog || AppWindowsManager.DefaultDialogWindow == null)
            {
                LifeCycle.MainLifeCycle._m.DoCloseApplication();
                return;
            }
            ShowMessageBox(Loc.g.GetString("Caption_Confirmation"), Loc.g.GetString("Show confirmation dialog on exit"),
                () => LifeCycle.MainLifeCycle._m.DoCloseApplication(), AppWindowsManager.DefaultDialogWindow);
        }
    }
}
