/*
 * Wraps a clickable cover image whose view is built by the shared view factory inside the given
 * group. Image data and the left-margin switch go straight to the view; clicks come back through
 * OnClick.
 */
using UIC.DialogPanels;
using UIC.Actions;
using NoPCL;
using Providers.Satellite.Objects;
using TALSALIA.Customization;

namespace UIC.UIElementModels
{
    public class CoverImageModel : UIElementBaseModel
    {
        private ICoverImageView _View;
        private NoPCL.SimpleEventHandler _Click;

        public CoverImageModel(BaseDlgPanel context, IGroup group, NoPCL.SimpleEventHandler click)
            : base(context)
        {
            _Click = click;
            _View = (ICoverImageView)UIElementModelsViewCreator.Factory.CreateCoverImageModelView(this, group);
        }
        public void SetImage(string fname, byte[] streamImage)
        {
            _View.IVodCollectionModelView_SetImage( fname, streamImage);
        }
        public void EnableLeftMargin(bool en)
        {
            _View.IVodCollectionModelView_EnableLeftMardin(en);
        }

        /// <summary>
        /// The click delegate is optional; a null delegate makes clicks do nothing.
        /// </summary>
        public void OnClick()
        {
            if (_Click != null)
                _Click();
        }
    }
}
