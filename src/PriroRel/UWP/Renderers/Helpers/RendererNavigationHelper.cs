/*
 * Connects a native WinUI element to a MAUI view through the flags and callbacks of a
 * FormsMyControlHelper. The constructor attaches focus and pointer handlers according to
 * IsFocusable, IsCallContextMenu, IsTouchNeeded, IsPressEffect and IsClickable, and ResetControl
 * detaches them by the same flags. Pointer press and release become MyTouchDip actions, press
 * effects, CallClick2 clicks and context-menu requests. _LastPressLeft and _RightInLastTime carry
 * which button was used from the press to the release. Static members record the last focused
 * native control in MyCurrentFocus and are also used by EntryRendererHelper.
 */
using Microsoft.Maui.Controls;
using Microsoft.UI.Xaml.Media;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using UIC.AppWindows;
using UIC.Controls;

namespace PriroRel.UWP.Renderers.Helpers
{
    class RendererNavigationHelper : INativeFocusAPI
    {
        Microsoft.Maui.Controls.View _View;
        Microsoft.UI.Xaml.FrameworkElement _Control;

        /// <summary>
        /// Supplies the behaviour flags and the callbacks (MyTouchDip, CallClick2, OnPressed and
        /// OnReleased) that these handlers drive.
        /// </summary>
        public FormsMyControlHelper _FormsMyControlHelper;

        public Microsoft.UI.Xaml.FrameworkElement NativeControl => _Control;


        MyLongPressDetector _MyLongPressDetector;

        /// <summary>
        /// Non-null only for the duration of a MyTouchDip call, so code reached from that callback
        /// can read the pointer that caused it.
        /// </summary>
        public Microsoft.UI.Xaml.Input.Pointer _LastPointer;
        /// <summary>
        /// Set on press when the left button was down. The release uses it to choose Up and to
        /// decide on a click, then clears it.
        /// </summary>
        bool _LastPressLeft;
        /// <summary>
        /// Set on press when the right button was down, so the release sends RightButtonUp.
        /// </summary>
        bool _RightInLastTime;

        public RendererNavigationHelper(Microsoft.UI.Xaml.FrameworkElement control, Microsoft.Maui.Controls.View v,
                    FormsMyControlHelper helper)
        {
            this._View = v;
            this._Control = control;
            this._FormsMyControlHelper = helper;
            _Control.AllowFocusOnInteraction = _FormsMyControlHelper.IsFocusable;

            if (_FormsMyControlHelper.IsFocusable)
            {
                _Control.GotFocus += _Control_GotFocus;
            }
            // Zero thickness and empty brushes hide the system focus rectangle.
            _Control.FocusVisualPrimaryThickness = new Microsoft.UI.Xaml.Thickness(0);
            _Control.FocusVisualSecondaryThickness = new Microsoft.UI.Xaml.Thickness(0);
            _Control.FocusVisualPrimaryBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush();
            _Control.FocusVisualSecondaryBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush();


            // When bClickMyGesture is set, no pointer handlers are attached here; only the focus
            // setup above applies.
            if (!helper.bClickMyGesture)
            {
                if (_FormsMyControlHelper.IsCallContextMenu)
                {
                    // With an offset of 0, coordinates are not shifted. The detector adds its own
                    // pointer handlers to the same control, alongside the ones added below.
                    _MyLongPressDetector = new MyLongPressDetector(_Control, 0);
                    _MyLongPressDetector.InitEvents(_Control);
                    _MyLongPressDetector.OnLongClick += _MyLongPressDetector_OnLongClick;
                }
                else if (_MyLongPressDetector != null)
                {
                    _MyLongPressDetector = null;
                }

                // InputTransparent is cleared so the view takes part in hit testing. PointerMoved
                // is added only when touch tracking is needed.
                if (_FormsMyControlHelper.IsTouchNeeded || _FormsMyControlHelper.IsPressEffect || _FormsMyControlHelper.IsClickable || _FormsMyControlHelper.IsCallContextMenu)
                {
                    _View.InputTransparent = false;

                    _Control.PointerPressed += _Control_PointerPressed;
                    _Control.PointerReleased += _Control_PointerReleased;
                    _Control.DoubleTapped += _Control_DoubleTapped;
                    _Control.PointerExited += _Control_PointerExited;

                    if (_FormsMyControlHelper.IsTouchNeeded)
                        _Control.PointerMoved += _Control_PointerMoved1;
                }
            }
        }

        /// <summary>
        /// Raises the context menu with the LongTouch2 source.
        /// </summary>
        private void _Control_Holding(object sender, Microsoft.UI.Xaml.Input.HoldingRoutedEventArgs e)
        {
            _FormsMyControlHelper.RaiseCallContextMenu(UIC.UIElementModels.List.EClickSource.LongTouch2);
        }

