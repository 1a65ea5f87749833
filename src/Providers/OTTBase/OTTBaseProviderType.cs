using System.Collections.Generic;
using BaseTypes;
using NoPCL;
using Providers.ProviderExtApi;
using ProvidersEngine;
using VOD;

namespace Providers.OTTBase
{
	/// <summary>
	/// An OTT service source: the account (login, passwords, API server) and its TV provider
	/// (and VOD provider when the service has a separate one), served by one API manager.
	/// </summary>
	public abstract class OTTBaseProviderType : BaseNetProviderType, IUserAgentProperties, IVodSourceProviderExtApi
	{
		public delegate void AccountInformationReceiverHandler(AccountInformation ai, string error);

		public string m_Login = "";
		public string m_Password = "";
		public string m_ParentPassword = "";
		public bool m_bUseHLS;
		public bool IsBusyByDialog;
		protected string m_ApiServerUrl = "";
		protected OTTBaseProvider m_TvProvider;
		protected OTTBaseProvider m_VodProvider;

		protected OTTBaseProviderType(DeviceIDWT devID)
			: base(devID)
		{
		}

		internal abstract ApiManagerBase GetApiManager();

		/// <summary>
		/// The API manager, bound to this source (the managers of single-account services are shared).
		/// </summary>
		internal ApiManagerBase Api
		{
			get
			{
				ApiManagerBase m = GetApiManager();
				if (m != null && m.GetProviderType() != this)
					m.InitProviderType(this);
				return m;
			}
		}

		public IProviderExtApi GetProviderExtApi()
		{
			return Api;
		}

		public OTTBaseProvider GetTvProvider()
		{
			return m_TvProvider;
		}

		public OTTBaseProvider GetVodProvider()
		{
			return m_VodProvider;
		}

		/// <summary>
		/// Channel list request of the service for its TV provider (null when it has none).
		/// </summary>
		internal virtual ApiCommand CreateChannelListCommand(OTTBaseProvider p)
		{
			return null;
		}

		/// <summary>
		/// Guide request of the service (null when the guide comes otherwise).
		/// </summary>
		internal virtual ApiCommand CreateGuideCommand(OTTBaseProvider p)
		{
			return null;
		}

		/// <summary>
		/// The VOD catalogue of the service (null when it has none).
		/// </summary>
		public virtual IVodSource ProviderExtApi_GetVodSource()
		{
			return null;
		}

		public virtual IVodSource ProviderExtApi_GetSeriesSource()
		{
			return null;
		}

		/// <summary>
		/// Another account or server: the VOD catalogues kept from the old one are dropped.
		/// </summary>
		public virtual void DropVodSources()
		{
		}

		public EpgAliasFileID GetEpgSourceFileID()
		{
			return new EpgAliasFileID("ott" + GetDeviceID().GetNetBaseDeviceID().All.ToString("X8"));
		}

		protected virtual string GetDefaultApiServerUrl()
		{
			return "";
		}

		public string ApiServerUrl
		{
			get { return GetApiServerUrlOrNull() ?? GetDefaultApiServerUrl(); }
		}

		/// <summary>
		/// The server the user gave; null when none is given and the service has its own (a source
		/// whose server only the user knows answers "" while new, so its page asks for it).
		/// </summary>
		public virtual string GetApiServerUrlOrNull()
		{
			return string.IsNullOrEmpty(m_ApiServerUrl) ? (string.IsNullOrEmpty(GetDefaultApiServerUrl()) ? "" : null) : m_ApiServerUrl;
		}

		public virtual string[] GetApiServerUrlCasesOrNull()
		{
			return null;
		}

		public virtual string[] GetApiServerNamesCasesOrNull()
		{
			return GetApiServerUrlCasesOrNull();
		}

		public virtual void SetApiServerUrl(string url)
		{
			m_ApiServerUrl = (url ?? "").Trim();
		}

		public virtual string GetSiteUrl() { return ""; }
		public virtual bool IsUserCaption() { return false; }
		public virtual bool IsStrictServerList() { return false; }
		public virtual bool IsRequestParentPassword() { return false; }
		public virtual bool IsNeedUseHLS() { return false; }
		public virtual bool IsPossibleRequestAccountInformation() { return false; }

