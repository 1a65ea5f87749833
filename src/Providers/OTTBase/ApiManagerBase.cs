using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Xml;
using BaseTypes;
using ExchangeHub;
using NoPCL;
using Providers.ProviderExtApi;
using Tools;

namespace Providers.OTTBase
{
	/// <summary>
	/// The client of one OTT service API: its session (login state, settings), the queues of
	/// requests (one runs at a time in each) and the HTTP transport. The host is always the one the
	/// source's settings name (ApiServerUrl / the commands' MakeUrl).
	/// </summary>
	abstract class ApiManagerBase : IProviderExtApi
	{
		public enum ESessionState
		{
			None,
			PreLoging,
			Loging,
			Session
		}

		// Each request takes the proxy of the network options as it is then (as every download of the program does).
		private static HttpClient NewHttp() { return new HttpClient(new HttpClientHandler() { Proxy = NoPCLImp.ProxySettings.Get() }) { Timeout = TimeSpan.FromSeconds(60) }; }
		private static Log g_Log;

		public Session m_Session2;
		public SessionSettings m_SessionSettings = new SessionSettings();
		public ESessionState m_SessionState = ESessionState.None;
		public string m_LastGetUrlState = "";
		public bool bOfflineMode = false;
		public bool bTerminated = false;

		private readonly object m_Sync = new object();
		private readonly Queue<ApiCommand> m_FastQueue = new Queue<ApiCommand>();
		private readonly Queue<ApiCommand> m_SlowQueue = new Queue<ApiCommand>();
		private ApiCommand m_CurrentFast, m_CurrentSlow;
		// What waits for the login, with the command to tell when the login fails.
		private readonly List<Tuple<Action, ApiCommand>> m_AfterLogin = new List<Tuple<Action, ApiCommand>>();
		private bool m_bFirstRequest = true;

		public Log m_Log
		{
			get
			{
				if (g_Log == null)
				{
					PclFolder folder = PEMain.st != null && PEMain.st.InitParameters != null ? PEMain.st.InitParameters.LogsPath : null;
					g_Log = new Log(folder, "prov_ott.log", Log.bEnabledLogs);
				}
				return g_Log;
			}
		}

		public abstract OTTBaseProviderType GetProviderType();

		protected virtual void SetProviderType(OTTBaseProviderType prov)
		{
		}

		internal void InitProviderType(OTTBaseProviderType prov)
		{
			SetProviderType(prov);
		}

		public bool IsSessionReady
		{
			get { return m_SessionState == ESessionState.Session && m_Session2 != null && !m_Session2.IsExpired(); }
		}

		public string GetLogin()
		{
			var pt = GetProviderType();
			return pt == null ? "" : pt.m_Login ?? "";
		}

		public string GetPassword()
		{
			var pt = GetProviderType();
			return pt == null ? "" : pt.m_Password ?? "";
		}

		/// <summary>
		/// The parental password of the source; with orDefault an empty one gives the service's
		/// usual default "0000".
		/// </summary>
		public string GetParentPassword(bool orDefault)
		{
			var pt = GetProviderType();
			string p = pt == null ? "" : pt.m_ParentPassword ?? "";
			if (orDefault && p.Length == 0)
				p = "0000";
			return p;
		}

		public virtual string GetApiBaseURL()
		{
			var pt = GetProviderType();
			return pt == null ? "" : pt.ApiServerUrl;
		}

		/// <summary>
		/// Reads an &lt;error&gt; block of an XML reply: its message (and code) to the log; returns the message.
		/// </summary>
		internal string ErrorXmlHelper(XmlReader reader)
		{
			string err = "error";
			do
			{
				if (reader.IsStartElement())
				{
					switch (CfgString.ToLower(reader.Name))
					{
						case "message":
							err = reader.ReadString();
							m_Log.WriteLine("Message: " + err);
							break;
						case "code":
							m_Log.WriteLine("Code: " + reader.ReadString());
							break;
					}
				}
			}
			while (reader.Read());
			return err;
		}

		internal virtual Dictionary<string, string> GetExtHeaders(bool veryFirstRequest)
		{
			return null;
		}

		protected virtual LoginBaseCommand MakeLoginCommand()
		{
			return null;
		}

		protected virtual PreLoginBaseCommand MakePreLoginCommand()
		{
			return null;
		}

		protected virtual LogoutBaseCommand MakeLogoutCommand()
		{
			return null;
		}

