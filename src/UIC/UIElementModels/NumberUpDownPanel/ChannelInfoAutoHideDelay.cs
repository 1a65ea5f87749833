/*
 * Binds a spin control to the delay before channel info hides. The delay is shown in whole seconds
 * from 2 to 30, with the base step, and stored in the options as a TimeSpan.
 */
using System;

using System.Text;

using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class ChannelInfoAutoHideDelay  : BaseModel
	{
		public ChannelInfoAutoHideDelay(BaseDlgPanel context, IGroup group) : base(context, group)
		{ }


		public override EApplyDialogResult OnOK()
		{
			// The comparison is made on TimeSpans. A stored delay with a fractional second, e.g.
			// 2.5 s, shows as 2, so OK counts it as changed even if the user leaves it alone.
			TimeSpan ts = TimeSpan.FromSeconds(GetValueFromUI());
			if (Options.ChannelInfoAutoHideDelay == ts)
				return EApplyDialogResult.NoChanged;
			Options.ChannelInfoAutoHideDelay = ts;

			return EApplyDialogResult.Changed;
		}

		/// <summary>
		/// The cast truncates, so 2.5 s displays as 2.
		/// </summary>
		protected override int  GetValue() { return (int)Options.ChannelInfoAutoHideDelay.TotalSeconds; }
		protected override int  GetMaxValue() { return 30; }
		protected override int  GetMinValue() { return 2; }
		protected override string GetValueName() { return "Options_ChannelInfoAutoHideDelay"; }

		protected override string GetCaption(int p) { return string.Format(g.GetString("Hide channel info after"), p); }
	}
}
