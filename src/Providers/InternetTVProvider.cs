/*
 * Exposes one named internet TV or radio channel list as a provider and keeps it current through
 * the auto-update interface. GetTaskListForProviderUpdate queues an M3uDownloaderTask for the list
 * URL once the 720-minute interval has passed. The downloader then calls
 * IAutoUpdateInterface_ApplyChannelListFile, which parses the file and merges its channels into
 * the global channel list. Only the internet radio and internet TV devices with a configured
 * NetProviders URL offer auto-update; other lists are refreshed only when their local file
 * changes. The Enabled flag is set by InternetTVProviderType and decides whether parsed channels
 * are imported at all.
 */
using System;
using System.Collections.Generic;

using BaseEngine;
using BaseTypes;
using ProvidersEngine;

using ChList;
using ChList.Tree;

using TALSALIA;
using TALSALIA.Customization;

using Providers.InternetTV;
using Providers.Satellite;
using Providers.Devices;
using ExchangeHub;
using NoPCL;
using Tools;

using NoPCL;
using Microsoft.Win32;
using static Providers.Satellite.TranspondersBase.MuxTablesManager;
using Task = ExchangeHub.Task;


namespace Providers
{
    /// <summary>
    /// One provider per list ID; the device ID it was built with picks which NetProviders URL
    /// applies.
    /// </summary>
    public class InternetTVProvider : Provider, IAutoUpdateInterface
    {
	    public bool Enabled;
		private string m_ListID;
		public string ListID {get{return m_ListID;}}
		/// <summary>
		/// Ini key for the Enabled flag; for list "Adult" this gives "Item_Adult_Enabled". Renaming
		/// it would stop saved states from loading.
		/// </summary>
		public string IniEnabledName { get { return "Item_" + m_ListID + "_Enabled"; } } // old name for adult-prov - do not change!

		public InternetTVProvider(DeviceIDWT devID, ProviderType pt, string listID)
            : base(devID, pt)
		{
			m_ListID = listID;
		}

		public override string GetCaption()
		{
			return ListIDManager.GetListCaption(GetDeviceID());
		}

		/// <summary>
		/// Returns this only for the radio device when m_ItvRadioUrl is set, or the TV device when
		/// m_ItvTvUrl is set; any other list gets null and is not auto-updated.
		/// </summary>
		public override IAutoUpdateInterface GetAutoUpdateInterface()
		{
			DeviceID devId = GetDeviceID();
			if( devId.Compare(VirtualDevID.g_InternetRadioDeviceID.m_ID)==0 && !string.IsNullOrEmpty(NetProviders.m_ItvRadioUrl))
				return this;
			if (devId.Compare(VirtualDevID.g_InternetTVDeviceID.m_ID) == 0 && !string.IsNullOrEmpty(NetProviders.m_ItvTvUrl))
				return this;
			return null;
		}

		/// <summary>
		/// 720 minutes, so at most one automatic list download every 12 hours.
		/// </summary>
		protected override int GetUpdateIntervalInMinutes()
		{
			return (int)720;
		}

		/// <summary>
		/// The "ch" interval check runs first and can stop the update; a task is queued only when a
		/// channel list is wanted and the URL is not empty, and it is marked manual when the
		/// request's interval mode is Manual.
		/// </summary>
		public override void GetTaskListForProviderUpdate(UpdateProviderRequestParams p)
		{
			if (!CheckUpdateInterval(p, "ch"))
				return;

			if (p.bNeedChannelList)
			{
				string url = IAutoUpdateInterface_GetChannelListUrlForDownload();
				if (!string.IsNullOrEmpty(url))
				{
					M3uDownloaderTask newTask = new M3uDownloaderTask(this, p.ForceMode, url, p.IntervalMode == UpdateProviderRequestParams.EIntervalMode.Manual);
					p.Result.Add(newTask);
				}
			}
		}

		public string IAutoUpdateInterface_GetCaption()
		{
			return GetCaption();
		}
		/// <summary>
		/// Same device test as GetAutoUpdateInterface; devices other than the two basic ones get an
		/// empty string, which the update path treats as no download.
		/// </summary>
		public string IAutoUpdateInterface_GetChannelListUrlForDownload()
		{
			DeviceID devId = GetDeviceID();
			if (devId.Compare(VirtualDevID.g_InternetRadioDeviceID.m_ID) == 0)
				return NetProviders.m_ItvRadioUrl;
			if (devId.Compare(VirtualDevID.g_InternetTVDeviceID.m_ID) == 0)
				return NetProviders.m_ItvTvUrl;
			return "";
		}

		public string IAutoUpdateInterface_GetChannelListUrlAsUserEnter()
		{
			return IAutoUpdateInterface_GetChannelListUrlForDownload();
		}

		public PclFile IAutoUpdateInterface_GetLocalFileName()
		{
			return ItvFormat.GetListFileName(m_ListID);
		}

