using System;
using System.Collections.Generic;
using BaseTypes;
using ChList;
using ChList.Import;
using ExchangeHub;
using Task = ExchangeHub.Task;
using NoPCL;
using ProvidersEngine;
using Providers.ProviderExtApi;

namespace Providers
{
	/// <summary>
	/// A source whose channels come from a playlist (M3U, XSPF or W3U) at a URL or in a file: the
	/// list is downloaded (M3uDownloaderTask) or read, parsed and imported as the source's channels,
	/// with the guide links the list or the user gives.
	/// </summary>
	public class CustomListProvider : BaseNetProvider, IAutoUpdateInterface, IUserAgentProperties
	{
		protected string _DEFAULT_NAME = "";
		public string m_Url = "";
		public List<XmlTvSource> m_XmlTvLinks = new List<XmlTvSource>();
		public bool m_bImportXmlTVFromM3u = true;
		public bool m_bImportChannelsAsRadio;
		public int m_IntervalBetweenUpdatesInMinutes = 24 * 60;
		public ECatchupType m_CatchupType = ECatchupType.None;
		public bool m_bProxyEnable;
		public string m_ProxyHost = "";
		public int m_ProxyPort = 8080;
		public int M3uCodepage = 65001;
		public ImportParams.EFilter m_Filter = ImportParams.EFilter.All;

		public CustomListProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
		}

		protected virtual void SetDefault()
		{
		}

		public override string GetCaption()
		{
			if (!string.IsNullOrEmpty(m_Caption))
				return m_Caption;
			if (!string.IsNullOrEmpty(_DEFAULT_NAME))
				return _DEFAULT_NAME;
			return base.GetCaption();
		}

		public virtual string GetChannelListM3uUrl()
		{
			return m_Url;
		}

		public virtual void SetUrl(string url)
		{
			m_Url = (url ?? "").Trim();
		}

		public override bool IsProviderHaveUrl()
		{
			return true;
		}

		public override bool IsRequestSetup()
		{
			return IsProviderHaveUrl() && string.IsNullOrEmpty(GetChannelListM3uUrl());
		}

		public override AvailableFunctions GetAvailableFunctions()
		{
			return AvailableFunctions.Mosaic | AvailableFunctions.SavePlaylist | AvailableFunctions.SubChannels | AvailableFunctions.NetworkTSFucnions | AvailableFunctions.Guide | AvailableFunctions.VisibleUrl;
		}

		public override bool IsRequestEpgAliases()
		{
			return true;
		}

		public override IAutoUpdateInterface GetAutoUpdateInterface()
		{
			return this;
		}

		protected override int GetUpdateIntervalInMinutes()
		{
			return m_IntervalBetweenUpdatesInMinutes > 0 ? m_IntervalBetweenUpdatesInMinutes : int.MaxValue / 2;
		}

		public void AddEpgSourceUrlIfNew(string url)
		{
			if (string.IsNullOrEmpty(url))
				return;
			foreach (XmlTvSource x in m_XmlTvLinks)
			{
				if (string.Equals(x.Url, url, StringComparison.OrdinalIgnoreCase))
					return;
			}
			m_XmlTvLinks.Add(new XmlTvSource() { Url = url });
		}

		public void ClearEmptyEpgLinks()
		{
			m_XmlTvLinks.RemoveAll(x => x == null || string.IsNullOrEmpty(x.Url));
		}

		public override void SetDefaultChannelTreeParams(ChList.Tree.ChListTreeParameters p)
		{
			base.SetDefaultChannelTreeParams(p);
			p.m_GroupType = ChList.Tree.EGroupType.GroupsFromColumn;
			p.m_SortType = ChList.Tree.ESortType.AsInSource;
		}

		/// <summary>
		/// The channel list download (when due) and the guide downloads of the list's guide links.
		/// </summary>
		public override void GetTaskListForProviderUpdate(UpdateProviderRequestParams p)
		{
			if (p.bNeedChannelList && !string.IsNullOrEmpty(GetChannelListM3uUrl()) && CheckUpdateInterval(p, "ch"))
			{
				var t = new M3uDownloaderTask(this, p.ForceMode, IAutoUpdateInterface_GetChannelListUrlForDownload(), p.IntervalMode == UpdateProviderRequestParams.EIntervalMode.Manual);
				t.m_UserAgent = ProviderParams.m_UserAgent;
				p.Result.Add(t);
			}
			if (p.bNeedEpg && CheckUpdateInterval(p, "guide"))
			{
				foreach (XmlTvSource x in m_XmlTvLinks)
				{
					if (x != null && !string.IsNullOrEmpty(x.Url))
						p.Result.Add(new GuideDownloaderTask(x, this, p.ForceMode, x.GetAlias(), (p.ForceMode & Task.EForceMode.UpdateIfSame) != 0, "guide", false));
				}
			}
		}

