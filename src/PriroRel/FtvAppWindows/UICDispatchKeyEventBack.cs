/*
 * Adapts the app window's focus manager and the popup dialog manager to the key-dispatch callback
 * interface. Each method is a one-line query or forwarding call.
 */
namespace PriroRel.FtvAppWindows
{
    //-------
    internal class UICDispatchKeyEventBack : UIC.AppWindows.AppWindow.IDispatchKeyEventBack
    {
        //---------
        AppWindowForms OwnerAppWindow;
        public UICDispatchKeyEventBack(AppWindowForms ownerAppWindow)
        {
            this.OwnerAppWindow = ownerAppWindow;

        }
        //-------
        public bool DispatchKeyEvent_IsTextInFocus()
        {
            return OwnerAppWindow.FocusManager.IsTextInFocus();
        }

        //-------
        public bool DispatchKeyEvent_NotFocused()
        {
            // Reports true when the focus manager says nothing really holds focus.
            return !OwnerAppWindow.FocusManager.IsReallyFocused();
        }

        //-------
        public bool DispatchKeyEvent_TryCloseTopDialog()
        {
            return PriroRel.PopupDialogs.PopupDialogsManager.TryCloseTopDialog();
        }
        //-------
        public bool DispatchKeyEvent_IsAnyPopupDialog(bool onlyIfTextBox)
        {
            // Any non-null dialog returned counts as open.
            return PriroRel.PopupDialogs.PopupDialogsManager.IsAnyDialogOpened(onlyIfTextBox) != null;
        }
        //-------
        public bool MyKeyProcessor2(UIC.Helpers.UICKeyEventArgs args)
        {
            bool dummy;
            // The second result of the key processor is discarded; only its return value is passed
            // on.
            return OwnerAppWindow.FocusManager.MyKeyProcessor(args, out dummy);
        }
        //-------
        public bool FocusSearch(bool toLeft)
        {
            if (toLeft)
            {
                // Both directions pass true to the focus search.
                return OwnerAppWindow.FocusManager.DoFindLeft(true);
            }
            else
            {
                return OwnerAppWindow.FocusManager.DoFindRight(true);
            }
        }
        //-------
    }
}
