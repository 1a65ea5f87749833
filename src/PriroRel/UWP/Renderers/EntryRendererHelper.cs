/*
 * Adapts a WinUI TextBox to a NativeEntry view. The constructor removes the border, sets
 * horizontal padding from UIC.Dimentions.LabelLeft converted to pixels, centres the content and
 * subscribes focus, key, pointer and tap handlers, which OnDestroy removes again. Key events are
 * passed to the view's CallKeyPress, and the view's Handled answer is copied back to WinUI. On tap
 * or focus, the nearest focusable layout ancestor's native control is disabled so it stops
 * competing for focus, and a flag lets LostFocus re-enable it.
 */
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using UIC.AppWindows;


namespace PriroRel.UWP.Renderers
{
    class EntryRendererHelper : MyViews.NativeEntry.INativeEntryRender
    {
        /// <summary>
        /// The MAUI-side entry that receives forwarded touches, key presses and focus requests.
        /// </summary>
        private NativeEntry _View;
        private Microsoft.UI.Xaml.Controls.TextBox _NativeControl;
        /// <summary>
        /// True only while this helper has disabled the focusable ancestor, so LostFocus re-enables
        /// only an ancestor that this helper itself turned off.
        /// </summary>
        private bool _DisabledParentTabStop;

        public EntryRendererHelper(NativeEntry view, Microsoft.UI.Xaml.Controls.TextBox nc, UIC.AppWindows.AppWindow appWindow)
        {
            this._NativeControl = nc;
            this._View = view;

            _View.InputTransparent = false;

            _NativeControl.BorderThickness = new Microsoft.UI.Xaml.Thickness(0);

            // The padding is converted from DIPs to pixels once. Only left and right are replaced;
            // the TextBox's current top and bottom padding are kept.
            var pad = appWindow.DisplayState.DipToPixels(UIC.Dimentions.LabelLeft);

            _NativeControl.Padding = new Microsoft.UI.Xaml.Thickness(pad, _NativeControl.Padding.Top, pad, _NativeControl.Padding.Bottom);
            _NativeControl.VerticalContentAlignment = Microsoft.UI.Xaml.VerticalAlignment.Center;

            _NativeControl.GotFocus += Control_GotFocus;
            _NativeControl.LostFocus += Control_LostFocus;
            _NativeControl.KeyDown += Control_KeyDown;
            _NativeControl.KeyUp += Control_KeyUp;
            _NativeControl.PointerPressed += Control_PointerPressed;
            _NativeControl.PointerCanceled += Control_PointerCanceled;

            _NativeControl.Tapped += Control_Tapped;

            _NativeControl.IsTabStop = true;
            _NativeControl.IsTapEnabled = true;
        }

        /// <summary>
        /// Removes the same seven handlers the constructor added, so the TextBox no longer calls
        /// into this helper or its view.
        /// </summary>
        public void OnDestroy()
        {
            _NativeControl.GotFocus -= Control_GotFocus;
            _NativeControl.LostFocus -= Control_LostFocus;
            _NativeControl.KeyDown -= Control_KeyDown;
            _NativeControl.KeyUp -= Control_KeyUp;
            _NativeControl.PointerPressed -= Control_PointerPressed;
            _NativeControl.PointerCanceled -= Control_PointerCanceled;
            _NativeControl.Tapped -= Control_Tapped;

        }

        private void Control_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            var p = FindParentControl();

            // The ancestor is switched off only while it is still a tab stop. A second tap changes
            // nothing, and the flag stays set until LostFocus clears it.
            if (p != null && p.IsTabStop)
            {
                p.IsTabStop = false;
                p.IsEnabled = false;
                p.IsFocusEngaged = false;
                p.IsFocusEngagementEnabled = false;
                _DisabledParentTabStop = true;
            }


        }

