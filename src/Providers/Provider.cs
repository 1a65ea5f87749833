using NoPCL;
using System;
using System.Collections.Generic;
using BaseTypes;
using ExchangeHub;
using Task = ExchangeHub.Task;
using ProvidersEngine;
using Providers.Devices;

namespace Providers
{
	/// <summary>
	/// Base of every TV source: a device or network source that gives channels (and maybe guide and
	/// VOD). It belongs to a ProviderType and keeps its settings in the providers' ini file.
	/// </summary>
	public class Provider
	{
		/// <summary>
		/// Snapshot of the settings that decide whether the source changed and must be rescanned.
		/// </summary>
		public class DetectChangesForUpdateData
		{
			public Provider Provider;
			private readonly uint m_DeviceID;
			private readonly ETunerType m_TunerType;
			// a list source whose list address (a folder source's folder) changed must be updated too
			private readonly string m_ListUrl;

			public DetectChangesForUpdateData(Provider p)
			{
				Provider = p;
				m_DeviceID = p.GetDeviceID().All;
				m_TunerType = p.GetTunerType();
				m_ListUrl = p.GetAutoUpdateInterface()?.IAutoUpdateInterface_GetChannelListUrlForDownload() ?? (p as LocalFiles.LocalFilesProviderBase)?.GetRootFolder();
			}

			public virtual bool IsSameProvider(DetectChangesForUpdateData d)
			{
				return d != null && d.Provider != null && d.Provider.GetDeviceID().All == m_DeviceID;
			}

			public virtual bool IsChanged(DetectChangesForUpdateData d)
			{
				return d == null || d.m_DeviceID != m_DeviceID || d.m_TunerType != m_TunerType || d.m_ListUrl != m_ListUrl;
			}
		}

		protected DeviceIDWT m_DevID;
		protected ProviderType m_ProviderType;
		public BaseEngine.ProviderParams ProviderParams = new BaseEngine.ProviderParams();
		private readonly Dictionary<string, DateTime> m_LastUpdates = new Dictionary<string, DateTime>();
		public ChList.Enhancers.EnhancersSettings EnhancersSettings = new ChList.Enhancers.EnhancersSettings();

		public Provider(DeviceIDWT dev, ProviderType pt)
		{
			m_DevID = dev;
			m_ProviderType = pt;
			ProviderParams.m_DeviceID = dev.m_ID;
			ProviderParams.m_TunerType = dev.m_TunerType;
		}

		public DeviceID GetDeviceID()
		{
			return m_DevID.m_ID;
		}

		public DeviceIDWT GetDeviceIDWT()
		{
			return m_DevID;
		}

		public ETunerType GetTunerType()
		{
			return m_DevID.m_TunerType;
		}

		public ProviderType GetProviderType()
		{
			return m_ProviderType;
		}

		public virtual string GetCaption()
		{
			if (m_ProviderType != null)
				return m_ProviderType.GetCaption();
			return NetProviders.GetSimpleCaption(GetDeviceID());
		}

		public virtual string GetComplexCaptionForChannelTree()
		{
			return GetCaption();
		}

		public virtual string GetToolTip()
		{
			return GetCaption();
		}

		public virtual AvailableFunctions GetAvailableFunctions()
		{
			return AvailableFunctions.None;
		}

		public virtual ELogoSourceOfProvider GetLogoSourceOfProvider()
		{
			return ELogoSourceOfProvider.ChannelList;
		}

		/// <summary>
		/// Whether an extra stream of a channel counts for the given use (download: only those the
		/// source allows to download).
		/// </summary>
		public virtual bool IsGoodAdditionLink(BaseEngine.AdditionStreamUrl link, Tools.AdditionStreamUrlManager.EFilter filter)
		{
			if (filter == Tools.AdditionStreamUrlManager.EFilter.ForDownload)
				return link.m_IsDownloadPossible;
			return true;
		}

		public virtual ShortProviderID GetShortProviderID()
		{
			return new ShortProviderID(GetDeviceID(), GetTunerType());
		}

		public virtual Satellite.CTransponderListID GetTransponderListID()
		{
			return new Satellite.CTransponderListID(GetTunerType(), "");
		}

		public virtual void ShowDialog(ProviderType.ShowBasicDialogParams p)
		{
			PEMain.st.Dialogs.ProviderPropertiesDlg(new ProviderPropertiesDlgParams(p, this));
		}

		public virtual void SetDefaultChannelTreeParams(ChList.Tree.ChListTreeParameters p)
		{
		}

		public virtual bool IsRequestSetup()
		{
			return false;
		}

		public virtual bool IsRequestOnlyOptionsDialogForSetup()
		{
			return true;
		}

		public virtual bool IsQuickUpdate()
		{
			return true;
		}

		public virtual bool IsRadioOrAudioFilesOnly()
		{
			return false;
		}

		public virtual bool IsRequestEpgAliases()
		{
			return false;
		}

		public virtual bool IsProviderHaveUrl()
		{
			return false;
		}

		public virtual bool IsPossibleMoreOneProviders()
		{
			return false;
		}

		public virtual void UpdateProviderParamsFromTree()
		{
		}

		public virtual void StartupInitSettingsAndUpdateProvidersIfNeed(List<Provider> UpdatedProviders)
		{
		}

		public virtual IAutoUpdateInterface GetAutoUpdateInterface()
		{
			return null;
		}