		/// <summary>
		/// A null file falls back to this list's own file in the user directory; the import runs
		/// and true is returned whether or not channels were added.
		/// </summary>
		public bool IAutoUpdateInterface_ApplyChannelListFile(PclFile local_file, List<Task> newTasks, Task.EForceMode fm, bool fileIsSame, ref string errorOrNull, M3uDownloaderTask task)
		{
			if (local_file == null)
				local_file = ItvFormat.GetListFileName(m_ListID); // use same as this

			Import(local_file);
			return true;
		}

		public void IAutoUpdateInterface_OnSkipSameFile(PclFile localFile)
		{
		}

		public void IAutoUpdateInterface_OnError(M3uDownloaderTask task, Task.EResult result)
		{
		}

		public void IAutoUpdateInterface_ShowOptionsDialogAfterError()
		{
		}



		/// <summary>
		/// Update-if-same and show-no-result requests skip the time check; otherwise time is
		/// checked only when the list file already exists locally.
		/// </summary>
		public bool IAutoUpdateInterface_IsRequestCheckTime(Task.EForceMode force)
		{
			if (force.HasFlag(Task.EForceMode.UpdateIfSame))
				return false;
			if (force.HasFlag(Task.EForceMode.ShowNoResult))
				return false;

			return ItvFormat.GetListFileName(m_ListID).IsExists(); // we have needed file in  user dir
		}

		public DeviceID IAutoUpdateInterface_GetProviderDeviceID()
		{
			return this.GetDeviceID();
		}



		public static string GetCaption(DeviceID dev)
		{
			return ListIDManager.GetListCaption(dev);
		}

		public override bool IsRadioOrAudioFilesOnly()
		{
			return this.GetDeviceID().DllID == 2;
		}

		public override void SetDefaultChannelTreeParams(ChListTreeParameters p)
		{
			base.SetDefaultChannelTreeParams(p);
			p.m_GroupType = EGroupType.Genre;
			p.m_SortType   = ESortType.Type;
            p.m_ChannelNumberMode = EChannelNumberMode.NoEpgStateAndNumbersField;
            p.m_TreeFlags = ETreeFlags.None;
		}

		public override CTransponderListID GetTransponderListID()
		{
			return new CTransponderListID(GetTunerType(), m_ListID);
		}
		
		public override AvailableFunctions GetAvailableFunctions()
		{
			return AvailableFunctions.SubChannels | AvailableFunctions.SavePlaylist | AvailableFunctions.TsDemux | AvailableFunctions.UpdateAfterNewTransponderFiles;
		}

        public override bool IsRequestEpgAliases()
        {
            return true;
        }

        public override void ShowDialog( ProviderType.ShowBasicDialogParams p)
		{
			PEMain.st.Dialogs.ProviderPropertiesDlg(new ProvidersEngine.ProviderPropertiesDlgParams(p, this, VirtualDevID.g_BaseInternetTVDeviceID.m_ID ) );
		}

		/// <summary>
		/// Forces a channel-list request that shows errors and updates even an unchanged file, then
		/// appends any download task to the caller's list; always reports true.
		/// </summary>
		public override bool ScanOrUpdate(MyDialogOwner parent, List<Task> tasks, bool forscan)
		{
			Task.EForceMode mode = Task.EForceMode.ShowError |Task.EForceMode.UpdateIfSame;
			UpdateProviderRequestParams request_all  = new UpdateProviderRequestParams(tasks, mode);
			request_all.bNeedChannelList = true;

			GetTaskListForProviderUpdate(request_all);

			return true;
		}

		/// <summary>
		/// Parses every channel type from the file, then converts and merges the channels into the
		/// channel list with no dialog and adds an import report when one is needed.
		/// </summary>
		private void Import(PclFile file)
		{
			TaskManager._m.m_Log.WriteLine("Import ITV Channels - " + file.GetLongFileName());

			ItvFormat.EChannelTypeSelector chtypesel = ItvFormat.EChannelTypeSelector.All;
			List<COnlineTvChannel> ch_list = ItvFormat.Load5(ListID, file, chtypesel);

			// An empty result for the user list leaves the existing channels untouched rather than
			// importing nothing over them.
			if (ch_list.Count == 0 && GetDeviceID().Compare( VirtualDevID.g_InternetTVUserDeviceID.m_ID)==0)
			{
                return;
			}

			// A disabled list is still parsed, but its channels are not imported.
			if (!this.Enabled)
				return;

			List<Channel> ch = ItvFormat.GetNormalChannels(ch_list);
			ExchangeHub.TaskManager._m.m_Log.WriteLine("Imported " + ch.Count.ToString());

			ImportChannelsParams data = new ImportChannelsParams(this, ch, EUpdateChannelsMode.UpdateWithoutDialog, false);
			ChannelList._m.ImportChannelsFromOneProvider(data, true);

			TaskReportManager._m.AddImportChannelsReportIfNeed(this.GetCaption(), data);
		}
	}
}
