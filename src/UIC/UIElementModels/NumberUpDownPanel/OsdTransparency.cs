/*
 * Binds a spin control to OSD transparency shown as a percentage, from 0 to 100 in steps of 5,
 * while the option holds a value from 0 to 255. Each step converts the value, stores it and
 * reapplies skin and theme at once. OK then compares against the percentage captured when the
 * control was built.
 */
using System;
using System.Text;

using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;
using static UIC.PlatformDepended.API;


namespace UIC.UIElementModels.NumberUpDownPanel
{
	// Transparency percent for OSD
	class OsdTransparency : BaseModel
	{
		public OsdTransparency(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			// Seeds both the shown value and _OldValue from the platform's current transparency,
			// not from the stored option.
			UpdateTransparencyValue();
			_OldValue = _Current;
		}


		public override EApplyDialogResult OnOK()
		{
			int v = GetValueFromUI();
			if (v == _OldValue)
				return EApplyDialogResult.NoChanged;
			ConverAndSetValue(v);
			return EApplyDialogResult.Changed;
		}



		protected override void OnChanged(int v)
		{
			ConverAndSetValue(v);
		}

		private void ConverAndSetValue(int v)
		{
			// _Current tracks the last percentage applied, so a repeated call with the same value
			// does no conversion and no restyle.
			if (_Current != v)
			{
				_Current = v;
				// 100 maps straight to 255. Other values are scaled and rounded, e.g. 50 gives
				// round(127.5) = 128.
				if (v == 100)
					v = 255;
				else
					v = (int)Math.Round(v * 255 / 100.0);
				Options.OsdTransparency = v;
				AppWindowsManager._m.ApplySkinAndTheme();
			}
		}



		int _Current;
		// The value shown on opening; each step already stores the option, so OK compares with this.
		int _OldValue;


		public void UpdateTransparencyValue()
		{
			_Current = DisplayPlatformApi.GetCurrentOsdTransparency();
			// Converts the 0 to 255 value back to a percentage, e.g. 128 gives round(50.196) = 50.
			_Current = (int)Math.Round(_Current / 255.00 * 100);
			SetValue(_Current);
		}

		protected override int		GetStepValue() { 	return 5; 		}
		protected override int		GetValue() { 	return _Current; 		}
		protected override int		GetMaxValue() {	return 100;	 	}
		protected override int		GetMinValue() { 	return 0; 		}
		protected override string	GetValueName() { 	return "Options_Transparency"; 		}
		protected override string GetCaption(int p) { return string.Format(g.GetString("OSD Transparency"), p); 	}
	}
}
