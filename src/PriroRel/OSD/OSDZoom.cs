/*
 * Bottom OSD panel for video zoom with a percentage label, a ZoomCustomView bar and, on touch
 * devices only, a 100% reset button. Drags on the bar, D-pad keys and the button all change the
 * zoom held by UIC.Actions.Items.ZoomIn, and UpdateValue copies that value back into the label and
 * bar. _ZoomView doubles as an alive flag: OnDestroy nulls it under a lock on the instance, and
 * the deferred touch update and UpdateValue check it under the same lock.
 */
using UIC.Actions.Items;
using TALSALIA.Customization;
using ProgSharedRes;
using System;
using UIC;
using UIC.AppWindows;
using UIC.OSD;
using Microsoft.Maui.Controls;
using static TALSALIA.PlatformDepended;
using UIC.Managers;
using UIC.Actions;
using UIC.LeftSide;
using UIC.Customization;
using static TALSALIA.PlatformDepended;
using PriroRel.Code;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using UIC.Helpers;


#pragma warning disable 1591

namespace PriroRel.OSD
{
    internal class OSDZoom : BaseUIBottomPanel
    {
        StackLayout _MainLayout = new StackLayout();
        DescriptionLabel _Percent = new DescriptionLabel();
        ZoomCustomView _ZoomView = new ZoomCustomView();
        TextButtonView _Zoom100Button = new TextButtonView();

        /// <summary>
        /// Width of the reset button plus its horizontal margins, measured on the first resize and
        /// kept while nonzero.
        /// </summary>
        double _ButtonWidthAndSpace;
        double _Div;

        public OSDZoom(AppWindow o) : base(o)
        {
        }


        public override View CreateView()
        {
            _MainLayout.Margin = new Thickness(Math.Max(Dimentions.LeftRightBorder, FTVDisplayState.RoundConterRarius));
            _MainLayout.Orientation = StackOrientation.Horizontal;
            _MainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            _MainLayout.Spacing = 0;

            _Percent.Margin = new Thickness(0, 0, Dimentions.ToolBarButtonDiv, 0);
            _Percent.MinimumWidthRequest = Dimentions.TextBoxShortWidth;
            _Percent.HorizontalTextAlignment = TextAlignment.Center;
            _Percent.VerticalOptions = LayoutOptions.Center;
            _MainLayout.Children.Add(_Percent);

            _ZoomView.VerticalOptions = LayoutOptions.Center;
            _ZoomView.HeightRequest = Dimentions.ToolBarVolumeHeight;
            _MainLayout.Children.Add(_ZoomView);
            _ZoomView.TouchChanging += OnZoomTouch;
            // The reset button is added only when touch input is present; without it, Enter is the
            // way back to 100%.
            if (InputTypeManager.bTouchPressent)
            {
                var lay = new StackLayout();
                lay.Orientation = StackOrientation.Horizontal;
                lay.HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true);
                _Zoom100Button.Text = "100%";
                _Zoom100Button._FormsMyControlHelper.Click += zoom100_Click;
                _Zoom100Button.FontSize = Dimentions.Font_Medium;
                lay.Children.Add(_Zoom100Button);
                _MainLayout.Children.Add(lay);
            }


            _MainLayout.SizeChanged += _View_SizeChanged;

            return _MainLayout;
        }

        public override void AfterCreate()
        {
            base.AfterCreate();
            // Runs once the view exists so the label and bar start at the current zoom.
            UpdateValue();
        }



        private void OnZoomTouch(Single v)
        {
            // Maps the bar fraction linearly onto the zoom range and truncates: v = 0 gives
            // ZoomMin, v = 1 gives ZoomMax, and v = 0.5 gives the midpoint rounded toward zero.
            int newV = (int)((UIC.Actions.Items.ZoomIn.ZoomMax - UIC.Actions.Items.ZoomIn.ZoomMin) * v + UIC.Actions.Items.ZoomIn.ZoomMin);

            if (_ZoomView == null) return;
            // Touch activity is reported as a key event to AutoHideLeftSide.
            OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
            // Unchanged values are dropped, so drags within one zoom step cause no work.
            if (_ZoomView.Value != newV)
            {
                Sync.UIRunAsync(() =>
                {
                    // The null check repeats under the lock because OnDestroy may have run before
                    // the UI thread picks this up.
                    lock (this)
                    {
                        if (_ZoomView != null)
                        {
                            _ZoomView.Value = newV;
                            UIC.Actions.Items.ZoomIn.SetZoom(newV);
                            UpdateValue();
                        }

                    }

                });
            }
        }


        private void _View_SizeChanged(object sender, EventArgs e)
        {
            if (_ZoomView == null) return;

            int max = Dimentions.ToolBarVolumeMaxWidth;
            if (_ButtonWidthAndSpace == 0)
            {
                _Div = Dimentions.ToolBarButtonDiv;
                _ButtonWidthAndSpace = _Zoom100Button == null ? 0 :
                    _Zoom100Button.Width + _Zoom100Button.Margin.HorizontalThickness;

            }

            // Bar width is what remains to the right of the bar after the button and right
            // padding, capped at ToolBarVolumeMaxWidth; for example, a 1000-wide layout with the
            // bar at X 120 and 150 for the button gives 730 before the cap.
            double v = _MainLayout.Width - _ZoomView.X - _ButtonWidthAndSpace - _MainLayout.Padding.Right;

            if (v > max) v = max;

            _ZoomView.WidthRequest = v;
        }

        public override void OnDestroy()
        {
            lock (this)
            {
                _MainLayout.SizeChanged += _View_SizeChanged;
                // Nulling the bar under the lock stops pending touch callbacks and UpdateValue
                // from updating the panel.
                _ZoomView = null;
                base.OnDestroy();
            }
        }
        /// <summary>
        /// Reads the zoom from UIC.Actions.Items.ZoomIn and shows it in both the label and the bar; after
        /// OnDestroy it does nothing.
        /// </summary>
        public void UpdateValue()
        {
            lock (this)
            {
                if (_ZoomView != null)
                {
                    var zoom = UIC.Actions.Items.ZoomIn.GetZoom();
                    if (_Percent != null) _Percent.Text = zoom + "%";
                    _ZoomView.Value = zoom;

                }
            }

        }


        public override void UpdateInformation(object param)
        {
            UpdateValue();
        }

        public override bool OsdOnKeypress(UICKeyEventArgs args, ref bool ProcessByGui)
        {

            // While a left-side menu is open, keys are returned unhandled.
            if (!LeftSideMode.IsNone(OwnerAppWindow.IUIMainApi_GetMenuMode()))
                return false;


            switch (args.UpdatedKey)
            {
                // Each key acts on key-down only but returns true for both down and up.
                case MyKeycode.DpadLeft:
                    if (args.bIsDown) ActionsManager._m.Execute(EAction.ZoomOut);
                    return true;
                case MyKeycode.DpadRight:
                    if (args.bIsDown) ActionsManager._m.Execute(EAction.ZoomIn);
                    return true;
                case MyKeycode.Back:
                    if (args.bIsDown) OwnerAppWindow.OSD.IOSDPanelOwner_Close();
                    return true;
                case MyKeycode.Enter:
                    // Enter resets the zoom to 100 directly, the same as the touch button.
                    if (args.bIsDown) UIC.Actions.Items.ZoomIn.SetZoom(100);
                    return true;

                default:
                    return false;
            }
        }
        void zoom100_Click()
        {
            UIC.Actions.Items.ZoomIn.SetZoom(100);
        }

    }
}
