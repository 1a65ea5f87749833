using System;
using System.Collections.Generic;
using BaseTypes;
using ExchangeHub;
using Task = ExchangeHub.Task;
using NoPCL;
using ProvidersEngine;
using Providers.Devices;
using Tools;
using VOD;

namespace Providers
{
	/// <summary>
	/// The list of TV sources (providers) the tree of TvSourcesManager gives, and the lookups over
	/// it; it also adds new net sources through their settings dialog.
	/// </summary>
	public class ProvidersManager
	{
		/// <summary>
		/// Result of the settings dialog of a source being added: on OK the new tuner joins the
		/// TV sources (if nothing added it before), on cancel it is dropped.
		/// </summary>
		public class MyProviderResultAction : DialogResultAction
		{
			private readonly ProviderType m_NewType;

			public MyProviderResultAction(ProviderType newType, DialogResultAction next)
				: base(next)
			{
				m_NewType = newType;
			}

			public override void Action(bool result)
			{
				ProviderType pt = m_NewType ?? g_NewProviderType;
				if (result && pt != null)
					AddNewProviderTypeBeforeAction(pt);
				if (pt == g_NewProviderType)
					g_NewProviderType = null;
				base.Action(result);
			}
		}

		public static ProvidersManager _m = new ProvidersManager();
		public static bool g_bForceAllOtt = false;
		internal static DisabledProvidersData DisabledProvidersData = new DisabledProvidersData();
		private static ProviderType g_NewProviderType;

		private List<Provider> m_Providers = new List<Provider>();
		private Log m_Log;
		private Provider m_UserItvFakeProvider;

		public Log g_Log
		{
			get
			{
				if (m_Log == null)
				{
					PclFolder folder = PEMain.st != null && PEMain.st.InitParameters != null ? PEMain.st.InitParameters.LogsPath : null;
					m_Log = new Log(folder, "providers.log", Log.bEnabledLogs);
				}
				return m_Log;
			}
		}

		/// <summary>
		/// The provider of the user's own internet TV list; channels with no other source go to it.
		/// </summary>
		public Provider UserItvFakeProvider
		{
			get
			{
				if (m_UserItvFakeProvider == null)
					m_UserItvFakeProvider = new InternetTVProvider(VirtualDevID.g_InternetTVUserDeviceID, null, "user");
				return m_UserItvFakeProvider;
			}
		}

		public void InitFromTvSources(List<Provider> providers)
		{
			m_Providers = new List<Provider>(providers);
		}

		public List<Provider> GetProviders()
		{
			return new List<Provider>(m_Providers);
		}

		public Provider GetDefaultProvider()
		{
			return m_Providers.Count > 0 ? m_Providers[0] : UserItvFakeProvider;
		}

		public Provider StrictFindProviderForDeviceID(DeviceID id)
		{
			foreach (Provider p in m_Providers)
			{
				if (p.GetDeviceID().Compare(id) == 0)
					return p;
			}
			return null;
		}

		/// <summary>
		/// Exact device first, then a source of the same net provider kind when the device IDs
		/// of that kind need no strict compare.
		/// </summary>
		public Provider FindProviderForDeviceID(DeviceID id)
		{
			Provider p = StrictFindProviderForDeviceID(id);
			if (p != null)
				return p;
			foreach (Provider v in m_Providers)
			{
				if (v.GetDeviceID().CompareDeviceIDDependedFromProvider(id))
					return v;
			}
			if (id.Compare(VirtualDevID.g_InternetTVUserDeviceID.m_ID) == 0)
				return UserItvFakeProvider;
			return null;
		}

		public AvailableFunctions GetAllAvailableFunctions()
		{
			AvailableFunctions f = AvailableFunctions.None;
			foreach (Provider p in m_Providers)
				f |= p.GetAvailableFunctions();
			return f;
		}

		/// <summary>
		/// VOD catalogues of the sources, each followed by its series catalogue unless onlyFilms.
		/// </summary>
		public List<IVodSource> GetVodSourceList(bool onlyFilms)
		{
			var list = new List<IVodSource>();
			foreach (Provider p in m_Providers)
			{
				var api = p as IVodSourceProviderExtApi;
				if (api == null)
					continue;
				IVodSource s = api.ProviderExtApi_GetVodSource();
				if (s != null)
					list.Add(s);
				if (!onlyFilms)
				{
					s = api.ProviderExtApi_GetSeriesSource();
					if (s != null)
						list.Add(s);
				}
			}
			return list;
		}

		public bool IsEmptyVods()
		{
			return GetVodSourceList(false).Count == 0;
		}

		public static string stGetProviderCaptionByShortProviderID(ShortProviderID spi)
		{
			List<Provider> list = new List<Provider>();
			TvSourcesManager._m.PublicGetProviders(list, EGetProvidersType.All);
			foreach (Provider p in list)
			{
				if (p.GetShortProviderID().IsSameShortProviderID(spi))
					return p.GetCaption();
			}
			return "";
		}

