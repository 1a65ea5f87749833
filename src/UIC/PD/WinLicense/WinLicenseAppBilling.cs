/*
 * Implements app billing's licence side. It reads licence state either from the cached
 * AboutEngineInfo or from a fresh Reg_GetStatus2 call. From that state it produces ERegState
 * values, captions and status text, and it shows limit, upgrade or registration dialogs.
 * ManualActivation (a key the user typed) and TryAutoupdateKey (a renewal from loaded details)
 * work the same way: each fills a ServerRequestParams, passes it through UiServerRequest to
 * OnlineActivation, then gives the returned key and a name to Reg_Set. TryAutoupdateKey also reads
 * earlier details with LoadLastSettings and records each engine verdict with SaveLastSettings.
 */
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Helpers;
using static TALSALIA.Loc;
using NoPCL;
using System;
using UIC.AppWindows;
using UIC.Engines.ProgEngine;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.PopupDialogs;
using static TALSALIA.PlatformDepended;
using static TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp;
using static UIC.PD.WinLicense.OnlineActivation;

namespace UIC.PD.WinLicense
{
    public class WinLicenseAppBilling : IAppBilling
    {
        /// <summary>
        /// Nothing to initialise; the other members read engine state on each call.
        /// </summary>
        public override void Start()
        {
        }
        /// <summary>
        /// Returns true only when the licence is not freeware, the app is registered and the key is
        /// not marked invalid. Every blocked case shows one message and returns false; the user's
        /// answer only runs the message box callback.
        /// </summary>
        public override bool CheckAndShowLimitMessage()
        {
            // AboutEngineInfo is dereferenced here without a null check, so it must already be
            // loaded when this runs.
            var a = EngineParamsCache.AboutEngineInfo;
            if (a.m_LicenseType == BaseEngine.ELicenseType.Freeware
                || !EngineParamsCache.IsAppRegistered() 
                || a.m_RegistrationState == BaseEngine.ERegistrationState.InvalidKey)
            {
                // Freeware gets an upgrade prompt whose confirm action opens the update page.
                // Unregistered or invalid-key states get an error whose action opens the
                // registration dialog.
                if (a.m_LicenseType == BaseEngine.ELicenseType.Freeware)
                {
                    var msg = g.GetString("ThisFunctionNotSupportedInThisVersion")
                        + "\n" + g.GetString("DoYouWantInstallGarroDorProfessional");
                    MessageBox.ShowMessageBox(g.GetString("Caption_Confirmation"), msg, () =>
                    {
                        SystemFunctions.OpenURL(StartUrls.MeldaTra_Com_Update);
                    }, AppWindowsManager.DefaultDialogWindow);
                }
                else
                {
                    MessageBox.ShowMessageBox(g.GetString("Caption_Error"), g.GetString("Registration_Invalid_or_expired_license"),
                        ShowRegistrationDialog, AppWindowsManager.DefaultDialogWindow);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// trialdays is written only when a status is returned; with no status it keeps the
        /// caller's value and the result is Freeware. A registered long state wins over the day
        /// count. Otherwise the days decide: 0 or -3 gives ProVersionTrialFinished, 5 gives
        /// ProVersionTrial2.
        /// </summary>
        public override ERegState GetRegState(ref int trialdays)
        {
            var a = g_DefaultEnginePlatformApi.Reg_GetStatus2();
            if(a != null)
            {
                trialdays = a.m_TrialDays;
                if(a.m_LicenceType == BaseEngine.ELicenseType.Freeware)
                {
                    return ERegState.Freeware;
                }
                if (a.m_LongState == BaseEngine.EngineRegistrationState.ELongRegistrationState.sIsRegistered)
                {
                    return ERegState.ProVersionRegistred;
                }
                else
                {
                    if (trialdays <= 0)
                    {
                        return ERegState.ProVersionTrialFinished;
                    }
                    return ERegState.ProVersionTrial2;
                }
            }
            return ERegState.Freeware;
        }
        /// <summary>
        /// Any non-freeware type, registered or not, gets the Registration caption. The test
        /// matches RaiseUpgrateToPro, so the caption and the action agree.
        /// </summary>
        public override string GetRegistrationCaption()
        {
            if (EngineParamsCache.AboutEngineInfo.m_LicenseType != BaseEngine.ELicenseType.Freeware)
            {
                return g.GetString("Registration");
            }
            return g.GetUpgradeToProfessional();
        }
        /// <summary>
        /// Always true, so the upgrade or registration entry is offered for every licence state.
        /// </summary>
        public override bool IsNeedMenuForUpgrateToPro()
        {
            return true;
        }
        public override void RaiseUpgrateToPro()
        {
            if (EngineParamsCache.AboutEngineInfo.m_LicenseType != BaseEngine.ELicenseType.Freeware)
            {
                ShowRegistrationDialog();
            }
            else
            {
                SystemFunctions.OpenURL(StartUrls.MeldaTra_Com_Update);
            }
        }
        /// <summary>
        /// Switches the modal dialog window's left side to AppRegistration mode, with no right-side
        /// mode.
        /// </summary>
        void ShowRegistrationDialog()
        {
            AppWindowsManager.ModalDialogWindow.IUIMainApi_SwitchMode(ELeftSideMode.AppRegistration, RightSide.ERightSideMode.NoneNone, new DialogPanels.DlgPanelInitParams());
        }
        /// <summary>
        /// Empty for missing info, for freeware and for any state the switch does not list. A Trial
        /// with m_TrialDays 12 gives the Registration_Trial template formatted with 12.
        /// </summary>
        public override string GetRegistrationTextStatus()
        {
            var a = EngineParamsCache.AboutEngineInfo;
            if (a == null)
            {
                return "";
            }
            if(a.m_LicenseType == BaseEngine.ELicenseType.Freeware)
            {
                return "";
            }
            var text = "";
            switch (a.m_RegistrationState)
            {
                case BaseEngine.ERegistrationState.Registered:
                    // A Registered state still shows as an invalid licence unless
                    // m_bProgTvActived is set.
                    if (a.m_bProgTvActived)
                    {
                        text = g.GetString("Registration_Registered");
                    }
                    else
                    {
                        text = g.GetString("Registration_InvalidLicense");
                    }
                    break;
                case BaseEngine.ERegistrationState.Trial:
                    text = string.Format(g.GetString("Registration_Trial"), a.m_TrialDays);
                    break;
                case BaseEngine.ERegistrationState.InvalidKey:
                    text = g.GetString("Registration_InvalidLicense"); ;
                    break;
            }
            return text;
        }

        /// <summary>
        /// Tries to renew the key using details loaded by LoadLastSettings. Returns true only when
        /// the server returned a key and Reg_Set did not report ParamsNotCorrect.
        /// </summary>
        public bool TryAutoupdateKey()
        {
            var a = g_DefaultEnginePlatformApi.Reg_GetStatus2();
            if(a == null)
            {
                return false;
            }
            // Skipped for freeware, for builds already registered, for ZALNETIA licences, and for
            // a long state still at its default value.
            if(a.m_LicenceType == BaseEngine.ELicenseType.Freeware
                || a.m_LongState == BaseEngine.EngineRegistrationState.ELongRegistrationState.sIsRegistered
                || a.m_LicenceType == BaseEngine.ELicenseType.ZALNETIA
                || a.m_LongState == default(BaseEngine.EngineRegistrationState.ELongRegistrationState))
            {
                return false;
            }
            // This value is replaced by the timestamp that LoadLastSettings hands back. HID is
            // taken from the current status before the load.
            var now = DateTime.Now;
            OnlineActivation.ServerRequestParams requestParams = new ServerRequestParams();
            requestParams.IsFirstActivation = false;
            requestParams.HID = a.m_HardwareID;
            OnlineActivation.LoadLastSettings(ref requestParams, out now);
            // Needs a stored old HID, a stored owner, and at least two hours since the loaded
            // time. At 90 minutes the gap is 1.5 h, under 2 h, so it returns false; at 3 hours it
            // proceeds.
            if (string.IsNullOrEmpty(requestParams.OldHID) 
                || string.IsNullOrEmpty(requestParams.Owner) 
                || DateTime.Now - now < TimeSpan.FromHours(2))
            {
                return false;
            }
            // The returned message text is dropped; the outcome is judged only by ResultKey.
            UiServerRequest(requestParams);
            if (string.IsNullOrEmpty(requestParams.ResultKey))
            {
                return false;
            }
            var p = new BaseEngine.EngineRegistrationParams();
            p.m_Key = requestParams.ResultKey;
            // The name comes from the current status, so only the key changes.
            p.m_Name = a.m_Name;
            // Only ParamsNotCorrect counts as rejection: SaveLastSettings gets false and an
            // invalid-licence error shows. Any other result saves true and confirms the key.
            if (g_DefaultEnginePlatformApi.Reg_Set(p) == IEnginePlatformApi.EDialogResult.ParamsNotCorrect)
            {
                OnlineActivation.SaveLastSettings(requestParams, false);
                MessageBox.ShowMessageBox(g.GetString("Caption_Error"), g.GetString("Registration_InvalidLicense"), null, AppWindowsManager.DefaultDialogWindow);
            }
            else
            {
                OnlineActivation.SaveLastSettings(requestParams, true);
                UIC.PopupDialogs.MessageBox.ShowMessageBox("", Registration_Key_is_correct(), null, AppWindowsManager.DefaultDialogWindow);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Chooses the product ID from the licence type and falls back to MeldaTra when there is no
        /// engine info or the type is not listed. Returns the server's message text.
        /// </summary>
        public static string UiServerRequest(OnlineActivation.ServerRequestParams requestParams)
        {
            var pid = OnlineActivation.EProductIDs.MeldaTra;
            var info = EngineParamsCache.AboutEngineInfo;
            if(info != null)
            {
                switch (info.m_LicenseType)
                {
                    case BaseEngine.ELicenseType.NET_Pro:
                        pid = EProductIDs.MeldaTraNet;
                        break;
                    case BaseEngine.ELicenseType.Pro:
                        pid = EProductIDs.MeldaTra;
                        break;
                    case BaseEngine.ELicenseType.NDI:
                        pid = EProductIDs.NDI;
                        break;
                }
            }
            // Callers read ResultKey and ResultCode from this same requestParams object
            // afterwards.
            return OnlineActivation._m.ServerRequest(requestParams, pid);
        }
        /// <summary>
        /// Looks the text up with GetStringApp, unlike the GetString lookups elsewhere in this
        /// class.
        /// </summary>
        public string Registration_Key_is_correct()
        {
            return g.GetStringApp("Registration_Key_is_correct");
        }

        /// <summary>
        /// Returns true only when the server answers OK and Reg_Set accepts the key. The key must
        /// first pass IsCDID or IsShareit. Every string argument is trimmed, so none may be null.
        /// IsFirstActivation is true here, unlike the TryAutoupdateKey path.
        /// </summary>
        public bool ManualActivation(string key, string email, string name, string hid, string oldHid)
        {
            if (!OnlineActivation.IsCDID(key) && !OnlineActivation.IsShareit(key))
            {
                UIC.PopupDialogs.MessageBox.ShowErrorMessageBox(g.GetString("Registration_Invalid_Key"), AppWindowsManager.DefaultDialogWindow);
                return false;
            }
            var requestParams = new OnlineActivation.ServerRequestParams();
            requestParams.CDID = key.Trim();
            requestParams.Email = email.Trim();
            requestParams.Owner = name.Trim();
            requestParams.HID = hid.Trim();
            requestParams.OldHID = oldHid.Trim();
            requestParams.IsFirstActivation = true;
            string res = UiServerRequest(requestParams);
            if (requestParams.ResultCode == OnlineActivation.EActivationResult.OK)
            {
                var p = new BaseEngine.EngineRegistrationParams();
                // The engine gets the name as passed, not the trimmed Owner sent to the server.
                p.m_Name = name;
                p.m_Key = requestParams.ResultKey;
                if (g_DefaultEnginePlatformApi.Reg_Set(p) == IEnginePlatformApi.EDialogResult.ParamsNotCorrect)
                {
                    UIC.PopupDialogs.MessageBox.ShowErrorMessageBox(g.GetString("Registration_Key_is_correct"), AppWindowsManager.DefaultDialogWindow);
                }
                else
                {
                    // The success message is handed to Sync.UIRunAsync, and the method returns
                    // true right after that call.
                    Sync.UIRunAsync(() =>
                    {
                        UIC.PopupDialogs.MessageBox.ShowMessageBox("", Registration_Key_is_correct(), null, AppWindowsManager.DefaultDialogWindow);
                    });
                    return true;
                }
            }
            else if (requestParams.ResultCode == OnlineActivation.EActivationResult.Blocked)
            {
                // For a blocked HID, the confirm action opens a mail link whose subject carries
                // the hid argument. Any failure opening it is ignored.
                UIC.PopupDialogs.MessageBox.ShowMessageBox(g.GetString("Caption_Confirmation"), g.GetString("Activation_HID_Is_Blocked_Mail"), () =>
                {
                    try
                    {
                        SystemFunctions.OpenURL("mailto://reg@vendor.example?subject=Unblock HID=" + (hid));
                    }
                    catch
                    {
                    }
                }, AppWindowsManager.DefaultDialogWindow);
            }
            else
            {
                // Any other result shows the text UiServerRequest returned.
                UIC.PopupDialogs.MessageBox.ShowErrorMessageBox(res, AppWindowsManager.DefaultDialogWindow);
            }
            return false;
        }
    }
}
