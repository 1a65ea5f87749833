/*
 * Binds a spin control to the scheduler's addition time, in seconds from 0 to 20000 in steps of
 * 10, stored as a TimeSpan. It takes no group argument and always places itself in the dialog
 * creator's root group.
 */
using System;

using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.OptionsElements;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class SchedulerAddTime : BaseModel
	{
		public SchedulerAddTime(BaseDlgPanel context) : base(context, context.Creator.RootGroup)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		public override EApplyDialogResult OnOK()
		{
			// TotalSeconds is a double and is compared with the int directly. A stored 30.5 s
			// shows as 30, never equals the control and so counts as a change.
			if (SchedulerOptions.AdditionTime.TotalSeconds == GetValueFromUI())
				return EApplyDialogResult.NoChanged;
			SchedulerOptions.AdditionTime = TimeSpan.FromSeconds(GetValueFromUI());
			return EApplyDialogResult.Changed;
		}

		protected override int GetValue() { return (int)SchedulerOptions.AdditionTime.TotalSeconds; }
		protected override int GetMaxValue() { return 20000; }
		protected override int GetMinValue() { return 0; }
		protected override int GetStepValue() { return 10; }
		protected override string GetValueName() { return "Sch_time"; }
		protected override string GetCaption(int p) { return g.GetString("Scheduler Addition time"); }
	}
}