		/// <summary>
		/// The IPTV source whose playlist is this url, else one with no url yet; null if none.
		/// </summary>
		public Provider FindTvSourceNodeForUrlOrEmpty(string url)
		{
			Provider empty = null;
			List<Provider> list = new List<Provider>();
			TvSourcesManager._m.PublicGetProviders(list, EGetProvidersType.All);
			foreach (Provider p in list)
			{
				CustomListProvider c = p as CustomListProvider;
				if (c == null || c.GetDeviceID().NetProviderID != ENetProvID.IPTV)
					continue;
				string u = c.GetChannelListM3uUrl();
				if (string.Equals(u, url, StringComparison.OrdinalIgnoreCase))
					return c;
				if (empty == null && string.IsNullOrEmpty(u))
					empty = c;
			}
			return empty;
		}

		/// <summary>
		/// Puts an M3U/XSPF url or file into an IPTV source (an existing one with this or no url,
		/// else a new one) and starts its channel list download.
		/// </summary>
		public bool SetIptvUrlOrNewIptvProvider(MyDialogOwner owner, string url)
		{
			if (string.IsNullOrEmpty(url))
				return false;
			CustomListProvider prov = FindTvSourceNodeForUrlOrEmpty(url) as CustomListProvider;
			if (prov == null)
			{
				DeviceIDWT dev = VirtualDevID.GetUniqDeviceID(NetProviders.g_Iptv.m_BaseDeviceID);
				ProviderType pt = NetProviders.CreateProviderTypeDeviceID(dev);
				if (pt == null)
					return false;
				var di = new DeviceInfoWrapper(NetProviders.g_Iptv, true);
				di.m_ID = dev;
				di.Enabled = true;
				pt.DeviceInfo = di;
				List<Provider> provs = pt.GetProvidersOfTuner(EGetProvidersType.All);
				prov = provs.Count > 0 ? provs[0] as CustomListProvider : null;
				if (prov == null)
					return false;
				prov.SetUrl(url);
				TvSourcesManager._m.AddNewNetProviderTuner(pt);
			}
			else
			{
				prov.SetUrl(url);
				TvSourcesManager._m.SaveTree(null, null);
			}
			var tasks = new List<Task>();
			prov.ScanOrUpdate(owner, tasks, false);
			if (tasks.Count > 0)
				TaskManager._m.AddTasks(tasks);
			return true;
		}

		/// <summary>
		/// Sources that are switched on without a settings dialog.
		/// </summary>
		public static bool IsNoDialog(DeviceID devID)
		{
			return devID.IsNetDevice && !NetProviders.IsRequestDialogForAddNew(devID);
		}

		/// <summary>
		/// Creates the tuner of a net source being added and shows its settings dialog; the source
		/// is kept when the dialog ends with OK (or when an action of the dialog needs it first).
		/// </summary>
		public static void ShowDialogForAddNewProvider(MyDialogOwner owner, DeviceInfoWrapper devInfo, string url, MyProviderResultAction action)
		{
			DeviceIDWT dev = devInfo.m_ID;
			if (NetProviders.IsMultiInstanceDevice(dev.m_ID))
				dev = VirtualDevID.GetUniqDeviceID(dev);
			ProviderType pt = NetProviders.CreateProviderTypeDeviceID(dev);
			if (pt == null)
			{
				action?.Action(false);
				return;
			}
			devInfo.m_ID = dev;
			devInfo.Enabled = true;
			pt.DeviceInfo = devInfo;
			DisabledProvidersData.TryGetFromSavedData(pt);
			if (!string.IsNullOrEmpty(url))
			{
				foreach (Provider p in pt.GetProvidersOfTuner(EGetProvidersType.All))
				{
					if (p is CustomListProvider)
						((CustomListProvider)p).SetUrl(url);
				}
			}
			g_NewProviderType = pt;
			if (IsNoDialog(dev.m_ID))
			{
				new MyProviderResultAction(pt, action).Action(true);
				return;
			}
			var prms = new ProviderType.ShowBasicDialogParams(owner, new MyProviderResultAction(pt, action));
			prms.BoolParam = true;
			// A type with no dialog to show (no list of it here) is not added.
			if (!pt.ShowBasicDialog(prms))
				prms.ResultAction.Action(false);
		}

		/// <summary>
		/// A source still being added is put into the TV sources before an action (scan, relations)
		/// that needs it there.
		/// </summary>
		public static void AddNewProviderTypeBeforeAction(ProviderType pt)
		{
			if (pt == null)
				return;
			ProviderType existing = TvSourcesManager._m.GetTunerForDevice(pt.GetDeviceID());
			if (existing == pt)
				return;
			if (g_NewProviderType == pt)
				g_NewProviderType = null;
			DisabledProvidersData.RemoveData(pt);
			// The source may have been made meanwhile from the switched-on list (without the
			// dialog's settings): the one of the dialog takes its place.
			if (existing != null)
				TvSourcesManager._m.ReplaceTuner(existing, pt);
			else
				TvSourcesManager._m.AddNewNetProviderTuner(pt);
		}
	}
}
