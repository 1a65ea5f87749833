/*
 * Builds the parental control page from a set-password element and a maximum-age control that is
 * hidden in simple mode. The caption is the fixed string "#PC". Applying settings is left to the
 * base class.
 */
using BaseEngine;
using TALSALIA.Engines.Settings;
using UIC.UIElementModels;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.OptionsDlgPanels
{
	public class ProgDvbParentControlOptions : BaseDlgPanel
	{
		private MaxAgeControlWithoutParentControl _MaxAgeControl;

		private bool _bSimpleMode;

		public ProgDvbParentControlOptions(BaseDlgPanel.ContextParams cp)
			: base(cp)
		{
			UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.SetParentPassword);
			_MaxAgeControl = new MaxAgeControlWithoutParentControl(this);
		}

		private void ProgTVClick()
		{
		}

		public override void SwitchSimpleMode(bool simple)
		{
			// Runs only when the mode actually changes, then refreshes the page layout so the
			// hidden control's space is reclaimed.
			if (_bSimpleMode != simple)
			{
				_bSimpleMode = simple;
				if (_MaxAgeControl != null)
				{
					_MaxAgeControl.SetVisible(!simple);
				}
				Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
			}
		}

		public override string GetCaption()
		{
			return "#PC";
		}

		public override void UpdateSettingsOnUI(AllSettings s)
		{
		}
	}
}
