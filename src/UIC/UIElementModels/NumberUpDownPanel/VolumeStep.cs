/*
 * Binds a spin control to the volume step option, from 1 to 100 in steps of 1, and refreshes the
 * audio component when the step changes.
 */
using System.Text;

using TALSALIA.Engines;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class VolumeStep : BaseModel
	{
		public VolumeStep(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		public override EApplyDialogResult OnOK()
		{
			if (Options.VolumeStep == GetValueFromUI())
				return EApplyDialogResult.NoChanged;
			Options.VolumeStep = GetValueFromUI();
			// After storing, the audio component recomputes its volume step values from the new
			// step. Its return value is not used.
			Audio._m.UpdateVolumeStepValuesAndGetMaxVolume2(Options.VolumeStep);
				return EApplyDialogResult.Changed;
		}

		protected override int GetValue() { return Options.VolumeStep; }
		protected override int GetMaxValue() { return 100; }
		protected override int GetMinValue() { return 1; }
		protected override int GetStepValue() { return 1; }
		protected override string GetValueName() { return "Options_VS"; }
		protected override string GetCaption(int p) { return string.Format(g.GetString("Volume step"), p); }
	}
}
