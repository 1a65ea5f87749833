using System.Collections.Generic;

namespace Providers.Satellite.Objects
{
	/// <summary>
	/// One satellite position of an LNB; it owns the provider of that satellite.
	/// </summary>
	public class SatellitePosition : TVSourceSatelliteItem
	{
		public readonly int Position;
		/// <summary>
		/// The number the user gave this position of the LNB (0, 1, ...).
		/// </summary>
		public int Alias;
		private SatelliteTunerProvider m_Provider;

		public SatellitePosition(TvSourceItem parent, int position) : base(parent)
		{
			Position = position;
		}

		public override EObjID GetID()
		{
			return EObjID.SatellitePosition;
		}

		public override string GetCaption()
		{
			return Satellite.TranspondersBase.MuxTablesManager._m.GetSatelliteName(Position, true);
		}

		public SatelliteTunerProvider GetProvider()
		{
			if (m_Provider == null)
			{
				ProviderType pt = GetTuner();
				m_Provider = new SatelliteTunerProvider(pt, this, Position, Alias);
				m_Provider.UpdateProviderParamsFromTree();
			}
			return m_Provider;
		}

		public override void GetProviders(List<Provider> list, EGetProvidersType type)
		{
			if ((type & EGetProvidersType.ScanAndUpdateProviderOnly) == 0)
				return;
			foreach (Provider p in list)
			{
				var s = p as SatelliteTunerProvider;
				if (s != null && s.GetProviderType() == GetTuner() && s.ProviderParams.m_AngularPositionX10 == Position && s.SwitchPort == GetProvider().SwitchPort)
					return;
			}
			list.Add(GetProvider());
		}

		public override void UpdateProviderParamsFromTree(TvSourceItem child, Provider p)
		{
			p.ProviderParams.m_AngularPositionX10 = (ushort)(Position > 0 ? Position : 0);
			for (int i = 0; i < p.ProviderParams.m_DiseqDevices.Length; i++)
			{
				p.ProviderParams.m_DiseqDevices[i].m_Type = BaseTypes.EDiseqTypes.DT_NONE;
				p.ProviderParams.m_DiseqDevices[i].m_PortOrPosition = 0;
			}
			base.UpdateProviderParamsFromTree(child, p);
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			ini.WriteInt(key, "ID", (int)GetID());
			ini.WriteInt(key, "Position", Position);
			ini.WriteInt(key, "Alias", Alias);
			GetProvider().Save(ini, key);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			Alias = ini.ReadInt(key, "Alias", 0);
			GetProvider().Load(ini, key);
		}
	}
}
