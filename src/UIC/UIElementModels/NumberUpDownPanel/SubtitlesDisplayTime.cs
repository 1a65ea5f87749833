/*
 * Binds a spin control to how long subtitles stay shown, from 1 to 120 whole seconds, stored as a
 * TimeSpan in the AV settings. It always sits in the dialog creator's root group.
 */
using System;

using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class SubtitlesDisplayTime : BaseModel
	{ 
		public SubtitlesDisplayTime(BaseDlgPanel context) : base(context, context.Creator.RootGroup)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		public override EApplyDialogResult OnOK()
		{
			// The double TotalSeconds is compared with the int directly, so a fractional stored
			// time never matches the control and counts as changed.
			if (AVSettings.SubtitlesShowTime.TotalSeconds == GetValueFromUI())
				return EApplyDialogResult.NoChanged;
			AVSettings.SubtitlesShowTime = TimeSpan.FromSeconds(GetValueFromUI());
			// The helper flag is set together with the new time, and the result asks the caller to
			// refresh the channel.
			AVSettings.g_OptionsHelperChanged = true;
			return EApplyDialogResult.ChangedNeedRefreshChannel;
		}

		protected override int GetValue() { return (int)AVSettings.SubtitlesShowTime.TotalSeconds; }
		protected override int GetMaxValue() { return 120; }
		protected override int GetMinValue() { return 1; }
		protected override int GetStepValue() { return 1; }
		protected override string GetValueName() { return "SubsTimeout"; }
		protected override string GetCaption(int p) { return string.Format(g.GetString("Subtiles display time"), p); }
	}

}
