/*
 * Binds a spin control to the timeshift buffer size in 2^20-byte units. It has an adjustable
 * maximum and a minimum border of 30, separate from the plain minimum of 0. There is no OnOK
 * override here; callers read the chosen size in bytes through GetUiValue.
 */
using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class TimeshiftSize : BaseModel
	{
		public TimeshiftSize(BaseDlgPanel context, IGroup group) : base(context, group)
		{
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
		}

		// MB
		public long GetUiValue()
		{
			// The value is widened to long before the shift, so e.g. 4096 gives 4294967296 bytes
			// without int overflow.
			return ((long)GetValueFromUI()) << 20;
		}

		int _Max = int.MaxValue;
		public void SetMax(int v)
		{
			// Lowers the shown value first when it exceeds the new maximum, then stores the
			// maximum and tells the base that it changed.
			if (GetValueFromUI() > v)
				SetValue( v);
			_Max = v;
			OnChangeMaxValue();
		}

		public void UpdateValue(AllSettings s)
		{
			// The value is read from the engine's timeshift settings, not from s.
			SetValue((int)(EnginesSettings.TimeShift.m_TsBufferSize >> 20));
		}




		protected override int GetValue() { return (int)(EnginesSettings.TimeShift.m_TsBufferSize >> 20); }
		protected override int GetMaxValue() { return _Max; }
		protected override int GetMinBorderValue() {	return 30;	}
		protected override int GetMinValue() {	return 0;	}
		protected override int GetStepValue() { 	return 20; 		}
		protected override string GetValueName() { return "Options_TimeshiftSize"; }
		protected override string GetCaption(int p) { return g.GetString("SizeMB"); }
	}
}
