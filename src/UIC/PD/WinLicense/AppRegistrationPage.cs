/*
 * Builds a registration dialog panel that shows the engine's license state, lets the user enter a
 * name, e-mail and key, and routes the dialog buttons to activation, purchase, key-file reset or
 * copying the hardware ID. The constructor reads the registration state once into _EngineState,
 * and every caption and button handler in this class decides from that snapshot. Fields are
 * prefilled from the values OnlineActivation.LoadLastSettings restores. On OK, a long hex text is
 * applied locally as an activation key, and any other text goes to the billing object's manual
 * activation. ActivationBinKeyAccess locates, checks and deletes the key file under the common
 * application data folder.
 */
using System;
using System.Text;
using Tools;
using UIC.UIElementModels;
using UIC.Engines.ProgEngine;
using TALSALIA.Engines.ProgEngine;
using UIC.PopupDialogs;
using UIC.DialogPanels;
using static UIC.PlatformDepended.API;
using BaseEngine;

namespace UIC.PD.WinLicense
{
    public class AppRegistrationPage : UIC.DialogPanels.BaseDlgPanel
    {
        UIC.UIElementModels.LabelModel _State;
        UIC.UIElementModels.TextBoxModel _Name;
        UIC.UIElementModels.TextBoxModel _Email;
        UIC.UIElementModels.TextBoxModel _Key;
        UIC.UIElementModels.LabelModel _HardwareID;

        /// <summary>
        /// Registration snapshot taken once in the constructor; UpdateState, the button captions
        /// and the button handlers all read it, and nothing in this class assigns it again.
        /// </summary>
        BaseEngine.EngineRegistrationState _EngineState;
        public AppRegistrationPage(UIC.DialogPanels.BaseDlgPanel.ContextParams cp)
            : base(cp)
        {

            // Must be read before UpdateState is called below, because UpdateState formats this
            // snapshot's fields into the status label.
            _EngineState = EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.Reg_GetStatus2();

            // Created with empty text; UpdateState fills it right after.
            _State = new UIC.UIElementModels.LabelModel(this, this.Creator.RootGroup, "" , false , false, false);
            UpdateState();
            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(this.Creator.RootGroup);

            OnlineActivation.ServerRequestParams p = new OnlineActivation.ServerRequestParams();
            DateTime lastTime;
            // Fills p from the shared activation ini, or from the OS ini when the shared one has
            // no saved name.
            OnlineActivation.LoadLastSettings(ref p, out lastTime);

            // Kept so manual activation can send the previously saved hardware ID alongside the
            // current one.
            m_OldHid = p.OldHID;
            _Name = new UIC.UIElementModels.TextBoxModel(this,this.Creator.RootGroup, TALSALIA.Loc.g.GetString("ChName"), p.Owner, "Name", null);
            _Email = new UIC.UIElementModels.TextBoxModel(this, this.Creator.RootGroup, @"e-mail", p.Email, "Email", null);
            _Key = new UIC.UIElementModels.TextBoxModel(this, this.Creator.RootGroup, TALSALIA.Loc.g.GetString("Login_Key"), p.CDID, "Key", null);
            
            // Format hint: five six-character groups joined by dashes, 34 characters, the same
            // shape IsCDID checks.
            new UIC.UIElementModels.LabelModel(this, this.Creator.RootGroup, @"CDID (XXXXXX-XXXXXX-XXXXXX-XXXXXX-XXXXXX)", false, false, false);

            // When registered, the inputs are locked, the OK button is hidden and Cancel acts as a
            // back button.
            bool isRegisterng = _EngineState.m_LongState == EngineRegistrationState.ELongRegistrationState.sIsRegistered;

            this._Name.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
            this._Key.SetMinWidthID(ESetMinWidthIDParam.Screen08);
            this._Email.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);

