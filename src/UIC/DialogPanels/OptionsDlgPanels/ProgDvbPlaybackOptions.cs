/*
 * Builds the DirectShow-style playback page: an optional engine and VOD mode pair, a demultiplexor
 * codec combobox, and several fixed elements. The engine combobox and VOD mode exist only when
 * LibVLC is possible. Whenever either changes, _EnginesComboBox_ValueChanged enables the
 * demultiplexor and no-graph element only for the ProgDVB engine or the DirectShow decoder VOD
 * mode. ApplyOptions stores the engine choice, then saves engine and codec settings and reapplies
 * codec settings only when something changed.
 */
using BaseTypes;
using TALSALIA.Customization;
using static TALSALIA.Engines.Main;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines.Settings;
using UIC.DialogPanels.OptionsDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.OptionsDlgPanels
{
	internal class ProgDvbPlaybackOptions : BaseDlgPanel
	{
		/// <summary>
		/// Null together with _VodPlaybackMode unless LibVLC is possible. Every use of this field
		/// checks it first.
		/// </summary>
		private UIC.UIElementModels.ComboBox.Engines _EnginesComboBox;

		private VodPlaybackMode _VodPlaybackMode;

		private CodecCombobox _Demux;

		private UIElementBaseModel _NoGraph;

		public ProgDvbPlaybackOptions(BaseDlgPanel.ContextParams cp)
			: base(cp)
		{
			UIElementModelsViewCreator creator = cp.Creator;
			if (TALSALIA.Customization.GlobalCPC.IsLibVlcPossible)
			{
				_EnginesComboBox = new UIC.UIElementModels.ComboBox.Engines(this);
				_VodPlaybackMode = new VodPlaybackMode(this);
				UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
				// Both events lead to the same enabled-state update. ValueChanged2 adapts the
				// engine event's signature.
				_EnginesComboBox.ValueChanged += _EnginesComboBox_ValueChanged2;
				_VodPlaybackMode.OnChangeEvent += _EnginesComboBox_ValueChanged;
			}
			_Demux = new CodecCombobox(this, WinCodec.Demultiplexor, "Demultiplexor");
			_ = new LabelModel(this, creator.RootGroup, Loc.g.GetString("DemuxHint"));
			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
			// Kept in a field because its enabled state follows the engine and VOD choice.
			_NoGraph = UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.ChWithoutPlayback);
			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
			UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.CloseChannelWhenFile);
			UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.DualTuner);
			UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.PipWindowSize);
			if (TALSALIA.Customization.GlobalCPC.IsLibVlcPossible)
			{
				new LibVlcOptionsHelpler(this, true);
			}
			// Sets the initial enabled state. The arguments are ignored by the handler, so
			// placeholder values are passed.
			_EnginesComboBox_ValueChanged(-1, "");
		}

		private void _EnginesComboBox_ValueChanged2(EnginesSettings.EEngine engine)
		{
			_EnginesComboBox_ValueChanged(-1, "");
		}

		/// <summary>
		/// Does nothing without the engine combobox, so the demultiplexor and no-graph element keep
		/// their default state. For example, another engine with a non-DirectShow VOD mode disables
		/// both.
		/// </summary>
		private void _EnginesComboBox_ValueChanged(int index, string value)
		{
			if (_EnginesComboBox != null)
			{
				bool flag = _EnginesComboBox.GetCurrentMode() == EnginesSettings.EEngine.ProgDVBEngine || _VodPlaybackMode.GetCurrentMode() == EPlayerWay.DirectShowDecoder;
				_NoGraph.SetEnabled(flag);
				_Demux.SetEnabled(flag);
			}
		}

		public override string GetCaption()
		{
			return Loc.g.GetString("Options_Playback");
		}

		/// <summary>
		/// Only the demultiplexor combobox reloads its value from settings.
		/// </summary>
		public override void UpdateSettingsOnUI(AllSettings s)
		{
			_Demux.UpdateValue();
		}

		public override EApplyDialogResult ApplyOptions()
		{
			EApplyDialogResult eApplyDialogResult = base.ApplyOptions();
			// Choosing a different engine raises the result to ChangedNeedRefreshChannel.
			if (_EnginesComboBox != null && EnginesSettings.SetValues2(_EnginesComboBox.GetCurrentMode()))
			{
				eApplyDialogResult |= EApplyDialogResult.ChangedNeedRefreshChannel;
			}
			// Engine and codec settings are saved and codec settings reapplied only when the
			// result is above NoChanged.
			if (eApplyDialogResult > EApplyDialogResult.NoChanged)
			{
				EnginesSettings.Save();
				WinCodec.Save();
				AppleSettingsToEngine();
			}
			return eApplyDialogResult;
		}

		private void AppleSettingsToEngine()
		{
			ProgDvbEngineSettings.ApplyCodecSettings();
		}
	}
}
