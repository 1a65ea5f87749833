/*
 * Builds the playback options page and saves it. Codec settings are pushed to the engine once at
 * construction. The page then adds its controls in this order: engine and VOD playback-mode combo
 * boxes (only when LibVlc is possible on WPF or WinUI3), then video codecs, audio codecs and a
 * demultiplexer combo box, with divider lines between groups, then LibVlc options. On apply, a
 * changed engine selection adds a channel-refresh flag to the base result. Any non-zero result
 * saves both settings stores and pushes codec settings to the engine again.
 */
using System.Text;
using UIC.DialogPanels.OptionsDlgPanels.Helpers;
using UIC.UIElementModels;

namespace UIC.DialogPanels.OptionsDlgPanels {
    internal class CodecsOptions : BaseDlgPanel {

        /// <summary>
        /// Stays null unless LibVlc is possible on WPF or WinUI3, which is why ApplyOptions checks
        /// it before use.
        /// </summary>
        UIC.UIElementModels.ComboBox.Engines _EnginesComboBox;
        UIC.UIElementModels.ComboBox.VodPlaybackMode _VodPlaybackMode;

        Helpers.AudioCodecsHelper _AudioCodecsHelper;
        Helpers.VideoCodecsHelper _VideoCodecsHelper;
        UIC.UIElementModels.ComboBox.CodecCombobox _Demux;


        public CodecsOptions(BaseDlgPanel.ContextParams cp ) : base( cp ) {

            // The same step runs again at the end of a successful apply, so both paths go through
            // one method.
            AppleSettingsToEngine();
            
            if (TALSALIA.Customization.GlobalCPC.IsLibVlcPossible) {

                if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF
                    || TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3) 
                {

                    _EnginesComboBox = new UIC.UIElementModels.ComboBox.Engines(this);
                    _VodPlaybackMode = new UIC.UIElementModels.ComboBox.VodPlaybackMode(this);
                    UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                }

            }

            _VideoCodecsHelper = new Helpers.VideoCodecsHelper(this, Creator);
            UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

            _AudioCodecsHelper = new Helpers.AudioCodecsHelper(this, Creator);
            UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

            // Bound to the Demultiplexor codec of WinCodec, which ApplyOptions saves once anything
            // has changed.
            _Demux = new UIC.UIElementModels.ComboBox.CodecCombobox(this, TALSALIA.Engines.ProgEngine.WinCodec.Demultiplexor, "Demultiplexor", TALSALIA.Loc.g.GetString("DemuxHint"));


            if (TALSALIA.Customization.GlobalCPC.IsLibVlcPossible) {
                new LibVlcOptionsHelpler(this, true);
            }

        }

        public override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Options_Playback");
        }


        public override EApplyDialogResult ApplyOptions() {

            EApplyDialogResult er = base.ApplyOptions();

            // When SetValues2 returns true for the chosen mode, ChangedNeedRefreshChannel is OR'd
            // into the base result, so the caller learns the channel must be refreshed.
            if (_EnginesComboBox!=null && TALSALIA.Engines.Settings.EnginesSettings.SetValues2(_EnginesComboBox.GetCurrentMode()   )) {
                er |= EApplyDialogResult.ChangedNeedRefreshChannel;
            }


            // Any flag set by the base class or by the engine check makes er non-zero. Saving then
            // comes before the codec settings are applied again.
            if (er > 0) {
                TALSALIA.Engines.Settings.EnginesSettings.Save();
                TALSALIA.Engines.ProgEngine.WinCodec.Save();
                AppleSettingsToEngine();
            }



            return er;
        }

        private void AppleSettingsToEngine() {
            TALSALIA.Engines.Settings.ProgDvbEngineSettings.ApplyCodecSettings();


        }
    }
}