		public override bool ScanOrUpdate(MyDialogOwner parent, List<Task> tasks, bool forscan)
		{
			var p = new UpdateProviderRequestParams(tasks, Task.EForceMode.ShowError | Task.EForceMode.UpdateIfSame);
			p.bNeedChannelList = true;
			p.bNeedEpg = true;
			p.IntervalMode = UpdateProviderRequestParams.EIntervalMode.Manual;
			GetTaskListForProviderUpdate(p);
			return true;
		}

		/// <summary>
		/// Reads a playlist file into channels of this source (null when it holds none).
		/// </summary>
		protected virtual List<Channel> ReadChannels(PclFile file, ref string error)
		{
			var prm = new ImportParams() { File = file, Codepage = M3uCodepage, Filter = m_Filter, EpgFileID = new EpgAliasFileID(GetDeviceID().All.ToString("X8")) };
			List<Channel> list;
			if (W3U.IsW3U(file))
			{
				list = W3U.ReadChannels(prm, new W3U.W3UInfo(), this);
			}
			else if (XspfImport.IsXspf(file))
			{
				string caption;
				list = XspfImport.Import(file, GetDeviceIDWT(), out caption);
				if (string.IsNullOrEmpty(m_Caption) && !string.IsNullOrEmpty(caption))
					m_Caption = caption;
			}
			else
			{
				var info = new M3uFormat.M3uFileInfo();
				list = M3uFormat.ReadChannels(prm, info, this);
				if (m_bImportXmlTVFromM3u && !string.IsNullOrEmpty(info.TvgUrl))
				{
					foreach (string u in info.TvgUrl.Split(','))
					{
						int n = m_XmlTvLinks.Count;
						AddEpgSourceUrlIfNew(u.Trim());
						if (m_XmlTvLinks.Count > n)
							m_XmlTvLinks[n].bFromM3u = true;
					}
				}
			}
			if (list == null || prm.bNoFileError)
				error = "No channels";
			if (list != null && m_bImportChannelsAsRadio)
			{
				foreach (Channel ch in list)
					ch.ChannelType = EChannelType.Radio;
			}
			// the source's Archive API: every channel has an archive of that kind
			if (list != null && m_CatchupType != ECatchupType.None)
			{
				foreach (Channel ch in list)
				{
					if (ch.ArchiveRecordTime == TimeSpan.Zero)
						ch.ArchiveRecordTime = BaseImportedChannel.DEFAULT_ARCHIVE_SIZE;
					ch.Network.m_CatchupType = m_CatchupType;
				}
			}
			return list;
		}

		/// <summary>
		/// A start time in the past plays the channel's archive: its URL made by the source's
		/// Archive API, else by the kind the playlist gives the channel; else the live URL.
		/// </summary>
		public override bool UpdateDynamicUrlBeforeOpenChannel(OTTBase.GetUrlBaseParams prms, OTTBase.IGetUrlBaseCommandResult resultApi, bool forceNewSession)
		{
			Channel ch = prms.OriginalChannel;
			ECatchupType type = m_CatchupType != ECatchupType.None ? m_CatchupType : ch.Network?.m_CatchupType ?? ECatchupType.None;
			if (prms.UtcStartTime == DateTime.MinValue || prms.UtcStartTime >= DateTime.UtcNow || type == ECatchupType.None)
				return base.UpdateDynamicUrlBeforeOpenChannel(prms, resultApi, forceNewSession);
			prms.CopyOfChannel.m_Url = IPTV.CatchupUrlGenerator.Gen(ch.m_Url, ch, type, prms.UtcStartTime, null);
			resultApi?.IGetUrlBaseCommandResult_OnFinish(this, prms, prms.CopyOfChannel.m_Url, OTTBase.EGetUrlBaseCommandResultUpdateFields.Url);
			return true;
		}

		/// <summary>
		/// Imports the channels of a playlist file as this source's channel list.
		/// </summary>
		public bool ImportFile(PclFile file, ref string error)
		{
			List<Channel> list = ReadChannels(file, ref error);
			if (list == null || list.Count == 0)
				return false;
			ImportChannelsParams data = new ImportChannelsParams(this, list, EUpdateChannelsMode.UpdateWithoutDialog, false);
			ChannelList._m.ImportChannelsFromOneProvider(data, true);
			TaskReportManager._m.AddImportChannelsReportIfNeed(GetCaption(), data);
			return true;
		}

		#region IAutoUpdateInterface
		public string IAutoUpdateInterface_GetCaption()
		{
			return GetCaption();
		}

		public virtual string IAutoUpdateInterface_GetChannelListUrlForDownload()
		{
			return GetChannelListM3uUrl();
		}

		public virtual string IAutoUpdateInterface_GetChannelListUrlAsUserEnter()
		{
			return m_Url;
		}

		public PclFile IAutoUpdateInterface_GetLocalFileName()
		{
			return IPTV.M3uLocalCopes.GetLocalFileNameIncludeLocalFiles(IAutoUpdateInterface_GetChannelListUrlAsUserEnter());
		}

