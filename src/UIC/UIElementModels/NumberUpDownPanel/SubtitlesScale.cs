/*
 * Binds a spin control to the subtitle scale, a float factor shown as a percentage from 20 to 300
 * in steps of 2. A save sets the options helper flag and requests a channel refresh.
 */
using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class SubtitlesScale : BaseModel
	{ 
		public SubtitlesScale(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		public override EApplyDialogResult OnOK()
		{
			if ((int)(AVSettings.SubtitlesScale * 100) == GetValueFromUI())
				return EApplyDialogResult.NoChanged;
			// For example, 150 in the control stores 1.5. On the way back, the factor times 100 is
			// truncated to an int.
			AVSettings.SubtitlesScale = GetValueFromUI() / 100.00f;
			AVSettings.g_OptionsHelperChanged = true;
			return EApplyDialogResult.ChangedNeedRefreshChannel;
		}
		protected override int GetValue() { return (int)(AVSettings.SubtitlesScale * 100); }
		protected override int GetMaxValue() { return 300; }
		protected override int GetMinValue() { return 20; }
		protected override int GetStepValue() { return 2; }
		protected override string GetValueName() { return "Options_SubScale"; }
		/// <summary>
		/// Reuses the font size label with a percent suffix; p is not shown.
		/// </summary>
		protected override string GetCaption(int p) { return g.GetString("Font size") + " (%)"; }
	}

}
