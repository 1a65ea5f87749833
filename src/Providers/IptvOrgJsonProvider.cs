/*
 * Provides the iptv-org world channel list as a single network provider. The list URL is fixed,
 * and its local copy path comes from M3uLocalCopes for that URL. Both ScanOrUpdate and the
 * downloader callback IAutoUpdateInterface_ApplyChannelListFile pass the file to
 * IptvOrgJsonChannelList.Import, which is given this provider. Opening a channel needs no
 * per-session URL refresh.
 */
using System.Collections.Generic;


using TALSALIA;
using Tools;

using BaseTypes;
using ExchangeHub;
using BaseEngine;
using ChList;
using Providers.IPTV;
using Providers.IptvOrg;
using ProvidersEngine;
using NoPCL;
using Providers.Devices;
using Task = ExchangeHub.Task;

namespace Providers
{
    /// <summary>
    /// Network provider backed by the fixed JSON channel list; the type below creates one instance
    /// of it.
    /// </summary>
    class IptvOrgJsonProvider : BaseNetProvider, IAutoUpdateInterface
    {
        private const string CHANNEL_LIST_URL = "https://iptv-org.github.io/api/channels.json";



        public IptvOrgJsonProvider(DeviceIDWT dev, ProviderType pt)
            : base(dev, pt)
        {
        }

        public override AvailableFunctions GetAvailableFunctions()
        {
            return AvailableFunctions.Teletext | AvailableFunctions.SubChannels | AvailableFunctions.Subtitles |AvailableFunctions.TsDemux | 
				 AvailableFunctions.Modules | AvailableFunctions.Guide | AvailableFunctions.VisibleUrl ;
        }
        public override void SetDefaultChannelTreeParams(ChList.Tree.ChListTreeParameters p)
        {
            base.SetDefaultChannelTreeParams(p);
            // Channels are grouped by genre and kept in source order.
            p.m_GroupType = ChList.Tree.EGroupType.Genre;
            p.m_SortType = ChList.Tree.ESortType.AsInSource;
        }


        public override Providers.Satellite.CTransponderListID GetTransponderListID()
        {
            return new Providers.Satellite.CTransponderListID(GetTunerType(), "iptv-org");
        }



        public override void ShowDialog(ProviderType.ShowBasicDialogParams p)
        {
            PEMain.st.Dialogs.ProviderPropertiesDlg(new ProvidersEngine.ProviderPropertiesDlgParams(p, this ));
        }



        /// <summary>
        /// Imports the current local copy straight away, with no download and no tasks added;
        /// always returns true.
        /// </summary>
        public override bool ScanOrUpdate(MyDialogOwner parent, List<Task> tasks, bool forscan)
        {
           var js = new IptvOrgJsonChannelList();
		   js.Import(IAutoUpdateInterface_GetLocalFileName(), this);

            return true;
        }

		public override void GetTaskListForProviderUpdate(UpdateProviderRequestParams p)
        {
            if( p.bNeedChannelList )
				if (!CheckUpdateInterval(p,"ch"))
					return;
        }

		/// <summary>
		/// Leaves the channel URL as stored and reports success.
		/// </summary>
		public override bool UpdateDynamicUrlBeforeOpenChannel(Providers.OTTBase.GetUrlBaseParams prms, Providers.OTTBase.IGetUrlBaseCommandResult resultApi, bool forceNewSession)
		{
			return true;
		}

		#region IAutoUpdateInterface
		public string IAutoUpdateInterface_GetCaption()
		{
			return this.GetCaption();
		}

		public string IAutoUpdateInterface_GetChannelListUrlForDownload()
		{
			return CHANNEL_LIST_URL;
		}

		public string IAutoUpdateInterface_GetChannelListUrlAsUserEnter()
		{
			return CHANNEL_LIST_URL;
		}

		/// <summary>
		/// Local copy path resolved from the URL the user would see, which here is the same fixed
		/// address as the download URL.
		/// </summary>
		public PclFile IAutoUpdateInterface_GetLocalFileName()
		{
			return M3uLocalCopes.GetLocalFileNameIncludeLocalFiles(this.IAutoUpdateInterface_GetChannelListUrlAsUserEnter());
		}

		/// <summary>
		/// Opens the properties dialog with no owner and a null result action.
		/// </summary>
		public void IAutoUpdateInterface_ShowOptionsDialogAfterError()
		{
			ShowDialog(new ProviderType.ShowBasicDialogParams(null, new ProvidersEngine.DialogResultAction(null)));
		}


		protected virtual void Custom_UpdateList(List<Channel> ch_list)
		{
		}
		#region IAutoUpdateInterface
		public virtual void IAutoUpdateInterface_OnSkipSameFile(PclFile localFile)
		{
		}
		public virtual void IAutoUpdateInterface_OnError(M3uDownloaderTask task, Task.EResult result)
		{
		}
		/// <summary>
		/// Always false, so the downloader never asks this provider whether it is time to check.
		/// </summary>
		public bool IAutoUpdateInterface_IsRequestCheckTime(Task.EForceMode force)
		{
			return false;
		}
		public DeviceID IAutoUpdateInterface_GetProviderDeviceID()
		{
			return GetDeviceID();
		}

		/// <summary>
		/// The file is imported even when fileIsSame is set, and true is returned without setting
		/// errorOrNull.
		/// </summary>
		public bool IAutoUpdateInterface_ApplyChannelListFile(PclFile local_file, List<Task> newTasks, Task.EForceMode forceMode, bool fileIsSame, ref string errorOrNull, M3uDownloaderTask currentTask)
		{
			var js = new IptvOrgJsonChannelList();
			js.Import(local_file, this);
			return true;
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Type for the iptv-org list, built on the NetProviders base device ID.
	/// </summary>
	public class IptvOrgJsonProviderType : BaseNetProviderType
	{
		public IptvOrgJsonProviderType()
			: base(NetProviders.g_IptvOrgJson.m_BaseDeviceID)
		{
			m_SingleProvider = new IptvOrgJsonProvider(GetDeviceIDWT(), this);
		}

		public override string GetToolTip()
		{
			return "iptv-org. Huge channel list from all world.";
		}
	}
}
