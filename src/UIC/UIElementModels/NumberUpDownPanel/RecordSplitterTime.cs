/*
 * Binds a spin control to the record split interval in whole minutes, from 0 to int.MaxValue in
 * steps of 60, stored as a TimeSpan. UpdateValue lets a caller show the interval from a settings
 * object other than the engine's current one.
 */
using System;

using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;


namespace UIC.UIElementModels.NumberUpDownPanel
{
	class RecordSplitterTime : BaseModel
	{
		public RecordSplitterTime(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		public override EApplyDialogResult OnOK()
		{
			long l = GetValueFromUI();
			// The check reads the live engine record settings. A value loaded through UpdateValue
			// from another object therefore counts as changed whenever it differs from them.
			if (l == GetValue())
				return EApplyDialogResult.NoChanged;
			EnginesSettings.Record.m_SplitByTime = TimeSpan.FromMinutes(l);
			return EApplyDialogResult.Changed;
		}

		public void UpdateValue(AllSettings s)
		{
			SetValue(GetValue(s.Record));
		}

		int GetValue(RecordSettings s)
		{
			// TotalMinutes is truncated, so 90 seconds shows as 1.
			return (int)(s.m_SplitByTime.TotalMinutes);
		}

		protected override int GetValue() { return GetValue(EnginesSettings.Record); }
		protected override int GetMaxValue() { return int.MaxValue; }
		protected override int GetMinValue() { return 0; }
		protected override int GetStepValue() { return 60; }
		protected override string GetValueName() { return "Options_RecTimeSpl"; }
		protected override string GetCaption(int p) { return g.GetString("Split file by time2"); }
	}
}
