/*
 * Acts as the root of the TV source tree: its ports are the tuner provider types, and it is also
 * reachable through the shared static instance. LoadTree reads the tuners from a config file,
 * drops empty slots and duplicates, and binds each tuner to a started device. Unmatched hardware
 * tuners are kept aside as lost, and unmatched net providers are disabled. It then passes every
 * provider to ProvidersManager. SaveTree writes the active tuners followed by the lost ones, so a
 * device that is absent for one run keeps its settings. Other members find the provider for a
 * channel ID through a series of looser match modes, build menus and start devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NoPCL;
using BaseTypes;
using Tools;
using BaseEngine;
using DeviceInfo = BaseEngine.DeviceInfo;
using ProvidersEngine;
using ExchangeHub;
using Providers.Devices;
using Providers.Satellite;
using TALSALIA.Engines.Settings;
using TALSALIA.Customization;
using Providers.TvSourcesTemplates;
using Task = ExchangeHub.Task;

namespace Providers
{
	public class TvSourcesManager : TvSourceItem
	{
		/// <summary>
		/// m_Tuners holds the active tuners; m_LostedTuners holds tuners whose device was not
		/// started, kept only so that SaveTree writes them back.
		/// </summary>
		List<ProviderType> m_Tuners = new List<ProviderType>();
		List<ProviderType> m_LostedTuners = new List<ProviderType>();
		internal bool m_bImportMode = false;
		/// <summary>
		/// Caches the config object for the default file; OnResetConfigs clears it so the next
		/// access opens the file again.
		/// </summary>
		public ProvidersConfigFile DefaultConfig = null;

		public const string DefaultShortName = "DiseqTree.ini";
		
		public static TvSourcesManager _m = new TvSourcesManager();

		public TvSourcesManager()
			: base(null)
		{
		}

		public override  TvSourceItem.EObjID GetID()
		{
			return TvSourceItem.EObjID.Manager;
		}

		public override int GetPortCount()
		{
			return m_Tuners.Count;
		}

		public override TvSourceItem GetPort(int idx)
		{
			// An index past the end returns null instead of throwing.
			if (idx >= m_Tuners.Count)
			{
				return null;
			}
			return m_Tuners[idx];
		}

		public override void SetPort(int idx, TvSourceItem child)
		{
			// An index equal to Count appends. At an existing index, a null child removes the
			// tuner and shifts later tuners down by one.
			if (m_Tuners.Count == idx)
			{
				m_Tuners.Add((ProviderType)child);
			}
			else
			{
				if (child == null)
					m_Tuners.RemoveAt(idx);
				else
					m_Tuners[idx] = (ProviderType)child;
			}
		}

		private ProvidersConfigFile InitProvidersConfigFile(ref NoPCL.PclFolder folder, ref string shortfname)
		{
			// An empty name selects the default file in the application data folder. The ref
			// parameters are rewritten so callers get the real folder and name for logging and for
			// the disabled providers path.
			if (string.IsNullOrEmpty(shortfname))
			{
				shortfname = DefaultShortName;
				folder = NoPCL.PEMain.st.InitParameters.ApplicationDataPath;

				if (DefaultConfig == null)
				{
					DefaultConfig = new ProvidersConfigFile(folder.OpenFileInfo(shortfname));
				}
				return DefaultConfig;
			}
			else
			{
				// A named file gets a new config object on every call; only the default file is
				// cached.
				return new ProvidersConfigFile(folder.OpenFileInfo(shortfname));
			}
		}

		public void OnResetConfigs()
		{
			DefaultConfig = null;
			EnabledNetDevicesList.ResetCache();
		}

		public void LoadTree(NoPCL.PclFolder folder, string shortfname, bool fromUI)
		{
			ProvidersConfigFile ini = InitProvidersConfigFile(ref folder, ref shortfname);

			bool bFileEmpty = ini.IsEmptyFile();
			ProvidersManager.DisabledProvidersData.SetConfigPath(folder);
			m_bImportMode = false;
			ProvidersManager._m.g_Log.WriteLine("");
			ProvidersManager._m.g_Log.WriteLine("LoadTree " + shortfname);

			// The list is filled with TunerCount nulls first so the base Load can set each tuner
			// by index. Slots that stay null are removed afterwards.
			m_Tuners.Clear();
			m_LostedTuners.Clear();
			TvSourcesTemplateManager.FirstLoad();
			int nTunerCount = ini.ReadInt("Main", "TunerCount", 0);
			for (int i = 0; i < nTunerCount; i++)
			{
				m_Tuners.Add(null);
			}
			Load(ini, "Tuner");

			if (m_bImportMode)
			{
				ProvidersManager._m.g_Log.WriteLine("Import from old version");
			}

			for (int i = 0; i < m_Tuners.Count; i++)
			{
				if (m_Tuners[i] == null)
				{
					// Decrementing i rechecks the element that moved into this slot after the
					// removal.
					m_Tuners.RemoveAt(i--);
				}
			}
			// Order matters: duplicates are removed before matching against devices, and
			// UpdateTreeObjects runs last so providers are published only after all tuners are
			// bound.
			CheckDoublesOfTuners();
			UpdateTunersList(m_bImportMode, fromUI);
			UpdateTreeObjects();

			ProvidersManager._m.g_Log.WriteLine(string.Format("Loaded {0} tuners {1} losted", m_Tuners.Count, m_LostedTuners.Count));
			// bFileEmpty was taken before loading, so the customization hook learns whether this
			// was a first run with an empty file.
			CpcEnginesCustomManager.Current.OnFirstTvSourcesInit(bFileEmpty);
		}

		public void SaveTree()
		{
			SaveTree(null, null);
		}

		/// <summary>
		/// The TV sources as a menu: a node a tuner with its providers (a tuner with one provider is
		/// a leaf); withAll adds an "all" item (at the top and in each tuner of several providers).
		/// </summary>
		public MenuTree.Item GetMenuTree(MenuTree.EMode mode, bool withAll)
		{
			var root = new MenuTree.Item("", null);
			var all = new List<Provider>();
			foreach (ProviderType t in m_Tuners)
			{
				List<Provider> provs = t.GetProvidersOfTuner(EGetProvidersType.ScanAndUpdateProviderOnly);
				if (provs.Count == 0)
					continue;
				all.AddRange(provs);
				// A tuner with one provider becomes a leaf; with several it becomes a node, e.g.
				// three providers give three items plus an "All" item when withAll is set.
				if (provs.Count == 1)
				{
					root.Nodes.Add(new MenuTree.Item(t.GetCaption(), provs[0]) { Image = MenuTree.EImages.Device_Started });
					continue;
				}
				var node = new MenuTree.Item(t.GetCaption(), null) { Image = MenuTree.EImages.Device_Started };
				foreach (Provider p in provs)
					node.Nodes.Add(new MenuTree.Item(p.GetCaption(), p));
				if (withAll)
					node.Nodes.Add(new MenuTree.Item(TALSALIA.Loc.g.GetString("All"), new MenuTree.GroupProvidersItemTag(provs)) { IsAll = true });
				root.Nodes.Add(node);
			}
			// The top-level "All" item, covering the providers of every tuner, is added only when
			// the root has more than one node.
			if (withAll && root.Nodes.Count > 1)
				root.Nodes.Add(new MenuTree.Item(TALSALIA.Loc.g.GetString("All"), new MenuTree.GroupProvidersItemTag(all)) { IsAll = true });
			return root;
		}

		public void SaveTree(NoPCL.PclFolder folder, string shortfname)
		{
			if (PEMain.st.g_bSkipAnyDataSaving)
			{
				return;
			}
			try
			{
				ProvidersConfigFile ini = InitProvidersConfigFile(ref folder, ref shortfname);
				// The whole file is cleared and rewritten, so anything not written below is lost.
				ini.TotalClearOfData();
				ProvidersManager._m.g_Log.WriteLine("");
				ProvidersManager._m.g_Log.WriteLine(string.Format("SaveTree {0} tuners to {1}", m_Tuners.Count, shortfname));

				UpdateTreeObjects();

				// The count includes lost tuners; they take keys that continue after the port
				// count, e.g. 3 ports and 2 lost give TunerCount 5 and keys Tuner_3 and Tuner_4.
				ini.WriteInt("Main", "TunerCount", GetPortCount() + m_LostedTuners.Count);
				Save(ini, "Tuner");
				ini.WriteInt("Tuner", "ID", (int)GetID());
				for (int i = 0; i < m_LostedTuners.Count; i++)
				{
					if (m_LostedTuners[i] != null)
					{
						string skey = "Tuner_" + (i + GetPortCount()).ToString();
						m_LostedTuners[i].Save(ini, skey);
					}
				}
				ini.Save();
				IPTV.M3uLocalCopes.KillAllOldsFiler();
			}
			catch (Exception ex)
			{
				// A failure is only logged; the file may be left without the save.
				ProvidersManager._m.g_Log.WriteLine("Crash in SaveTree!!! " + ex.ToString());
			}
			ProvidersManager._m.g_Log.WriteLine("");
		}

		private void CheckDoublesOfTuners()
		{
			// For each tuner, every later tuner with the same device ID is removed, so the first
			// of each duplicate set is kept; j-- rechecks the shifted element.
			for (int i = 0; i < m_Tuners.Count; i++)
			{
				for (int j = 0; j < m_Tuners.Count; j++)
				{
					if (i != j)
					{
						if (m_Tuners[i].GetDeviceID().Compare(m_Tuners[j].GetDeviceID()) == 0)
						{
							ProvidersManager._m.g_Log.WriteLine("remove tuner double: " + m_Tuners[j].GetCaption());
							m_Tuners.RemoveAt(j--);
						}
					}
				}
			}
		}

		private bool UpdateTunersList(bool bImportMode, bool ui)
		{
			// Only started devices count, so a tuner whose device is present but not started is
			// treated as missing.
			List<DeviceInfoWrapper> devicelist = DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.OnlyStarted, ui);
			for (int i = 0; i < m_Tuners.Count; i++)
			{
				bool bOk = false;
				foreach (DeviceInfoWrapper d in devicelist)
				{
					if (d.m_ID.m_ID.Compare(m_Tuners[i].GetDeviceID()) == 0)
					{
						m_Tuners[i].DeviceInfo = d;
						bOk = true;
						break;
					}
				}
				if (!bOk)
				{
					ProvidersManager._m.g_Log.WriteLine("Tuner not founded in dev list. " + m_Tuners[i].GetCaption());
                    if (bImportMode) // merge old tuner with new driverID
                    {
                        // In import mode, a hardware tuner not found by ID is bound to the first
                        // started device of the same tuner type.
                        if (!m_Tuners[i].GetDeviceID().IsNetDevice)
                        {
                            foreach (DeviceInfoWrapper d in devicelist)
                            {
                                if (d.m_ID.m_TunerType == m_Tuners[i].GetTunerType())
                                {
                                    ProvidersManager._m.g_Log.WriteLine("Tuner connected to " + d.Name);
                                    // tuner found by type
                                    m_Tuners[i].DeviceInfo = d;
                                    bOk = true;
                                    break;
                                }
                            }
                        }
                    }
					if (!bOk)
					{
                        // Net providers are dropped rather than kept as lost, so they are never
                        // written back by SaveTree; their settings are kept for switching them on again.
                        if (!m_Tuners[i].IsNetProvider())
                        {
                            // A lost hardware tuner leaves m_Tuners but stays in m_LostedTuners
                            // for saving.
                            m_LostedTuners.Add(m_Tuners[i]);
                        }
                        else
                        {
                            ProvidersManager.DisabledProvidersData.DisableProviderType(m_Tuners[i]);
                        }
						m_Tuners.RemoveAt(i--);
					}
				}
			}
			// A second pass gives every started device that has no tuner a new provider type;
			// devices for which CreateProviderTypeDeviceID returns null are skipped. The method
			// always returns true.
			foreach (DeviceInfoWrapper d in devicelist)
			{
				int idx = -1;
				for (int i = 0; idx == -1 && i < m_Tuners.Count; i++)
				{
					if (d.m_ID.m_ID.Compare(m_Tuners[i].GetDeviceID()) == 0)
					{
						idx = i;
						m_Tuners[i].DeviceInfo = d;
					}
				}
				if (idx == -1)
				{
					ProviderType pp = NetProviders.CreateProviderTypeDeviceID(d.m_ID);
					if (pp != null)
					{
						pp.DeviceInfo = d;
						m_Tuners.Add(pp);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Ranks tuners: net providers 300, devices with API version 200 or higher 200, others 100.
		/// </summary>
		private static int ui_GetTunerSortIndex(ProviderType x)
		{
			if (x.IsNetProvider())
			{
				return 300;
			}
			if (x.DeviceInfo != null && x.DeviceInfo.m_Info != null && x.DeviceInfo.m_Info.m_ApiVersion >= 200)
			{
				return 200;
			}
			return 100;
		}

		private static int ui_stCompareTuners(ProviderType xt, ProviderType yt)
		{
			int nSortIdx = ui_GetTunerSortIndex(xt) - ui_GetTunerSortIndex(yt);
			if (nSortIdx != 0)
			{
				// Negating the rank difference puts higher ranks first, e.g. a net provider (300)
				// against a ranked-100 tuner gives 100-300 = -200, returned as 200, so the net
				// provider sorts earlier; equal ranks fall back to caption order.
				return -nSortIdx;
			}
			else
			{
				return string.Compare(xt.GetCaption(), yt.GetCaption());
			}
		}

		void ui_SortTuners()
		{
			m_Tuners.Sort(ui_stCompareTuners);
		}

        public void PublicGetProviders(List<Provider> list, EGetProvidersType type)
        {
            GetProviders(list, type);
            // The user internet TV provider is added only when Service providers are requested and
            // none is already present.
            AddUserListIfNotInList(list, type);
        }

		public void UpdateTreeObjects()
		{
			List<Provider> providers = new List<Provider>();
            // Every provider, including VOD and service ones, refreshes its params from the tree
            // before the whole list is handed to ProvidersManager.
            PublicGetProviders(providers, EGetProvidersType.VOD | EGetProvidersType.ScanAndUpdateProviderOnly | EGetProvidersType.Service);
			foreach (Provider p in providers)
			{
				p.UpdateProviderParamsFromTree();
			}
			ProvidersManager._m.InitFromTvSources(providers);
		}

		TvSourceItem FindPositionerObject(TvSourceItem obj)
		{
			// Depth-first search that returns the first positioner found; null ports are skipped.
			if (obj.GetID() == EObjID.Positioner)
			{
				return obj;
			}
			for (int i = 0; i < obj.GetPortCount(); i++)
			{
				if (obj.GetPort(i) != null)
				{
					TvSourceItem positioner = FindPositionerObject(obj.GetPort(i));
					if (positioner != null)
						return positioner;
				}
			}
			return null;
		}

		public bool IsDiseqPositioner()
		{
			return FindPositionerObject(this) != null;
		}

		public void ShowDiseqPositionerDialog(MyDialogOwner owner)
		{
			TvSourceItem positioner = FindPositionerObject(this);
			if (positioner == null)
				return;
			positioner.ShowDialog(new ProviderType.ShowBasicDialogParams(null, new DialogResultAction(null)));
		}

		internal void ReplaceTuner(ProviderType old, ProviderType tuner)
		{
			// A tuner that is not in the list is ignored. The new tuner inherits the old
			// DeviceInfo when it has none, and is saved and published at once.
			int i = m_Tuners.IndexOf(old);
			if (i < 0)
				return;
			if (tuner.DeviceInfo == null)
				tuner.DeviceInfo = old.DeviceInfo;
			tuner.SetParent(this);
			m_Tuners[i] = tuner;
			SaveTree(null, null);
			UpdateTreeObjects();
		}

		public void AddNewNetProviderTuner(ProviderType tuner)
		{
			// The matching pass runs right after adding; if the new tuner's device is not among
			// the started devices, the net provider is dropped again and disabled.
			EnabledNetDevicesList.AddNewNetProvider(tuner.DeviceInfo);
			m_Tuners.Add(tuner);
			UpdateTunersList(false, true);
			SaveTree(null, null);
		}

		private Provider FindNodeForChannel(List<Provider> list, ChannelID id, BaseTypes.ETunerType type, EObjectFindMode mode)
		{
            DeviceID d;
            // LookNetProvider applies only to net channel IDs: an exact device ID match is tried
            // first, then any provider with the same net base ID.
            if (mode == EObjectFindMode.LookNetProvider)
            {
                if (!id.m_DevID.IsNetDevice)
                {
                    return null;
                }
                foreach (Provider v in list)
                {
                    d = v.GetDeviceID();
                    if (d.IsNetDevice)
                    {
						d = v.GetDeviceID();
                        if (d.Compare(id.m_DevID) == 0)
                        {
                            return v;
                        }
                    }
                }
                var baseId = id.m_DevID.GetNetBaseDeviceID();
                foreach (Provider v in list)
                {
                    d = v.GetDeviceID();
                    if (d.IsNetDevice)
                    {
						d = v.GetDeviceID();
                        d = d.GetNetBaseDeviceID();
                        if (d.Compare(baseId) == 0)
                        {
                            return v;
                        }
                    }
                }
            }
            else
            {
                foreach (Provider v in list)
                {
                    // In the other modes the tuner type must match. Full2 also requires the exact
                    // device ID, and AnyDevice2 skips OTT providers.
                    if (mode == EObjectFindMode.Full2)
                    {
						d = v.GetDeviceID();
                        if (d.Compare(id.m_DevID) != 0)
                        {
                            continue;
                        }
                    }
                    if (v.GetTunerType() == type)
                    {
                        if (mode != EObjectFindMode.AnyDevice2 || !NetProviders.IsOttProvider(v.GetDeviceID()))
                        {
							SatelliteTunerProvider s = v as SatelliteTunerProvider;
                            // A DVB-S satellite provider must also match the angular position
                            // unless the mode is FirstLnb. It must match the LNB port unless the
                            // mode is FirstLnb or OnlyPosition.
                            if (type == BaseTypes.ETunerType.DVB_S && s != null)
                            {
                                if ((mode != EObjectFindMode.FirstLnb && v.ProviderParams.m_AngularPositionX10 != id.Position)
                                    || (mode != EObjectFindMode.FirstLnb && mode != EObjectFindMode.OnlyPosition && s.SwitchPort != id.LnbPort))
                                {
                                    continue;
                                }
							}
							return v;
						}
                    }
                }
            }
            return null;
		}

		private void AddUserListIfNotInList(List<Provider> list, EGetProvidersType type)
		{
			if ((type & EGetProvidersType.Service) != 0)
			{
				bool bAdd = true;
				foreach (Provider p in list)
				{
					if (p.GetDeviceID().Compare(VirtualDevID.g_InternetTVUserDeviceID.m_ID) == 0)
					{
						bAdd = false;
						break;
					}
				}
				if (bAdd)
				{
					list.Add(ProvidersManager._m.UserItvFakeProvider);
				}
			}
		}
		public Provider FlexyFindProviderForChannelID(ChannelID id, BaseTypes.ETunerType tuner_type, EObjectFindMode mode)
		{
			List<Provider> list = new List<Provider>();
            PublicGetProviders(list, EGetProvidersType.All);

			// Matches are tried from strictest to loosest: exact device, YouTube VOD, net
			// provider, the user IPTV provider for any IPTV channel, any non-OTT device, position
			// only, then first LNB.
			Provider p = FindNodeForChannel(list, id, tuner_type, EObjectFindMode.Full2);
			if (p != null)
				return p;

			if (id.m_DevID.IsSameNetBase2(Providers.Devices.NetProviders.g_YouTube.m_BaseDeviceID.m_ID))
			{
				foreach (Provider t in list)
				{
					if (t.GetDeviceID().Compare(VirtualDevID.g_YouTubeVodDeviceID.m_ID) == 0)
					{
						return t;
					}
				}
			}

			p = FindNodeForChannel(list, id, tuner_type, EObjectFindMode.LookNetProvider);
			if (p != null)
				return p;

			// An IPTV channel with no match always resolves to the user IPTV provider, so the
			// looser modes below never run for IPTV.
			if (tuner_type == BaseTypes.ETunerType.IPTV)
			{
				return ProvidersManager._m.UserItvFakeProvider;
			}

			p = FindNodeForChannel(list, id, tuner_type, EObjectFindMode.AnyDevice2);
			if (p != null)
				return p;

			p = FindNodeForChannel(list, id, tuner_type, EObjectFindMode.OnlyPosition);
			if (p != null)
				return p;

			p = FindNodeForChannel(list, id, tuner_type, EObjectFindMode.FirstLnb);
			return p;
		}

		/// <summary>
		/// True when any tuner is a hardware tuner or DVB over IP.
		/// </summary>
		public bool IsRequestDVBTables()
		{
			foreach (ProviderType t in m_Tuners)
			{
				if (t != null)
				{
					BaseTypes.ETunerType tt = t.GetTunerType();
					if (BaseTypes.TunerTypes.IsHwTuner(tt))
					{
						return true;
					}
					if (tt == BaseTypes.ETunerType.DVB_OVER_IP)
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool IsMoreThenOneSatellite()
		{
			int cnt = 0;
			foreach (ProviderType t in m_Tuners)
			{
				if (t.GetTunerType() == BaseTypes.ETunerType.DVB_S)
				{
					cnt++;
					if (cnt > 1)
					{
						return true;
					}
				}
			}
			return false;
		}

		public ProviderType GetTunerForDevice(DeviceID devID)
		{
			for (int i = 0; i < m_Tuners.Count; i++)
			{
				if (m_Tuners[i].GetDeviceID().Compare(devID) == 0)
				{
					return m_Tuners[i];
				}
			}
			return null;
		}

		public List<BaseEngine.ProviderParams> FindSameDiseqTreeItems(Provider v, ChannelID channelID)
		{
			List<BaseEngine.ProviderParams> list = new List<BaseEngine.ProviderParams>();
			// A null provider gives null, not an empty list.
			if (v == null)
			{
				return null;
			}

			BaseTypes.ETunerType st = v.GetTunerType();
			// Without dual tuner support or the pro version, only a clone of the provider's own
			// params is returned.
			if (!TALSALIA.Engines.Settings.EnginesSettings.DVBEngine.m_bDualTunerEnabled ||
				!NoPCL.PEMain.st.InitParameters.bIsProVersion)
			{
				BaseEngine.ProviderParams _params = v.ProviderParams;
				if (_params != null)
					list.Add(_params.Clone());
				return list;
			}

			ProviderType ownerTuner = null;
			if (v != null)
			{
				foreach (ProviderType t in m_Tuners)
				{
					if (t.IsDeviceFromThisType(v.GetDeviceID()))
					{
						ownerTuner = t;
						break;
					}
				}
			}
			if (ownerTuner == null)
			{
				return list;
			}

			ProviderType t2 = ownerTuner;
            // For a satellite owner, every satellite tuner contributes its provider that matches
            // the channel's position and LNB port.
            if (t2 is SatelliteTunerProviderType)
            {
                foreach (ProviderType t in m_Tuners)
                {
                    if (t is SatelliteTunerProviderType)
                    {
						var srcSateliteTuner = (t as SatelliteTunerProviderType);
						List<Provider> tunerProviders = srcSateliteTuner.GetProvidersOfTuner(EGetProvidersType.All);
                        Provider ppp = FindNodeForChannel(tunerProviders, channelID, st, EObjectFindMode.PositionAndLnb);
                        if (ppp != null)
                        {
                            list.Add(ppp.ProviderParams.Clone());
                        }
                    }
                }
            }
            else if (t2 is DvbTunerProviderType)
            {
                // For a DVB owner, its own params come first, then each other tuner of the same
                // type whose single transponder matches or where either transponder ID is null.
                CTransponderListID prov_trID = ((DvbTunerProviderType)t2).GetSingleProviderTransponderID();
                BaseEngine.ProviderParams _params = ((DvbTunerProviderType)ownerTuner).GetSingleTunerProvider().ProviderParams;
                if (_params != null)
                    list.Add(_params.Clone());
                foreach (ProviderType t in m_Tuners)
                {
                    if (t is DvbTunerProviderType && t.GetTunerType() == v.GetTunerType()
                        && t != ownerTuner)
                    {
                        DvbTunerProviderType dt = (DvbTunerProviderType)t;
                        if (
                            (dt.GetSingleProviderTransponderID() == null) ||
                            (prov_trID == null) ||
                            (dt.GetSingleProviderTransponderID().IsSame(prov_trID))
                            )
                        {
                            _params = dt.GetSingleTunerProvider().ProviderParams;
                            if (_params != null)
                                list.Add(_params.Clone());
                        }
                    }
                }
            }
			// When nothing was collected, the provider's own params are used.
			if (list.Count == 0)
            {
				BaseEngine.ProviderParams _params = v.ProviderParams;
				if (_params != null)
					list.Add(_params);
			}
			return list;
		}

		public static bool IsGoodDeviceForSimple(DeviceInfoWrapper info)
		{
			if (info.IsNetProvider)
			{
				return true;
			}
			// The driver name is lowercased, so the three names below match in any case.
			string s = CfgString.ToLower(info.m_DllNameID.DllNameID);
			if (s == "bda")
			{
				return true;
			}
			if (s == "skystar2")
			{
				return true;
			}
			if (s == "streamreaderwrp")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fails on the first tuner with an unsupported device, or on any positioner or switch
		/// found in a tuner port's sub-ports; deeper levels are not checked.
		/// </summary>
		public bool IsGoodForSimple()
		{
			bool bOk = true;
			for (int i = 0; bOk && i < m_Tuners.Count; i++)
			{
				if (!IsGoodDeviceForSimple(m_Tuners[i].DeviceInfo))
				{
					bOk = false;
					continue;
				}
				for (int t = 0; t < m_Tuners[i].GetPortCount(); t++)
				{
					TvSourceItem port = m_Tuners[i].GetPort(t);
					if (port != null)
					{
						for (int j = 0; j < port.GetPortCount(); j++)
						{
							TvSourceItem obj = port.GetPort(j);
							if (obj != null)
							{
								if (obj.GetID() == TvSourceItem.EObjID.Positioner ||
									obj.GetID() == TvSourceItem.EObjID.Switch)
								{
									bOk = false;
								}
							}
						}
					}
				}
			}
			return bOk;
		}

		public List<ProviderType> GetNotComplitedTuners()
		{
			List<ProviderType> list = new List<ProviderType>();
			foreach (ProviderType t in m_Tuners)
			{
				if (t.IsRequestSetup())
				{
					list.Add(t);
				}
			}
			return list;
		}

		public void StartupInitSettingsAndUpdateProvidersIfNeed(List<Provider> updateList)
        {
            for (int i = 0; i < m_Tuners.Count; i++)
            {
				ProviderType t = m_Tuners[i];
				t.StartupInitSettingsAndUpdateProvidersIfNeed(updateList);
			}
        }

		public void StartupInitSettingsAndUpdateProvidersIfNeed_FromStartApplication(MyDialogOwner parent)
		{
			List<Provider> providerList = new List<Provider>();
			StartupInitSettingsAndUpdateProvidersIfNeed(providerList);
			if (providerList.Count > 0)
			{
				List<Task> taskList = new List<Task>();
				foreach (Provider p in providerList)
				{
					p.ScanOrUpdate(parent, taskList, false);
				}
				if (taskList.Count > 0)
				{
					TaskManager._m.AddTasks(taskList);
				}
			}
		}

		public List<ProviderType> GetProvidersForDeviceOptions()
		{
			List<ProviderType> list = new List<ProviderType>();
			for (int i = 0; i < m_Tuners.Count; i++)
			{
				ProviderType t = m_Tuners[i];
				DeviceID id = t.GetDeviceID();
				if (!id.IsNetDevice)
				{
					list.Add(t);
				}
				else
				{
					if (t.DeviceInfo != null && t.DeviceInfo.NetMetaProvider != null &&
						!Providers.Devices.NetProviders.IsServiceDevice(t.DeviceInfo.NetMetaProvider.m_BaseDeviceID.m_ID))
					{
						list.Add(t);
					}
				}
			}
			return list;
		}

		public ChannelID TryUpdateChannelID(ChannelID ID, ETunerType type)
        {
            // When a provider is found, the channel ID's device is replaced by that provider's;
            // otherwise the ID is returned unchanged.
            Provider pr = FlexyFindProviderForChannelID(ID, type, EObjectFindMode.Full2);
            if (pr != null)
            {
                ID.m_DevID = pr.GetDeviceID();
                return ID;
            }
            return ID;
        }
		public bool StartNotNetworkDevices2(List<DeviceInfo.DevDllNameID> list)
		{
			// Devices are started only when the engine is available; an exception is logged and
			// the result is false.
			if (GlobalCPC.IsProgDVBEnginePossible)
			{
				try
				{
					var api = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi;
					if (api != null)
					{
						return api.StartDevices(list);
					}
				}
				catch (Exception ex)
				{
					StartupLog.stWriteLine("Error! StartDevices crash." + ex.ToString());
				}
			}
			return false;
		}

		public bool StartDevicesAndUpdateTuners2(List<DeviceInfoWrapper> currentUIlist)
		{
			List<DeviceInfo.DeviceInfo> enabledNetList = EnabledOtherDevicesList.ReadOtherDeviceList(true, false);
			List<DeviceInfo.DevDllNameID> needToStartList = new List<DeviceInfo.DevDllNameID>();
			foreach(var item in enabledNetList)
			{
				needToStartList.Add(item.m_DllNameID);
			}

			StartupLog.stWriteLine(".");
			bool bUpdated = StartNotNetworkDevices2(needToStartList);

			StartupLog.stWriteLine("StartDevicesAndUpdateTuners");
			List<DeviceInfo.DeviceInfo> list = EnabledOtherDevicesList.GetNotNetworkDeviceList(true);
			List<DeviceInfo.DeviceInfo> enableslist = new List<DeviceInfo.DeviceInfo>();
			foreach(ProviderType p in m_Tuners)
            {
				p.ClearDeviceInfoStartedStateIfNotNetwork(needToStartList);
            }
			foreach (DeviceInfo.DeviceInfo d in list)
			{
				// A device in the Unknown state is treated as started.
				if (d.m_State == DeviceInfo.EState.Unknown)
				{
					d.m_State = DeviceInfo.EState.Started;
				}
                foreach (ProviderType t in m_Tuners)
				{
                    // Only the first tuner that accepts the device is updated.
                    if (t.UpdateDeviceInfoIfSame(d))
                        break;
				}

				for (int i=0; i<enabledNetList.Count; i++)
				{
					// Reported devices are removed from the enabled list, so entries left in it at
					// the end were not reported and are appended to the saved list to keep them
					// enabled.
					if (enabledNetList[i].m_DllNameID.StrictSame(d.m_DllNameID))
					{
						enabledNetList.RemoveAt(i);
						break;
					}
				}

				if (!d.m_ID.m_ID.IsNetDevice)
				{
					enableslist.Add(d);
				}
			}
			enableslist.AddRange(enabledNetList);
			SaveNotNetworkProviders(enableslist);
			return bUpdated;
		}

		private void SaveNotNetworkProviders(List<DeviceInfo.DeviceInfo> list)
		{
			EnabledOtherDevicesList.SaveEnabledDeviceList(list);

			List<DeviceInfo.DeviceInfo> not_net_list = new List<DeviceInfo.DeviceInfo>();
			foreach (DeviceInfo.DeviceInfo i in list)
			{
				if (!i.m_ID.m_ID.IsNetDevice)
				{
					not_net_list.Add(i);
				}
			}

			EnabledOtherDevicesList.SaveEnabledDeviceList(not_net_list);
		}

	}
}
