/*
 * Binds a spin control to the subtitle background transparency, stored as a float fraction and
 * shown as a percentage from 0 to 100 in steps of 2. Saving also sets the options helper flag and
 * asks for a channel refresh.
 */
using System;

using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class SubtitlesBackTransparencyScale : BaseModel
	{ 
		public SubtitlesBackTransparencyScale(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		public override EApplyDialogResult OnOK()
		{
			// The stored fraction is scaled by 100 and truncated, e.g. 0.5 shows as 50; writing
			// divides by 100 again.
			if ((int)(AVSettings.SubtitlesBackTransparency * 100) == GetValueFromUI())
				return EApplyDialogResult.NoChanged;
			AVSettings.SubtitlesBackTransparency = GetValueFromUI() / 100.00f;
			AVSettings.g_OptionsHelperChanged = true;
			return EApplyDialogResult.ChangedNeedRefreshChannel;
		}

		protected override int GetValue() { return (int)(AVSettings.SubtitlesBackTransparency * 100); }
		protected override int GetMaxValue() { return 100; }
		protected override int GetMinValue() { return 0; }
		protected override int GetStepValue() { return 2; }
		protected override string GetValueName() { return "Options_SubTr"; }
		/// <summary>
		/// Reuses the OSD transparency label with the word OSD removed and a percent suffix added;
		/// p is not shown.
		/// </summary>
		protected override string GetCaption(int p) { return g.GetString("OSD Transparency").Replace("OSD","").Trim() + " (%)"; }
	}
}
