using BaseTypes;
using NoPCL;

namespace Providers.Satellite.Objects
{
	/// <summary>
	/// A DiSEqC switch (1.0, 1.1, 22 kHz, tone burst or multiswitch); its inputs are the ports.
	/// </summary>
	public class Switch : TVSourceSatelliteItem
	{
		private EDiseqTypes m_Type = EDiseqTypes.DT_10;

		public Switch(TvSourceItem parent) : base(parent)
		{
			SetSwitchType(m_Type);
		}

		public override EObjID GetID()
		{
			return EObjID.Switch;
		}

		public EDiseqTypes GetSwitchType()
		{
			return m_Type;
		}

		public static int GetPortCountForType(EDiseqTypes type)
		{
			switch (type)
			{
				case EDiseqTypes.DT_11: return 16;
				case EDiseqTypes.DT_22KHZ:
				case EDiseqTypes.DT_TONE_BUST: return 2;
				default: return 4;
			}
		}

		/// <summary>
		/// Changes the type; the input count follows it (inputs beyond the new count are dropped).
		/// </summary>
		public void SetSwitchType(EDiseqTypes type)
		{
			m_Type = type;
			int n = GetPortCountForType(type);
			while (m_TvSourceItems.Count < n)
				m_TvSourceItems.Add(null);
			if (m_TvSourceItems.Count > n)
				m_TvSourceItems.RemoveRange(n, m_TvSourceItems.Count - n);
		}

		public override string GetCaption()
		{
			return "DiSEqC";
		}

		public override void UpdateProviderParamsFromTree(TvSourceItem child, Provider p)
		{
			var devs = p.ProviderParams.m_DiseqDevices;
			for (int i = 0; i < devs.Length; i++)
			{
				if (devs[i].m_Type == EDiseqTypes.DT_NONE)
				{
					devs[i].m_Type = m_Type;
					devs[i].m_PortOrPosition = FindObject(child);
					break;
				}
			}
			base.UpdateProviderParamsFromTree(child, p);
		}

		public override void ShowDialog(ProviderType.ShowBasicDialogParams p)
		{
			PEMain.st.Dialogs.SwitchSettingsDlg(p.Owner, this, p.ResultAction);
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteInt(key, "SwitchType", (int)m_Type);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			SetSwitchType((EDiseqTypes)ini.ReadInt(key, "SwitchType", (int)m_Type));
			base.Load(ini, key);
		}
	}
}
