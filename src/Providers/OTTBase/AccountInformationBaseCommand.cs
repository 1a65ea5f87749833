using System;
using ExchangeHub;

namespace Providers.OTTBase
{
	/// <summary>
	/// Requests the account information; subclasses build the URL and parse the reply.
	/// </summary>
	class AccountInformationBaseCommand : ApiCommand
	{
		private readonly OTTBaseProviderType.AccountInformationReceiverHandler m_Receiver;

		internal AccountInformationBaseCommand(ApiManagerBase manager, OTTBaseProviderType.AccountInformationReceiverHandler receiver)
			: base(manager)
		{
			m_Receiver = receiver;
		}

		protected virtual string MakeUrl() { return ""; }

		public override bool Do()
		{
			if (!ApiManagerBase.IsSessionReady)
			{
				OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
				return false;
			}
			ApiManagerBase.DownloadRouter(MakeUrl(), this);
			return true;
		}

		internal override string GetApiCommandCaption() { return "AccountInformation"; }

		public override void OnError(ApiCommandErrorArgs args)
		{
			base.OnError(args);
			Report(null, string.IsNullOrEmpty(args.ErrorText) ? "Error!" : args.ErrorText);
		}

		public override bool ApplyResult(string text, out bool repeat)
		{
			base.ApplyResult(text, out repeat);
			if (ApiManagerBase.bOfflineMode)
				text = GetDebugXmlText();
			else
				SaveForDebug("AccountInformation", text);
			string err;
			AccountInformation ai = ParseResult(text, out err);
			if (ai == null && string.IsNullOrEmpty(err))
				err = "Error!";
			Report(ai, err);
			return true;
		}

		private void Report(AccountInformation ai, string err)
		{
			if (m_Receiver != null)
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() => m_Receiver(ai, err));
		}

		protected virtual AccountInformation ParseResult(string text, out string err)
		{
			err = "not implemented";
			return null;
		}
	}
}
