using System.Collections.Generic;
using BaseTypes;
using NoPCL;

namespace Providers.Satellite.Objects
{
	/// <summary>
	/// An LNB in the DVB-S tree. Its ports are the satellite positions it receives (one for a fixed
	/// dish, several behind a positioner); each position gives one provider.
	/// </summary>
	public class Lnb : TVSourceSatelliteItem
	{
		public ELnbTypes m_LnbType = ELnbTypes.KuUniversal;
		public int m_LOF1 = 9750000;
		public int m_LOF2 = 10600000;
		public int m_Switch = 11700000;
		public bool m_bPower = true;

		public Lnb(TvSourceItem parent) : base(parent)
		{
		}

		public override EObjID GetID()
		{
			return EObjID.Lnb;
		}

		public override string GetCaption()
		{
			var pos = GetLnbPositionsList();
			return pos.Count > 0 ? Satellite.TranspondersBase.MuxTablesManager._m.GetSatelliteName(pos[0], true) : "LNB";
		}

		/// <summary>
		/// The positions received, as pairs: position, then its alias (e.g. {130, 0, 192, 1}).
		/// </summary>
		public List<int> GetLnbPositionsList()
		{
			var list = new List<int>();
			for (int i = 0; i < GetPortCount(); i++)
			{
				var sp = GetPort(i) as SatellitePosition;
				if (sp != null)
				{
					list.Add(sp.Position);
					list.Add(sp.Alias);
				}
			}
			return list;
		}

		/// <summary>
		/// The alias of a position of this LNB, or -1 when it does not receive it.
		/// </summary>
		public int GetAliasForPosition(int position)
		{
			var list = GetLnbPositionsList();
			for (int i = 0; i + 1 < list.Count; i += 2)
				if (list[i] == position)
					return list[i + 1];
			return -1;
		}

		/// <summary>
		/// Rebuilds the position ports from pairs (position, alias); a pair with a negative alias is
		/// not received. A position already present keeps its provider (and its channels' link).
		/// </summary>
		public void SetPositionsList(List<int> positions)
		{
			var old = new List<TvSourceItem>(m_TvSourceItems);
			m_TvSourceItems.Clear();
			for (int n = 0; n + 1 < positions.Count; n += 2)
			{
				int pos = positions[n], alias = positions[n + 1];
				if (alias < 0)
					continue;
				SatellitePosition sp = null;
				for (int i = 0; i < old.Count; i++)
				{
					var o = old[i] as SatellitePosition;
					if (o != null && o.Position == pos)
					{
						sp = o;
						old.RemoveAt(i);
						break;
					}
				}
				sp = sp ?? new SatellitePosition(this, pos);
				sp.Alias = alias;
				m_TvSourceItems.Add(sp);
			}
		}

		/// <summary>
		/// Makes pos the first (main) position of the pairs (alias 0 when there are none) and applies them.
		/// </summary>
		public void SetFirstPosition(List<int> positions, int pos)
		{
			if (positions.Count < 2)
			{
				positions.Clear();
				positions.Add(pos);
				positions.Add(0);
			}
			else
				positions[0] = pos;
			SetPositionsList(positions);
		}

		public override void UpdateProviderParamsFromTree(TvSourceItem child, Provider p)
		{
			var pp = p.ProviderParams;
			pp.m_LnbType = m_LnbType;
			pp.m_LOF1 = m_LOF1;
			pp.m_LOF2 = m_LOF2;
			pp.m_Switch = m_Switch;
			pp.m_Power = m_bPower;
			base.UpdateProviderParamsFromTree(child, p);
		}

		public override void ShowDialog(ProviderType.ShowBasicDialogParams p)
		{
			PEMain.st.Dialogs.LnbSettingDlg(p.Owner, this, p.ResultAction);
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteInt(key, "LnbType", (int)m_LnbType);
			ini.WriteInt(key, "LOF1", m_LOF1);
			ini.WriteInt(key, "LOF2", m_LOF2);
			ini.WriteInt(key, "Switch", m_Switch);
			ini.WriteBool(key, "Power", m_bPower);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			m_LnbType = (ELnbTypes)ini.ReadInt(key, "LnbType", (int)m_LnbType);
			m_LOF1 = ini.ReadInt(key, "LOF1", m_LOF1);
			m_LOF2 = ini.ReadInt(key, "LOF2", m_LOF2);
			m_Switch = ini.ReadInt(key, "Switch", m_Switch);
			m_bPower = ini.ReadBool(key, "Power", m_bPower);
			m_TvSourceItems.Clear();
			base.Load(ini, key);
		}
	}
}
