/*
 * Binds a spin control to the engine's audio delay in milliseconds, stored as read. Unlike most
 * ranges here, it allows negative values down to -60000 as well as positive ones up to 60000, in
 * steps of 50.
 */
using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class AudioDelayMS : BaseModel
	{ 
		public AudioDelayMS(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		public override EApplyDialogResult OnOK()
		{
			if (EnginesSettings.AV.m_AudioDelayMS == GetValueFromUI())
				return EApplyDialogResult.NoChanged;
			EnginesSettings.AV.m_AudioDelayMS = GetValueFromUI();
			// A changed delay asks the caller to refresh the channel, not only to note that
			// something changed.
			return EApplyDialogResult.ChangedNeedRefreshChannel;
		}

		protected override int GetValue() { return EnginesSettings.AV.m_AudioDelayMS; }
		protected override int GetMaxValue() { return 60000; }
		protected override int GetMinValue() { return -60000; }
		protected override int GetStepValue() { return 50; }
		protected override string GetValueName() { return "Options_AudioDelay"; }
		protected override string GetCaption(int p) { return string.Format(g.GetString("Audio delay (ms)"), p); }
	}

}
