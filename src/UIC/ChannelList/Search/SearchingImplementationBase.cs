/*
 * Base for a search implementation bound to one search text panel controller and one window. The
 * constructor links the controller to this object, forwards the controller's mode changes to the
 * window's search manager, and then registers with that manager, which may restore a saved search
 * right away. Derived classes supply the reactions to text, Enter and the search key.
 */
using System;
using UIC.Actions;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.Managers;
using UIC.RightSide;

namespace UIC.ChannelList.Search
{
    public abstract class SearchingImplementationBase
    {
        protected SearchTextPanelController _SearchTextPanelController;
        public AppWindow OwnerAppWindow;

        public string CurrentText
        {
            // Valid only while connected, since disconnect clears the controller.
            get { return _SearchTextPanelController.Panel.SearchText.Text; }
        }

        public SearchingImplementationBase(SearchTextPanelController sc, AppWindow ownerAppWindow)
        {
            OwnerAppWindow = ownerAppWindow;
            _SearchTextPanelController = sc;
            _SearchTextPanelController.SetOwner(this);
            _SearchTextPanelController.SearchModeChanged += _SearchTextPanelController_SearchModeChanged;
            // Registration comes last because the manager may call
            // ISearchingImplementation_RestoreState at once, and that needs the controller set
            // above.
            OwnerAppWindow.AppWindowSearchManager.ConnectSearchingImplementation(this);
        }

        public virtual void ISearchingImplementation_OnMenu()
        {
            _SearchTextPanelController.Panel.SearchText.ShowPopupKeyboardTypeDialog(OnShowPopupKeyboardTypeDialogResult);
        }

        private void OnShowPopupKeyboardTypeDialogResult(object sender, EventArgs ar)
        {
            // Maps the chosen input type: voice gives InputText, text entered with remote number
            // keys gives RcPropositionNumbers, and anything else gives SystemKeyboard.
            var mode = InputTypeManager.RcKeyboardMode == InputTypeManager.ETextInputType.Voice
                ? SearchState.ESearchMode.InputText
                : InputTypeManager.RcKeyboardMode == InputTypeManager.ETextInputType.TextByRcNumbers
                    ? SearchState.ESearchMode.RcPropositionNumbers
                    : SearchState.ESearchMode.SystemKeyboard;
            _SearchTextPanelController.SwitchSearchModeView(mode, MyKeycode.Unknown);
        }

        public abstract void ISearchingImplementation_OnEnterKey(string txt);

        public abstract void ISearchingImplementation_OnTextChanged(string txt);

        public abstract bool ISearchingImplementation_IsNeedSearchButton();

        public virtual bool ISearchingImplementation_BackPressed()
        {
            // Returns false once disconnected.
            return _SearchTextPanelController != null && _SearchTextPanelController.BackPressed();
        }

        public virtual void ISearchingImplementation_RestoreState(SearchState.ESearchMode mode, string text)
        {
            _SearchTextPanelController.Restore(mode, text);
        }

        /// <summary>
        /// After calling, any activity of SearchingImplementation must be stopped with max fastest.
        /// </summary>
        public virtual void ISearchingImplementation_OnDisconnect()
        {
            // Unsubscribing stops mode reports from reaching the manager after disconnect.
            _SearchTextPanelController.SearchModeChanged -= _SearchTextPanelController_SearchModeChanged;
            if (_SearchTextPanelController != null)
            {
                _SearchTextPanelController.OnDisconnectOwner();
            }

            _SearchTextPanelController = null;
        }

        public abstract void
            ISearchingImplementation_OnSearchButton(UICKeyEventArgs args);

        private void _SearchTextPanelController_SearchModeChanged(SearchState.ESearchMode mode, string text)
        {
            // Passes itself along so the manager can drop reports from an implementation that is
            // no longer current.
            OwnerAppWindow.AppWindowSearchManager.SearchModeChanged(this, mode, text);
        }
    }
}