		internal virtual AccountInformationBaseCommand MakeAccountInformationCommand(AccountInformationReceiverHandler receiver)
		{
			return null;
		}

		public void RequestAccountInformation(AccountInformationReceiverHandler receiver)
		{
			ApiManagerBase m = Api;
			AccountInformationBaseCommand cmd = m == null ? null : MakeAccountInformationCommand(receiver);
			if (cmd == null)
			{
				receiver(null, "not supported");
				return;
			}
			m.PushWithSession(cmd);
		}

		/// <summary>
		/// The service refused the account: its page shows the service's message (opened for it,
		/// or the open one takes it).
		/// </summary>
		internal virtual void OnLoginError(string err)
		{
			ProvidersManager._m.g_Log.WriteLine(GetCaption() + ": login error " + err);
			if (m_TvProvider == null || PEMain.st == null || PEMain.st.Dialogs == null)
				return;
			var p = new ProviderPropertiesDlgParams(new ShowBasicDialogParams(null, null), m_TvProvider);
			p.ErrorText = string.IsNullOrEmpty(err) ? "error" : err;
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() => PEMain.st.Dialogs.ProviderPropertiesDlg(p));
		}

		public void Save()
		{
			TvSourcesManager._m.SaveTree(null, null);
		}

		public override bool IsRequestSetup()
		{
			IProviderExtApi api = GetProviderExtApi();
			bool needLogin = api != null && (api.ProviderExtApi_GetNeedLogin() & ENeedLogin.OpenChannel) != 0;
			return needLogin && string.IsNullOrEmpty(m_Login);
		}

		public override bool ShowBasicDialog(ShowBasicDialogParams p)
		{
			if (m_TvProvider == null)
				return false;
			m_TvProvider.ShowDialog(p);
			return true;
		}

		public override List<Provider> GetProvidersOfTuner(EGetProvidersType type)
		{
			var list = new List<Provider>();
			GetProviders(list, type);
			return list;
		}

		public override void GetProviders(List<Provider> list, EGetProvidersType type)
		{
			if (m_TvProvider != null && (type & EGetProvidersType.ScanAndUpdateProviderOnly) != 0)
				list.Add(m_TvProvider);
			if (m_VodProvider != null && (type & EGetProvidersType.VOD) != 0)
				list.Add(m_VodProvider);
		}

		public string IUserAgentProperties_Get()
		{
			return m_TvProvider == null ? "" : m_TvProvider.ProviderParams.m_UserAgent;
		}

		public void IUserAgentProperties_Set(string userAgent)
		{
			if (m_TvProvider != null)
				m_TvProvider.ProviderParams.m_UserAgent = userAgent ?? "";
			if (m_VodProvider != null)
				m_VodProvider.ProviderParams.m_UserAgent = userAgent ?? "";
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "Login", m_Login);
			ini.WriteString(key, "Password", m_Password);
			ini.WriteString(key, "ParentPassword", m_ParentPassword);
			ini.WriteBool(key, "UseHLS", m_bUseHLS);
			ini.WriteString(key, "ApiServerUrl", m_ApiServerUrl);
			if (m_TvProvider != null)
				m_TvProvider.Save(ini, key + "_TV");
			if (m_VodProvider != null)
				m_VodProvider.Save(ini, key + "_VOD");
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_Login = ini.ReadString(key, "Login", m_Login);
			m_Password = ini.ReadString(key, "Password", m_Password);
			m_ParentPassword = ini.ReadString(key, "ParentPassword", m_ParentPassword);
			m_bUseHLS = ini.ReadBool(key, "UseHLS", m_bUseHLS);
			m_ApiServerUrl = ini.ReadString(key, "ApiServerUrl", m_ApiServerUrl);
			if (m_TvProvider != null)
				m_TvProvider.Load(ini, key + "_TV");
			if (m_VodProvider != null)
				m_VodProvider.Load(ini, key + "_VOD");
		}
	}
}
