/*
 * Shows a login dialog for a channel whose URL needs credentials. The constructor splits the
 * channel URL into a bare address, login and password, then builds an optional realm label, a
 * pre-filled login box, a password box, a Save checkbox and a label with the bare address. On OK,
 * or on the keyboard's done key in the password field, DoSelfOK packs the entered credentials back
 * into the address and makes a clone of the channel with that URL current. If Save is checked, it
 * also writes the URL into the stored channel with the same ID. On destroy, the OK/cancel callback
 * from the init params runs while _bProcessed is false.
 */
using UIC.UIElementModels;

using NoPCL;

namespace UIC.DialogPanels.OtherDlgPanels
{
	class AccessAuthenticationDlgPanel : BaseDlgPanel
	{
        SimpleEventHandler _EventAfterPassword;
        SimpleEventHandler _OKCancelForControlPassword;

        /// <summary>
        /// Channel being authenticated, taken from ObjectParam; DoSelfOK works on a clone and never
        /// edits this object's URL.
        /// </summary>
        BaseTypes.Channel _Channel;

        string _RealmLabel;
        /// <summary>
        /// Address without credentials, filled by UnpackUri; shown in the bottom label and used as
        /// the base when credentials are packed back in.
        /// </summary>
        string m_Url;

        TextBoxModel _Login;
        PasswordModel _Password;
        UIC.UIElementModels.CheckBox.BaseModel2 _Save;

        bool _bProcessed = false;

		public AccessAuthenticationDlgPanel(BaseDlgPanel.ContextParams cr, DlgPanelInitParams pip)
			: base(cr)
		{
            _EventAfterPassword = pip.PopupOKEvent;
            _OKCancelForControlPassword = pip.OKCancelForControlPassword;

            _Channel = pip.ObjectParam as BaseTypes.Channel;
            _RealmLabel = pip.ErrorText2;

            string sLogin = "";
            string sPassword = "";

            // Credentials already embedded in the stored URL become the initial field values, so a
            // retry starts from the last attempt.
            Tools.MyUrl.UnpackUri(_Channel.m_Url, out m_Url, out sLogin, out sPassword);

            // The realm label is only added when the caller passed non-empty text in ErrorText2.
            if (!string.IsNullOrEmpty(_RealmLabel))
            {
                new LabelModel(this, cr.Creator.RootGroup, _RealmLabel, true, false, false);
            }

            _Login = new TextBoxModel(
                this,
                cr.Creator.RootGroup,
                TALSALIA.Loc.g.GetString("Login"),
                sLogin,
                "login",
                null);
                
            _Password = new PasswordModel(this, Creator.RootGroup, PasswordModel.EType.Single, sPassword, "");

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(cr.Creator.RootGroup);

            _Save = new UIC.UIElementModels.CheckBox.BaseModel2(this, TALSALIA.Loc.g.GetString("Save"), true, null, null);

            new LabelModel(this, cr.Creator.RootGroup, m_Url, false, false, false);

            cr.Creator.bLastControlInBottom = true;
            // The keyboard's done/next key on the password field submits through DoSelfOK(false),
            // the same path as the OK button.
            _Password.SetDoneAndNextEventFromKeybaord(DoneAndNextEvent);
        }

        public override string GetCaption() 
		{
			return TALSALIA.Loc.g.GetString("Access authentication");
		}

		public override bool IsCustomFocusElement() { return true; }
		public override bool IsTextBoxPresent() { return true; }

		public override void AfterCreateLeftPanel()
		{
			base.AfterCreateLeftPanel();
		}

		public override void AfterFinishAnimation()
		{
			// Focus is requested 200 ms after the panel animation ends; the continuation may not
			// run on the UI thread, so the request is posted back through UIRunAsync.
			System.Threading.Tasks.Task.Delay(200)
			.ContinueWith((_) =>
			{
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
				{
					_Password.RequestFocusOnEditor();
				});
			});
		}

        void DoneAndNextEvent()
        {
            DoSelfOK(false);
        }

        public override EResult DoSelfOK(bool isHardwareKey)
        {
            // Any exception from packing, switching or saving is swallowed, and the method then
            // returns Normal, so the dialog closes.
            try
            {
                string sUrl = Tools.MyUrl.PackUri(m_Url, _Login.GetValueFromUI(), _Password.GetValueFromUI());

                // A clone carries the new URL, so the original channel object is left unchanged if
                // the switch is rejected.
                BaseTypes.Channel ch = _Channel.CloneMe();
                ch.m_Url = sUrl;

                // When the engine rejects the channel, an error sound plays and NoClose keeps the
                // dialog open for another attempt; nothing is saved.
                if (TALSALIA.Engines.Main.SetCurrentChannel(new TALSALIA.Engines.SetChannelParams(ch)).IsInvalid)
                {
                    PlatformDepended.API.UiSounds.PlayError();
                    return BaseDlgPanel.EResult.NoClose;
                }
                if (_Save.GetValueFromUI())
                {
                    // Saving looks the channel up by ID in the channel list and only updates it if
                    // it is still there; the stored URL includes the credentials.
                    var localChannel = ChList.ChannelList._m.FindChannel(_Channel.m_ID);
                    if (localChannel != null)
                    {
                        localChannel.m_Url = sUrl;
                        ((ChList.Storage.ChannelsStorage)ChList.ChannelList._m).TrySaveSingleChannelFromBase(localChannel, ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
                    }
                }
            }
            catch
            {
            }

            return BaseDlgPanel.EResult.Normal;
        }
        public override void BeforeDestroy()
        {
            if (!_bProcessed)
            {
                if (_OKCancelForControlPassword != null)
                {
                    _OKCancelForControlPassword();
                }
            }
            base.BeforeDestroy();
        }
        public override string GetOKButtonCaptionOrNull()
        {
            return TALSALIA.Loc.g.GetString("Button_OK");
        }
    }
}