		public virtual TALSALIA.Engines.TextErrorMsg GetUpdateLinkState()
		{
			return null;
		}

		public virtual DetectChangesForUpdateData GetDetectChangesForUpdateData()
		{
			return new DetectChangesForUpdateData(this);
		}

		public virtual void UpdateEpgChannelID(ref ChannelID id, ref object tag)
		{
		}

		public virtual void UpdateDynamicUrlBeforeSetTransponder(TransponderInfo trInfo)
		{
		}

		/// <summary>
		/// Gets a fresh stream URL before a channel opens (OTT and portal sources); false when the
		/// source has none to give.
		/// </summary>
		public virtual bool UpdateDynamicUrlBeforeOpenChannel(OTTBase.GetUrlBaseParams prms, OTTBase.IGetUrlBaseCommandResult resultApi, bool forceNewSession)
		{
			return false;
		}

		/// <summary>
		/// Adds the tasks that update the channel list and guide of this source to p.Result.
		/// </summary>
		public virtual void GetTaskListForProviderUpdate(UpdateProviderRequestParams p)
		{
		}

		/// <summary>
		/// Adds the tasks of a manual update and returns true; false for a source the DVB scanner
		/// scans (its scan is the scanner page, CpcOwnerInUIC.DoScanProviders).
		/// </summary>
		public virtual bool ScanOrUpdate(MyDialogOwner parent, List<Task> tasks, bool forscan)
		{
			if ((GetAvailableFunctions() & AvailableFunctions.DvbScan) != 0)
				return false;
			var p = new UpdateProviderRequestParams(tasks, Task.EForceMode.ShowError | Task.EForceMode.UpdateIfSame);
			p.bNeedChannelList = true;
			p.IntervalMode = UpdateProviderRequestParams.EIntervalMode.Manual;
			GetTaskListForProviderUpdate(p);
			return true;
		}

		protected virtual int GetUpdateIntervalInMinutes()
		{
			return 24 * 60;
		}

		/// <summary>
		/// True when the update named by key is due (manual or forced request, or the interval has
		/// passed since the last one); it then stamps the time.
		/// </summary>
		protected bool CheckUpdateInterval(UpdateProviderRequestParams p, string key)
		{
			DateTime last;
			bool due = p.IntervalMode == UpdateProviderRequestParams.EIntervalMode.Manual
				|| (p.ForceMode & Task.EForceMode.UpdateIfSame) != 0
				|| !m_LastUpdates.TryGetValue(key, out last)
				|| DateTime.UtcNow - last >= TimeSpan.FromMinutes(GetUpdateIntervalInMinutes());
			if (due)
				m_LastUpdates[key] = DateTime.UtcNow;
			return due;
		}

		internal virtual void Save(ProvidersConfigFile ini, string key)
		{
			ini.WriteString(key, "Login", ProviderParams.m_Login);
			ini.WriteString(key, "Password", ProviderParams.m_Password);
			ini.WriteString(key, "UserAgent", ProviderParams.m_UserAgent);
			ini.WriteInt(key, "BufferingInMs", ProviderParams.m_BufferingInMs);
			ini.WriteBool(key, "SlowScanMode", ProviderParams.m_bSlowScanMode);
			ini.WriteBool(key, "DisableSdtParser", ProviderParams.m_bDisableSdtParser);
			ini.WriteBool(key, "EnableModules", ProviderParams.m_bEnableModules);
			ini.WriteInt(key, "NetInterface", (int)ProviderParams.m_NetInterface);
			ini.WriteInt(key, "Enhancers", EnhancersSettings.PackedSettings);
			foreach (var kv in m_LastUpdates)
				ini.WriteString(key, "LastUpdate_" + kv.Key, kv.Value.Ticks.ToString());
		}

		internal virtual void Load(ProvidersConfigFile ini, string key)
		{
			ProviderParams.m_Login = ini.ReadString(key, "Login", ProviderParams.m_Login);
			ProviderParams.m_Password = ini.ReadString(key, "Password", ProviderParams.m_Password);
			ProviderParams.m_UserAgent = ini.ReadString(key, "UserAgent", ProviderParams.m_UserAgent);
			ProviderParams.m_BufferingInMs = ini.ReadInt(key, "BufferingInMs", ProviderParams.m_BufferingInMs);
			ProviderParams.m_bSlowScanMode = ini.ReadBool(key, "SlowScanMode", ProviderParams.m_bSlowScanMode);
			ProviderParams.m_bDisableSdtParser = ini.ReadBool(key, "DisableSdtParser", ProviderParams.m_bDisableSdtParser);
			ProviderParams.m_bEnableModules = ini.ReadBool(key, "EnableModules", ProviderParams.m_bEnableModules);
			ProviderParams.m_NetInterface = (uint)ini.ReadInt(key, "NetInterface", (int)ProviderParams.m_NetInterface);
			EnhancersSettings.PackedSettings = ini.ReadInt(key, "Enhancers", EnhancersSettings.PackedSettings);
			foreach (string k in new[] { "ch", "guide", "vod" })
			{
				long ticks;
				if (long.TryParse(ini.ReadString(key, "LastUpdate_" + k, ""), out ticks))
					m_LastUpdates[k] = new DateTime(ticks, DateTimeKind.Utc);
			}
		}
	}
}
