/*
 * Defines a set of dialog panels on BaseDlgPanel, plus one helper class. They cover an upgrade
 * prompt, key-learning popups, parent-password entry, opening a URL, editing a recording clip, and
 * the credits and about screens. Each panel builds its UI models into Creator.RootGroup in its
 * constructor. The dialog framework then calls its overrides for captions, OK, custom and cancel
 * actions, and lifecycle hooks such as AfterCreateLeftPanel and BeforeDestroy. Callers pass
 * callbacks through DlgPanelInitParams (PopupDoCloseOnwer2, PopupOKEvent,
 * OKCancelForControlPassword), which panels invoke once their action is done. Panels that
 * subscribe to static ActionsManager key events remove their handlers when a key is handled or in
 * BeforeDestroy.
 */
using TALSALIA;
using ExchangeHub;
using ExchangeHub.AppUpdate;
using System;
using System.Collections.Generic;
using UIC.Actions;
using UIC.DialogPanels;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;
using UIC.UIElementModels.DateTimePicker;
using static TALSALIA.PlatformDepended;
using NoPCL;

namespace UIC.DialogPanels.OtherDlgPanels
{

	/// <summary>
	/// Shows the upgrade text and maps OK to a purchase and the custom button to a restore, both
	/// through PlatformDepended.AppBilling.
	/// </summary>
	public class InAppBillingPurchasesDlgPanel : BaseDlgPanel
	{
		string _Caption;

		public InAppBillingPurchasesDlgPanel(ContextParams p, DlgPanelInitParams pip)
			: base(p)
		{
			_Caption = pip.Caption;
			string txt = Loc.GetUpgradeToPro();
			// A caption "X" yields "X\n" followed by the upgrade text; a null or empty caption
			// leaves only the upgrade text.
			if (!string.IsNullOrEmpty(_Caption))
			{
				txt = _Caption + "\n" + txt;
			}
			new LabelModel(this, Creator.RootGroup, txt, true, true);
		}

		public override string GetOKButtonCaptionOrNull()
		{
			return TALSALIA.Loc.g.GetString("Buy");
		}

		public override string GetCustomButtonCaptionOrNull()
		{
			return TALSALIA.Loc.g.GetString("Restore");
		}

		public override string GetCancelCaption()
		{
			return TALSALIA.Loc.g.GetString("Button_Cancel");
		}

		public override bool OnCancel()
		{
			return true;
		}

		public override bool DoCustomButton()
		{
			TALSALIA.PlatformDepended.AppBilling.DoRestore();
			return true;
		}

		/// <summary>
		/// Only starts the purchase; the outcome is not checked here, and the result is always
		/// EResult.Normal.
		/// </summary>
		public override EResult DoSelfOK(bool isHardwareKey)
		{
			TALSALIA.PlatformDepended.AppBilling.DoPurchase();
			return EResult.Normal;
		}
	}

	/// <summary>
	/// Waits for the next keyboard or remote-control key from the global hooks and hands it to the
	/// BindKeyItemModel passed as ObjectParam; subclasses react through UIAfterApplyKey.
	/// </summary>
	class LearnKeyDlgPanel : BaseDlgPanel
	{
		protected BindKeyItemModel _BindKeyItemModel;
		LabelModel _Text;
		DlgPanelInitParams _Params;

		public LearnKeyDlgPanel(ContextParams p, DlgPanelInitParams pip)
			: base(p)
		{
			// The as cast gives null for any other ObjectParam type, and the handlers and OnCancel
			// use the model without a null check, so callers must pass a BindKeyItemModel.
			_BindKeyItemModel = pip.ObjectParam as BindKeyItemModel;

			_Params = pip;
			_Text = new LabelModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Press a key"), true, true);
			// The handlers stay on the static events until a key arrives or the panel is destroyed.
			ActionsManager.GlobalKeyHookEvent += GlobalKeyHookEventProc;
			ActionsManager.GlobalRcKeyHookEvent += GlobalRcKeyHookEventProc;
		}

		public override string GetCancelCaption()
		{
			return TALSALIA.Loc.g.GetString("Button_Clear");
		}

