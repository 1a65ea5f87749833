/*
 * Builds the on-screen display options page: skin, colour scheme, transparency, channel-info
 * behaviour and auto-hide delay. The skin combobox is linked to the colour scheme and transparency
 * controls through SetControls. ApplyOptions always saves the AV settings and pushes them to the
 * current engine, whatever the base result.
 */
using BaseEngine;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines.Settings;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;
using UIC.UIElementModels.NumberUpDownPanel;

namespace UIC.DialogPanels.OptionsDlgPanels
{
	public class ProgDvbOsdOptions : BaseDlgPanel
	{
		private ShowChannelInfoAfterSelectFromList _ShowChannelInfoAfterSelectFromList;

		private SkinComboBox _Skin;

		private ColorScheme _ColorScheme;

		private OsdTransparency _OsdTransparency;

		private ChannelInfoAutoHideDelay _ChannelInfoAutoHideDelay;

		private AlwaysToShowTime _AlwaysToShowTime;

		private bool _bSimpleMode;

		public ProgDvbOsdOptions(BaseDlgPanel.ContextParams cp)
			: base(cp)
		{
			UIElementModelsViewCreator creator = cp.Creator;
			_Skin = new SkinComboBox(this);
			_ColorScheme = new ColorScheme(this, false);
			_OsdTransparency = new OsdTransparency(this, Creator.RootGroup);
			// The middle argument is passed as null; only the colour scheme and transparency
			// controls are linked to the skin.
			_Skin.SetControls(_ColorScheme, null, _OsdTransparency);
			UIElementModelsViewCreator.Factory.CreateDivLiveView(creator.RootGroup);
			_ShowChannelInfoAfterSelectFromList = new ShowChannelInfoAfterSelectFromList(this);
			_AlwaysToShowTime = new AlwaysToShowTime(this);
			_ChannelInfoAutoHideDelay = new ChannelInfoAutoHideDelay(this, Creator.RootGroup);
			UIElementModelsViewCreator.Factory.CreateDivLiveView(creator.RootGroup);
			UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.OsdProgTVHint);
		}

		public override string GetCaption()
		{
			return "OSD";
		}

		/// <summary>
		/// The colour scheme is cleaned up before the base class destroys the panel.
		/// </summary>
		public override void BeforeDestroy()
		{
			_ColorScheme.OnDestroy();
			base.BeforeDestroy();
		}

		/// <summary>
		/// Simple mode hides only the two checkboxes. The skin, transparency and delay controls
		/// stay visible, and the page layout is refreshed after the change.
		/// </summary>
		public override void SwitchSimpleMode(bool simple)
		{
			if (_bSimpleMode != simple)
			{
				_bSimpleMode = simple;
				_ShowChannelInfoAfterSelectFromList.SetVisible(!simple);
				_AlwaysToShowTime.SetVisible(!simple);
				Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
			}
		}

		public override void UpdateSettingsOnUI(AllSettings s)
		{
		}

		/// <summary>
		/// Saving and reapplying run even when the base result is NoChanged. The ?. skips the
		/// engine call when no engine is current.
		/// </summary>
		public override EApplyDialogResult ApplyOptions()
		{
			EApplyDialogResult result = base.ApplyOptions();
			EnginesSettings.AV.Save();
			TALSALIA.Engines.Main.Engines.Current?.Engine_ApplySettings();
			return result;
		}
	}
}
