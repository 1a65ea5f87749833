/*
 * Wraps the search text box view as an item of the top panel. It passes text, focus, keyboard and
 * selection calls on to the view. During voice input it swaps the text for a prompt and restores
 * it afterwards, and it applies recognized speech. Width negotiation through
 * ITopPanelItem_UpdateWidthPull only runs while the owning SearchTextPanelModel2 is in search
 * mode.
 */
using System;
using System.Text;

using TALSALIA.Helpers;
using static TALSALIA.Loc;
using UIC.ChannelList.Search;
using UIC.UIElementModels.TopButtons;
using UIC.Helpers;

using UIC.Managers;

namespace UIC.UIElementModels.SearchPanel
{
    public class SearchTextModel: ITopPanelItem
    {
        private ISearchTextPanelView _View;

        public bool bStretchHorizontally;
        public AppWindows.AppWindow OwnerAppWindow;

        public SearchTextPanelModel2 SearchTextPanelModel;

        /// <summary>
        /// The setter writes through the view with the second argument false, the same flag used
        /// when text is restored after voice mode.
        /// </summary>
        public string Text
        {
            get
            {
                return _View.ISearchTextPanelView_GetText();
            }
            set
            {
                _View.ISearchTextPanelView_SetText(value, false);
            }
        }

        /// <summary>
        /// The text saved when voice mode starts and put back when it ends.
        /// </summary>
        private String _OldEditTextText = "";

        //   bStretchHorizontally - true, если SearchText в своей группе одна и больше
        //                          функционально никаких элементов нет
        public SearchTextModel( IGroup group, TopButtonsParams buttonsParams, bool bStretchHorizontally, SearchTextPanelModel2 searchTextPanelModel  )
        {
            OwnerAppWindow = buttonsParams.OwnerAppWindow;
            this.bStretchHorizontally = bStretchHorizontally;
            // The view is created before SearchTextPanelModel is assigned, so nothing reached from
            // this factory call may use that field yet.
            _View = UIElementModelsViewCreator.Factory.CreateSearchTextPanelView(group, this);
            this.SearchTextPanelModel = searchTextPanelModel;
        }

        /// <summary>
        /// Entering voice mode saves the current text and shows the localized prompt with the flag
        /// true; leaving restores the saved text. Entering twice in a row would save the prompt
        /// itself, which SearchTextPanelModel2 prevents by ignoring repeated states.
        /// </summary>
        public void SetVoiceSearchModeForTextBox(bool voice)
        {
            if (voice)
            {
                _OldEditTextText = _View.ISearchTextPanelView_GetText();
                _View.ISearchTextPanelView_SetText( g.GetString("Speak now"), true);
            }
            else
            {
                _View.ISearchTextPanelView_SetText( _OldEditTextText, false);
            }
        }
        
        /// <summary>
        /// Every result other than Error, including intermediate ones, replaces the text, and a
        /// null text becomes empty. Focus is requested and the keyboard hidden in every case, even
        /// on Error.
        /// </summary>
        public void  OnVoiceRecognizedText(VoiceManager.ERecognizedResult result, String text)
        {
            if (result != VoiceManager.ERecognizedResult.Error)
            {
                _View.ISearchTextPanelView_SetText(text == null ? "" : text, false);
            }

            _View.ISearchTextPanelView_DoRequestFocus();
            _View.ISearchTextPanelView_HideKeyboard();
        }

        public void SelectLastChar()
        {
            _View.ISearchTextPanelView_SelectLastChar();
        }

        public void ResetSelectionAndCursorToEnd()
        {
            _View.ISearchTextPanelView_ResetSelectionAndCursorToEnd();
        }

        public void ShowKeyboard()
        {
            _View.ISearchTextPanelView_ShowKeyboard();
        }

        public void HideKeyboard()
        {
            _View.ISearchTextPanelView_HideKeyboard();
        }

        public void DoRequestFocus()
        {
            _View.ISearchTextPanelView_DoRequestFocus();
        }

        public void SetNotShowVirtualKeyboard(bool v)
        {
            _View.ISearchTextPanelView_SetNotShowVirtualKeyboard(v);
        }

        public void ShowPopupKeyboardTypeDialog(EventHandler OnOK)
        {
            _View.ISearchTextPanelView_ShowPopupKeyboardTypeDialog(OnOK);
        }

        public void EnableSearchMode(bool enable)
        {
            _View.ISearchTextPanelView_EnableSearchMode(enable);
        }

        public bool ApplyWidth(ref double parentWidth)
        {
            return _View.ApplyWidth(ref parentWidth);
        }

        /// <summary>
        /// Outside search mode this returns false without consulting the view.
        /// </summary>
        public bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
        {
            if (!SearchTextPanelModel.IsSearchMode)
            {
                return false;
            }
            return _View.ITopPanelItem_UpdateWidthPull(ref parentWidth);
        }

        /// <summary>
        /// Returns false unconditionally, so this item never takes focus through the top panel.
        /// </summary>
        public bool ITopPanelItem_RequestFocusIfVisible()
        {
            return false;
        }

        public void ITopPanelItem_UpdateAfterScale()
        {
        }

        public void OnDestroy()
        {
        }
    }
}