		/// <summary>
		/// Unsubscribes before base teardown so a key arriving later no longer reaches this
		/// instance.
		/// </summary>
		public override void BeforeDestroy()
		{
			ClearEvents();
			base.BeforeDestroy();
		}

		public override string GetCaption()
		{
			return TALSALIA.Loc.g.GetString("Wait for an Event");
		}

		protected void ClearEvents()
		{
			ActionsManager.GlobalKeyHookEvent -= GlobalKeyHookEventProc;
			ActionsManager.GlobalRcKeyHookEvent -= GlobalRcKeyHookEventProc;
		}

		/// <summary>
		/// Unsubscribes first so only one remote key is learned. Then, on the UI thread, it closes
		/// the popup owner if one was given, stores the key and runs UIAfterApplyKey. Returning
		/// true reports the key as consumed.
		/// </summary>
		private bool GlobalRcKeyHookEventProc(string rckey)
		{
			ClearEvents();

			TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
			{
				if (_Params.PopupDoCloseOnwer2 != null)
					_Params.PopupDoCloseOnwer2();

				_BindKeyItemModel.OnLearnRcKey(rckey);
				UIAfterApplyKey();
			});
			return true;
		}

		protected virtual void UIAfterApplyKey()
		{

		}
		/// <summary>
		/// Filters keyboard keys before learning one; returning false lets the key pass on to
		/// normal handling.
		/// </summary>
		private bool GlobalKeyHookEventProc(MyKeycode key, bool isDown)
		{
			// Keys without the NOT_SYSKEY flag are never learned and pass through.
			if ((key & MyKeycode.NOT_SYSKEY) == 0)
				return false;

			// Unless the bound action is a Cursor action, arrow, OK, PreviewOK and back keys pass
			// through, so those keys can only be bound to Cursor actions.
			if (_BindKeyItemModel._Action.GetActionType() != EActionType.Cursor)
			{
				if (MyKeycodes.IsArrowKey2(key) || MyKeycodes.IsOKKey(key) || key == MyKeycode.PreviewOK || MyKeycodes.IsBackKey(key))
				{
					return false;
				}
			}
			// Only a key-down completes learning; key-up events are still consumed by the return
			// true below.
			if (isDown)
			{
				ClearEvents();

				TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
				{
					if (_Params.PopupDoCloseOnwer2 != null)
						_Params.PopupDoCloseOnwer2();
					_BindKeyItemModel.OnLearnKey(key);
					UIAfterApplyKey();

				});
			}
			return true;
		}

		/// <summary>
		/// The cancel button is captioned Button_Clear; it clears the binding only when a popup
		/// owner callback exists, and otherwise just closes.
		/// </summary>
		public override bool OnCancel()
		{
			if (_Params.PopupDoCloseOnwer2 != null)
				_BindKeyItemModel.OnClear();
			return true;
		}

	}
	/// <summary>
	/// Popup variant: the cancel button reads OK, no OK button is shown, cancel never clears the
	/// binding, and PopupOKEvent fires after a key is learned.
	/// </summary>
	class PopupLearnKeyDlg2 : LearnKeyDlgPanel
	{
		SimpleEventHandler OKEvent;
		public PopupLearnKeyDlg2(ContextParams cp, DlgPanelInitParams pip)
			: base(cp, pip)
		{
			OKEvent = pip.PopupOKEvent;
		}

		public override string GetCancelCaption()
		{
			return TALSALIA.Loc.g.GetString("Button_OK");
		}
		public override string GetOKButtonCaptionOrNull()
		{
			return null;
		}
		public override string GetCaption()
		{
			return TALSALIA.Loc.g.GetString("Wait for an Event");
		}
		/// <summary>
		/// Runs inside the UI-thread callback, right after OnLearnKey or OnLearnRcKey.
		/// </summary>
		protected override void UIAfterApplyKey()
		{
			if (OKEvent != null)
				OKEvent();
		}
		public override bool OnCancel()
		{
			return true;
		}

	}
	/// <summary>
	/// Asks for the parent password and passes it to g_ParentControl.SetPassword; success fires
	/// PopupOKEvent and failure fires OKCancelForControlPassword.
	/// </summary>
	class ParentControlDlgPanel : BaseDlgPanel
	{
		SimpleEventHandler _EventAfterPassword;
		DlgPanelInitParams _Params;
		PasswordModel _Password;
		string m_Caption;

		public ParentControlDlgPanel(ContextParams p, DlgPanelInitParams pip)
			: base(p)
		{
			_EventAfterPassword = pip.PopupOKEvent;
			_Params = pip;
			m_Caption = TALSALIA.Loc.g.GetString("Please enter parent password");
			// Puts each sentence of the localized prompt on its own line; for example "A. B"
			// becomes "A.\nB".
			m_Caption = m_Caption.Replace(". ", ".\n");

			_Password = new PasswordModel(this, Creator.RootGroup, PasswordModel.EType.ParentSingle, "", "");
			// The keyboard's done/next key submits the entry as if OK had been pressed.
			_Password.SetDoneAndNextEventFromKeybaord(DoneAndNextEvent);
		}

		public override string GetCaption()
		{
			return m_Caption;
		}
		public override bool IsCustomFocusElement()
		{
			return true;
		}
		public override bool IsTextBoxPresent()
		{
			return true;
		}
		public override void AfterCreateLeftPanel()
		{
			base.AfterCreateLeftPanel();
		}

		/// <summary>
		/// Waits 500 ms after the animation. The Task.Delay continuation may run off the UI thread,
		/// so the focus request is posted through UIRunAsync.
		/// </summary>
		public override void AfterFinishAnimation()
		{
			System.Threading.Tasks.Task.Delay(500).ContinueWith((t) =>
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

		/// <summary>
		/// Set once OK has been processed; BeforeDestroy uses it to tell a submitted dialog from
		/// one closed without OK.
		/// </summary>
		bool _bProcessed = false;
		public override EResult DoSelfOK(bool isHardwareKey)
		{
			bool b = ChList.ChListOptions.g_ParentControl.SetPassword(_Password.GetValueFromUI());
			_bProcessed = true;
			// The popup owner is closed before either outcome callback runs.
			if (_Params.PopupDoCloseOnwer2 != null)
				_Params.PopupDoCloseOnwer2();
			if (b)
			{
				if (_EventAfterPassword != null)
					_EventAfterPassword();
			}
			else
			{
				if (_Params.OKCancelForControlPassword != null)
					_Params.OKCancelForControlPassword();
			}

			return EResult.Normal;
		}
		/// <summary>
		/// If the panel is destroyed without DoSelfOK having run, the failure callback still fires,
		/// so the caller always learns an outcome.
		/// </summary>
		public override void BeforeDestroy()
		{
			if (!_bProcessed)
			{
				if (_Params.OKCancelForControlPassword != null)
				{
					_Params.OKCancelForControlPassword();
				}
			}
			base.BeforeDestroy();
		}
	}

	/// <summary>
	/// Has two modes chosen by pip.Caption. A non-null value is an expected password compared with
	/// the entry, while null passes the entry to SetPassword. Only success fires PopupOKEvent.
	/// </summary>
	class PopupAskPasswordDlg : BaseDlgPanel
	{
		SimpleEventHandler _EventAfterPassword;
		DlgPanelInitParams _Params;
		string _Value;
		PasswordModel _Password;
		public PopupAskPasswordDlg(ContextParams p, DlgPanelInitParams pip)
			: base(p)
		{
			_Params = pip;
			_EventAfterPassword = pip.PopupOKEvent;
			// Holds the expected password, not caption text; GetCaption always returns an empty
			// string.
			_Value = pip.Caption;

			TALSALIA.Loc.g.GetString("Please enter parent password").Replace(". ", ".\n");

			_Password = new PasswordModel(this, Creator.RootGroup, PasswordModel.EType.ParentSingle, "", "");
			_Password.SetDoneAndNextEventFromKeybaord(DoneAndNextEvent);
		}
		public override bool IsCustomFocusElement()
		{
			return true;
		}
		public override string GetCaption()
		{
			return "";
		}
		public override bool IsTextBoxPresent()
		{
			return true;
		}
		public override void AfterCreateLeftPanel()
		{
			base.AfterCreateLeftPanel();
			_Password.RequestFocusOnEditor();

		}
		void DoneAndNextEvent()
		{
			DoSelfOK(false);
		}

		public override EResult DoSelfOK(bool isHardwareKey)
		{
			bool isOk = true;
			if (_Value != null)
			{
				// String == compares ordinally and exactly, so an expected "1234" does not match
				// an entry of "1234 ".
				isOk = _Value == _Password.GetValueFromUI();
			}
			else
			{
				isOk = ChList.ChListOptions.g_ParentControl.SetPassword(_Password.GetValueFromUI());
			}

			if (_Params.PopupDoCloseOnwer2 != null)
				_Params.PopupDoCloseOnwer2();
			if (isOk)
			{
				if (_EventAfterPassword != null)
					_EventAfterPassword();
			}

			// Returns NoClose; the panel closes only through PopupDoCloseOnwer2 when the caller
			// supplies it.
			return EResult.NoClose;
		}

		public override string GetOKButtonCaptionOrNull()
		{
			return TALSALIA.Loc.g.GetString("Button_OK");
		}
	}

	/// <summary>
	/// Takes a URL or file location and offers to add it to the channel list; the channel-name box
	/// is shown only while that option is on.
	/// </summary>
	class PopupOpenURLDlgPanel : BaseDlgPanel
	{
		UrlPanelModel _UrlPanetl;
		AddChannelToList _AddChannel;
		TextBoxModel _ChannelCaption;
		DlgPanelInitParams _Params;
		public PopupOpenURLDlgPanel(ContextParams p, DlgPanelInitParams pip)
			: base(p)
		{
			string Tooptit = TALSALIA.Loc.g.GetString("OpenUrl_ToolTip1");
			_Params = pip;
			_UrlPanetl = new UrlPanelModel(this, Creator.RootGroup, "", "", Tooptit, "OpenURL", null, null, false);

			_AddChannel = new AddChannelToList(this);
			_ChannelCaption = new TextBoxModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("ChName"), "no name", "CH_Caption");
			// Initial visibility follows the checkbox, and the AddChannelToList model is given a
			// reference to the name box.
			_ChannelCaption.SetVisible(_AddChannel.GetValueFromUI());
			_AddChannel._CaptionTextBox = _ChannelCaption;
		}
		public override string GetCaption()
		{
			return TALSALIA.Loc.g.GetString("Please enter url or file location");
		}
		public override bool IsTextBoxPresent()
		{
			return true;
		}

		public override string GetOKButtonCaptionOrNull()
		{
			return TALSALIA.Loc.g.GetString("Button_OK");
		}
		public override EResult DoSelfOK(bool isHardwareKey)
		{
			String url = _UrlPanetl.GetValueFromUI();
			// When adding is requested and OpenUrlManager.bAddChannelToList is not yet set,
			// channel text info history is reset; this check runs before _AddChannel.OnOK.
			if (_AddChannel.GetValueFromUI() && !TALSALIA.Engines.Storage.OpenUrlManager.bAddChannelToList)
			{
				TALSALIA.Engines.ProgEngine.ProgEngineWrapperManager.ResetChannelTextInfoHistory();
			}
			_AddChannel.OnOK();
			TALSALIA.Engines.Storage.OpenUrlManager.bWaitingAddChannelToList = false;

			if (_Params.PopupDoCloseOnwer2 != null)
				_Params.PopupDoCloseOnwer2();

			// A failed open only plays the error sound; the panel returns NoClose either way.
			if (!TALSALIA.Engines.Storage.OpenUrlManager.OpenNewChannelFromUrlProgTV(url, _AddChannel.GetValueFromUI(), _ChannelCaption.GetValueFromUI()))
			{
				PlatformDepended.API.UiSounds.PlayError();
			}

			return BaseDlgPanel.EResult.NoClose;
		}
	}

	/// <summary>
	/// Builds the recording-clip editor into a given group. It adds a file name box only when
	/// renaming is possible, a clip toggle, a duration picker and a finish action. Set writes all
	/// of them back through Record_SetClipParameters.
	/// </summary>
	class RecordingClipPropertyHelper
	{
		BaseEngine.RecordProcessID _RecordingID;
		DateTime _UtcStartTime;
		TextBoxModel _FileName;
		BaseModel2 _EnableClip;
		TimePickerModel _Duration;
		FinishAction _FinishAction;

		public RecordingClipPropertyHelper(BaseEngine.RecordProcessID recID, BaseDlgPanel owner, IGroup group)
		{
			_RecordingID = recID;
			BaseEngine.RecordStatus rs = _RecordingID.GetStatus();
			if (rs.m_bPossibleForRename)
			{
				_FileName = new TextBoxModel(owner, group, TALSALIA.Loc.g.GetString("File"), rs.m_FileName, "file");
				_FileName.SetMinWidthID(ESetMinWidthIDParam.Screen08);
				UIElementModelsViewCreator.Factory.CreateDivLiveView(group);
			}
			_UtcStartTime = rs.m_UtcStartTime;
			// A finish time of DateTime.MinValue means no clip is set; any other value turns the
			// toggle on.
			bool isClipEnabled = rs.m_UtcFinishTime != DateTime.MinValue;

			_EnableClip = new BaseModel2(owner, TALSALIA.Loc.g.GetString("Record Clip"), isClipEnabled, group);
			_EnableClip.Changed += OnEnableClip;
			{
				// With no finish time, MinValue minus start is negative, so the default becomes
				// elapsed time plus one hour; a recording started 30 minutes ago shows 1:30.
				TimeSpan ts = rs.m_UtcFinishTime - rs.m_UtcStartTime;
				if (ts < TimeSpan.Zero)
					ts = (DateTime.UtcNow - rs.m_UtcStartTime) + TimeSpan.FromHours(1);
				_Duration = new TimePickerModel(owner, group, TALSALIA.Loc.g.GetString("Duration"), ts, "Duration", true);
			}
			// The duration is editable only while the clip toggle is on; OnEnableClip keeps the
			// two in step.
			_Duration.SetEnabled(isClipEnabled);

			UIElementModelsViewCreator.Factory.CreateDivLiveView(group);
			_FinishAction = new FinishAction(owner, rs.m_FinishCommand, group);
		}
		void OnEnableClip(bool en)
		{
			_Duration.SetEnabled(en);
		}
		public void Set()
		{
			_FinishAction.OnOK();
			// Turning the clip off sends MinValue, the same no-clip value the constructor reads.
			DateTime utcFinishTime = DateTime.MinValue;

			if (_EnableClip.GetValueFromUI())
			{
				// The finish time counts from the original start; for example, a start of 20:00
				// UTC and a duration of 1:30 give 21:30 UTC.
				utcFinishTime = _UtcStartTime + _Duration.Value;
			}
			// Without a rename box, the file name from a fresh status is sent unchanged; the
			// finish action enum is passed as int.
			BaseEngine.AllGraphs.Record_SetClipParameters(_RecordingID, _FileName != null ? _FileName.GetValueFromUI() : _RecordingID.GetStatus().m_FileName, utcFinishTime, (int)_FinishAction.Value);
		}
	}
	class RecordingEditDlgPanel : BaseDlgPanel
	{
		RecordingClipPropertyHelper _EditPart;
		BaseEngine.RecordProcessID _RecordID;
		BaseEngine.RecordStatus _RecordStatus;

		public RecordingEditDlgPanel(ContextParams p, DlgPanelInitParams pip)
			: base(p)
		{
			// The direct cast throws InvalidCastException if ObjectParam is not a RecordProcessID.
			_RecordID = (BaseEngine.RecordProcessID)pip.ObjectParam;
			_RecordStatus = _RecordID.GetStatus();
			_EditPart = new RecordingClipPropertyHelper(_RecordID, this, Creator.RootGroup);
		}
		public override string GetCaption()
		{
			// The caption comes from the status read once in the constructor, so a later rename
			// does not change it.
			return Tools.MyFolders.RemoveRecordPathIfNeed(_RecordStatus.m_FileName);
		}

		public override void BeforeDestroy()
		{
			base.BeforeDestroy();
		}

		public override EResult DoSelfOK(bool isHardwareKey)
		{
			_EditPart.Set();
			return EResult.Normal;
		}
		public override string GetOKButtonCaptionOrNull()
		{
			return TALSALIA.Loc.g.GetString("Button_OK");
		}
	}
}
namespace UIC.DialogPanels.OtherDlgPanels.DlgPanelsMetaParams
{
	/// <summary>
	/// Marks the recording edit panel as needing a wide dialog.
	/// </summary>
	public class RecordingEditDlgPanelMetaDlgPanel : UIC.DialogPanels.DlgPanelsMetaParams.BaseMetaDlgPanel
	{
		public override bool IsNeedWideDialog()
		{
			return true;
		}
		public RecordingEditDlgPanelMetaDlgPanel()
		{
		}
	}
}
namespace UIC.DialogPanels.Other
{
	/// <summary>
	/// Shows the customization's credits text with no dialog buttons.
	/// </summary>
	public class AboutCreaditsDlgPanel : BaseDlgPanel
	{
		public AboutCreaditsDlgPanel(ContextParams cp)
			: base(cp)
		{
			new LabelModel(this, Creator.RootGroup, TALSALIA.Customization.Manager.Current.GetCredits(), false);
		}
		public override string GetCaption()
		{
			return TALSALIA.Loc.g.GetString("Credits");
		}

