/*
 * Keeps one shared copy of the TV sources dialog's device list, together with a snapshot that lets
 * the dialog roll back. Init loads the sorted device list. On the first call of a dialog session
 * it also creates a DiseqTreeComparer and saves the device and DiSEqC state to the data folder.
 * Restore (cancel) writes that snapshot back, and Apply (OK) saves the tree, runs the comparer's
 * check and drops the snapshot. Both clear _IsInDialog, so the next Init takes a fresh snapshot.
 * SyncDevicesWithEngine pushes enable flags to the engine, re-reads the devices, merges state into
 * the kept list, reports whether the list changed, and reloads the provider tree.
 */
using NoPCL;
using Providers;
using Providers.Devices;
using Providers.TvSourcesTemplates;
using System;
using System.Collections.Generic;
using Tools;
using UIC.PopupDialogs;
using UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB;
using UIC.UIElementModels;

namespace UIC.DialogPanels.TVSourcesDlgPanel
{
    public class TvSourcesDialogState
    {
		/// <summary>
		/// Single instance shared by the settings panel and its menu items.
		/// </summary>
		public static TvSourcesDialogState _m = new TvSourcesDialogState();

		List<DeviceInfoWrapper> _Devices;
		/// <summary>
		/// List from the last Init; SyncDevicesWithEngine updates its entries in place but never
		/// adds or removes entries.
		/// </summary>
		public List<DeviceInfoWrapper> Devices { get { return _Devices; } }

		/// <summary>
		/// Created only in Init at the start of a dialog session, so Apply needs a prior Init.
		/// </summary>
		DiseqTreeComparer _SaveScanPoints;
		SaveDeviceAndDiseqState _SaveDeviceAndDiseqState;

		bool _IsInDialog;

		public void Init()
		{
			_Devices = UI_GetSortedListOfDevices(true);

			// A repeated Init during the same session, for example when the page is rebuilt, only
			// refreshes the list and keeps the first snapshot, so cancel returns to the state from
			// before the dialog opened.
			if (_IsInDialog) { }
			else
			{
				_SaveScanPoints = new DiseqTreeComparer();

				_SaveDeviceAndDiseqState = new SaveDeviceAndDiseqState();
				_SaveDeviceAndDiseqState.Save(MyFolders.GetDataPath());

				_IsInDialog = true;
			}
		}

		public void Restore()
		{
			if (_SaveDeviceAndDiseqState != null)
			{
				_SaveDeviceAndDiseqState.Restore(MyFolders.GetDataPath());
			}
			_IsInDialog = false;
		}

		public void Apply(IDiseqTreeComparerDialogs dlg, List<Providers.Provider> newProvidersOrNull)
		{
			TvSourcesManager._m.SaveTree(null, null);
			_SaveScanPoints.Check(dlg, newProvidersOrNull);
			// Dropping the snapshot means a later Restore no longer rolls back what was applied.
			_SaveDeviceAndDiseqState = null;

			_IsInDialog = false;
		}

		/// <summary>
		/// Clears Enabled on every entry with a matching ID, then pushes the flags to the engine;
		/// does nothing when Init has not run.
		/// </summary>
		public void DisableDevice(BaseTypes.DeviceID id)
		{
			if (_Devices == null)
			{
				return;
			}

			foreach (DeviceInfoWrapper di in _Devices)
			{
				if (di != null && di.m_ID.m_ID.Compare(id) == 0)
				{
					di.Enabled = false;
				}
			}

			bool needRefreshList;
			SyncDevicesWithEngine(true, out needRefreshList);
		}

		/// <summary>
		/// Uses the first entry with a matching ID; unknown IDs and a missing list count as not
		/// disabled.
		/// </summary>
		public bool IsDisabledDevice(BaseTypes.DeviceID id)
		{
			if (_Devices == null)
			{
				return false;
			}

			foreach (DeviceInfoWrapper di in _Devices)
			{
				if (di != null && di.m_ID.m_ID.Compare(id) == 0)
				{
					return !di.Enabled;
				}
			}
			return false;
		}

