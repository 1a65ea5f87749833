/*
 * Builds the guide options page around GlobalGuideLinksHelper, with an Update button and a
 * two-week archive checkbox. Apply and Update both push the helper's parameters. Update also
 * starts a guide-link update through the helper's status line, and Updater_OnFinish reports
 * completion. Simple mode hides the archive checkbox together with its divider.
 */
using BaseEngine;
using TALSALIA.Engines.Settings;
using System;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;

namespace UIC.DialogPanels.OptionsDlgPanels
{
	internal class ProgDvbGuideOptions : BaseDlgPanel
	{
		private GlobalGuideLinksHelper _GlobalGuideLinksHelper;

		private TwoWeeksArchive _TwoWeeksArchiveCheckBoxPanel;

		private ButtonModel _UpdateButton;

		/// <summary>
		/// Kept in a field so simple mode can hide this divider together with the archive checkbox.
		/// </summary>
		private IDivLineView _Div1;

		private bool _bSimpleMode;

		public ProgDvbGuideOptions(BaseDlgPanel.ContextParams cp)
			: base(cp)
		{
			_GlobalGuideLinksHelper = new GlobalGuideLinksHelper(this, cp.Creator, Loc.g.GetString("Global Guide links"));
			_UpdateButton = new ButtonModel(this, Creator.RootGroup, Loc.g.GetString("Update"), "", Update_Click, false, true);
			_Div1 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
			_TwoWeeksArchiveCheckBoxPanel = new TwoWeeksArchive(this);
		}

		public override string GetCaption()
		{
			return Loc.g.GetString("Guide");
		}

		public override void SwitchSimpleMode(bool simple)
		{
			if (_bSimpleMode != simple)
			{
				_bSimpleMode = simple;
				_TwoWeeksArchiveCheckBoxPanel.SetVisible(!simple);
				_Div1.IDivLineView_SetVisible(!simple);
				Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
			}
		}

		public override void UpdateSettingsOnUI(AllSettings s)
		{
		}

		/// <summary>
		/// Lets the helper clean up before the base class tears the panel down.
		/// </summary>
		public override void BeforeDestroy()
		{
			_GlobalGuideLinksHelper.OnDestroy();
			base.BeforeDestroy();
		}

		public override EApplyDialogResult ApplyOptions()
		{
			EApplyDialogResult eApplyDialogResult = base.ApplyOptions();
			// SetParameters returning true means the guide links changed, which raises the result
			// to at least Changed.
			if (_GlobalGuideLinksHelper.SetParameters())
			{
				eApplyDialogResult |= EApplyDialogResult.Changed;
			}
			return eApplyDialogResult;
		}

		/// <summary>
		/// Public so it can be invoked when the guide update ends. It shows "Completed" on the
		/// helper's status line and enables the Update button again.
		/// </summary>
		public void Updater_OnFinish()
		{
			_GlobalGuideLinksHelper._StatusLine.SetNormalText(Loc.g.GetString("Completed"));
			_UpdateButton.SetEnabled(true);
		}

		private void Update_Click(object sender, EventArgs e)
		{
			// Parameters are stored before the update starts so it uses the links currently
			// entered; the returned change flag is ignored here.
			_GlobalGuideLinksHelper.SetParameters();
			_GlobalGuideLinksHelper._StatusLine.UpdateGuideLinks(true);
		}
	}
}
