/*
 * Binds a spin control to the engine buffering time in milliseconds, from 0 to 60000 in steps of
 * 100, with a localized tooltip.
 */
using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class BufferingMS : BaseModel
	{
		public BufferingMS(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}


		/// <summary>
		/// Lets callers ask whether the control differs from the stored buffering without writing
		/// anything. It makes the same test that OnOK makes before storing.
		/// </summary>
		public bool IsChanged()
		{
			return EnginesSettings.BufferingMS != GetValueFromUI();
		}

		public override EApplyDialogResult OnOK()
		{
			if (EnginesSettings.BufferingMS == GetValueFromUI())
				return EApplyDialogResult.NoChanged;
			// Stored exactly as read from the control, with no unit conversion. A change only
			// reports Changed and requests no channel refresh.
			EnginesSettings.BufferingMS = GetValueFromUI();
			return EApplyDialogResult.Changed;
		}

		protected override int GetValue() { return EnginesSettings.BufferingMS; }
		protected override int GetMaxValue() { return 60000; }
		protected override int GetMinValue() { return 0; }
		protected override int GetStepValue() { return 100; }
		protected override string GetValueName() { return "Options_Buffering"; }
		protected override string GetCaption(int p) { return string.Format(g.GetString("Buffering (ms)"),p); }
		protected override string GetToolTip() { return g.GetString("Buffering tooltip"); }
	}
}
