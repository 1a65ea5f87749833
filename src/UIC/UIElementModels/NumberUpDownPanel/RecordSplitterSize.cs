/*
 * Binds a spin control to the record split size, shown in units of 2^20 bytes in steps of 1024.
 * UpdateValue can reload the control from a given settings object instead of the engine's current
 * one.
 */
using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class RecordSplitterSize : BaseModel
	{
		public RecordSplitterSize(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		public override EApplyDialogResult OnOK()
		{
			long l = GetValueFromUI();
			if (l == GetValue())
				return EApplyDialogResult.NoChanged;
			// The conversion back shifts left by 20 on a long, so large values do not overflow
			// int; e.g. 1024 becomes 1073741824 bytes.
			EnginesSettings.Record.m_SplitBySize = l << 20;
			return EApplyDialogResult.Changed;
		}

		public void UpdateValue(AllSettings s)
		{
			SetValue(GetValue(s.Record));
		}

		int GetValue(RecordSettings s)
		{
			// Bytes below a whole 2^20 unit are dropped, so 1.5 units shows as 1.
			return (int)(s.m_SplitBySize >> 20);
		}

		protected override int GetValue() { return GetValue(EnginesSettings.Record); }
		protected override int GetMaxValue() { return int.MaxValue; }
		protected override int GetMinValue() { return 0; }
		protected override int GetStepValue() { return 1024; }
		protected override string GetValueName() { return "Options_RecSzSpl"; }
		protected override string GetCaption(int p) { return g.GetString("Split file by size"); }
	}
}
