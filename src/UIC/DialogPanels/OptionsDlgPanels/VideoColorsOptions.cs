/*
 * Color options page with one trackbar model per parameter returned by
 * VideoColorsController.GetAllColorParameters. A reset button calls Reset on every model. The
 * divider and the color-profiles element are hidden in simple mode, and SwitchToThisPage enables
 * the profiles only when the current renderer reports the VRC_SupperZoom capability.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace UIC.DialogPanels.OptionsDlgPanels
{
    public class VideoColorsOptions : BaseDlgPanel
    {
        /// <summary>
        /// Filled once in the constructor and used by ColorReset, so a reset covers exactly the
        /// parameters that existed when the page was built.
        /// </summary>
        List<UIElementModels.TrackBar.TrackBarVideoColorParameterModel> _ColorParameterModels = new List<UIElementModels.TrackBar.TrackBarVideoColorParameterModel>();
        private UIElementModels.IDivLineView _Div;
        private UIElementModels.UIElementBaseModel _ColorProfiles;
        private bool _bSimpleMode;

        public VideoColorsOptions(ContextParams cp) : base(cp)
        {
            Managers.VideoColorsController.GetAllColorParameters().ForEach((p) => _ColorParameterModels.Add(new UIElementModels.TrackBar.TrackBarVideoColorParameterModel(this, p)));

            new UIElementModels.ButtonModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Relation reset"), "", ColorReset, false, false);
            _Div = UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            _ColorProfiles = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.ColorProfiles);


        }

        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Color");
        }


        void ColorReset(object sender, EventArgs args)
        {
            _ColorParameterModels.ForEach((p) => p.Reset());
        }

        public override void SwitchSimpleMode(bool simple)
        {
            // Repeating the current mode returns early and skips the relayout call.
            if (_bSimpleMode == simple)return;

            _bSimpleMode = simple;

            if (_Div != null)
                _Div.IDivLineView_SetVisible(!simple);
            if (_ColorProfiles != null)
                _ColorProfiles.SetVisible(!simple);

            base.Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
        }


        public override void SwitchToThisPage()
        {
            // The renderer ID is read through the global source every time the page is shown, so a
            // renderer change made on another page is picked up here.
            string id = Helpers.VideoRendererIDSource.g_IGetVideoRendererID.IGetVideoRendererID_Get();
            var eAPI = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi;
            var eCaps = eAPI.OsWrapper.EnAPI_Video_GetRenderSupportedCaps(id);

            // Enabled only when the VRC_SupperZoom bit is set in the renderer's capability flags.
            bool bSupported = ((eCaps & BaseEngine.EVideoRenderCaps.VRC_SupperZoom) == BaseEngine.EVideoRenderCaps.VRC_SupperZoom);

            _ColorProfiles?.SetEnabled(bSupported);

        }


        public override void UpdateSettingsOnUI(TALSALIA.Engines.Settings.AllSettings s)
        {
        }
    }
}
