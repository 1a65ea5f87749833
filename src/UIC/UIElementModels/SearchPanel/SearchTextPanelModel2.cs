/*
 * Owns the search bar of a top panel: the text box, a clear/close button, a search button, a voice
 * button when VoiceManager.IsPossible(), and optionally a second search button for the OSD
 * toolbar. The children keep a reference back to this object and read IsSearchMode, IsVoiceDialog
 * and bFilterItemByTextMode from it. SetMode and SetVoiceSearchModeForTextBox are therefore the
 * paths that change those states and also refresh the children. The searching itself is done
 * through SearchController.
 */
using System;
using System.Collections.Generic;
using UIC.ChannelList.Search;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.Actions;
using UIC.UIElementModels;
using UIC.UIElementModels.TopButtons;

using UIC.Managers;


namespace UIC.UIElementModels.SearchPanel
{
    public class  SearchTextPanelModel2
    {
        /// <summary>
        /// A public field. Writing it directly skips the child refresh that SetMode performs.
        /// </summary>
        public bool _bSearchMode;
        public bool IsSearchMode
        {
            get
            {
                return _bSearchMode;
            }
        }
        private bool _bVoiceDialog;
        internal bool IsVoiceDialog
        {
            get
            {
                return _bVoiceDialog;
            }
        }
        public SearchTextModel SearchText;

        // кнопка голосового поиска
        public TopButtonVoice VoiceButton;

        // кнопока выхода или очистки
        public TopButtonSearchClearOrClose ClearOrCloseButton;

        // кнопка поиска. Имеется в виду в онлайн ТВ
        public TopButtonSearch SearchButton;
        public TopButtonSearch OsdToolBarTopButtonSearch;

        public bool bFilterItemByTextMode
        {
            get
            {
                return _bFilterItemByText;
            }
        }

        /// <summary>
        /// Replaced by the constructor argument. When it is true, TopButtonSearch hides while
        /// search mode is on.
        /// </summary>
        private bool _bFilterItemByText = true;

        public SearchTextPanelController SearchController;

        public SearchTextPanelModel2(IGroup group, TopButtonsParams buttonsParams, bool bStretchHorizontally, SearchTextPanelController c, bool bFilterMode)
        {
            SearchController = c;
            _bFilterItemByText = bFilterMode;

            SearchText = new SearchTextModel(group, buttonsParams, bStretchHorizontally, this);

            ClearOrCloseButton = new TopButtonSearchClearOrClose( group, buttonsParams, this);
            SearchButton = new TopButtonSearch(group, buttonsParams, this);

            // Without voice support VoiceButton stays null, and every later use checks for that.
            if (VoiceManager.IsPossible())
            {
                VoiceButton = new TopButtonVoice(group, buttonsParams, this);
                // Search mode is still off at this point, so the voice button's enabled flag
                // starts out false.
                VoiceButton.OnUpdateVisible(ELeftSideMode.Unknow, ERightSideMode.Unknow);
            }
        }

        /// <summary>
        /// A separate button instance that shares this model, so both search buttons act on the
        /// same state.
        /// </summary>
        public void CreateOsdInstanceButtons( IGroup group, TopButtonsParams buttonsParams)
        {
            OsdToolBarTopButtonSearch = new TopButtonSearch(group, buttonsParams, this);
        }

        /// <summary>
        /// Appends in a fixed order (text, clear/close, voice, search) and skips null entries. The
        /// caller owns the list, and the items are added after anything it already holds.
        /// </summary>
        public void GetButtons(List<ITopPanelItem> buttons)
        {
            if (SearchText != null)
            {
                buttons.Add(SearchText);
            }
            if (ClearOrCloseButton != null)
            {
                buttons.Add(ClearOrCloseButton);
            }
            if (VoiceButton != null)
            {
                buttons.Add(VoiceButton);
            }
            if (SearchButton != null)
            {
                buttons.Add(SearchButton);
            }
        }

        public void GetOsdButtons(List<ITopPanelItem> buttons)
        {
            if (OsdToolBarTopButtonSearch != null)
            {
                buttons.Add(OsdToolBarTopButtonSearch);
            }
        }

        /// <summary>
        /// The flag is set before any child is refreshed, because the text box and the clear/close
        /// button read IsSearchMode. The voice button only reapplies its current flag, while
        /// clear/close recomputes its flag from IsSearchMode.
        /// </summary>
        public void SetMode(bool en)
        {
            _bSearchMode = en;

            SearchText.EnableSearchMode(IsSearchMode);
            if (VoiceButton != null)
            {
                VoiceButton.ApplyVisible();
            }

            ClearOrCloseButton.OnUpdateVisible(ELeftSideMode.Unknow, ERightSideMode.Unknow);
            ClearOrCloseButton.ApplyVisible();
        }

        /// <summary>
        /// Repeated calls with the same state return early. This stops the text box from saving its
        /// own prompt as the text to restore.
        /// </summary>
        public void SetVoiceSearchModeForTextBox(bool voice)
        {
            if (_bVoiceDialog == voice)
            {
                return;
            }

            _bVoiceDialog = voice;
            SearchText.SetVoiceSearchModeForTextBox(voice);
            if (VoiceButton != null)
            {
                VoiceButton.SetVoiceSearchModeForTextBox(voice);
            }
        }

        /// <summary>
        /// The text box is updated first, then the voice button, which re-enables itself on final
        /// results that are not errors.
        /// </summary>
        public void OnVoiceRecognizedText(VoiceManager.ERecognizedResult result, String text)
        {
            SearchText.OnVoiceRecognizedText(result, text);
            if (VoiceButton != null)
            {
                VoiceButton.OnVoiceRecognizedText(result);
            }
        }
    }
}
