using System.Collections.Generic;
using BaseTypes;
using ProvidersEngine;
using Providers.Devices;
using Providers.Satellite.Objects;

namespace Providers
{
	/// <summary>
	/// A node of the TV sources tree: the manager, a tuner (ProviderType), DiSEqC switches,
	/// positioners, LNBs and satellite positions. Each node has ports that hold child nodes.
	/// </summary>
	public class TvSourceItem
	{
		public enum EObjID
		{
			Unknown = 0,
			Manager = 1,
			Tuner = 2,
			Lnb = 3,
			Switch = 4,
			Positioner = 5,
			SatellitePosition = 6
		}

		public enum EObjectFindMode
		{
			Full2,
			LookNetProvider,
			AnyDevice2,
			PositionAndLnb,
			OnlyPosition,
			FirstLnb
		}

		protected TvSourceItem m_Parent;
		protected List<TvSourceItem> m_TvSourceItems = new List<TvSourceItem>();

		public TvSourceItem(TvSourceItem parent)
		{
			m_Parent = parent;
		}

		public virtual EObjID GetID()
		{
			return EObjID.Unknown;
		}

		public TvSourceItem GetParent()
		{
			return m_Parent;
		}

		public void SetParent(TvSourceItem parent)
		{
			m_Parent = parent;
		}

		public virtual int GetPortCount()
		{
			return m_TvSourceItems.Count;
		}

		public virtual TvSourceItem GetPort(int idx)
		{
			if (idx < 0 || idx >= m_TvSourceItems.Count)
				return null;
			return m_TvSourceItems[idx];
		}

		public virtual void SetPort(int idx, TvSourceItem child)
		{
			while (m_TvSourceItems.Count <= idx)
				m_TvSourceItems.Add(null);
			m_TvSourceItems[idx] = child;
		}

		/// <summary>
		/// Port index of a direct child, or -1.
		/// </summary>
		public int FindObject(TvSourceItem child)
		{
			for (int i = 0; i < GetPortCount(); i++)
			{
				if (GetPort(i) == child)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// The tuner this node hangs under (walks up to the ProviderType).
		/// </summary>
		public ProviderType GetTuner()
		{
			for (TvSourceItem t = this; t != null; t = t.m_Parent)
			{
				if (t is ProviderType)
					return (ProviderType)t;
			}
			return null;
		}

		public virtual string GetCaption()
		{
			return "";
		}

		public virtual string GetToolTip()
		{
			return GetCaption();
		}

		public bool IsTotalEmpty()
		{
			for (int i = 0; i < GetPortCount(); i++)
			{
				if (GetPort(i) != null)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Collects the providers of this node and of every node below it.
		/// </summary>
		public virtual void GetProviders(List<Provider> list, EGetProvidersType type)
		{
			for (int i = 0; i < GetPortCount(); i++)
			{
				TvSourceItem item = GetPort(i);
				if (item != null)
					item.GetProviders(list, type);
			}
		}

		public List<Provider> PublicGetProviders(EGetProvidersType type)
		{
			var list = new List<Provider>();
			GetProviders(list, type);
			return list;
		}

		/// <summary>
		/// Applies what this node sets (LNB, switch port, positioner) to the provider's parameters,
		/// then lets the parent add its own part.
		/// </summary>
		public virtual void UpdateProviderParamsFromTree(TvSourceItem child, Provider p)
		{
			if (m_Parent != null)
				m_Parent.UpdateProviderParamsFromTree(this, p);
		}

		public virtual void ShowDialog(ProviderType.ShowBasicDialogParams p)
		{
			if (p != null && p.ResultAction != null)
				p.ResultAction.Action(false);
		}

		internal virtual void Save(ProvidersConfigFile ini, string key)
		{
			ini.WriteInt(key, "ID", (int)GetID());
			ini.WriteInt(key, "PortCount", GetPortCount());
			for (int i = 0; i < GetPortCount(); i++)
			{
				TvSourceItem item = GetPort(i);
				if (item != null)
					item.Save(ini, key + "_" + i.ToString());
			}
		}

		internal virtual void Load(ProvidersConfigFile ini, string key)
		{
			int count = System.Math.Max(ini.ReadInt(key, "PortCount", 0), GetPortCount());
			for (int i = 0; i < count; i++)
			{
				string subkey = key + "_" + i.ToString();
				if (!ini.IsSectionPresent(subkey))
					continue;
				TvSourceItem item = CreateItem((EObjID)ini.ReadInt(subkey, "ID", 0), ini, subkey);
				if (item != null)
				{
					item.m_Parent = this;
					SetPort(i, item);
					item.Load(ini, subkey);
				}
			}
		}

		/// <summary>
		/// Builds the node a saved section describes; tuners are created from their device ID.
		/// </summary>
		private TvSourceItem CreateItem(EObjID id, ProvidersConfigFile ini, string key)
		{
			switch (id)
			{
				case EObjID.Tuner:
					DeviceIDWT dev = ProviderType.ReadDeviceID(ini, key);
					if (dev.m_ID.IsEmpty())
						return null;
					return NetProviders.CreateProviderTypeDeviceID(dev);
				case EObjID.Lnb:
					return new Lnb(this);
				case EObjID.Switch:
					return new Satellite.Objects.Switch(this);
				case EObjID.Positioner:
					return new Positioner(this);
				case EObjID.SatellitePosition:
					return new SatellitePosition(this, ini.ReadInt(key, "Position", 0));
			}
			return null;
		}
	}
}
