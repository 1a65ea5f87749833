using System;
using System.Collections.Generic;
using BaseTypes;
using ExchangeHub;
using Task = ExchangeHub.Task;
using VOD;

namespace Providers.OTTBase
{
	/// <summary>
	/// The TV (or VOD) provider of an OTT service: its channel list and guide come from the
	/// service's API, and each channel's stream URL is asked for before it opens.
	/// </summary>
	public class OTTBaseProvider : BaseNetProvider, IVodSourceProviderExtApi
	{
		public delegate void OnReceiveSettinsEventHandler(SessionSettings ss);

		/// <summary>
		/// Stream URLs just received, so opening the channel again right after the answer does
		/// not ask the service once more.
		/// </summary>
		private readonly Dictionary<string, Tuple<string, DateTime>> m_FreshUrls = new Dictionary<string, Tuple<string, DateTime>>();
		private static readonly TimeSpan FreshUrlTime = TimeSpan.FromSeconds(30);

		public OTTBaseProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
		}

		public OTTBaseProviderType GetOTTBaseProviderType()
		{
			return GetProviderType() as OTTBaseProviderType;
		}

		internal ApiManagerBase GetApiManager()
		{
			OTTBaseProviderType pt = GetOTTBaseProviderType();
			return pt == null ? null : pt.Api;
		}

		public override AvailableFunctions GetAvailableFunctions()
		{
			return AvailableFunctions.DynamicUrl | AvailableFunctions.Guide | AvailableFunctions.NetworkTSFucnions;
		}

		public override bool IsRequestSetup()
		{
			OTTBaseProviderType pt = GetOTTBaseProviderType();
			return pt != null && pt.IsRequestSetup();
		}

		public override void SetDefaultChannelTreeParams(ChList.Tree.ChListTreeParameters p)
		{
			base.SetDefaultChannelTreeParams(p);
			p.m_GroupType = ChList.Tree.EGroupType.Genre;
			p.m_SortType = ChList.Tree.ESortType.AsInSource;
		}

		private static string UrlKey(GetUrlBaseParams prms)
		{
			return prms.CopyOfChannel.m_ID.OttID.AsString() + "|" + prms.UtcStartTime.Ticks;
		}

		internal void OnUrlReceived(GetUrlBaseParams prms, string url)
		{
			lock (m_FreshUrls)
				m_FreshUrls[UrlKey(prms)] = Tuple.Create(url, DateTime.UtcNow);
		}

		public override bool UpdateDynamicUrlBeforeOpenChannel(GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi, bool forceNewSession)
		{
			if (!forceNewSession)
			{
				Tuple<string, DateTime> fresh;
				lock (m_FreshUrls)
					m_FreshUrls.TryGetValue(UrlKey(prms), out fresh);
				if (fresh != null && DateTime.UtcNow - fresh.Item2 < FreshUrlTime)
				{
					prms.CopyOfChannel.m_Url = fresh.Item1;
					return true;
				}
			}
			ApiManagerBase m = GetApiManager();
			if (m == null)
				return false;
			return m.RequestUpdateDynamicUrlBeforeOpenChannel(prms, new FreshUrlResult(this, resultApi), forceNewSession);
		}

		/// <summary>
		/// Remembers the URL and hands it on.
		/// </summary>
		private class FreshUrlResult : IGetUrlBaseCommandResult
		{
			private readonly OTTBaseProvider m_Owner;
			private readonly IGetUrlBaseCommandResult m_Next;

			public FreshUrlResult(OTTBaseProvider owner, IGetUrlBaseCommandResult next)
			{
				m_Owner = owner;
				m_Next = next;
			}

			public void IGetUrlBaseCommandResult_OnFinish(Provider prov, GetUrlBaseParams prms, string url, EGetUrlBaseCommandResultUpdateFields updateFields = EGetUrlBaseCommandResultUpdateFields.Url)
			{
				if (url != null)
					m_Owner.OnUrlReceived(prms, url);
				if (m_Next != null)
					m_Next.IGetUrlBaseCommandResult_OnFinish(prov, prms, url, updateFields);
			}
		}

		/// <summary>
		/// Channel list and guide requests of the service, as update tasks.
		/// </summary>
		public override void GetTaskListForProviderUpdate(UpdateProviderRequestParams p)
		{
			OTTBaseProviderType pt = GetOTTBaseProviderType();
			if (pt == null || this != pt.GetTvProvider())
				return;
			if (p.bNeedChannelList && CheckUpdateInterval(p, "ch"))
			{
				var cmd = pt.CreateChannelListCommand(this) as ICustomUpdateProcess;
				if (cmd != null)
					p.Result.Add(new CustomByProviderTask(cmd, p.ForceMode));
			}
			if (p.bNeedEpg && CheckUpdateInterval(p, "guide"))
			{
				var cmd = pt.CreateGuideCommand(this) as ICustomUpdateProcess;
				if (cmd != null)
					p.Result.Add(new CustomByProviderTask(cmd, p.ForceMode));
			}
		}

		public override bool ScanOrUpdate(ProvidersEngine.MyDialogOwner parent, List<Task> tasks, bool forscan)
		{
			var p = new UpdateProviderRequestParams(tasks, Task.EForceMode.ShowError | Task.EForceMode.UpdateIfSame);
			p.bNeedChannelList = true;
			p.bNeedEpg = true;
			p.IntervalMode = UpdateProviderRequestParams.EIntervalMode.Manual;
			GetTaskListForProviderUpdate(p);
			return true;
		}

		private bool IsVodOwner()
		{
			OTTBaseProviderType pt = GetOTTBaseProviderType();
			return pt != null && this == (pt.GetVodProvider() ?? pt.GetTvProvider());
		}

		public IVodSource ProviderExtApi_GetVodSource()
		{
			return IsVodOwner() ? GetOTTBaseProviderType().ProviderExtApi_GetVodSource() : null;
		}

		public IVodSource ProviderExtApi_GetSeriesSource()
		{
			return IsVodOwner() ? GetOTTBaseProviderType().ProviderExtApi_GetSeriesSource() : null;
		}
	}
}
