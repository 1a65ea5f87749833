using BaseTypes;
using NoPCL;

namespace Providers.Satellite.Objects
{
	/// <summary>
	/// A DiSEqC 1.2 / USALS positioner (motor); it has one port, the LNB (or switch) it moves.
	/// </summary>
	public class Positioner : TVSourceSatelliteItem
	{
		public Positioner(TvSourceItem parent) : base(parent)
		{
			m_TvSourceItems.Add(null);
		}

		public override EObjID GetID()
		{
			return EObjID.Positioner;
		}

		public override string GetCaption()
		{
			return "DiSEqC 1.2";
		}

		public override void UpdateProviderParamsFromTree(TvSourceItem child, Provider p)
		{
			var devs = p.ProviderParams.m_DiseqDevices;
			for (int i = 0; i < devs.Length; i++)
			{
				if (devs[i].m_Type == EDiseqTypes.DT_NONE)
				{
					devs[i].m_Type = EDiseqTypes.DT_Positioner;
					devs[i].m_PortOrPosition = p.ProviderParams.m_AngularPositionX10;
					break;
				}
			}
			base.UpdateProviderParamsFromTree(child, p);
		}

		public override void ShowDialog(ProviderType.ShowBasicDialogParams p)
		{
			PEMain.st.Dialogs.DiseqPositionerDlg(p.Owner, this, p.ResultAction);
		}
	}
}
