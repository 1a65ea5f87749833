/*
 * Binds a spin control to the delay before the menu hides. The delay is shown in whole seconds
 * from 2 to 30, with the base step, and kept in the options as a TimeSpan.
 */
using System;

using System.Text;

using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;


namespace UIC.UIElementModels.NumberUpDownPanel
{
	class MenuAutoHideDelay : BaseModel
	{
		public MenuAutoHideDelay(BaseDlgPanel context, IGroup group) : base(context, group)
		{ }


		public override EApplyDialogResult OnOK()
		{
			// Seconds from the control become a TimeSpan before the comparison, so the test sees
			// the stored value at full precision.
			TimeSpan ts = TimeSpan.FromSeconds(GetValueFromUI());
			if (Options.MenuAutoHideDelay == ts)
				return EApplyDialogResult.NoChanged;
			Options.MenuAutoHideDelay = ts;

			return EApplyDialogResult.Changed;
		}

		/// <summary>
		/// Truncates to whole seconds for display, e.g. 4.9 s shows as 4.
		/// </summary>
		protected override int  GetValue() { return (int)Options.MenuAutoHideDelay.TotalSeconds; }
		protected override int  GetMaxValue() { return 30; }
		protected override int  GetMinValue() { return 2; }
		protected override string GetValueName() { return "Options_MenuAutoHideDelay"; }

		protected override string GetCaption(int p) { return string.Format(g.GetString("Hide menu after"), p); }
	}
}
