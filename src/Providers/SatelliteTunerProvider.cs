/*
 * Represents one satellite position on a DVB-S tuner, storing the angle in tenths of a degree
 * within ProviderParams. That angle keys the transponder list, the caption and tooltip, the
 * default tree grouping and the short provider ID, which also carries the LNB switch port from the
 * DiSEqC devices. SatelliteDetectChangesForUpdateData captures the LNB and DiSEqC settings when it
 * is built. Its comparison methods later tell whether another provider is the same dish position
 * and whether its LNB settings changed.
 */
using System;
using System.Collections.Generic;

using BaseEngine;
using BaseTypes;


using TALSALIA;

using TALSALIA.Customization;
using ExchangeHub;
using Tools;

using Providers.Satellite;
using Providers.Satellite.Objects;
using Providers.Satellite.TranspondersBase;

using ProvidersEngine;

namespace Providers
{
	/// <summary>
	/// DVB tuner provider for a single satellite position, optionally tied to a SatellitePosition
	/// tree item.
	/// </summary>
	public class SatelliteTunerProvider : DvbTunerProvider
	{
		/// <summary>
		/// Stored from the constructor and not interpreted in this class.
		/// </summary>
		internal int m_Alias;

		private SatellitePosition	m_TvSourceItem;

		/// <summary>
		/// A null type gives an empty device ID, and a negative position is stored as 0.
		/// </summary>
		internal 	SatelliteTunerProvider	(ProviderType pt, SatellitePosition item, int pos, int alias)
			: base( pt == null ? BaseTypes.DeviceIDWT.Empty() :  pt.GetDeviceIDWT(), pt)
		{
			m_TvSourceItem = item;
			ProviderParams.m_AngularPositionX10 = (ushort) (  pos >= 0 ? pos : 0  );
			m_Alias = alias;
		}


		public override CTransponderListID GetTransponderListID()
		{
			return new CTransponderListID(GetTunerType(), ProviderParams.m_AngularPositionX10);
		}

		/// <summary>
		/// Pulls settings from the linked tree item; does nothing when the provider was built
		/// without one.
		/// </summary>
		public override void UpdateProviderParamsFromTree()
		{
			if( m_TvSourceItem != null )
				m_TvSourceItem.UpdateProviderParamsFromTree(null, this);
		}


		public override void SetDefaultChannelTreeParams(ChList.Tree.ChListTreeParameters p)
		{
			base.SetDefaultChannelTreeParams(p);


			// Position 3300 (30.0° W) uses the no-group variant of the counted grouping; every
			// other position uses plain GroupsCountN.
			int[] def_sat = { 3300 };
			p.m_GroupType = (Array.IndexOf(def_sat, ProviderParams.m_AngularPositionX10) >= 0 ?
			  ChList.Tree.EGroupType.GroupsCountN_NoGroup :
			  ChList.Tree.EGroupType.GroupsCountN);

			p.m_SortType = ChList.Tree.ESortType.Type;					   // Type - а это значит сортировать по номеру транспондера.

			p.m_ChannelNumberMode = ChList.Tree.EChannelNumberMode.Numbers;	   // Показывать номера каналов, у спутника смысл имеют
		}

		/// <summary>
		/// Adds the position and the switch port to the base short ID, so two positions on one
		/// tuner get different IDs.
		/// </summary>
		public override ShortProviderID GetShortProviderID()
		{
			ShortProviderID str = base.GetShortProviderID();
			str.m_Position = ProviderParams.m_AngularPositionX10;
			str.m_Lnb = SwitchPort;
			return str;
		}

		public override void StartupInitSettingsAndUpdateProvidersIfNeed(List<Provider> UpdatedProviders)
		{
		}

		public override AvailableFunctions GetAvailableFunctions()
		{
			// The DiSEqC positioner function is added only when the source manager reports a
			// positioner.
			AvailableFunctions ret = AvailableFunctions.Mosaic | AvailableFunctions.CAM | AvailableFunctions.DvbScan | AvailableFunctions.Teletext | AvailableFunctions.Transponders | AvailableFunctions.PossibleChannelNumberFromSID | AvailableFunctions.Plugins
				 | AvailableFunctions.Subtitles | AvailableFunctions.TsDemux | AvailableFunctions.DvbTuner | AvailableFunctions.Modules | AvailableFunctions.Guide;
			if( TvSourcesManager._m.IsDiseqPositioner() )
				ret |= AvailableFunctions.DiseqPositioner;
			return ret;
		}

		/// <summary>
		/// Setup is requested only when the customization flag is on and the position is not
		/// positive; a non-DVB-S tuner reports 0 there and so also asks for setup.
		/// </summary>
		public override bool IsRequestSetup()
		{
			if( !TALSALIA.Customization.CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.Vostok_RequestSatelitteForLNB) )
				return false;
			return (SatPosition <= 0);
		}

		/// <summary>
		/// Satellite name for the position; when more than one satellite is configured, the type
		/// caption is appended after ": ".
		/// </summary>
		public override string GetCaption()
		{
			string sat = Satellite.TranspondersBase.MuxTablesManager._m.GetSatelliteName(ProviderParams.m_AngularPositionX10, true);
			if( TvSourcesManager._m.IsMoreThenOneSatellite() )
				sat = sat + ": " + GetProviderType().GetCaption();

			return sat;
		}

		public override string GetToolTip()
		{
			return GetPositionTextFixed(ProviderParams.m_AngularPositionX10);
		}

