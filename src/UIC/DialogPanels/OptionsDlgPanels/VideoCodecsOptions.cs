/*
 * Codec options page that hands its controls and settings loading to VideoCodecsHelper and answers
 * IGetVideoRendererID through that helper. ApplyOptions lets the base class apply the page first;
 * when the result's integer value is above zero, it saves WinCodec and then applies the codec
 * settings. Simple mode has no effect on this page.
 */
using UIC.DialogPanels.OptionsDlgPanels.Helpers;

namespace UIC.DialogPanels.OptionsDlgPanels
{
    class VideoCodecsOptions : BaseDlgPanel, IGetVideoRendererID
    {
        VideoCodecsHelper _Helper;

        public VideoCodecsOptions(ContextParams cp) : base(cp)
        {
            _Helper = new VideoCodecsHelper(this, cp.Creator);

            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            { 
                var _VideoRenderHintLabel = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.VideoRenderHint);
            }
        }


        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Codecs");
        }


        public override void SwitchSimpleMode(bool simple)
        { }


        public override void UpdateSettingsOnUI(TALSALIA.Engines.Settings.AllSettings s)
        {
            _Helper.UpdateSettingsOnUI(s);
        }


        public override EApplyDialogResult ApplyOptions()
        {
            EApplyDialogResult result = base.ApplyOptions();
            // Any result whose integer value is zero or below skips the save and the codec apply.
            if ((int)result > 0)
            {
                TALSALIA.Engines.ProgEngine.WinCodec.Save();
                TALSALIA.Engines.Settings.ProgDvbEngineSettings.ApplyCodecSettings();
            }
            return result;
        }


        /// <summary>
        /// Returns whatever renderer ID the helper reports; this page keeps no ID of its own.
        /// </summary>
        public string IGetVideoRendererID_Get()
        {
             return _Helper.IGetVideoRendererID_Get();
        }


    }
}
