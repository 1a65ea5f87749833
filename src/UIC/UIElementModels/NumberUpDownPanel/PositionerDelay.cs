/*
 * Binds a spin control to the positioner's waiting time per degree in the engine's m_Usals
 * settings. It is shown in milliseconds from 0 to 100000 in steps of 50 and stored as a TimeSpan.
 */
using System;

using System.Linq;
using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.DialogPanels;


namespace UIC.UIElementModels.NumberUpDownPanel
{
	class PositionerDelay : BaseModel
	{
		public PositionerDelay(BaseDlgPanel context, IGroup group) : base(context, group)
		{
		}

		public override EApplyDialogResult OnOK()
		{
			// Negative values from the control are clamped to 0 before comparing and storing.
			int value = Math.Max(0, GetValueFromUI());
			// The stored TimeSpan is truncated to whole milliseconds for this comparison, so a
			// sub-millisecond part alone never counts as a change.
			if ((int)EnginesSettings.DVBEngine.m_Usals.m_PositionerDelayPerDegree.TotalMilliseconds == value)
				return EApplyDialogResult.NoChanged;
			EnginesSettings.DVBEngine.m_Usals.m_PositionerDelayPerDegree = TimeSpan.FromMilliseconds(value);
			return EApplyDialogResult.Changed;
		}

		protected override int GetValue() { return (int)EnginesSettings.DVBEngine.m_Usals.m_PositionerDelayPerDegree.TotalMilliseconds; }
		protected override int GetMaxValue() { return 100000; }
		protected override int GetMinValue() { return 0; }
		protected override int GetStepValue() { return 50; }
		protected override string GetValueName() { return "PosStep"; }
		/// <summary>
		/// The caption ignores p and shows only the localized label.
		/// </summary>
		protected override string GetCaption(int p) { return g.GetString("Waiting time for positioner"); }
	}
}
