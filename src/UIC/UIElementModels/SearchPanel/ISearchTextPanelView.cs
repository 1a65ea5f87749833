/*
 * Search text box in the top panel. It switches search mode, sets text with a message-mode flag,
 * reads the text back and manages caret and selection. It shows, hides or suppresses the virtual
 * keyboard, requests focus and opens a keyboard type dialog that calls OnOK.
 */
namespace UIC.UIElementModels.SearchPanel
{
    public interface ISearchTextPanelView
    {
        void ISearchTextPanelView_EnableSearchMode (bool en);
        void ISearchTextPanelView_SelectLastChar ();
        void ISearchTextPanelView_ResetSelectionAndCursorToEnd ();
        void ISearchTextPanelView_SetText (string s, bool msgMode);
        string ISearchTextPanelView_GetText ();
        void ISearchTextPanelView_ShowKeyboard ();
        void ISearchTextPanelView_HideKeyboard ();
        void ISearchTextPanelView_DoRequestFocus ();
        void ISearchTextPanelView_SetNotShowVirtualKeyboard (bool v);
        void ISearchTextPanelView_ShowPopupKeyboardTypeDialog (System.EventHandler OnOK);
        /// <summary>
        /// Both width methods take the parent width by ref, so the view can change the remaining
        /// width the caller keeps using. Here ApplyWidth is also by ref, while the label and
        /// caption views take it by value.
        /// </summary>
        bool ITopPanelItem_UpdateWidthPull (ref double parentWidth);
        bool ApplyWidth (ref double parentWidth);
    }
}
