/*
 * Builds the settings panel for an OTT provider. The constructor picks fields from the provider
 * type's interfaces and flags, AfterCreateLeftPanel sizes them and may start a settings request,
 * and ApplyOptions writes them back. ApplyProviderParams reports whether credentials, device IDs,
 * HLS or host changed, which forces a logout and drops cached VOD data. Server-side options are
 * applied only after a SessionSettings arrives through OnReceiveSettings. It is kept in a static
 * field, so it outlives the panel and is shared by all instances. _SkipNextApplyResults, set on OK
 * and on destroy, blocks late callbacks and repeated applies.
 */
using static TALSALIA.Loc;
using Providers;
using Providers.Devices;
using Providers.OTTBase;
using Providers.ProviderExtApi;
using System;
using System.Collections.Generic;
using System.Text;
using Tools;
using UIC;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;


namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
	public class OttProperties : BaseProviderProperties
	{
		readonly ProviderCaptionHelper _ProviderCaptionHelper = new();
		/// <summary>
		/// Static so the last received settings survive closing and reopening the panel; the
		/// constructor clears it when the panel opens with no result and no saved state, and the
		/// combo boxes are built from whatever it holds at that moment.
		/// </summary>
		private static SessionSettings m_SessionSettings = null;

		private TextBoxModel _Login = null;
		private TextBoxBaseModel _Password = null;
		private PasswordModel _ParentPassword = null;
		private TextBoxModel _MAC = null;
		private TextBoxModel _Device1 = null;
		private TextBoxModel _Device2 = null;
		private TextBoxModel _Sn = null;
		private TextBoxModel _HostBaseUrl = null;

		private OttApiServers _ApiServersCombobox = null;
		private OttStreamStandart _StreamStandartComboBox = null;
		private OttServer _ServerCombobox = null;
		private OttBitrate _BitrateCombobox = null;
		private OttHttpCache _HttpCachingCombobox = null;
		private OttTimeZone _TimeZoneCombobox = null;
		private ProviderEpgShift _ProviderEpgShift = null;

		private UIElementModels.TextBox.UserAgent _UserAgent = null;
		private UrlPanelModel _GuideUrl1 = null;
		private UseHLS2 _UseHLSCheckBoxPanel = null;
		private DivLineModel _OptionsDivLine = null;
		private LeftSide.MenuPanelResult _Result = null;
		/// <summary>
		/// Set at the end of the constructor from the ENeedLogin.Settings bit; it controls the
		/// Login button caption and whether AfterCreateLeftPanel waits for a login before
		/// requesting settings.
		/// </summary>
		private bool _bNeedLogin = false;
		private string _InitErrorMessage = null;
		/// <summary>
		/// Once true, OnReceiveSettings ignores callbacks and ApplyOptions returns NoChanged, so a
		/// reply arriving after OK or destroy cannot overwrite anything.
		/// </summary>
		private bool _SkipNextApplyResults = false;

		private bool bSingleProviderMode =>
			TALSALIA.Customization.Manager.Current.IsUicFlag(TALSALIA.Customization.BaseCustom.EUicFlag.SingleProviderMode);

		/// <summary>
		/// The order of the creation calls is the order the fields appear in Creator.RootGroup, so
		/// moving a block moves it on screen.
		/// </summary>
		public OttProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
		{
			_Result = imps.Result;
			_InitErrorMessage = imps.ErrorText2;

			// Clearing the shared settings makes the combo boxes below start empty instead of
			// showing values from an earlier session.
			if (_Result == null && cp.State == null)
			{
				//если открытие повторяется после импорта(так получается что первое открытие происходит без menuSmartImportResult)
				//т.к. скорей всего параметры провайдера изменились, то обновим показываемые данные
				m_SessionSettings = null;
			}
			if (_Result != null && _Result.PrevStateBundle != null)
			{
				_Result.PrevStateBundle = null;
			}

			OTTBaseProviderType ProviderType = _Provider.GetProviderType() as OTTBaseProviderType;
			if (imps.Provider != null)
			{
				if (imps.Provider != null)
				{
					ProviderType = (OTTBaseProviderType)imps.Provider.GetProviderType();
				}
				_ResultAction = imps.ResultAction;
			}
			if (ProviderType != null)
			{
				// Marks the provider as held by this dialog; BeforeDestroy clears the mark, so
				// every exit path must reach BeforeDestroy.
				ProviderType.IsBusyByDialog = true;
			}

			// Providers that need no password treat the login field as a key, so the label changes
			// and the password box is hidden further down.
			bool bNeedPassword = (ProviderType.GetProviderExtApi() != null) && ProviderType.GetProviderExtApi().ProviderExtApi_IsNeedPassword();
			_Login = new TextBoxModel(this, Creator.RootGroup, bNeedPassword ? g.GetString("Login") : g.GetString("Login_Key"),
				ProviderType.m_Login, "Options_Login");

			if (TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.AlwaysShowAccountPassword))
			{
				_Password = new TextBoxModel(this, Creator.RootGroup, g.GetString("Password"), ProviderType.m_Password, "Options_Psw");
			}
			else
			{
				_Password = new PasswordModel(this, Creator.RootGroup, PasswordModel.EType.Single, ProviderType.m_Password);
			}

			_ParentPassword = new PasswordModel(this, Creator.RootGroup, PasswordModel.EType.ParentSingle, ProviderType.m_ParentPassword);


			if (!bNeedPassword)
			{
				_Password.SetVisible(false);
			}

			if (!ProviderType.IsRequestParentPassword())
			{
				_ParentPassword.SetVisible(false);
			}

			IStalkerDeviceIDProperties vIStalkerDeviceIDProperties = ProviderType as IStalkerDeviceIDProperties;

			// Divider placement: with both MAC and device IDs, a divider goes before the MAC and
			// another after the device block; with MAC only, it goes after the MAC.
			if (ProviderType is IMacProperties vIMacProperties)
			{
				if (vIStalkerDeviceIDProperties != null)
				{
					_OptionsDivLine = new DivLineModel(this, Creator.RootGroup);
				}

				_MAC = new TextBoxModel(this, Creator.RootGroup, "MAC", vIMacProperties.IMacProperties_Get(), "Options_MAC");

				if (vIStalkerDeviceIDProperties == null)
				{
					_OptionsDivLine = new DivLineModel(this, Creator.RootGroup);
				}
			}

			if (vIStalkerDeviceIDProperties != null)
			{
				_Device1 = new TextBoxModel(this, Creator.RootGroup, "Device ID", vIStalkerDeviceIDProperties.IStalkerDeviceIDProperties_GetDevice1(), "Options_DevID1");
				_Device2 = new TextBoxModel(this, Creator.RootGroup, "Device ID 2", vIStalkerDeviceIDProperties.IStalkerDeviceIDProperties_GetDevice2(), "Options_DevID2");
				_Sn = new TextBoxModel(this, Creator.RootGroup, "SN", vIStalkerDeviceIDProperties.IStalkerDeviceIDProperties_GetSn(), "Options_SN");

				_OptionsDivLine = new DivLineModel(this, Creator.RootGroup);
			}


			// Three cases for the API host: no URL means no host editor; a strict server list gets
			// a combo box; otherwise an editable host field, plain or with preset cases. In
			// single-provider mode neither control is created.
			string sApiUrl = ProviderType.GetApiServerUrlOrNull();
			if (sApiUrl == null)
			{
				_HostBaseUrl = null;
			}
			else if (ProviderType.IsStrictServerList())
			{
				if (!bSingleProviderMode)
				{
					_ApiServersCombobox = new OttApiServers(this, ProviderType);
					// The caption helper follows the chosen server only when a default root host
					// list is configured.
					if (!string.IsNullOrEmpty(XtreamCodesProviderType.g_DefaultRootHostList))
					{
						_ApiServersCombobox.OnChangeEvent += (int index, string value) =>
						{
							_ProviderCaptionHelper.OnUrlChanged(value, false);
						};
					}
				}
			}
			else//сайт провайдера
			{
				if (!bSingleProviderMode)
				{
					if (ProviderType.GetApiServerUrlCasesOrNull() == null)
					{
						_HostBaseUrl = new UIElementModels.TextBox.SimpleHostEditor(this, Creator.RootGroup, ProviderType);
					}
					else
					{
						_HostBaseUrl = new UIElementModels.TextBox.SourceHostList(this, Creator.RootGroup, ProviderType);
					}


					_HostBaseUrl.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
					// Editing the host keeps the suggested provider caption in step with the URL.
					_HostBaseUrl.TextChanged += (sender) =>
					{
						_ProviderCaptionHelper.OnUrlChanged(sender.GetValueFromUI(), true);
					};
					_HostBaseUrl.EnabledChangedEvent();
				}
			}


			if (ProviderType.IsPossibleRequestAccountInformation())
			{
				new ButtonModel(this, Creator.RootGroup, g.GetString("Information"), "", OnInformation, false, false);
			}

			// The field now refers to this hidden divider, the one UpdateOptionsDivVisible shows
			// or hides; dividers created earlier stay as they are.
			_OptionsDivLine = new DivLineModel(this, Creator.RootGroup);
			_OptionsDivLine.SetVisible(false);

			// Each combo box receives the static settings, which may still be null here;
			// OnReceiveSettings fills them later.
			_ServerCombobox = new OttServer(this, m_SessionSettings);
			_StreamStandartComboBox = new OttStreamStandart(this, m_SessionSettings);
			_BitrateCombobox = new OttBitrate(this, m_SessionSettings);
			_HttpCachingCombobox = new OttHttpCache(this, m_SessionSettings);
			_TimeZoneCombobox = new OttTimeZone(this, m_SessionSettings);
			_ProviderEpgShift = new ProviderEpgShift(this, ProviderType);

			//просим юзер агент если это XtreamCodes или Stalker
			if (ProviderType.GetDeviceID().IsSameNetBase2(NetProviders.g_Stalker.m_BaseDeviceID.m_ID) ||
				ProviderType.GetDeviceID().IsSameNetBase2(NetProviders.g_XtreamCodes.m_BaseDeviceID.m_ID)
				)
			{
				if (ProviderType.GetTvProvider() != null)
				{
					_UserAgent = new UIElementModels.TextBox.UserAgent(this, Creator.RootGroup, ProviderType);
				}
			}

			bool bNeedXmltvGuide = false;
			if (ProviderType is IXmltvUrlProperties vIXmltvUrlProperties)
			{
				System.Collections.Generic.List<string> xmltvFormats = TALSALIA.Engines.Storage.InputHistory._m.GetHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.GuideUrl);

				_GuideUrl1 = new UrlPanelModel(this, Creator.RootGroup, g.GetString("GuideUrlLabel"), vIXmltvUrlProperties.IXmltvUrlProperties_Get(), "", "Options_Guide1", xmltvFormats, null, true, "xml:xmltv:zip:gz");

				bNeedXmltvGuide = true;
			}

			if (ProviderType.IsUserCaption() && !bSingleProviderMode)
			{
				if (bNeedXmltvGuide)
				{
					UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
				}

				_ProviderCaptionHelper.Create(this, ProviderType);
				if (_HostBaseUrl != null)
				{
					_ProviderCaptionHelper.OnUrlChanged(_HostBaseUrl.GetValueFromUI(), false);
				}
			}

			// Tests only the Settings bit of the login flags; when it is set, the EPG shift
			// control is hidden.
			bool bNeedLogin = (ProviderType.GetProviderExtApi() != null) && (ProviderType.GetProviderExtApi().ProviderExtApi_GetNeedLogin() & ENeedLogin.Settings) != 0;
			_ProviderEpgShift.SetVisible(!bNeedLogin);

			if (ProviderType.IsNeedUseHLS())
			{
				_UseHLSCheckBoxPanel = new UseHLS2(this, ProviderType.m_bUseHLS);
			}

			UpdateOptionsDivVisible();

			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
			string sSiteUrl = ProviderType.GetSiteUrl();
			if (!string.IsNullOrEmpty(sSiteUrl))
			{
				new OptionsUrl(this, sSiteUrl);
			}

			AddStatusLine();

			// Stored last, after every control exists, because the two custom-button captions and
			// AfterCreateLeftPanel read it.
			_bNeedLogin = bNeedLogin;
		}

		/// <summary>
		/// Shows a Login button only when the provider needs a login before its settings can be
		/// fetched.
		/// </summary>
		public override string GetCustomButtonCaptionOrNull()
		{
			if (!_bNeedLogin)
			{
				return null;
			}

			return g.GetString("Button_Login");
		}

		/// <summary>
		/// The Update button is offered only when the panel is not in single-provider mode.
		/// </summary>
		public override string GetSecondCustomButtonCaptionOrNull()
		{
			if (!bSingleProviderMode)
			{
				return g.GetString("Update");
			}

			return null;
		}

		/// <summary>
		/// Runs after the left panel exists, so widths can be applied; host and API server fields
		/// get the extra-long width, option combos the normal one.
		/// </summary>
		public override void AfterCreateLeftPanel()
		{
			if (_Login != null)
			{
				_Login.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
			}

			if (_Password != null)
			{
				_Password.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
			}
			if (_ParentPassword != null)
			{
				_ParentPassword.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
			}

			if (_MAC != null)
			{
				_MAC.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
			}

			if (_Device1 != null)
			{
				_Device1.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
			}

			if (_Device2 != null)
			{
				_Device2.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
			}


			if (_Sn != null)
			{
				_Sn.SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
			}


			if (_HostBaseUrl != null)
			{
				_HostBaseUrl.SetMinWidthID(ESetMinWidthIDParam.TextBoxExtraLongWidth);
			}

			_ProviderCaptionHelper.AfterCreateLeftPanel();
			if (_ServerCombobox != null)
			{
				_ServerCombobox.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
			}

			if (_StreamStandartComboBox != null)
			{
				_StreamStandartComboBox.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
			}

			if (_BitrateCombobox != null)
			{
				_BitrateCombobox.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
			}

			if (_HttpCachingCombobox != null)
			{
				_HttpCachingCombobox.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
			}

			if (_TimeZoneCombobox != null)
			{
				_TimeZoneCombobox.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
			}

			if (_ProviderEpgShift != null)
			{
				_ProviderEpgShift.SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
			}

			if (_ApiServersCombobox != null)
			{
				_ApiServersCombobox.SetMinWidthID(ESetMinWidthIDParam.TextBoxExtraLongWidth);
			}

			// A fresh open (no state, no result) asks the server for settings. If a login is
			// required, it waits until a login has been typed. A reopen with cached settings
			// replays them into the combo boxes without a network call.
			if (State == null && _Result == null)
			{
				if ((_Provider.GetProviderType() as OTTBaseProviderType).GetProviderExtApi() != null)
				{
					if (_bNeedLogin)
					{
						//запросим настройки если есть еще логин
						if (!string.IsNullOrEmpty(GetUILogin()))
						{
							RequestSettings();
						}
					}
					else
					{
						RequestSettings();

						// Shows any error passed in at open once, then clears it so it is not
						// shown again.
						SetErrorStatus(_InitErrorMessage);
						_InitErrorMessage = null;
					}
				}
			}
			else
			{
				if (m_SessionSettings != null && State == null)
				{
					OnReceiveSettings(m_SessionSettings);
				}
			}
		}

		private void OnInformation(object sender, EventArgs e)
		{
			(_Provider.GetProviderType() as OTTBaseProviderType).RequestAccountInformation(InformationReceiver);
		}

		/// <summary>
		/// Called back by RequestAccountInformation. On success it formats the account fields into
		/// a message box; any non-empty error goes to the status line instead.
		/// </summary>
		private void InformationReceiver(AccountInformation ai, string error)
		{
			if (string.IsNullOrEmpty(error))
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("Account: {0}\r\n", ai.AccountNumber);
				sb.AppendFormat("Active: {0}\r\n", ai.IsActive);
				sb.AppendFormat("Balance: {0}{1}\r\n", ai.Balance, ai.Currency);
				sb.AppendFormat("Paid up to: {0}\r\n", ai.PaidUpTo);
				sb.AppendFormat("Tariff : {0}\r\n", ai.TariffName);
				sb.AppendFormat("Price : {0}{1} per {2}", ai.Balance, ai.Currency, ai.Period);

				ShortFunctions.MessageBox_Dlg("", sb.ToString(), null, OwnerAppWindow);
			}
			else
			{
				SetErrorStatus(error);
			}

		}

		/// <summary>
		/// Shows the options divider if at least one option control below it is present or visible;
		/// the combo boxes are dereferenced directly, so all of them must have been created.
		/// </summary>
		private void UpdateOptionsDivVisible()
		{
			bool bVisible = (_UseHLSCheckBoxPanel != null) || _StreamStandartComboBox.IsVisible() ||
				_ServerCombobox.IsVisible() || _BitrateCombobox.IsVisible() ||
				_TimeZoneCombobox.IsVisible() || _HttpCachingCombobox.IsVisible() || _ProviderEpgShift.IsVisible() ||
				_GuideUrl1 != null;

			_OptionsDivLine.SetVisible(bVisible);
		}

		/// <summary>
		/// Settings callback. It stores the settings in the static field for later reopens, pushes
		/// them into each combo box, then recomputes the divider and asks the page to re-layout
		/// because visibility may have changed.
		/// </summary>
		private void OnReceiveSettings(SessionSettings ss)
		{
			if (_SkipNextApplyResults)
			{
				return;
			}

			m_SessionSettings = ss;

			SetNormalStatus(g.GetString("state_Connected"));

			_ServerCombobox.UpdateSettings(ss);
			_StreamStandartComboBox.UpdateSettings(ss);
			_BitrateCombobox.UpdateSettings(ss);
			_HttpCachingCombobox.UpdateSettings(ss);
			_TimeZoneCombobox.UpdateSettings(ss);

			UpdateOptionsDivVisible();

			Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
		}

		/// <summary>
		/// A new ResultAction passed in for an open panel is chained onto the current one, or
		/// adopted if there is none, so ApplyOptions fires a single action. The new error text
		/// replaces the status.
		/// </summary>
		public override void OnUpdateOfParameter(DlgPanelInitParams imps)
		{
			if (imps.Provider == null)
			{
				return;
			}

			var ip1 = _Provider.GetProviderType();
			OTTBaseProviderType ProviderType = (OTTBaseProviderType)imps.Provider.GetProviderType();
			if (imps.ResultAction != _ResultAction)
			{
				if (_ResultAction == null)
				{
					_ResultAction = imps.ResultAction;
				}

				_ResultAction.ApplyActionChain(imps.ResultAction);
			}

			SetErrorStatus(imps.ErrorText2);
		}

		/// <summary>
		/// Saves the typed credentials first so the new login uses them. It hides host and option
		/// controls while connecting, then logs out and requests settings again.
		/// </summary>
		private void DoLogin()
		{
			ApplyProviderParams();

			SetNormalStatus(g.GetString("state_Connecting"));

			if (_HostBaseUrl != null)
			{
				_HostBaseUrl.SetVisible(false);
			}

			_BitrateCombobox.SetVisible(false);
			_TimeZoneCombobox.SetVisible(false);
			_HttpCachingCombobox.SetVisible(false);

			if (_UseHLSCheckBoxPanel == null)
			{
				_OptionsDivLine.SetVisible(false);
			}

			OTTBaseProviderType tp = _Provider.GetProviderType() as OTTBaseProviderType;

			if (tp.GetProviderExtApi() != null)
			{
				tp.GetProviderExtApi().ProviderExtApi_Logout();
				RequestSettings();
			}
		}

		/// <summary>
		/// Logs out before the base update so the update starts from a new session.
		/// </summary>
		protected override void DoUpdate()
		{
			IProviderExtApi vIProviderExtApi = (_Provider.GetProviderType() as OTTBaseProviderType).GetProviderExtApi();
			if (vIProviderExtApi != null)
			{
				vIProviderExtApi.ProviderExtApi_Logout();
			}

			base.DoUpdate();
		}

		/// <summary>
		/// Assumes the provider's ext API is not null; callers check this first. A false return
		/// means no request was started, so the Connecting status is cleared.
		/// </summary>
		private void RequestSettings()
		{
			OTTBaseProviderType OttProvider = _Provider.GetProviderType() as OTTBaseProviderType;

			SetNormalStatus(g.GetString("state_Connecting"));

			if (OttProvider.GetProviderExtApi().ProviderExtApi_RequestSettings(OnReceiveSettings) == false)
			{
				SetNormalStatus("");
			}
		}

		/// <summary>
		/// Login and passwords are trimmed, so " user " and "user" compare equal in
		/// ApplyProviderParams.
		/// </summary>
		string GetUILogin()
		{
			return _Login.GetValueFromUI().Trim();
		}

		string GetUIPassword()
		{
			return _Password.GetValueFromUI().Trim();
		}

		string GetUIParentPassword()
		{
			return _ParentPassword.GetValueFromUI().Trim();
		}

		/// <summary>
		/// Each UI value is compared with the stored one before anything is written, so the result
		/// shows whether this call changed anything. For example, stored MAC AA and typed AB gives
		/// true. A changed HLS flag or a host or API server whose OnOK reports a change also gives
		/// true.
		/// </summary>
		protected override bool ApplyProviderParams()
		{
			OTTBaseProviderType tp = _Provider.GetProviderType() as OTTBaseProviderType;
			IMacProperties vIMacProperties = tp as IMacProperties;
			IStalkerDeviceIDProperties vIStalkerDeviceIDProperties = tp as IStalkerDeviceIDProperties;

			bool bNeedLogout = tp.m_Login != GetUILogin() ||
				tp.m_Password != GetUIPassword() ||
				tp.m_ParentPassword != GetUIParentPassword() ||
				(_MAC != null && (vIMacProperties.IMacProperties_Get() != _MAC.GetValueFromUI())) ||
				(_Device1 != null && (vIStalkerDeviceIDProperties.IStalkerDeviceIDProperties_GetDevice1() != _Device1.GetValueFromUI())) ||
				(_Device2 != null && (vIStalkerDeviceIDProperties.IStalkerDeviceIDProperties_GetDevice2() != _Device2.GetValueFromUI())) ||
				(_Sn != null && (vIStalkerDeviceIDProperties.IStalkerDeviceIDProperties_GetSn() != _Sn.GetValueFromUI())) ||
				false;

			tp.m_Login = GetUILogin();
			tp.m_Password = GetUIPassword();
			tp.m_ParentPassword = GetUIParentPassword();

			if (_MAC != null)
			{
				vIMacProperties.IMacProperties_Set(_MAC.GetValueFromUI());
			}

			if (_Device1 != null)
			{
				vIStalkerDeviceIDProperties.IStalkerDeviceIDProperties_SetDevice1(_Device1.GetValueFromUI());
			}

			if (_Device2 != null)
			{
				vIStalkerDeviceIDProperties.IStalkerDeviceIDProperties_SetDevice2(_Device2.GetValueFromUI());
			}


			if (_Sn != null)
			{
				vIStalkerDeviceIDProperties.IStalkerDeviceIDProperties_SetSn(_Sn.GetValueFromUI());
			}



			if (_UseHLSCheckBoxPanel != null)
			{
				if (tp.m_bUseHLS != _UseHLSCheckBoxPanel.GetValueFromUI())
				{
					tp.m_bUseHLS = _UseHLSCheckBoxPanel.GetValueFromUI();
					bNeedLogout = true;
				}
			}

			if (_HostBaseUrl != null && _HostBaseUrl.OnOK() != EApplyDialogResult.NoChanged)
			{
				bNeedLogout = true;
			}

			if (_ApiServersCombobox != null && _ApiServersCombobox.OnOK() != EApplyDialogResult.NoChanged)
			{
				bNeedLogout = true;
			}

			// Another account or server: the film and series lists cached from the old one, and the
			// catalogues kept with its categories and genres, are stale.
			if (bNeedLogout)
			{
				// Each VOD source of this tuner is dropped from the shared VOD cache before the
				// provider drops its own sources.
				foreach (Provider p in tp.GetProvidersOfTuner(EGetProvidersType.VOD))
					VOD.VodCache._m.DropSource(p.GetDeviceID());
				tp.DropVodSources();
			}

			return bNeedLogout;
		}

		/// <summary>
		/// On a change to credentials or host it forces a re-login. It then saves the server
		/// options, caption, EPG shift, user agent and guide URL, saves the source tree, and runs
		/// the pending result action.
		/// </summary>
		public override EApplyDialogResult ApplyOptions()
		{
			if (_SkipNextApplyResults)
			{
				//если это не явный запрос
				return EApplyDialogResult.NoChanged;
			}

			OTTBaseProviderType tp = _Provider.GetProviderType() as OTTBaseProviderType;

			if (ApplyProviderParams())
			{
				if (tp.GetProviderExtApi() != null)
				{
					tp.GetProviderExtApi().ProviderExtApi_Logout();//заставим перелогинится
				}
			}

			//setup changed when connected succ.
			if (m_SessionSettings != null)
			{
				{
					if (_StreamStandartComboBox.IsVisible() || _ServerCombobox.IsVisible() || _BitrateCombobox.IsVisible() ||
						_TimeZoneCombobox.IsVisible() || _HttpCachingCombobox.IsVisible())
					{
						// Visible combo boxes write into a copy of the received settings, so the
						// cached object stays unchanged until the ext API takes the new values;
						// the stream standard box takes no settings object.
						SessionSettings Temp = new SessionSettings();
						Temp.SetSettingsFrom(m_SessionSettings);

						if (_TimeZoneCombobox.IsVisible())
						{
							_TimeZoneCombobox.OnOK(Temp);
						}

						if (_BitrateCombobox.IsVisible())
						{
							_BitrateCombobox.OnOK(Temp);
						}

						if (_ServerCombobox.IsVisible())
						{
							_ServerCombobox.OnOK(Temp);
						}

						if (_StreamStandartComboBox.IsVisible())
						{
							_StreamStandartComboBox.OnOK();
						}

						if (_HttpCachingCombobox.IsVisible())
						{
							_HttpCachingCombobox.OnOK(Temp);
						}

						if (tp.GetProviderExtApi() != null)
						{
							tp.GetProviderExtApi().ProviderExtApi_ChangeServerSettingsIfNeed(Temp);
						}
					}
				}
			}

			_ProviderCaptionHelper.ApplyProviderParams();

			if (_ProviderEpgShift.IsVisible())
			{
				_ProviderEpgShift.OnOK();
			}

			if (_UserAgent != null)
			{
				_UserAgent.OnOK();
			}

			if (_GuideUrl1 != null)
			{
				(tp as IXmltvUrlProperties).IXmltvUrlProperties_Set(_GuideUrl1.GetValueFromUI());
				// The guide URL is also added to the input history, so the next panel can offer it
				// as a suggestion.
				TALSALIA.Engines.Storage.InputHistory._m.AddHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.GuideUrl, _GuideUrl1.GetValueFromUI());
			}

			TvSourcesManager._m.SaveTree();

			// The result action runs once, then is cleared, so a second apply does not fire it
			// again.
			if (_ResultAction != null)
			{
				_ResultAction.Action(true);
				_ResultAction = null;
			}

			return EApplyDialogResult.Changed;
		}

		public override bool DoCustomButton()
		{
			DoLogin();
			return true;
		}

		public override bool DoSecondCustomButton()
		{
			DoUpdate();
			return true;
		}

		/// <summary>
		/// A failed apply keeps the panel open; success sets the skip flag so later applies and
		/// callbacks change nothing.
		/// </summary>
		public override BaseDlgPanel.EResult DoSelfOK(bool isHardwareKey)
		{
			if (ApplyOptions() == EApplyDialogResult.Error)
			{
				return BaseDlgPanel.EResult.NoClose;
			}

			_SkipNextApplyResults = true;
			return BaseDlgPanel.EResult.Normal;
		}

		public override void BeforeDestroy()
		{
			_SkipNextApplyResults = true;

			OTTBaseProviderType providerType = _Provider.GetProviderType() as OTTBaseProviderType;
			if (providerType != null)
			{
				providerType.IsBusyByDialog = false;
			}

			base.BeforeDestroy();
		}
	}
}
