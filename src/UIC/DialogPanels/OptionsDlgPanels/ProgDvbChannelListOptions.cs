/*
 * Builds the channel list options page: tips, an optional history control, an optional
 * skip-encrypted-channels checkbox, and logo path and priority controls. SwitchSimpleMode shows or
 * hides the advanced controls. The panel adds nothing to applying beyond the base class.
 */
using BaseEngine;
using TALSALIA.Customization;
using TALSALIA.Engines.Settings;
using Providers;
using UIC.DialogPanels.TVSourcesDlgPanels;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.Folder;

namespace UIC.DialogPanels.OptionsDlgPanels
{
	internal class ProgDvbChannelListOptions : BaseDlgPanel
	{
		private ChannelsHistory _ChannelsHistory;

		private SkipCryptedChannels _SkipCryptedChannels;

		private EnterLogosPath _EnterLogosPathPanel;

		private UserLogosMostPriority _UserLogosMostPriority;

		/// <summary>
		/// Starts false, so the first call with simple false returns early without touching
		/// _UserLogosMostPriority.
		/// </summary>
		private bool _bSimpleMode;

		public ProgDvbChannelListOptions(BaseDlgPanel.ContextParams cp)
			: base(cp)
		{
			UIElementModelsViewCreator creator = cp.Creator;
			UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.SingleClick);
			UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.TooltipsGuide);
			UIElementModelsViewCreator.Factory.CreateDivLiveView(creator.RootGroup);
			// Created unless the customization default hides the history list. It stays null
			// otherwise.
			if (!CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.HideHistoryList))
			{
				_ChannelsHistory = new ChannelsHistory(this);
			}
			// Null unless the ProgDVB engine is possible, which is why SwitchSimpleMode uses ?. on
			// it.
			if (TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible)
			{
				_SkipCryptedChannels = new SkipCryptedChannels(this);
			}
			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
			_EnterLogosPathPanel = new EnterLogosPath(this);
			_UserLogosMostPriority = new UserLogosMostPriority(this);
		}

		public override string GetCaption()
		{
			return Loc.g.GetString("Channel List");
		}

		public override void SwitchSimpleMode(bool simple)
		{
			AvailableFunctions allAvailableFunctions = ProvidersManager._m.GetAllAvailableFunctions();
			// Runs on every call, before the early return. The checkbox is visible only when not
			// in simple mode and the DvbScan bit is set. For example, simple false with no DvbScan
			// hides it.
			_SkipCryptedChannels?.SetVisible(!simple && (allAvailableFunctions & AvailableFunctions.DvbScan) == AvailableFunctions.DvbScan);
			if (_bSimpleMode == simple)
			{
				return;
			}
			_bSimpleMode = simple;
			_UserLogosMostPriority.SetVisible(!simple);
			_SkipCryptedChannels?.SetVisible(!simple);
			Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
		}

		public override void UpdateSettingsOnUI(AllSettings s)
		{
		}

		/// <summary>
		/// Delegates entirely to the base class; no field of this panel is read here.
		/// </summary>
		public override EApplyDialogResult ApplyOptions()
		{
			return base.ApplyOptions();
		}
	}
}
