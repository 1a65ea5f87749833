/*
 * Turns raw pointer events on a WinUI element into two callbacks: OnTouch when the pointer goes
 * down and OnLongClick when it is released. InitEvents subscribes press, release, cancel and move
 * handlers, which all funnel into OnMyTouch with an action value. DoneEvents removes them and
 * clears the element, after which OnMyTouch returns at once. A long click fires on release only
 * when the pointer stayed within a small distance of where it went down and the
 * LongTouchDurationDetector reports a long enough hold.
 */
using UIC.Actions;

namespace PriroRel.UWP.Renderers.Helpers
{
    class MyLongPressDetector
    {
        public delegate void OnLongClickHandler(double x, double y);


        Microsoft.UI.Xaml.UIElement _View;

        /// <summary>
        /// The movement tolerance is one fiftieth of the main window's screen height in DIPs, read
        /// once when the detector is created. Example: a height of 800 gives a tolerance of 16.
        /// </summary>
        double LONG_TOUCH_DELTA = UIC.AppWindows.AppWindowsManager.MainWindow.DisplayState.ScreenHeightDip / 50f;

        public event OnLongClickHandler OnLongClick;
        public event OnLongClickHandler OnTouch;

        UIC.Managers.LongTouchDurationDetector _LongTouchDetector = new UIC.Managers.LongTouchDurationDetector();
        /// <summary>
        /// The press position with DELTA_X already subtracted from X; both values are -1 until the
        /// first Down.
        /// </summary>
        double _DownX = -1, _DownY = -1;

        /// <summary>
        /// This offset is subtracted from every X coordinate, both on press and on release.
        /// </summary>
        double DELTA_X;

        /// <summary>
        /// The constructor does not subscribe to anything; InitEvents must be called before any
        /// events arrive.
        /// </summary>
        public MyLongPressDetector(Microsoft.UI.Xaml.UIElement view, double deltaX)
        {
            DELTA_X = deltaX;
            _View = view;
        }

        /// <summary>
        /// DoneEvents unsubscribes only from the element passed to the last InitEvents call.
        /// </summary>
        public void InitEvents(Microsoft.UI.Xaml.UIElement view)
        {
            _View = view;
            view.PointerPressed += NativeScrollViewRenderer_PointerPressed;
            view.PointerReleased += NativeScrollViewRenderer_PointerReleased;
            view.PointerCanceled += NativeScrollViewRenderer_PointerCanceled;
            view.PointerMoved += NativeScrollViewRenderer_PointerMoved;

        }

        public void DoneEvents()
        {
            if (_View != null)
            {
                _View.PointerPressed -= NativeScrollViewRenderer_PointerPressed;
                _View.PointerReleased -= NativeScrollViewRenderer_PointerReleased;
                _View.PointerCanceled -= NativeScrollViewRenderer_PointerCanceled;
                _View.PointerMoved -= NativeScrollViewRenderer_PointerMoved;

                _View = null;
            }
        }
        public void OnMyTouch(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e, UIC.Actions.EMyTouchAction action)
        {
            // Handled is reset to false so that only a detected long click stops the event from
            // routing further.
            e.Handled = false;
            if (_View == null)
                return;

            var point = e.GetCurrentPoint(sender as Microsoft.UI.Xaml.UIElement);

            if (point != null)
            {

                switch (action)
                {
                    case UIC.Actions.EMyTouchAction.Down:
                        _LongTouchDetector.OnDown();

                        //літаковий режим появляється під час довгого кліку, тому краще вичґитати координати саме тут.
                        _DownX = point.Position.X - DELTA_X;
                        _DownY = point.Position.Y;

                        if (OnTouch != null)
                        {
                            OnTouch(_DownX, _DownY);
                        }
                        break;

                    case UIC.Actions.EMyTouchAction.Cancel:
                        _LongTouchDetector.Reset();
                        break;

                    case UIC.Actions.EMyTouchAction.Up:
                        {
                            // Example: DELTA_X 10, press at X 100 gives _DownX 90; release at X
                            // 105 gives dx = 105 - 10 - 90 = 5.
                            var dx = point.Position.X - DELTA_X - _DownX;
                            var dy = point.Position.Y - _DownY;
                            // Because of short-circuit evaluation, the detector's OnUp runs only
                            // when both distances are within the tolerance. It runs even when
                            // nobody has subscribed to OnLongClick.
                            if (System.Math.Abs(dx) < this.LONG_TOUCH_DELTA
                                    && System.Math.Abs(dy) < this.LONG_TOUCH_DELTA
                                    && IsLongDelay()
                                    && OnLongClick != null)
                            {
                                OnLongClick(_DownX, _DownY);

                                //якщо це довгий клік, то не передаємо його далі, бо подія switcher.checker скасовує меню
                                e.Handled = true;
                            }
                        }
                        break;

                    // Moves are ignored; the distance is judged only at release.
                    case UIC.Actions.EMyTouchAction.Move:
                        break;
                }
            }
        }

        /// <summary>
        /// Each call goes to the detector's OnUp. RendererNavigationHelper also calls this method
        /// when the pointer is released.
        /// </summary>
        public bool IsLongDelay()
        {
            return _LongTouchDetector.OnUp();

        }

        private void NativeScrollViewRenderer_PointerMoved(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            OnMyTouch(sender, e, UIC.Actions.EMyTouchAction.Move);
        }

        private void NativeScrollViewRenderer_PointerCanceled(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            OnMyTouch(sender, e, UIC.Actions.EMyTouchAction.Cancel);
        }

        private void NativeScrollViewRenderer_PointerReleased(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            OnMyTouch(sender, e, UIC.Actions.EMyTouchAction.Up);
        }

        private void NativeScrollViewRenderer_PointerPressed(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            OnMyTouch(sender, e, UIC.Actions.EMyTouchAction.Down);
        }
    }
}
