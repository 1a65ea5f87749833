/*
 * Shows three MeldaTra factory elements for 3D method, parallax and swap, plus a status line with
 * a localized hint. SwitchToThisPage enables the three elements only when the current video
 * renderer reports the VRC_SupperZoom capability, and the constructor runs it once so the initial
 * state already reflects that. Simple mode changes no control here; it only records the flag and
 * asks the owner to relayout.
 */
namespace UIC.DialogPanels.OptionsDlgPanels
{
    public class Video3DOptions : BaseDlgPanel
    {
        UIElementModels.UIElementBaseModel _D3Method;
        UIElementModels.UIElementBaseModel _D3Parallax;
        UIElementModels.UIElementBaseModel _D3Swap;

        private bool _bSimpleMode = false;

        public Video3DOptions(ContextParams cp) : base(cp)
        {
            _D3Method = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.D3Method);
            _D3Parallax = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.D3Parallax);
            _D3Swap = UIElementModels.UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, UIElementModels.EMeldaTraElements.D3Swap);
            new UIElementModels.StatusLineModel(this, Creator.RootGroup).SetNormalText(TALSALIA.Loc.g.GetString("3D function request"));

            SwitchToThisPage();
        }

        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("3D");
        }


        public override void SwitchSimpleMode(bool simple)
        {
            if (_bSimpleMode != simple)
            {
                _bSimpleMode = simple;
                base.Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
            }
        }


        public override void UpdateSettingsOnUI(TALSALIA.Engines.Settings.AllSettings s)
        {
        }


        public override void SwitchToThisPage()
        {
            // The three elements are created together, so checking _D3Method stands for all of
            // them.
            if (_D3Method != null)
            {
                bool bSupported = false;

                // With no renderer ID source registered, bSupported stays false and all three
                // elements are disabled.
                if (Helpers.VideoRendererIDSource.g_IGetVideoRendererID != null)
                {
                    string id = Helpers.VideoRendererIDSource.g_IGetVideoRendererID.IGetVideoRendererID_Get();
                    var eAPI = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi;
                    var eCaps = eAPI.OsWrapper.EnAPI_Video_GetRenderSupportedCaps(id);

                    // The mask comparison requires the VRC_SupperZoom bit to be set in the
                    // renderer's capability flags; other bits do not matter.
                    bSupported = ((eCaps & BaseEngine.EVideoRenderCaps.VRC_SupperZoom) == BaseEngine.EVideoRenderCaps.VRC_SupperZoom);
                }
                _D3Method.SetEnabled(bSupported);
                _D3Parallax.SetEnabled(bSupported);
                _D3Swap.SetEnabled(bSupported);
            }
        }

    }
}