		protected virtual GetUrlBaseCommand MakeGetUrlCommand(GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
		{
			return null;
		}

		protected virtual GetSettingsBaseCommand MakeGetSettingsCommand(OTTBaseProvider.OnReceiveSettinsEventHandler proc)
		{
			return null;
		}

		protected virtual SetSettingsBaseCommand MakeSetSettingsCommand(SessionSettings ss, bool bUpdateListAfterSettings)
		{
			return null;
		}

		protected virtual OneChannelGuideBaseCommand GetUpdateEpgChannelCommand(ChannelID ID, OTTEvents.EpgChannelUpdatedEventHandler afterFinishEvent)
		{
			return null;
		}

		// ---- session ----

		/// <summary>
		/// True when a session is ready; otherwise starts the login (pre-login first when the
		/// service has one) and returns false.
		/// </summary>
		internal virtual bool TryLoginIfNeed()
		{
			if (IsSessionReady)
				return true;
			if (m_SessionState == ESessionState.Loging || m_SessionState == ESessionState.PreLoging)
				return false;
			ApiCommand cmd = MakePreLoginCommand();
			if (cmd == null)
				cmd = MakeLoginCommand();
			if (cmd == null)
			{
				if (m_Session2 == null)
					m_Session2 = new Session();
				m_SessionState = ESessionState.Session;
				return true;
			}
			m_SessionState = cmd is PreLoginBaseCommand ? ESessionState.PreLoging : ESessionState.Loging;
			RunCommand(cmd);
			return false;
		}

		/// <summary>
		/// After a successful pre-login: the real login request.
		/// </summary>
		internal void TryLogin(ApiCommand after)
		{
			ApiCommand cmd = MakeLoginCommand();
			if (cmd == null)
			{
				ApplyLoginSession(new Session(), "");
				return;
			}
			RunCommand(cmd);
		}

		internal void CancelLogging()
		{
			m_SessionState = ESessionState.None;
			List<Tuple<Action, ApiCommand>> list;
			lock (m_Sync)
			{
				list = new List<Tuple<Action, ApiCommand>>(m_AfterLogin);
				m_AfterLogin.Clear();
			}
			m_Log.WriteLine("Login canceled, " + list.Count + " requests dropped");
			// The dropped requests end with an error, so that the update tasks waiting for them end.
			foreach (var a in list)
			{
				try
				{
					if (a.Item2 != null)
						a.Item2.OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
				}
				catch (Exception ex)
				{
					m_Log.WriteLine("Crash in " + a.Item2.GetApiCommandCaption() + " OnError: " + ex.Message);
				}
			}
		}

		internal void ApplyLoginSession(Session session, string err)
		{
			if (session == null || !string.IsNullOrEmpty(err))
			{
				m_Log.WriteLine("Login error: " + err);
				var pt = GetProviderType();
				if (pt != null)
					pt.OnLoginError(err);
				CancelLogging();
				return;
			}
			m_Session2 = session;
			m_SessionState = ESessionState.Session;
			m_Log.WriteLine("Login OK");
			List<Tuple<Action, ApiCommand>> list;
			lock (m_Sync)
			{
				list = new List<Tuple<Action, ApiCommand>>(m_AfterLogin);
				m_AfterLogin.Clear();
			}
			foreach (var a in list)
				a.Item1();
		}

		internal void ApplySettings(SessionSettings ss)
		{
			if (ss != null)
				m_SessionSettings.SetSettingsFrom(ss);
		}

		/// <summary>
		/// Runs proc now when a session is ready, else after the login it starts.
		/// </summary>
		internal void DoWithSession(Action proc, ApiCommand cmd = null)
		{
			if (TryLoginIfNeed())
			{
				proc();
				return;
			}
			lock (m_Sync)
				m_AfterLogin.Add(Tuple.Create(proc, cmd));
		}

		internal void PushWithSession(ApiCommand cmd)
		{
			if (cmd != null)
				PushAndStepRouter(cmd);
		}

		/// <summary>
		/// Asks the service for the stream URL of a channel; true when the URL is already in
		/// prms.CopyOfChannel, false when it comes later through resultApi.
		/// </summary>
		internal bool RequestUpdateDynamicUrlBeforeOpenChannel(GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi, bool forceNewSession)
		{
			if (forceNewSession && m_SessionState == ESessionState.Session)
			{
				m_SessionState = ESessionState.None;
				m_Session2 = null;
			}
			bool ready = TryLoginIfNeed();
			GetUrlBaseCommand cmd = ready ? MakeGetUrlCommand(prms, resultApi) : null;
			if (ready && cmd == null)
			{
				resultApi.IGetUrlBaseCommandResult_OnFinish(GetProviderType().GetTvProvider(), prms, prms.CopyOfChannel.m_Url, EGetUrlBaseCommandResultUpdateFields.Url);
				return true;
			}
			if (ready)
				PushAndStepRouter(cmd);
			else
				lock (m_Sync)
					m_AfterLogin.Add(Tuple.Create<Action, ApiCommand>(() => RequestUpdateDynamicUrlBeforeOpenChannel(prms, resultApi, false), null));
			return false;
		}

		internal void RequestUpdateEpgChannel(ChannelID id, OTTEvents.EpgChannelUpdatedEventHandler afterFinishEvent)
		{
			PushWithSession(GetUpdateEpgChannelCommand(id, afterFinishEvent));
		}

		// ---- queues ----

		/// <summary>
		/// Queues a command (after the login it starts when there is no session yet); the commands
		/// of a queue run one after the other.
		/// </summary>
		internal void PushAndStepRouter(ApiCommand cmd)
		{
			DoWithSession(() => Enqueue(cmd), cmd);
		}

		private void Enqueue(ApiCommand cmd)
		{
			lock (m_Sync)
			{
				(cmd.IsForFastStack() ? m_FastQueue : m_SlowQueue).Enqueue(cmd);
			}
			Step(cmd.IsForFastStack());
		}

		/// <summary>
		/// Drops a queued or running command (its reply, if any, is ignored).
		/// </summary>
		internal void AboutStackCurrentTaskRouter(ApiCommand cmd)
		{
			bool fast = cmd.IsForFastStack();
			lock (m_Sync)
			{
				Queue<ApiCommand> q = fast ? m_FastQueue : m_SlowQueue;
				var rest = new List<ApiCommand>(q);
				rest.Remove(cmd);
				q.Clear();
				foreach (var c in rest)
					q.Enqueue(c);
				if (m_CurrentFast == cmd)
					m_CurrentFast = null;
				if (m_CurrentSlow == cmd)
					m_CurrentSlow = null;
			}
			Step(fast);
		}

		private void Step(bool fast)
		{
			ApiCommand next;
			lock (m_Sync)
			{
				if ((fast ? m_CurrentFast : m_CurrentSlow) != null)
					return;
				Queue<ApiCommand> q = fast ? m_FastQueue : m_SlowQueue;
				if (q.Count == 0)
					return;
				next = q.Dequeue();
				if (fast)
					m_CurrentFast = next;
				else
					m_CurrentSlow = next;
			}
			bool started = false;
			try
			{
				started = next.Do();
			}
			catch (Exception ex)
			{
				m_Log.WriteLine("Crash in " + next.GetApiCommandCaption() + " " + ex.Message);
			}
			if (!started)
				OnCommandFinished(next);
		}

		private void OnCommandFinished(ApiCommand cmd)
		{
			bool fast;
			lock (m_Sync)
			{
				if (m_CurrentFast == cmd)
				{
					m_CurrentFast = null;
					fast = true;
				}
				else if (m_CurrentSlow == cmd)
				{
					m_CurrentSlow = null;
					fast = false;
				}
				else
					return;
			}
			Step(fast);
		}

		private void RunCommand(ApiCommand cmd)
		{
			try
			{
				cmd.Do();
			}
			catch (Exception ex)
			{
				m_Log.WriteLine("Crash in " + cmd.GetApiCommandCaption() + " " + ex.Message);
			}
		}

		// ---- transport ----

		/// <summary>
		/// Sends the command's request (GET, or POST when the command says so) in the background
		/// and gives it the reply; a repeat request runs Do() again.
		/// </summary>
		internal void DownloadRouter(string url, ApiCommand cmd)
		{
			if (bTerminated)
				return;
			if (bOfflineMode || string.IsNullOrEmpty(url))
			{
				if (!bOfflineMode)
				{
					FinishWithError(cmd, new ApiCommandErrorArgs("empty url"));
					return;
				}
				System.Threading.Tasks.Task.Run(() => FinishWithText(cmd, ""));
				return;
			}
			bool first = m_bFirstRequest;
			m_bFirstRequest = false;
			m_Log.WriteLine(cmd.GetApiCommandCaption() + ": " + url);
			System.Threading.Tasks.Task.Run(async () =>
			{
				string text;
				try
				{
					using (var req = new HttpRequestMessage(cmd.IsPostRequest() ? HttpMethod.Post : HttpMethod.Get, url))
					{
						AddHeaders(req, cmd.GetExtHeaders() ?? GetExtHeaders(first));
						var ua = GetProviderType() == null ? null : GetProviderType().IUserAgentProperties_Get();
						if (!string.IsNullOrEmpty(ua))
							req.Headers.TryAddWithoutValidation("User-Agent", ua);
						if (cmd.IsPostRequest())
						{
							var form = cmd.GetPostRequestText();
							var sb = new StringBuilder();
							if (form != null)
							{
								foreach (string k in form.AllKeys)
								{
									if (sb.Length > 0)
										sb.Append('&');
									sb.Append(Uri.EscapeDataString(k ?? "")).Append('=').Append(Uri.EscapeDataString(form[k] ?? ""));
								}
							}
							req.Content = new StringContent(sb.ToString(), Encoding.UTF8, cmd.GetPostRequestContextType());
						}
						using (var http = NewHttp())
						using (var resp = await http.SendAsync(req))
						{
							text = await resp.Content.ReadAsStringAsync();
							// An HTTP error is an error even with a page in it (the commands look for
							// its code, e.g. "404" to try the portal's other script path).
							if (!resp.IsSuccessStatusCode)
							{
								FinishWithError(cmd, new ApiCommandErrorArgs(string.Format("HTTP {0} {1}", (int)resp.StatusCode, resp.ReasonPhrase)));
								return;
							}
						}
					}
				}
				catch (Exception ex)
				{
					FinishWithError(cmd, new ApiCommandErrorArgs(ex.Message));
					return;
				}
				FinishWithText(cmd, text);
			});
		}

		private static void AddHeaders(HttpRequestMessage req, Dictionary<string, string> headers)
		{
			if (headers == null)
				return;
			foreach (var kv in headers)
				req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
		}

		private void FinishWithText(ApiCommand cmd, string text)
		{
			bool repeat = false;
			try
			{
				cmd.ApplyResult(text, out repeat);
			}
			catch (Exception ex)
			{
				m_Log.WriteLine("Crash in " + cmd.GetApiCommandCaption() + " reply: " + ex.Message);
			}
			if (repeat && !bTerminated)
			{
				if (cmd.Do())
					return;
			}
			OnCommandFinished(cmd);
		}

		private void FinishWithError(ApiCommand cmd, ApiCommandErrorArgs args)
		{
			m_Log.WriteLine(cmd.GetApiCommandCaption() + " error: " + args.ErrorText);
			try
			{
				cmd.OnError(args);
			}
			catch (Exception ex)
			{
				m_Log.WriteLine("Crash in " + cmd.GetApiCommandCaption() + " OnError: " + ex.Message);
			}
			if (args.bNeedRepeat && !bTerminated)
			{
				if (cmd.Do())
					return;
			}
			OnCommandFinished(cmd);
		}

		// ---- offline / debug replies ----

		private PclFolder GetDebugFolder()
		{
			PclFolder logs = PEMain.st != null && PEMain.st.InitParameters != null ? PEMain.st.InitParameters.LogsPath : null;
			return logs == null ? null : logs.OpenOrCreateFolder("ott_replies");
		}

		internal void SaveDebugText(string name, string cmdType, string text)
		{
			if (!Log.bEnabledLogs || text == null)
				return;
			try
			{
				var f = GetDebugFolder();
				if (f != null)
					f.OpenFileInfo(GetType().Name + "_" + cmdType + ".txt").WriteAllTextUtf8(text);
			}
			catch (Exception ex)
			{
				m_Log.WriteLine("SaveForDebug " + name + " " + ex.Message);
			}
		}

		internal string ReadDebugText(string cmdType)
		{
			try
			{
				var f = GetDebugFolder();
				var file = f == null ? null : f.OpenFileInfo(GetType().Name + "_" + cmdType + ".txt");
				if (file != null && file.IsExists())
					return file.ReadAllText();
			}
			catch
			{
			}
			return "";
		}

		// ---- IProviderExtApi ----

		public virtual bool ProviderExtApi_RequestSettings(OTTBaseProvider.OnReceiveSettinsEventHandler proc)
		{
			GetSettingsBaseCommand cmd = MakeGetSettingsCommand(proc);
			if (cmd == null)
			{
				// The service has no settings request: the login is what is asked for, and the
				// settings are the session's (a refused login shows through OnLoginError).
				if (TryLoginIfNeed())
				{
					proc(m_SessionSettings);
					return false;
				}
				lock (m_Sync)
					m_AfterLogin.Add(Tuple.Create<Action, ApiCommand>(() => TALSALIA.PlatformDepended.Sync.UIRunAsync(() => proc(m_SessionSettings)), null));
				return true;
			}
			PushWithSession(cmd);
			return true;
		}

		public virtual bool ProviderExtApi_ChangeServerSettingsIfNeed(SessionSettings ss)
		{
			SetSettingsBaseCommand cmd = MakeSetSettingsCommand(ss, true);
			if (cmd == null)
			{
				m_SessionSettings.SetSettingsFrom(ss);
				return false;
			}
			PushWithSession(cmd);
			return true;
		}

		public virtual bool ProviderExtApi_Logout()
		{
			LogoutBaseCommand cmd = MakeLogoutCommand();
			if (cmd != null && m_SessionState == ESessionState.Session)
				cmd.Do();
			m_SessionState = ESessionState.None;
			m_Session2 = null;
			return true;
		}

		public virtual ENeedLogin ProviderExtApi_GetNeedLogin()
		{
			return ENeedLogin.All;
		}

		public virtual bool ProviderExtApi_IsNeedPassword()
		{
			return true;
		}

		public virtual bool ProviderExtApi_ClearStackAfterLoginCancel()
		{
			return false;
		}
	}
}
