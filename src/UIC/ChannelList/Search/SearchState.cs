/*
 * Remembers the search mode and text so that a search left open when the UI closed can be offered
 * again at the next start. OnModeChange records the live values, OnCloseUI copies them into the
 * previous pair, OnStartUISearch hands that pair out and clears the live values, and OnStopSearch
 * clears everything.
 */
namespace UIC.ChannelList.Search
{
    public class SearchState
    {
        public enum ESearchMode
        {
            Disabled = 0,
            /// <summary>
            /// На RC цифры образуют сразу слова
            /// </summary>
            RcChannelNumbers,

            /// <summary>
            /// На RC цифры образуют сразу буквы
            /// </summary>
            RcCharsByNumbers,

            /// <summary>
            /// Буквы всегда будут сразу
            /// </summary>
            NormalChars,

            Voice,
            Unknow, InputText, RcPropositionNumbers, SystemKeyboard
        }
        ESearchMode _CurrentMode;
        ESearchMode _PrevSearchMode;
        string _LastCurrentText = "";
        string _PrevSearchText = "";

        public ESearchMode CurrentMode
        {
            get { return _CurrentMode; }
        }
        public void OnModeChange(ESearchMode mode, string text)
        {
            // Disabled is not stored, so the last active mode survives and OnCloseUI still sees
            // it; the text is stored in every case.
            if (mode != ESearchMode.Disabled)
            {
                _CurrentMode = mode;
            }
            _LastCurrentText = text;
        }

        public void OnCloseUI()
        {
            this._PrevSearchMode = _CurrentMode;
            this._PrevSearchText = _LastCurrentText;
        }

        public void OnStopSearch()
        {
            _CurrentMode = ESearchMode.Disabled;
            _LastCurrentText = "";
            _PrevSearchText = "";
            _PrevSearchMode = ESearchMode.Disabled;
        }

        public bool OnStartUISearch(out string searchText, out ESearchMode mode)
        {
            // Reports true only for non-empty saved text, but the saved mode is returned either
            // way, and the saved pair is kept for later starts.
            bool res = _PrevSearchText != "";
            searchText = _PrevSearchText;
            mode = _PrevSearchMode;
            _CurrentMode = ESearchMode.Disabled;
            _LastCurrentText = "";
            return res;
        }
    }
}
