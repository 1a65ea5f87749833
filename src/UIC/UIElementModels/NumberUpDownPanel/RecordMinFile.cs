/*
 * Binds a spin control to the minimum recording length that is kept. It is shown in whole seconds
 * from 0 up to int.MaxValue in steps of 60 and stored as a TimeSpan in the record settings.
 * UpdateValue lets a caller reload the control from another settings object instead of the
 * engine's current one.
 */
using System;

using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class RecordMinFile : BaseModel
	{
		public RecordMinFile(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		public override EApplyDialogResult OnOK()
		{
			// Compares against the current engine record settings, not against the object last
			// passed to UpdateValue.
			long l = GetValueFromUI();
			if (l == GetValue())
				return EApplyDialogResult.NoChanged;
			EnginesSettings.Record.m_MinFileRec = TimeSpan.FromSeconds(l);
			return EApplyDialogResult.Changed;
		}

		public void UpdateValue(AllSettings s)
		{
			SetValue(GetValue(s.Record));
		}

		int GetValue(RecordSettings s)
		{
			// Truncates to whole seconds, e.g. 90.7 s shows as 90.
			return (int)(s.m_MinFileRec.TotalSeconds);
		}


		protected override int GetValue() { return GetValue(EnginesSettings.Record); }
		protected override int GetMaxValue() { return int.MaxValue; }
		protected override int GetMinValue() { return 0; }
		protected override int GetStepValue() { return 60; }
		protected override string GetValueName() { return "Options_RecTimeMin"; }
		protected override string GetCaption(int p) { return g.GetString("Discard file shorter than"); }
	}
}
