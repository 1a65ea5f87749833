/*
 * Binds a spin control to the timeshift step, in seconds from 5 to 200 in steps of 5, kept on
 * HybridTimeShift as a TimeSpan.
 */
using System;

using System.Text;

using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	public class TimeshiftStep : BaseModel
	{ 
		public TimeshiftStep(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		public override EApplyDialogResult OnOK()
		{
			// Whole seconds are compared, so a stored fraction of a second alone does not count as
			// a change.
			if ((int)HybridTimeShift.m_TimeshiftStep.TotalSeconds == GetValueFromUI())
				return EApplyDialogResult.NoChanged;
			HybridTimeShift.m_TimeshiftStep = TimeSpan.FromSeconds(GetValueFromUI());
			// Besides updating the field, a change is saved to the timeshift settings right away.
			Options.SaveTimeShiftSettings();
			return EApplyDialogResult.Changed;
		}

		protected override int GetValue() { return (int)HybridTimeShift.m_TimeshiftStep.TotalSeconds; }
		protected override int GetMaxValue() { return 200; }
		protected override int GetMinValue() { return 5; }
		protected override int GetStepValue() { return 5; }
		protected override string GetValueName() { return "Options_TS"; }
		protected override string GetCaption(int p) { return string.Format(g.GetString("Timeshift step"), p); }
	}
}
