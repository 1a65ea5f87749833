/*
 * Binds a spin control to a list provider's update interval. It is shown from 0 to 500 in steps of
 * 1 and stored in the provider field as 60 times the shown number.
 */
using System.Text;

using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;

using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	class IntervalOfUpdates : BaseModel
	{
		Providers.CustomListProvider _Provider = null;

		public IntervalOfUpdates(BaseDlgPanel context, global::Providers.CustomListProvider prov, IGroup group) : base(context, group)
		{
			_Provider = prov;
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
			// Re-reads the value now that _Provider is set; before this, GetValue returns 0.
			SetValue(GetValue()); // Update
		}

		public override EApplyDialogResult OnOK()
		{
			// Display and storage differ by a factor of 60. For example, showing 3 compares
			// against 180 and writes 180.
			if (_Provider.m_IntervalBetweenUpdatesInMinutes == GetValueFromUI() * 60)
				return EApplyDialogResult.NoChanged;
			_Provider.m_IntervalBetweenUpdatesInMinutes = GetValueFromUI() * 60;
			return EApplyDialogResult.Changed;
		}

		/// <summary>
		/// Integer division drops any remainder, so a stored 150 shows as 2.
		/// </summary>
		protected override int GetValue() { if (_Provider == null) return 0; return _Provider.m_IntervalBetweenUpdatesInMinutes / 60; }
		protected override int GetMaxValue() { return 500; }
		protected override int GetMinValue() { return 0; }
		protected override int GetStepValue() { return 1; }
		protected override string GetValueName() { return "Options_UpdateInterval"; }
		protected override string GetCaption(int p) { return g.GetString("Interval of updates in hours"); }
	}
}
