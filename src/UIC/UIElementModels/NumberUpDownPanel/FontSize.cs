/*
 * Binds a spin control to the main font size, between the option's own minimum and maximum in
 * steps of 5. Each step is applied at once, so the interface restyles while the user changes it.
 */
using System.Text;

using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;
using static UIC.PlatformDepended.API;


namespace UIC.UIElementModels.NumberUpDownPanel
{
	// Font size
	class FontSize : BaseModel
	{
		public FontSize(BaseDlgPanel context, IGroup group) : base(context, group)
		{ }


		public override EApplyDialogResult OnOK()
		{
			// If a change step has already stored the value shown, this test finds the two equal
			// and reports no change.
			if (Options.FontSize != GetValueFromUI())
			{
				Options.FontSize = GetValueFromUI();
				DisplayPlatformApi.UpdateFontSize();
				return EApplyDialogResult.Changed;
			}
			return EApplyDialogResult.NoChanged;
		}


		/// <summary>
		/// Every change stores the size, updates the platform font and reapplies skin and theme
		/// immediately. Only after that does it run the base handling.
		/// </summary>
		protected override void OnChanged(int v)
		{
			Options.FontSize = v;
			DisplayPlatformApi.UpdateFontSize();
			AppWindowsManager._m.ApplySkinAndTheme();
			base.OnChanged(v);
		}

		protected override int GetStepValue() { 	return 5; 		}
		protected override int GetValue() { 		return Options.FontSize; 		}
		protected override int GetMaxValue() { 		return Options.MaxFontSize; 		}
		protected override int GetMinValue() { 		return Options.MinFontSize; 		}
		protected override string GetValueName() { 	return "Options_FontSize"; 		}
		protected override string GetCaption(int p) { return string.Format(g.GetString("Font size"), p); 	}
	}
}