		public virtual bool IAutoUpdateInterface_ApplyChannelListFile(PclFile local_file, List<Task> newTasks, Task.EForceMode fm, bool fileIsSame, ref string errorOrNull, M3uDownloaderTask task)
		{
			if (local_file == null)
				local_file = IAutoUpdateInterface_GetLocalFileName();
			string err = null;
			int links = m_XmlTvLinks.Count;
			bool ok = ImportFile(local_file, ref err);
			if (!ok)
				errorOrNull = err;
			// guide links the list brings (url-tvg) were unknown when this update's guide tasks were made
			for (int i = links; i < m_XmlTvLinks.Count; i++)
				newTasks.Add(new GuideDownloaderTask(m_XmlTvLinks[i], this, fm, m_XmlTvLinks[i].GetAlias(), (fm & Task.EForceMode.UpdateIfSame) != 0, "guide", false));
			return ok;
		}

		/// <summary>
		/// The list could not be had: a message, whose OK opens the source's settings.
		/// </summary>
		public void IAutoUpdateInterface_ShowOptionsDialogAfterError()
		{
			TALSALIA.CpcApi2.AsyncShowProviderLoginErrorMessageBox(this);
		}

		public void IAutoUpdateInterface_OnSkipSameFile(PclFile localFile)
		{
		}

		public virtual void IAutoUpdateInterface_OnError(M3uDownloaderTask task, Task.EResult result)
		{
		}

		public bool IAutoUpdateInterface_IsRequestCheckTime(Task.EForceMode force)
		{
			if ((force & (Task.EForceMode.UpdateIfSame | Task.EForceMode.ShowNoResult)) != 0)
				return false;
			PclFile f = IAutoUpdateInterface_GetLocalFileName();
			return f != null && f.IsExists();
		}

		public DeviceID IAutoUpdateInterface_GetProviderDeviceID()
		{
			return GetDeviceID();
		}
		#endregion

		public string IUserAgentProperties_Get()
		{
			return ProviderParams.m_UserAgent;
		}

		public void IUserAgentProperties_Set(string userAgent)
		{
			ProviderParams.m_UserAgent = userAgent ?? "";
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "Url", m_Url);
			ini.WriteBool(key, "ImportXmlTVFromM3u", m_bImportXmlTVFromM3u);
			ini.WriteBool(key, "ImportAsRadio", m_bImportChannelsAsRadio);
			ini.WriteInt(key, "UpdateIntervalMin", m_IntervalBetweenUpdatesInMinutes);
			ini.WriteInt(key, "CatchupType", (int)m_CatchupType);
			ini.WriteBool(key, "ProxyEnable", m_bProxyEnable);
			ini.WriteString(key, "ProxyHost", m_ProxyHost);
			ini.WriteInt(key, "ProxyPort", m_ProxyPort);
			ini.WriteInt(key, "Codepage", M3uCodepage);
			ini.WriteInt(key, "Filter", (int)m_Filter);
			ini.WriteInt(key, "XmlTvCount", m_XmlTvLinks.Count);
			for (int i = 0; i < m_XmlTvLinks.Count; i++)
			{
				ini.WriteString(key, "XmlTvUrl" + i, m_XmlTvLinks[i].Url);
				ini.WriteString(key, "XmlTvAlias" + i, m_XmlTvLinks[i].Alias);
				ini.WriteBool(key, "XmlTvFromM3u" + i, m_XmlTvLinks[i].bFromM3u);
			}
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_Url = ini.ReadString(key, "Url", m_Url);
			m_bImportXmlTVFromM3u = ini.ReadBool(key, "ImportXmlTVFromM3u", m_bImportXmlTVFromM3u);
			m_bImportChannelsAsRadio = ini.ReadBool(key, "ImportAsRadio", m_bImportChannelsAsRadio);
			m_IntervalBetweenUpdatesInMinutes = ini.ReadInt(key, "UpdateIntervalMin", m_IntervalBetweenUpdatesInMinutes);
			m_CatchupType = (ECatchupType)ini.ReadInt(key, "CatchupType", (int)m_CatchupType);
			m_bProxyEnable = ini.ReadBool(key, "ProxyEnable", m_bProxyEnable);
			m_ProxyHost = ini.ReadString(key, "ProxyHost", m_ProxyHost);
			m_ProxyPort = ini.ReadInt(key, "ProxyPort", m_ProxyPort);
			M3uCodepage = ini.ReadInt(key, "Codepage", M3uCodepage);
			m_Filter = (ImportParams.EFilter)ini.ReadInt(key, "Filter", (int)m_Filter);
			int n = ini.ReadInt(key, "XmlTvCount", -1);
			if (n >= 0)
			{
				m_XmlTvLinks.Clear();
				for (int i = 0; i < n; i++)
				{
					m_XmlTvLinks.Add(new XmlTvSource()
					{
						Url = ini.ReadString(key, "XmlTvUrl" + i, ""),
						Alias = ini.ReadString(key, "XmlTvAlias" + i, ""),
						bFromM3u = ini.ReadBool(key, "XmlTvFromM3u" + i, false)
					});
				}
			}
		}
	}

	public class CustomListProviderType : BaseNetProviderType
	{
		public CustomListProviderType(DeviceIDWT devID)
			: base(devID)
		{
		}
	}
}
