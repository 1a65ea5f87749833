/*
 * Binds a spin control to the period part of the audio processor's AGC settings, in milliseconds
 * from 0 to 60000 in steps of 500. Reads and writes both go through the processor's combined get
 * and set calls. The enabled and peak values are read back and passed through unchanged.
 */
using System;

using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;


namespace UIC.UIElementModels.NumberUpDownPanel
{
	class AudioAgcPeriodMS : BaseModel
	{
		public AudioAgcPeriodMS(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
			// The control is disabled for every engine other than the one enum value tested here.
			if (EnginesSettings.UsedEngine != EnginesSettings.EEngine.ProgDVBEngine)
				SetEnabled(false);
		}

		public override EApplyDialogResult OnOK()
		{
			bool enabled, peakAgc;
			TimeSpan time;
			var ap = TALSALIA.Engines.AP.AudioProcessorSettings.APSettings;
			if (ap != null)
			{
				TimeSpan value = TimeSpan.FromMilliseconds(GetValueFromUI());
				// The enabled and peak flags are fetched only so that SetAgcSettings can write
				// them back alongside the new period.
				ap.GetAgcSettings(out enabled, out peakAgc, out time);
				if (value == time)
					return EApplyDialogResult.NoChanged;
				ap.SetAgcSettings(enabled, peakAgc, value);
				return EApplyDialogResult.Changed;
			}
			// With no audio processor settings, nothing is stored and OnOK reports no change.
			return EApplyDialogResult.NoChanged;
		}

		protected override int GetValue()
		{
			bool enabled = false, peakAgc = false;
			TimeSpan time = TimeSpan.Zero;
			var ap = TALSALIA.Engines.AP.AudioProcessorSettings.APSettings;
			if (ap != null)
			{
				ap.GetAgcSettings(out enabled, out peakAgc, out time);
			}
			// Shows 0 when there are no processor settings, because time keeps its TimeSpan.Zero
			// default.
			return (int)(time.TotalMilliseconds);
		}

		protected override int GetMaxValue() { return 60000; }
		protected override int GetMinValue() { return 0; }
		protected override int GetStepValue() { return 500; }
		protected override string GetValueName() { return "AGC_Period"; }
		protected override string GetCaption(int p) { return string.Format(g.GetString("Period (ms)"), p); }
	}

}