            _Name.SetEnabled(!isRegisterng);
            _Key.SetEnabled(!isRegisterng);
            _Email.SetEnabled(!isRegisterng);

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(this.Creator.RootGroup);
            // Shows the same hardware ID that the second custom button copies to the clipboard.
            _HardwareID = new UIC.UIElementModels.LabelModel(this, this.Creator.RootGroup, "HID: " + _EngineState.m_HardwareID, true, false, false);
        }
        /// <summary>
        /// Leaves the status empty when the about-info cache is null; otherwise combines license
        /// type, long state, trial days and whether the current app is activated.
        /// </summary>
        public void UpdateState()
        {
            BaseEngine.AboutEngineInfo ai = EngineParamsCache.AboutEngineInfo;
            string s = "";

            if (ai != null)
                s = OnlineActivation.GetRegistrationStatusString(this._EngineState.m_LicenceType, this._EngineState.m_LongState, this._EngineState.m_TrialDays, ai.m_bProgTvActived);
            
            _State.SetText(s);
            
            
        }

        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Registration");
        }

        /// <summary>
        /// A registered engine gets no OK button at all; every other state offers activation.
        /// </summary>
        public override string GetOKButtonCaptionOrNull()
        {
            if (this._EngineState.m_LongState == EngineRegistrationState.ELongRegistrationState.sIsRegistered)
                return BaseDlgPanel.NO_OK_BUTTON;

            
            return TALSALIA.Loc.g.GetString("Activation");
        }

        public override string GetSecondCustomButtonCaptionOrNull()
        {
                return TALSALIA.Loc.g.GetString("Copy");
        }
        /// <summary>
        /// An existing key file takes priority and turns the button into a reset; otherwise
        /// unregistered or invalid states get Buy, and any other state returns null for no button.
        /// This is the only place the Buy flag is set, so DoCustomButton depends on this caption
        /// having been requested first.
        /// </summary>
        public override string GetCustomButtonCaptionOrNull()
        {
            if (ActivationBinKeyAccess.IsKeyExists())
            {
                return TALSALIA.Loc.g.GetString("Relation reset");
            }

            if (_EngineState.m_LongState == EngineRegistrationState.ELongRegistrationState.sIsNotRegistered ||
                _EngineState.m_LongState == EngineRegistrationState.ELongRegistrationState.sInvalidLicense)
            {
                _bBuyOnCustomButton = true;
                return TALSALIA.Loc.g.GetString("Buy");
            }

            return null;
        }
        public override bool IsCancelBackButton()
        {
            if (this._EngineState.m_LongState == EngineRegistrationState.ELongRegistrationState.sIsRegistered)
                return true;

            return false;
        }

        /// <summary>
        /// Set only by GetCustomButtonCaptionOrNull; selects between opening the purchase page and
        /// deleting the key file.
        /// </summary>
        bool _bBuyOnCustomButton = false;

        string m_OldHid = "";

        /// <summary>
        /// Buy mode opens the purchase page; reset mode deletes the key file, asking for a restart
        /// on success and playing the error sound when nothing was deleted. Returns false in every
        /// case.
        /// </summary>
        public override bool DoCustomButton()
        {
            if (_bBuyOnCustomButton)
            {
                TALSALIA.PlatformDepended.SystemFunctions.OpenURL(UIC.Helpers.StartUrls.RemoveAdsPage);
            }
            else
            {
                if (ActivationBinKeyAccess.DeleteKey())
                {
                    MessageBox.ShowMessageBox("", TALSALIA.Loc.g.GetStringApp("Result_Your_must_restart"), null, this.OwnerAppWindow);
                }
                else
                {
                    
                    UiSounds.PlayError();
                }
            }
            ActivationBinKeyAccess.DeleteKey();
            return false;
        }

        public override bool DoSecondCustomButton()
        {
            // Copies the hardware ID from the constructor-time snapshot.
            UIC.PlatformDepended.API.Clipboard.SetClipboardLine(this._EngineState.m_HardwareID);
            return true;
        }

        /// <summary>
        /// isHardwareKey is not read. A local key is tried first, and then manual activation, but
        /// only if the platform billing object is a WinLicenseAppBilling. Every path returns
        /// NoClose.
        /// </summary>
        public override BaseDlgPanel.EResult DoSelfOK(bool isHardwareKey)
        {
            string key = this._Key.GetValueFromUI();
        
            if (IsActivationKey(key))
            {
                SetActivationKey(key, _Name.GetValueFromUI());
                return BaseDlgPanel.EResult.NoClose;
            }

            WinLicenseAppBilling _ab = (TALSALIA.PlatformDepended.AppBilling as WinLicenseAppBilling);
            if (_ab != null)
            {
                _ab.ManualActivation(key, _Email.GetValueFromUI(), _Name.GetValueFromUI(), _EngineState.m_HardwareID, m_OldHid);
                return BaseDlgPanel.EResult.NoClose;
            }
            return BaseDlgPanel.EResult.NoClose;
            
        }

        /// <summary>
        /// Only a ParamsNotCorrect result counts as failure; any other Reg_Set result shows the
        /// success message and returns true.
        /// </summary>
        bool SetActivationKey(string key, string name)
        {
            EngineRegistrationParams rp = new EngineRegistrationParams();
            rp.m_Name = name;
            rp.m_Key = key;

            if (EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.Reg_Set(rp) == IEnginePlatformApi.EDialogResult.ParamsNotCorrect)
            {
                MessageBox.ShowErrorMessageBox(TALSALIA.Loc.g.GetString("Registration_Invalid_Key"), OwnerAppWindow);
                return false;
            }
            MessageBox.ShowMessageBox(TALSALIA.Loc.g.GetString("Information"), TALSALIA.Loc.g.GetStringApp("Registration_Key_is_correct"), null, this.OwnerAppWindow);
            return true;
        }
        
        /// <summary>
        /// Normalizes to trimmed upper case, then requires at least 500 characters made only of hex
        /// digits, spaces, CR or LF. A 34-character CDID fails the length test, so DoSelfOK sends
        /// it to online activation instead. A null key throws.
        /// </summary>
        public static bool IsActivationKey(string key)
        {
            key = key.ToUpper().Trim();
            if (key.Length < 500)
                return false;

            foreach (char c in key)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c == ' ') || (c == '\r') || (c == '\n'))
                {
                }
                else
                {
                    return false;
                }
            }
            
            return true;
        }

    }
}

namespace UIC.PD.WinLicense
{
    public class ActivationBinKeyAccess
    {
        /// <summary>
        /// NDI license type selects a different subfolder and file name. A null AboutEngineInfo
        /// throws here; both callers below catch that and report false.
        /// </summary>
        public static string GetKeyFileName()
        {
            string progDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            
            if (EngineParamsCache.AboutEngineInfo.m_LicenseType == BaseEngine.ELicenseType.NDI)
                return progDataPath + @"\ProgNDI\ndi_regkey.dat";
            
            return progDataPath + @"\ProgDVB\regkey.dat";
        }

        /// <summary>
        /// Any exception, including a failure while building the path, is reported as false.
        /// </summary>
        public static bool IsKeyExists()
        {
            try
            {
                return System.IO.File.Exists(GetKeyFileName());
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the file existed and was deleted; a missing file or any exception
        /// gives false. The path is logged before deletion.
        /// </summary>
        public static bool DeleteKey()
        {
            try
            {
                string fnkey = GetKeyFileName();

                if (System.IO.File.Exists(fnkey))
                {
                    TALSALIA.UILog.Log("Reset key: " + fnkey);
                    System.IO.File.Delete(fnkey);
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