        /// <summary>
        /// Sends a key-down with its repeat count to CallKeyPress; the returned value becomes
        /// Handled.
        /// </summary>
        private void _Control_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            e.Handled = _FormsMyControlHelper.CallKeyPress(new UIC.Helpers.UICKeyEventArgs(CommonUwpWinUI3.KeyConvertor.ToCPC(e.Key, e.KeyStatus), (int)e.KeyStatus.RepeatCount, true));
        }

        private void _Control_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // The press effect is released whenever the pointer leaves. With touch tracking, a
            // Cancel at the exit position is also sent.
            _FormsMyControlHelper.OnReleased(false);

            if (_FormsMyControlHelper.IsTouchNeeded)
            {
                _LastPointer = e.Pointer;
                var point = e.GetCurrentPoint(_Control).Position;

                e.Handled = _FormsMyControlHelper.MyTouchDip((float)point.X, (float)point.Y,
                UIC.Actions.EMyTouchAction.Cancel);

                _LastPointer = null;
            }
        }

        private void _MyLongPressDetector_OnLongClick(double x, double y)
        {
            _FormsMyControlHelper.RaiseCallContextMenu(UIC.UIElementModels.List.EClickSource.LongTouch2);
        }
        /// <summary>
        /// Moves are forwarded only while the left button is held, which means only drags are
        /// reported. Each one also keeps the playback window awake. Any exception is swallowed.
        /// </summary>
        private void _Control_PointerMoved1(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            try
            {
                if (_FormsMyControlHelper.IsTouchNeeded)
                {
                    var point1 = e.GetCurrentPoint(_Control);

                    if (point1 != null && point1.Properties.IsLeftButtonPressed)
                    {
                        UIC.AppWindows.AppWindowsManager.PlaybackWindow.IUIMainApi_AnyEventForNotSleep();

                        if (_FormsMyControlHelper.MyTouchDip != null)
                        {
                            _LastPointer = e.Pointer;
                            _FormsMyControlHelper.MyTouchDip((float)point1.Position.X, (float)point1.Position.Y,
                                UIC.Actions.EMyTouchAction.Move);

                            _LastPointer = null;


                        }
                        e.Handled = true;
                    }
                }
            }
            catch { } //не знаю чому, але помилка і тому працювати далі не може
        }

        /// <summary>
        /// Unlike the subscription condition, this check leaves out IsCallContextMenu.
        /// </summary>
        public bool IsTouchOrClickNeeded()
        {
            return _FormsMyControlHelper.IsTouchNeeded || _FormsMyControlHelper.IsPressEffect || _FormsMyControlHelper.IsClickable;
        }
        /// <summary>
        /// Must run while the flags still have their construction values; otherwise the
        /// unsubscriptions will not match the subscriptions.
        /// </summary>
        public void ResetControl()
        {
            if (_MyLongPressDetector != null)
            {
                _MyLongPressDetector.DoneEvents();
            }

            if (_FormsMyControlHelper.IsTouchNeeded || _FormsMyControlHelper.IsPressEffect || _FormsMyControlHelper.IsClickable || _FormsMyControlHelper.IsCallContextMenu)
            {
                _Control.PointerPressed -= _Control_PointerPressed;
                _Control.PointerReleased -= _Control_PointerReleased;
                _Control.DoubleTapped -= _Control_DoubleTapped;
                _Control.PointerExited -= _Control_PointerExited;

                if (_FormsMyControlHelper.IsTouchNeeded)
                    _Control.PointerMoved -= _Control_PointerMoved1;
            }

            if (_FormsMyControlHelper.IsFocusable)
            {
                _Control.GotFocus -= _Control_GotFocus;
            }
        }

        private void _Control_PointerReleased(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            bool bClicked = false;

            Microsoft.UI.Input.PointerPoint point = null;

            if (_FormsMyControlHelper != null)
            {
                if (_FormsMyControlHelper.IsClickable)
                {
                    // Example: on a clickable context-menu control, a long left hold makes
                    // IsLongDelay true, so this branch is skipped and no click is sent here.
                    if (_MyLongPressDetector == null || !_FormsMyControlHelper.IsCallContextMenu || !_MyLongPressDetector.IsLongDelay())
                    {
                        bClicked = true;
                        if (_LastPressLeft)
                        {
                            _FormsMyControlHelper.CallClick2();
                        }
                        e.Handled = true;
                    }
                }
            }

            // Left gives Up and right gives RightButtonUp. If the press was never seen by this
            // control, the action stays Unknow and nothing is sent.
            if (_FormsMyControlHelper.IsTouchNeeded)
            {
                UIC.Actions.EMyTouchAction action = UIC.Actions.EMyTouchAction.Unknow;
                if (_LastPressLeft)
                {
                    action = UIC.Actions.EMyTouchAction.Up;
                }
                if (_RightInLastTime)
                {
                    action = UIC.Actions.EMyTouchAction.RightButtonUp;
                }

                if (action != UIC.Actions.EMyTouchAction.Unknow)
                {
                    if (point == null)
                    {
                        point = e.GetCurrentPoint(_Control);
                    }

                    if (point != null)
                    {
                        var point1 = point.Position;

                        _LastPointer = e.Pointer;
                        _FormsMyControlHelper.MyTouchDip((float)point1.X, (float)point1.Y, action);
                        _LastPointer = null;
                        e.Handled = true;
                    }

                }
            }
            else if (_FormsMyControlHelper.IsPressEffect)
            {
                _FormsMyControlHelper.OnReleased(false);
                e.Handled = true;
            }

            if (_FormsMyControlHelper.IsPressEffect)
            {
                _FormsMyControlHelper.OnReleased(false);
            }

            // Reached when the first click branch was skipped, such as a long hold on a
            // context-menu control. In that case the click fires only if e.Handled is still false
            // at this point.
            if (_FormsMyControlHelper.IsClickable && !bClicked)
            {
                if (_LastPressLeft)
                {
                    if (!_FormsMyControlHelper.IsCallContextMenu || !e.Handled)
                        _FormsMyControlHelper.CallClick2();
                }
                e.Handled = true;
            }

            // Both flags are cleared so that a later release without a matching press sends no
            // action and no click.
            _RightInLastTime = false;
            _LastPressLeft = false;
        }

        private void _Control_PointerPressed(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {

            // Any press keeps the playback window from sleeping.
            UIC.AppWindows.AppWindowsManager.PlaybackWindow.IUIMainApi_AnyEventForNotSleep();


            Microsoft.UI.Input.PointerPoint point = null;

            if (_FormsMyControlHelper.IsCallContextMenu)
            {
                if (point == null)
                {
                    point = e.GetCurrentPoint(_Control);
                }

                // A right-button press on a context-menu control raises the menu straight away,
                // with the RightKey source.
                if (point != null && point.Properties.IsRightButtonPressed)
                {
                    _FormsMyControlHelper.RaiseCallContextMenu(UIC.UIElementModels.List.EClickSource.RightKey);
                    e.Handled = true;
                }
            }

            if (_FormsMyControlHelper.IsTouchNeeded)
            {

                if (point == null)
                {
                    point = e.GetCurrentPoint(_Control);
                }

                if (point != null)
                {
                    UIC.Actions.EMyTouchAction action = UIC.Actions.EMyTouchAction.Unknow;
                    // If neither button is down, the action stays Unknow and is still passed to
                    // MyTouchDip.
                    if (point.Properties.IsLeftButtonPressed)
                    {
                        action = UIC.Actions.EMyTouchAction.Down;
                    }
                    else if (point.Properties.IsRightButtonPressed)
                    {
                        action = UIC.Actions.EMyTouchAction.RightButtonDown;
                    }

                    // The button is recorded so the release can send the matching up action.
                    _RightInLastTime = action == UIC.Actions.EMyTouchAction.RightButtonDown;
                    _LastPressLeft = action == UIC.Actions.EMyTouchAction.Down;

                    if (_FormsMyControlHelper.MyTouchDip != null)
                    {
                        _LastPointer = e.Pointer;
                        _FormsMyControlHelper.MyTouchDip((float)point.Position.X, (float)point.Position.Y, action);
                        _LastPointer = null;
                    }
                    e.Handled = true;
                }
            }
            if (_FormsMyControlHelper.IsPressEffect)
            {
                _FormsMyControlHelper.OnPressed(false);
            }

            // A focusable control calls OnPressed even without a press effect. Focus is requested
            // only if the owning window's FocusManager accepts the view.
            if (_FormsMyControlHelper.IsFocusable)
            {
                _FormsMyControlHelper.OnPressed(false);

                var w = AppWindowsManagerForms.FindAppWindowForView(_View);
                if (w != null)
                {
                    if (w.FocusManager.IsPossibleFocusable(_View))
                    {
                        w.FocusManager.DoRequestFocus(_View);
                    }
                }
            }

            if (_FormsMyControlHelper.IsClickable || _FormsMyControlHelper.IsCallContextMenu)
            {
                if (point == null)
                {
                    point = e.GetCurrentPoint(_Control);
                }

                // For clickable or context-menu controls, the left-button state is read again here
                // and replaces the value set in the touch branch. Otherwise it is cleared, unless
                // touch tracking set it.
                _LastPressLeft = point != null && point.Properties.IsLeftButtonPressed;
                e.Handled = true;
            }
            else
            {
                if (!_FormsMyControlHelper.IsTouchNeeded)
                {
                    _LastPressLeft = false;
                }
            }
        }

        public void EnableFocusable(bool v)
        {
            _FormsMyControlHelper.IsFocusable = true;
            _Control.IsHitTestVisible = _FormsMyControlHelper.IsFocusable;
        }

        void _Control_Click(object sender, System.EventArgs e)
        {
            if (_FormsMyControlHelper != null)
            {
                _FormsMyControlHelper.CallClick2();
            }
        }

        /// <summary>
        /// Passes byFocusEvent false, so gaining focus actively moves it. Losing focus additionally
        /// notifies the helper.
        /// </summary>
        public void INativeFocusAPI_OnFocusChanged(bool hasFocus)
        {
            stOnFocusChanged(_View, _Control, hasFocus, false);

            if (!hasFocus)
            {
                _FormsMyControlHelper.OnLostFocus();
            }

        }

        /// <summary>
        /// A single value shared by every helper instance and by EntryRendererHelper: the last
        /// native control reported as focused.
        /// </summary>
        public static Microsoft.UI.Xaml.Controls.Control MyCurrentFocus;

        /// <summary>
        /// If view is not a Control, a MyListViewRenderer is replaced by its MyList; anything else
        /// is logged and ctrl stays null. On gain, MyCurrentFocus is updated even to null. Focus is
        /// moved only when the call did not come from a focus event, which avoids refocusing a
        /// control that has just received focus. Losing focus changes nothing here, and exceptions
        /// are swallowed.
        /// </summary>
        public static void stOnFocusChanged(Microsoft.Maui.Controls.View formsView, Microsoft.UI.Xaml.FrameworkElement view, bool hasFocus, bool byFocusEvent)
        {
            try
            {
                if (view != null)
                {
                    var ctrl = view as Microsoft.UI.Xaml.Controls.Control;

                    if (ctrl == null)
                    {
                        if (view is MyListViewRenderer)
                        {
                            ctrl = ((MyListViewRenderer)view).MyList;

                        }
                        else
                        {
                            TALSALIA.UILog.Log("Error! control not detected! " + view.Name);
                        }
                    }

                    if (hasFocus)
                    {
                        MyCurrentFocus = ctrl;
                        if (!byFocusEvent)
                        {
                            if (ctrl != null)
                                ctrl.Focus(Microsoft.UI.Xaml.FocusState.Programmatic);

                            if (formsView != null)
                            {
                                formsView.Focus();
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Acts only on gain, and only when the sender is not already MyCurrentFocus. Under the
        /// FocusManager's csCurrentFocus lock, it passes the sender to DoRequestFocus as a MAUI
        /// View and then gives programmatic focus back to MyCurrentFocus if one is set.
        /// </summary>
        public static void stOnChangeAndroidFocus(AppWindowForms f, object sender, bool hasFocus)
        {
            if (!hasFocus) return;

            if (sender as Microsoft.UI.Xaml.Controls.Control != MyCurrentFocus)
            {
                lock (f.FocusManager.csCurrentFocus)
                {
                    f.FocusManager.DoRequestFocus((Microsoft.Maui.Controls.View)sender);

                    if (f.FocusManager.IsReallyFocused())
                    {
                        if (MyCurrentFocus != null)
                        {
                            MyCurrentFocus.Focus(Microsoft.UI.Xaml.FocusState.Programmatic);
                        }
                    }
                    else
                    {
                        if (MyCurrentFocus != null)
                        {
                            MyCurrentFocus.Focus(Microsoft.UI.Xaml.FocusState.Programmatic);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Subscribed only for focusable controls. Passes byFocusEvent true, so it only records
        /// MyCurrentFocus.
        /// </summary>
        public void _Control_GotFocus(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            stOnFocusChanged(_View, _Control, true, true);
        }

        /// <summary>
        /// Sends LeftDblClick at the tap position; the event is marked handled only when MyTouchDip
        /// is set.
        /// </summary>
        private void _Control_DoubleTapped(object sender, Microsoft.UI.Xaml.Input.DoubleTappedRoutedEventArgs e)
        {
            if (_FormsMyControlHelper.MyTouchDip != null)
            {
                var point = e.GetPosition(_Control);

                _FormsMyControlHelper.MyTouchDip((float)point.X, (float)point.Y, UIC.Actions.EMyTouchAction.LeftDblClick);

                e.Handled = true;
            }
        }
    }
}
