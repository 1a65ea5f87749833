using System;
using System.Collections.Generic;
using ChList.Import;
using ExchangeHub;
using static ExchangeHub.Task;

namespace Providers.OTTBase
{
	/// <summary>
	/// Requests the channel list of an OTT source (in one or more requests) and imports it into
	/// the source's channels.
	/// </summary>
	class ChannelListBaseCommand : ApiCommand, ICustomUpdateProcess
	{
		protected OTTBaseProvider _Provider;
		public ICustomByProviderTask m_Task;
		bool m_bAborted = false;

		internal ChannelListBaseCommand(ApiManagerBase manager, OTTBaseProvider ownProvider, ICustomByProviderTask task)
			: base(manager)
		{
			_Provider = ownProvider;
			m_Task = task;
		}

		protected virtual string MakeUrl() { return ""; }

		public override bool Do()
		{
			if (!ApiManagerBase.IsSessionReady)
			{
				ApiManagerBase.m_Log.WriteLine("ChannelListCommand skiped. No Session");
				OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
				return false;
			}
			string url = MakeUrl();
			if (string.IsNullOrEmpty(url))
			{
				Finish();
				return false;
			}
			ApiManagerBase.DownloadRouter(url, this);
			return true;
		}

		internal override string GetApiCommandCaption() { return "ChannelList"; }

		public override void OnError(ApiCommandErrorArgs args)
		{
			base.OnError(args);
			Finish();
		}

		private void Finish()
		{
			if (m_Task != null)
				m_Task.ICustomByProviderTask_OnFinish();
			m_Task = null;
		}

		public override bool ApplyResult(string text, out bool repeat)
		{
			base.ApplyResult(text, out repeat);
			if (ApiManagerBase.bOfflineMode)
				text = GetDebugXmlText();
			else
				SaveForDebug("ChannelList", text);

			bool isrepeat = false;
			List<BaseImportedChannel> list = ParseText(text, ref isrepeat);
			if (isrepeat && !m_bAborted)
			{
				repeat = true;
				return true;
			}
			// An empty reply (refused account, error object) leaves the channels as they are, as
			// the playlist and local folder sources do; the import would remove them all.
			if (list == null || list.Count == 0)
			{
				ApiManagerBase.m_Log.WriteLine("ChannelList: nothing parsed");
			}
			else if (!m_bAborted && _Provider != null)
			{
				ApiManagerBase.m_Log.WriteLine(string.Format("ChannelList: {0} channels", list.Count));
				OTTBaseProviderType pt = _Provider.GetOTTBaseProviderType();
				BaseImportedChannel.ImportChannels(list, _Provider, _Provider.GetCaption(), pt.GetEpgSourceFileID(), "");
			}
			Finish();
			return true;
		}

		protected virtual List<BaseImportedChannel> ParseText(string text, ref bool isrepeat)
		{
			return null;
		}

		public ESortIndex ICustomUpdateProcess_GetSortIndex() { return ESortIndex.ChannelList; }
		public void ICustomUpdateProcess_SetCustomByProviderTask(ICustomByProviderTask owner) { m_Task = owner; }
		public bool ICustomUpdateProcess_Start()
		{
			ApiManagerBase.PushWithSession(this);
			return true;
		}
		public void ICustomUpdateProcess_Abort()
		{
			m_bAborted = true;
			ApiManagerBase.AboutStackCurrentTaskRouter(this);
			Finish();
		}
		public int ICustomUpdateProcess_GetProgress100() { return 0; }
		public string ICustomUpdateProcess_UiGetCaption() { return GetUiCaption(); }
		public string ICustomUpdateProcess_GetUniqClassID()
		{
			return GetUiCaption() + "_" + (_Provider == null ? "null" : _Provider.GetDeviceID().All.ToString());
		}
		public Provider ICustomUpdateProcess_GetProviderForGuide() { return _Provider; }
		public bool ICustomUpdateProcess_IsGuide() { return false; }
		public bool ICustomUpdateProcess_IsBeforeChannelList() { return true; }
	}
}
