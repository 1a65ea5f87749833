using System.Collections.Generic;
using BaseTypes;
using ProvidersEngine;
using Providers.Devices;

namespace Providers
{
	/// <summary>
	/// One TV source (a tuner or a network source type) in the TV sources tree. It owns one
	/// provider (m_SingleProvider) or, for DVB-S, a tree of LNBs with a provider per position.
	/// </summary>
	public class ProviderType : TvSourceItem
	{
		public class ShowBasicDialogParams
		{
			public MyDialogOwner Owner;
			public DialogResultAction ResultAction;
			public bool BoolParam;
			public object ObjectParam;

			public ShowBasicDialogParams(MyDialogOwner owner, DialogResultAction result)
			{
				Owner = owner;
				ResultAction = result;
			}
		}

		protected DeviceIDWT m_DevID;
		protected Provider m_SingleProvider;
		public DeviceInfoWrapper DeviceInfo;

		public ProviderType(DeviceIDWT devID)
			: base(TvSourcesManager._m)
		{
			m_DevID = devID;
		}

		public override EObjID GetID()
		{
			return EObjID.Tuner;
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

		public bool IsDeviceFromThisType(DeviceID id)
		{
			if (id.Compare(GetDeviceID()) == 0)
				return true;
			foreach (Provider p in GetProvidersOfTuner(EGetProvidersType.All))
			{
				if (p.GetDeviceID().Compare(id) == 0)
					return true;
			}
			return false;
		}

		public virtual bool IsNetProvider()
		{
			return GetDeviceID().IsNetDevice;
		}

		public override string GetCaption()
		{
			if (DeviceInfo != null && !string.IsNullOrEmpty(DeviceInfo.Name))
				return DeviceInfo.Name;
			return NetProviders.GetSimpleCaption(GetDeviceID());
		}

		public virtual bool IsNeedSubItemsInTree()
		{
			return false;
		}

		public virtual bool IsStoreProvidersInDiseqTreeManager()
		{
			return false;
		}

		public virtual bool IsPossibleMoreOneProviders()
		{
			return false;
		}

		public virtual bool ShowBasicDialog(ShowBasicDialogParams p)
		{
			// A type of several lists (the internet TV catalogue) is set up in the panel of its first one.
			Provider prov = m_SingleProvider ?? GetProvidersOfTuner(EGetProvidersType.All).Find(x => x != null);
			if (prov == null)
				return false;
			prov.ShowDialog(p);
			return true;
		}

		public override void ShowDialog(ShowBasicDialogParams p)
		{
			ShowBasicDialog(p);
		}

		public virtual List<Provider> GetProvidersOfTuner(EGetProvidersType type)
		{
			var list = new List<Provider>();
			if (IsNeedSubItemsInTree())
				base.GetProviders(list, type);
			else if (m_SingleProvider != null && (type & EGetProvidersType.ScanAndUpdateProviderOnly) != 0)
				list.Add(m_SingleProvider);
			return list;
		}

		/// <summary>
		/// The providers of this source: those of its tree (DVB-S), else those it lists itself.
		/// </summary>
		public override void GetProviders(List<Provider> list, EGetProvidersType type)
		{
			if (IsNeedSubItemsInTree())
				base.GetProviders(list, type);
			else
				list.AddRange(GetProvidersOfTuner(type));
		}

		public virtual void StartupInitSettingsAndUpdateProvidersIfNeed(List<Provider> UpdatedProviders)
		{
			foreach (Provider p in GetProvidersOfTuner(EGetProvidersType.All))
				p.StartupInitSettingsAndUpdateProvidersIfNeed(UpdatedProviders);
		}

		public virtual bool IsRequestSetup()
		{
			foreach (Provider p in GetProvidersOfTuner(EGetProvidersType.All))
			{
				if (p.IsRequestSetup())
					return true;
			}
			return false;
		}

		public void ClearDeviceInfoStartedStateIfNotNetwork(List<BaseEngine.DeviceInfo.DevDllNameID> startedList)
		{
			if (DeviceInfo == null || DeviceInfo.m_Info == null || GetDeviceID().IsNetDevice)
				return;
			foreach (var d in startedList)
			{
				if (DeviceInfo.m_Info.m_DllNameID != null && d.StrictSame(DeviceInfo.m_Info.m_DllNameID))
					return;
			}
			DeviceInfo.m_Info.m_State = BaseEngine.DeviceInfo.EState.Unknown;
		}

		public bool UpdateDeviceInfoIfSame(BaseEngine.DeviceInfo.DeviceInfo d)
		{
			if (d.m_ID.m_ID.Compare(GetDeviceID()) != 0)
				return false;
			if (DeviceInfo == null)
				DeviceInfo = new DeviceInfoWrapper(d);
			else
				DeviceInfo.m_Info = d;
			return true;
		}

		internal static DeviceIDWT ReadDeviceID(ProvidersConfigFile ini, string key)
		{
			DeviceIDWT dev = DeviceIDWT.Empty();
			dev.m_ID.All = (uint)ini.ReadInt(key, "DeviceID", 0);
			dev.m_TunerType = (ETunerType)ini.ReadInt(key, "TunerType", (int)ETunerType.UNKNOW);
			return dev;
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			ini.WriteInt(key, "DeviceID", (int)m_DevID.m_ID.All);
			ini.WriteInt(key, "TunerType", (int)m_DevID.m_TunerType);
			if (IsNeedSubItemsInTree())
				base.Save(ini, key);
			else
				ini.WriteInt(key, "ID", (int)GetID());
			if (m_SingleProvider != null && !IsNeedSubItemsInTree())
				m_SingleProvider.Save(ini, key);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			if (IsNeedSubItemsInTree())
				base.Load(ini, key);
			if (m_SingleProvider != null && !IsNeedSubItemsInTree())
				m_SingleProvider.Load(ini, key);
		}
	}
}