		public void SyncDevicesWithEngine(bool needSetEngine, out bool needRefreshList)
		{
			needRefreshList = false;

			if (needSetEngine)
			{
				DeviceInfoWrapper.Set(_Devices);
				MessageBox.TestErrorMessageText();
			}

			List<DeviceInfoWrapper> list = UI_GetSortedListOfDevices(true);

			// Starts as a copy of the kept list; each device also reported by the engine is
			// removed, so leftovers are devices that disappeared.
			List<DeviceInfoWrapper> devRemained = new List<DeviceInfoWrapper>();
			devRemained.AddRange(_Devices);

			int nNewDeviceCount = 0;
			bool bNeedUpdate = false;

			foreach (DeviceInfoWrapper nd in list)
			{
				for (int i = 0; i < devRemained.Count; i++)
				{
					if (nd.m_ID.m_ID.Compare(devRemained[i].m_ID.m_ID) == 0)
					{
						// Differing Enabled flags mean the engine did not keep the flag that was
						// set, so the page needs a refresh.
						if (devRemained[i].Enabled != nd.Enabled)
						{
							bNeedUpdate = true;
						}

						devRemained.RemoveAt(i);
						break;
					}
				}

				bool bFound = false;
				// Tuner type, state and info are copied from the engine's entry, but Enabled is
				// kept from the dialog's own entry.
				foreach (DeviceInfoWrapper di in _Devices)
				{
					if (nd.m_ID.m_ID.Compare(di.m_ID.m_ID) == 0)
					{
						di.m_ID.m_TunerType = nd.m_ID.m_TunerType;
						di.m_State = nd.m_State;
						di.m_Info = nd.m_Info;
						bFound = true;
						break;
					}
				}

				if (!bFound)
				{
					nNewDeviceCount++;
				}
			}

			// Example: kept list A,B and engine list A,C leaves B in devRemained and counts C as
			// new, so the result is true.
			needRefreshList = (nNewDeviceCount > 0 || devRemained.Count > 0) || bNeedUpdate;

			MessageBox.TestErrorMessageText();
			// The tree and providers are reloaded after every sync; the provider list filled here
			// is not used further.
			TvSourcesManager._m.LoadTree(null, null, true);

			MessageBox.TestErrorMessageText();

			List<Provider> list2 = new List<Provider>();
			TvSourcesManager._m.StartupInitSettingsAndUpdateProvidersIfNeed(list2);
		}

		/// <summary>
		/// Non-network devices get -1 and network providers get 1000 plus their provider index, so
		/// with a non-negative index every hardware device sorts before every network provider.
		/// </summary>
		static int GetSortIndex(DeviceInfoWrapper x)
		{
			if(x.IsNetProvider)
			{
				return 1000 + NetProviders.GetSortNetProviderIndex(x.m_ID);
			}
			return -1;
		}

		/// <summary>
		/// Orders by group, then API version 200 or higher first, then DLL name, then device name,
		/// then enabled first. Example: with API 300 against 150, nApiVX is 1 - 0 = 1, the method
		/// returns -1, and the 300 device comes first.
		/// </summary>
		static int ui_stCompareDevices(DeviceInfoWrapper x, DeviceInfoWrapper y)
		{
			int r;

			r = GetSortIndex(x) - GetSortIndex(y);
			if (0 != r)
			{ return r; }

			// show devices with the newer API first
			if (x.m_Info != null && y.m_Info != null)
			{
				int nApiVX = ((x.m_Info.m_ApiVersion >= 200) ? 1 : 0) - ((y.m_Info.m_ApiVersion >= 200) ? 1 : 0);
				if (0 != nApiVX)
				{ return -nApiVX; }
			}

			if (x.m_DllNameID.DllNameID != y.m_DllNameID.DllNameID)
			{ return string.Compare(x.m_DllNameID.DllNameID, y.m_DllNameID.DllNameID); }

			if (0 != (r = string.Compare(x.Name, y.Name)))
			{ return r; }

			// show enabled first
			return ((y.Enabled != false) ? 1 : 0) - ((x.Enabled != false) ? 1 : 0);
		}

		/// <summary>
		/// multi chooses between allowing an empty result and skipping non-BDA devices; the calls
		/// here all pass true.
		/// </summary>
		public static List<DeviceInfoWrapper> UI_GetSortedListOfDevices(bool multi)
		{
			List<DeviceInfoWrapper> list = DeviceInfoWrapper.GetDeviceList((multi ? DeviceInfoWrapper.EGetParams.extCanBeEmpty : DeviceInfoWrapper.EGetParams.skipNonBdaDevices), true);			
			list.Sort(ui_stCompareDevices);
			return list;
		}
	}
}
