/*
 * Binds a spin control to the second font size, between that option's own minimum and maximum in
 * steps of 5. Each step is stored and applied immediately, and OK stores only when the control
 * differs from the option.
 */
using System.Text;

using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;
using static UIC.PlatformDepended.API;


namespace UIC.UIElementModels.NumberUpDownPanel
{
	// Font size
	class FontSize2 : BaseModel
	{
		public FontSize2(BaseDlgPanel context, IGroup group) : base(context, group)
		{ }


		public override EApplyDialogResult OnOK()
		{
			if (Options.FontSize2 != GetValueFromUI())
			{
				Options.FontSize2 = GetValueFromUI();
				DisplayPlatformApi.UpdateFontSize();
				return EApplyDialogResult.Changed;
			}
			return EApplyDialogResult.NoChanged;
		}


		/// <summary>
		/// Stores the size, updates the platform font and reapplies skin and theme on every change,
		/// before the base handling.
		/// </summary>
		protected override void OnChanged(int v)
		{
			Options.FontSize2 = v;
			DisplayPlatformApi.UpdateFontSize();
			AppWindowsManager._m.ApplySkinAndTheme();
			base.OnChanged(v);
		}

		protected override int GetStepValue() { return 5; }
		protected override int GetValue() { return Options.FontSize2; }
		protected override int GetMaxValue() { return Options.MaxFontSize2; }
		protected override int GetMinValue() { return Options.MinFontSize2; }
		protected override string GetValueName() { return "Options_FontSize2"; }
		/// <summary>
		/// The caption is the same localized label as the first font size, with "2" appended to
		/// tell the two apart.
		/// </summary>
		protected override string GetCaption(int p) { return string.Format(g.GetString("Font size") + "2", p); }
	}
}