        private void Control_PointerCanceled(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {

        }

        private void Control_PointerPressed(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // Marking the press handled stops it from bubbling to ancestor controls before the
            // view is told about the touch.
            e.Handled = true;

            if (_View != null)
                _View.CallTouch();

        }

        private void Control_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {

            Control_KeyUpDown(false, e);
        }
        private void Control_KeyUp(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            Control_KeyUpDown(true, e);
        }

        /// <summary>
        /// The second argument of UICKeyEventArgs is true for key down and false for key up.
        /// Handled starts as false, so the key keeps routing in WinUI unless CallKeyPress sets it
        /// to true.
        /// </summary>
        private void Control_KeyUpDown(bool up, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            var args = new PriroRel.MyViews.Helpers.MyExtKeyPressEventArgs();
            args.UicArgs = new UIC.Helpers.UICKeyEventArgs(CommonUwpWinUI3.KeyConvertor.ToCPC(e.Key, e.KeyStatus), !up);
            args.Handled = false;

            _View.CallKeyPress(args);
            e.Handled = args.Handled;
        }

        void Control_LostFocus(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            if (_DisabledParentTabStop)
            {

                // Only IsTabStop and IsEnabled are set back here. If no ancestor is found, the
                // flag stays set so a later LostFocus can try again.
                var p = FindParentControl();


                if (p != null)
                {
                    p.IsTabStop = true;
                    p.IsEnabled = true;
                    _DisabledParentTabStop = false;
                }
            }

        }

        /// <summary>
        /// Expects OwnerAppWindow to be an AppWindowForms. Its FocusManager is told about the focus
        /// before the ancestor is disabled.
        /// </summary>
        private void Control_GotFocus(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            (_View.OwnerAppWindow as PriroRel.FtvAppWindows.AppWindowForms).FocusManager.DoRequestFocus(_View);

            var p = FindParentControl();

            if (p != null && p.IsTabStop)
            {
                p.IsTabStop = false;
                p.IsEnabled = false;
                p.IsFocusEngaged = false;
                p.IsFocusEngagementEnabled = false;
                _DisabledParentTabStop = true;
            }
        }

        /// <summary>
        /// Walks up from the view's parent and stops at the first parent that is not a Layout.
        /// Example: Entry in a Grid that is not focusable, inside a focusable StackLayout, returns
        /// the StackLayout's native control. Returns null when nothing matches or when the platform
        /// view is not a Control.
        /// </summary>
        private Microsoft.UI.Xaml.Controls.Control FindParentControl()
        {
            var parent = _View?.Parent as Microsoft.Maui.Controls.Layout;
            while (parent != null)
            {
                var myFocusable = parent as IMyFocusable;
                if (myFocusable != null && myFocusable.IMyFocusable_IsFocusable())
                {
                    return parent.Handler.PlatformView as Microsoft.UI.Xaml.Controls.Control;
                }

                parent = parent.Parent as Microsoft.Maui.Controls.Layout;
            }

            return null;
        }


        public object GetKeyboardObject()
        {
            return _NativeControl;
        }

        /// <summary>
        /// A negative stop selects from start to the end of the text; otherwise stop is passed as
        /// the length. Example: text "hello", SetSelection(2, -1) gives Select(2, 3).
        /// </summary>
        public void SetSelection(int start, int stop)
        {
            if (stop < 0)
                _NativeControl.Select(start, _NativeControl.Text.Length - start);
            else
                _NativeControl.Select(start, stop);
        }

        /// <summary>
        /// Passes byFocusEvent true, so the shared helper only records MyCurrentFocus and does not
        /// move focus itself.
        /// </summary>
        public void INativeFocusAPI_OnFocusChanged(bool hasFocus)
        {
            PriroRel.UWP.Renderers.Helpers.RendererNavigationHelper.stOnFocusChanged(_View, _NativeControl, hasFocus, true);
        }

        public bool INativeFocusAPI_OnAndroidEvent(object ev)
        {
            return false;
        }
    }
}