		public override bool IsNeedButtons()
		{
			return false;
		}
	}
	/// <summary>
	/// Shows the version, the latest version on the site, the registration status, device info, and
	/// link buttons, each gated by customization hide flags. On the UWP and WinUI3 platforms it
	/// also watches a key sequence.
	/// </summary>
	public class AboutMeDlgPanel : BaseDlgPanel
	{
		LabelModel _LastVersionOnSiteView;
		HistoryBaseDownloaderTask m_CheckVersionTask;
		ButtonModel _LastButton;

		public AboutMeDlgPanel(ContextParams cp, ref int focusedIndex)
			: base(cp)
		{
			{
				string ver = UIC.Helpers.AppVersion.GetFullVersionString();
				// When OrigenalAppName lacks the tested substring and the hide flag is off, the
				// version line becomes a fixed attribution text; the mail subject below also uses
				// this value.
				if (TALSALIA.Customization.Manager.OrigenalAppName.IndexOf("ProgTV") < 0 && !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.AboutMe_BasedOnProgTV))
					ver = "Powered by ProgTV";
				new LabelModel(this, Creator.RootGroup, ver, true);
				// Starts empty; AfterCreateLeftPanel or NewVersionFounded fills it or hides it.
				_LastVersionOnSiteView = new LabelModel(this, Creator.RootGroup, "", true, false, true);

				String regText = TALSALIA.PlatformDepended.AppBilling.GetRegistrationTextStatus();
				LabelModel registrationLable = new LabelModel(this, Creator.RootGroup, regText, true);
				// When an upgrade menu is needed, clicking the registration text raises the
				// upgrade; the site block below may attach a second click handler to it.
				if (TALSALIA.PlatformDepended.AppBilling.IsNeedMenuForUpgrateToPro())
					registrationLable.AddOnClick(TALSALIA.PlatformDepended.AppBilling.RaiseUpgrateToPro);

				System.Text.StringBuilder txt = GenText();
				if (txt.Length > 0)
				{
					UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);
					new LabelModel(this, Creator.RootGroup, txt.ToString(), false, true);
				}

				UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);

				if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.AboutMe_Credits))
				{
					new ButtonModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Credits"), "", (object sender, EventArgs ev) =>
					{
						OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.AboutMe_Credits, ERightSideMode.NoChange, new DlgPanelInitParams());
					});
					UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);
				}

				if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.Site))
				{
					System.String txt2 = StartUrls.MeldaTra_Com_Root;
					int pos = txt2.IndexOf("://");
					if (pos >= 0)
						txt2 = txt2.Substring(pos + 3);
					if (txt2.Length > 4 && txt2.Substring(0, 4) == "www.")
						txt2 = txt2.Substring(4);

					// _LastButton ends up as whichever of the site, email and rate buttons was
					// created last; SendSimpleCommand focuses it.
					_LastButton = new ButtonModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Site and forum") + " - " + txt2, "", (object sender, EventArgs ev) =>
					{
						SystemFunctions.OpenURL(StartUrls.MeldaTra_Com_Root);
					});
					if (TALSALIA.PlatformDepended.AppBilling.IsNeedMenuForUpgrateToPro())
						registrationLable.AddOnClick(() => { SystemFunctions.OpenURL(StartUrls.MeldaTra_Com_Root); });
				}
				if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.AboutMe_SupportEmail))
				{
					_LastButton = new ButtonModel(this, Creator.RootGroup, StartUrls.EMail, "", (object sender, EventArgs ev) =>
					{
						String subj = "ProgTV " + TALSALIA.Customization.GlobalCPC.CpcPlatform.ToString() + " " + ver;
						String mail = String.Format("mailto:{0}?subject={1}", StartUrls.EMail, subj);
						SystemFunctions.OpenURL(mail);
					});
				}
			}

			if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.AboutMe_Rate))
			{
				if (!String.IsNullOrEmpty(StartUrls.GoogleProgTVPage))
				{
					_LastButton = new ButtonModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Rate if you like this app"), "", (object sender, EventArgs ev) =>
					{
						SystemFunctions.OpenURL(StartUrls.GoogleProgTVPage);
					});

				}
			}
			if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_UWP_XBOX || TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_UWP_Win || TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3)
				ActionsManager.GlobalKeyHookEvent += DoGlobalKeyHookProc;
			// Reports the index of the last child in the root group through focusedIndex.
			focusedIndex = Creator.RootGroup.GetChildCount() - 1;
		}

		/// <summary>
		/// Shows a newer version if one is already known. Otherwise it hides the label and queues a
		/// version-check task whose callback fills the label in. The label stays hidden when the
		/// site is hidden or NewVersionNotification is 0.
		/// </summary>
		public override void AfterCreateLeftPanel()
		{
			if (_LastVersionOnSiteView == null)
				return;
			_LastVersionOnSiteView.AddOnClick(() =>
			{
				SystemFunctions.OpenURL(StartUrls.MeldaTra_Com_Update);
			});
			if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.Site) && TALSALIA.Customization.GlobalCPC.NewVersionNotification != 0)
			{
				if (TaskManager._m.NewVersionNotificator.IsNewVersionAvailable())
				{
					string a = TaskManager._m.NewVersionNotificator.GetLastVersionOnSite().LastVersionOnSite;
					SetVersionOnSite(a);
					return;
				}
				_LastVersionOnSiteView.SetVisible(false);
				List<ExchangeHub.Task> task = new List<ExchangeHub.Task>();
				ExchangeHub.AppUpdate.VersionCheckerCreator._m.Create2(task, ExchangeHub.Task.EForceMode.None, NewVersionFounded);
				// Takes the first task Create2 added; the task is kept so BeforeDestroy can abort
				// it.
				m_CheckVersionTask = (HistoryBaseDownloaderTask)task[0];
				TaskManager._m.AddTasks(task);
				return;
			}
			_LastVersionOnSiteView.SetVisible(false);
		}

		/// <summary>
		/// Holds the last two key-downs since the most recent key-up; Unknown marks an empty slot.
		/// </summary>
		UIC.Actions.MyKeycode _PrevKey2 = UIC.Actions.MyKeycode.Unknown, _PrevKey1 = UIC.Actions.MyKeycode.Unknown;

		/// <summary>
		/// Any key-up clears both slots, so a sequence counts only while the earlier key is held.
		/// Holding F12 (or right shoulder) and pressing F11 leaves _PrevKey2 Unknown and triggers
		/// the template-directory init, as does a left shoulder press. Always returns false so keys
		/// keep flowing.
		/// </summary>
		private bool DoGlobalKeyHookProc(MyKeycode code, bool isDown)
		{
			if (isDown)
			{
				if (_PrevKey2 == UIC.Actions.MyKeycode.Unknown)
				{
					if (code == MyKeycode.GamepadLeftShoulder || (code == MyKeycode.F11 && (_PrevKey1 == UIC.Actions.MyKeycode.GamepadRightShoulder || _PrevKey1 == MyKeycode.F12)))
					{
						Tools.MyFolders.CheckOrInitTvSourcesTemplateDirectory(Tools.MyFolders.GetDataPath(), true);
					}
				}
				_PrevKey2 = _PrevKey1;
				_PrevKey1 = code;
			}
			else
			{
				_PrevKey2 = UIC.Actions.MyKeycode.Unknown;
				_PrevKey1 = UIC.Actions.MyKeycode.Unknown;
			}
			return false;
		}

		public override bool IsNeedButtons()
		{
			return false;
		}

		/// <summary>
		/// Both the first-item and last-item focus commands go to _LastButton; with no such button
		/// the command is not handled.
		/// </summary>
		public override bool SendSimpleCommand(UIC.AppWindows.EUICSimpleCommands cmd)
		{
			if (cmd == UIC.AppWindows.EUICSimpleCommands.FocusToFirstItem || cmd == UIC.AppWindows.EUICSimpleCommands.FocusToLastItem)
			{
				if (_LastButton != null)
				{
					_LastButton.RequestFocus();
					return true;
				}
			}
			return false;
		}
		void SetVersionOnSite(string ver)
		{
			if (!String.IsNullOrEmpty(ver))
			{
				_LastVersionOnSiteView.SetText(TALSALIA.Loc.g.GetString("Last version on site") + " " + ver);
				_LastVersionOnSiteView.SetVisible(true);
			}
			else
			{
				_LastVersionOnSiteView.SetVisible(false);
			}
		}
		/// <summary>
		/// Fills the label from the version check result; any exception is swallowed.
		/// </summary>
		internal void NewVersionFounded(ExchangeHub.AppUpdate.VersionParams vp)
		{
			try
			{
				if (!String.IsNullOrEmpty(vp.LastVersionOnSite))
					SetVersionOnSite(vp.LastVersionOnSite);
			}
			catch
			{
			}
		}

		public override string GetCaption()
		{
			return TALSALIA.Customization.Manager.OrigenalLongAppName;
		}
		/// <summary>
		/// Returns the edition description alone when one exists. Otherwise it returns OS info,
		/// plus display, region, channel and guide counts only when OS info is not hidden and
		/// logging is enabled.
		/// </summary>
		System.Text.StringBuilder GenText()
		{
			System.Text.StringBuilder res = new System.Text.StringBuilder();
			String extra = TALSALIA.Customization.Manager.Current.GetAppEditionDesсription();
			if (!String.IsNullOrEmpty(extra))
			{
				res.Append(extra);
				return res;
			}
			bool extInfo = !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.AboutMe_OSInfo) && TALSALIA.Engines.Settings.CpcEnginesOptions.bLogEnabled;
			var oldLine = res;
			PlatformDeviceInfo.AddOSInfo(res, extInfo);
			if (oldLine != res)
				res.AppendLine("");

			if (extInfo)
			{
				res.AppendLine("Display type: " + DisplayState.DisplayFormat2.ToString());
				if (TALSALIA.Engines.Settings.CpcEnginesOptions.bLogEnabled)
				{
					res.AppendLine();
					res.AppendFormat("region: {0}", TALSALIA.PlatformDepended.Localization.GetLocalRegion());
					res.AppendLine();
				}
				res.AppendLine("");
				res.AppendLine(ChList.ChannelList._m.GetChannelsCount().ToString() + " channels");
				res.Append(String.Format("{0} Guide items", EPG.EpgInstance.MainStorage.GetTotalEventsCount()));
			}
			return res;
		}

		/// <summary>
		/// Unsubscribes only on the platforms that subscribed, and aborts a pending version check
		/// so its callback does not fire after teardown.
		/// </summary>
		public override void BeforeDestroy()
		{
			if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_UWP_XBOX || TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_UWP_Win || TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3)
				ActionsManager.GlobalKeyHookEvent -= DoGlobalKeyHookProc;
			if (m_CheckVersionTask != null)
				m_CheckVersionTask.Abort();
			base.BeforeDestroy();
		}
	}
}
