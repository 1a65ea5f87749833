/*
 * Keeps one window's mouse cursor in step with the app's state, and calls the platform API only
 * when the chosen cursor differs from the last one sent. A nested wait count picks Waiting or
 * Normal. A resize flag overrides both while it is set. Hide lasts until Show, QuickShow or a wait
 * change recomputes the cursor.
 */
namespace UIC.Managers
{
    public class MouseManager
    {
        public enum EMouseCursor
        {
            Normal,
            Waiting,
            ResizeVert,
            ResizeHor,
            Hide

        }

        /// <summary>
        /// Last cursor sent to the platform; comparing against it skips repeated calls.
        /// </summary>
        private EMouseCursor _LastMouseCursor = EMouseCursor.Normal;
        private AppWindows.AppWindow OwnerAppWindow;
        private int _WaitCursorCounter = 0;
        private bool _bResizeMode = false;

        public MouseManager(AppWindows.AppWindow w)
        {
            OwnerAppWindow = w;
        }



        public void Show()
        {
            UpdateWaitCursor();
        }

        public void QuickShow()
        {
            // Unlike Show, this does nothing while the cursor is Normal, even if waits are
            // pending.
            if (_LastMouseCursor!=EMouseCursor.Normal)
            {
                UpdateWaitCursor();
            }
        }

        public void Hide()
        {
            if (_LastMouseCursor == EMouseCursor.Hide)
                return;

            _LastMouseCursor = EMouseCursor.Hide;
            OwnerAppWindow.PlatformDependedMouseApi.ForceMouseCursor(EMouseCursor.Hide);
        }

        public void SetResizeCursor(bool en, bool isVert)
        {
            if (_bResizeMode == en)
                return;

            _bResizeMode = en;

            if (en)
            {
                // A hidden cursor is not replaced by a resize cursor. The flag is cleared so that
                // a later disable is not treated as a change.
                if (_LastMouseCursor != EMouseCursor.Hide)
                {
                    _LastMouseCursor = isVert ? EMouseCursor.ResizeVert : EMouseCursor.ResizeHor;
                    OwnerAppWindow.PlatformDependedMouseApi.ForceMouseCursor(_LastMouseCursor);
                }
                else
                {
                    _bResizeMode = false;
                }
            }
            else
            {
                UpdateWaitCursor();
            }
        }

        public void SetWaitingCursor(bool en)
        {
            if (en)
                _WaitCursorCounter++;
            else
            {
                // Extra disables never push the count below zero. Two enables and one disable
                // leave it at 1, so Waiting stays.
                if (_WaitCursorCounter > 0)
                    _WaitCursorCounter--;
            }

            UpdateWaitCursor();
        }

        private void UpdateWaitCursor()
        {
            // While resize mode is on, the resize cursor, or a Hide made during it, stays until
            // SetResizeCursor(false).
            if (_bResizeMode)
                return;

            EMouseCursor e = _WaitCursorCounter > 0 ? EMouseCursor.Waiting : EMouseCursor.Normal;

            if (e == _LastMouseCursor)
                return;

            _LastMouseCursor = e;
            OwnerAppWindow.PlatformDependedMouseApi.ForceMouseCursor(_LastMouseCursor);
        }
    }
}