		/// <summary>
		/// Текст позиции спутника для показа на экране.
		/// </summary>
		/// <param name="position">позиция в единицах 0.1 градуса (0-3600)</param>
		/// <returns></returns>
		public static string GetPositionText(int position)
		{
			// Positions above 1800 are west and are mirrored; 3300 gives mpos 300 and "30.0° W",
			// while 192 gives "19.2° E".
			int mpos = (position > 1800 ? 3600 - position : position);//x0.1
			return string.Format("{0}.{1}° {2}", mpos / 10, mpos % 10, position > 1800 ? "W" : "E");
		}

		public static string GetPositionTextFixed(int position)
		{
			// Whole degrees only, used to work out how many leading zeros are needed.
			int mpos = ( position > 1800 ? 3600 - position : position) / 10;

			string s = mpos.ToString();
			// The string now holds only the padding, not the number: 19 has two digits, so the
			// padding is "0".
			s = "000".Substring(0, 3 - s.Length) ; // добиваем до 3-х символов

			// Padding plus the full text, so position 192 gives "019.2° E" and 3300 gives "030.0°
			// W".
			return s + GetPositionText(position);
		}

		private bool IsSwitchHelper(EDiseqTypes type)
		{
			return type == EDiseqTypes.DT_10 || type == EDiseqTypes.DT_11 || type == EDiseqTypes.DT_22KHZ || type == EDiseqTypes.DT_TONE_BUST || type == EDiseqTypes.DT_MutltiSwitch;
		}

		/// <summary>
		/// Port of the first of the two DiSEqC devices whose type is a switch kind (1.0, 1.1, 22
		/// kHz, tone burst or multiswitch); 0 when neither is one.
		/// </summary>
		public Byte SwitchPort
		{
			get
			{
				if( IsSwitchHelper(ProviderParams.m_DiseqDevices[0].m_Type) )
					return (Byte) ProviderParams.m_DiseqDevices[0].m_PortOrPosition;
				if( IsSwitchHelper(ProviderParams.m_DiseqDevices[1].m_Type) )
					return (Byte) ProviderParams.m_DiseqDevices[1].m_PortOrPosition;
				return 0;
			}
		}

		public int SatPosition
		{
			get
			{
				if( ProviderParams.m_TunerType != ETunerType.DVB_S )	// only for DVB-S
					return 0;

				return ProviderParams.m_AngularPositionX10;
			}
		}



		public override DetectChangesForUpdateData GetDetectChangesForUpdateData()
		{
			return new SatelliteDetectChangesForUpdateData(this);
		}
		/// <summary>
		/// Snapshot of LNB and DiSEqC settings taken at construction, used later to compare against
		/// the provider's current state.
		/// </summary>
		public class SatelliteDetectChangesForUpdateData : DvbDetectChangesForUpdateData
		{
			ELnbTypes m_LnbType;
			int m_LOF1;
			int m_LOF2;
			int m_Switch;
			ProviderParams.DiseqDevice[] m_DiseqDevices = new ProviderParams.DiseqDevice[2];
			int m_AngularPositionX10;

			public SatelliteDetectChangesForUpdateData(SatelliteTunerProvider prov)
				: base(prov)
			{
				ProviderParams p = prov.ProviderParams;
				m_LOF1 = p.m_LOF1;
				m_LOF2 = p.m_LOF2;
				m_Switch = p.m_Switch;
				m_LnbType = p.m_LnbType;
				m_DiseqDevices[0] = p.m_DiseqDevices[0];
				m_DiseqDevices[1] = p.m_DiseqDevices[1];
				m_AngularPositionX10 = p.m_AngularPositionX10;
			}

			/// <summary>
			/// A match needs a satellite provider that passes the base check, sits at the same
			/// position, and has the same number of DiSEqC devices with equal type and port at each
			/// index.
			/// </summary>
			public override bool IsSameProvider(DetectChangesForUpdateData d)
			{
				SatelliteTunerProvider pp = d.Provider as SatelliteTunerProvider;
				if (pp == null)
					return false;

				if (!base.IsSameProvider(d))
					return false;

				if (m_AngularPositionX10 != pp.ProviderParams.m_AngularPositionX10)
					return false;

				if (m_DiseqDevices.Length != pp.ProviderParams.m_DiseqDevices.Length)
					return false;
				for (int n = 0; n < m_DiseqDevices.Length; n++)
				{
					if (m_DiseqDevices[n].m_Type != pp.ProviderParams.m_DiseqDevices[n].m_Type)
						return false;
					if (m_DiseqDevices[n].m_PortOrPosition != pp.ProviderParams.m_DiseqDevices[n].m_PortOrPosition)
						return false;
				}
				return true;
			}

			/// <summary>
			/// The base checks come first; after that, only a satellite snapshot is compared, and a
			/// different LNB type, LOF1, LOF2 or switch value counts as a change.
			/// </summary>
			public override bool IsChanged(DetectChangesForUpdateData d)
			{
				if (base.IsChanged(d))
					return true;
				SatelliteDetectChangesForUpdateData pp = d as SatelliteDetectChangesForUpdateData;
				if (pp == null)
					return false;

				SatelliteDetectChangesForUpdateData dd = pp;
				if (m_LnbType != dd.m_LnbType ||
					m_LOF1 != dd.m_LOF1 ||
					m_LOF2 != dd.m_LOF2 ||
					m_Switch != dd.m_Switch)
					return true;

				return false;
			}
		}
	}
}
