using System;
using ExchangeHub;

namespace Providers.OTTBase
{
	/// <summary>
	/// Requests the account settings; the parsed settings become the session's and go to the
	/// receiver on the UI thread.
	/// </summary>
	class GetSettingsBaseCommand : ApiCommand
	{
		private readonly OTTBaseProvider.OnReceiveSettinsEventHandler m_Proc;

		internal GetSettingsBaseCommand(ApiManagerBase manager, OTTBaseProvider.OnReceiveSettinsEventHandler proc)
			: base(manager)
		{
			m_Proc = proc;
		}

		protected virtual string MakeUrl() { return ""; }

		public override bool Do()
		{
			if (!ApiManagerBase.IsSessionReady)
			{
				ApiManagerBase.m_Log.WriteLine("GetSettingsCommand skiped. Session=0");
				OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
				return false;
			}
			ApiManagerBase.DownloadRouter(MakeUrl(), this);
			return true;
		}

		internal override string GetApiCommandCaption() { return "GetSettings"; }

		public override void OnError(ApiCommandErrorArgs args)
		{
			base.OnError(args);
			// (no session: the login was refused, and its page shows why through OnLoginError)
			if (m_Proc != null && (args == null || args.Type != ApiCommandErrorArgs.EType.NOT_SESSION))
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() => m_Proc(null));
		}

		public override bool ApplyResult(string text, out bool repeat)
		{
			base.ApplyResult(text, out repeat);
			SessionSettings ss = ApplyResultHelper(text);
			ApplyResultIfNeed(ss);
			return true;
		}

		/// <summary>
		/// Parses the reply (the stored one in offline mode); null when it gives no settings.
		/// </summary>
		protected SessionSettings ApplyResultHelper(string text)
		{
			if (ApiManagerBase.bOfflineMode)
				text = GetDebugXmlText();
			else
				SaveForDebug("GetSettings", text);
			string err;
			SessionSettings ss = ParseText(text, out err);
			if (ss == null || !string.IsNullOrEmpty(err))
			{
				ApiManagerBase.m_Log.WriteLine("GetSettings error: " + err);
				return null;
			}
			return ss;
		}

		/// <summary>
		/// The settings become the session's and go to the receiver (null: none were got).
		/// </summary>
		protected void ApplyResultIfNeed(SessionSettings ss)
		{
			if (ss != null && ss != ApiManagerBase.m_SessionSettings)
				ApiManagerBase.m_SessionSettings.SetSettingsFrom(ss);
			if (m_Proc != null)
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() => m_Proc(ss));
		}

		protected virtual SessionSettings ParseText(string text, out string err)
		{
			err = "not implemented";
			return null;
		}
	}
}
