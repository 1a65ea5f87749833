/*
 * Shows a cover image in a parent group, scaled to fit without cropping, and passes taps to the
 * model's OnClick through a tap gesture command. Images arrive through
 * IVodCollectionModelView_SetImage, either as raw bytes or as a file name, and are applied on the
 * UI thread through Sync.UIRunAsync. Enabling the left margin also fixes the image height to a
 * share of the owning window's screen height.
 */
using System.IO;

using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;

using TALSALIA;
using static TALSALIA.PlatformDepended;
using UIC;
using UIC.UIElementModels;
using UIC.AppWindows;
using PriroRel.MyViews;
using PriroRel.Code;
using ProgSharedRes;

namespace PriroRel.UIElements
{
    //==================================================================
    class CoverImageView : ICoverImageView
    {
        private CoverImageModel _Model;
        private Microsoft.Maui.Controls.Image _Image = new Microsoft.Maui.Controls.Image();

        //==================================================================
        public CoverImageView(CoverImageModel model, IGroup place)
        {
            _Model = model;
            _Image.HorizontalOptions = LayoutOptions.FillAndExpand;
            _Image.Aspect = Aspect.AspectFit;
            place.AddChild(_Image);
            // Taps are caught with a gesture recognizer whose command calls the model's OnClick.
            _Image.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(model.OnClick)
            });
        }

        public void IVodCollectionModelView_AfterInitPanel()
        {
        }

        public void IVodCollectionModelView_EnableLeftMardin(bool en)
        {
            // The left margin is LeftRightBorder when enabled and 0 otherwise; the other sides are
            // always 0.
            _Image.Margin = new Microsoft.Maui.Thickness(en ? Dimentions.LeftRightBorder : 0.0, 0.0, 0.0, 0.0);
            if (en)
            {
                // The height is 60% of the screen height; a screen 800 dip high, for example,
                // gives 480. Disabling the margin leaves this height as it was.
                _Image.HeightRequest = _Model.OwnerAppWindow.DisplayState.ScreenHeightDip * 0.6;
            }
        }
        public void IVodCollectionModelView_SetImage(string fname, byte[] streamImage)
        {
            Sync.UIRunAsync(() =>
            {
                // Any exception while the source is built or assigned is caught and dropped, so
                // the image keeps its earlier source.
                try
                {
                    // Bytes take priority, and the file name is used only when streamImage is
                    // null. The stream factory makes a new MemoryStream on each call, so the
                    // source can be read more than once.
                    if (streamImage != null)
                    {
                        _Image.Source = ImageSource.FromStream(() => new MemoryStream(streamImage));
                    }
                    else
                    {
                        _Image.Source = ImageSource.FromFile(fname);
                    }
                }
                catch
                { }
            });

        }
    }
}
