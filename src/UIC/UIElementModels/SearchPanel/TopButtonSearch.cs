/*
 * The search button of the top bar. Outside search mode it opens the search view in NormalChars
 * mode; inside search mode it submits the current text to the active searching implementation.
 */
using UIC.ChannelList.Search;
using UIC.LeftSide;
using UIC.RightSide;
using static TALSALIA.Loc;
using UIC.UIElementModels.TopButtons;


namespace UIC.UIElementModels.SearchPanel
{
    public class TopButtonSearch : TopButtonBase
    {
        SearchTextPanelModel2 _Model;

        public TopButtonSearch(IGroup group, TopButtonsParams prms, SearchTextPanelModel2 m)
            : base(group, prms)
        {
            _Model = m;
        }

        public override string GetImageName()
        {
            return "menu_search";
        }

        public override string GetToolTipText()
        {
            return g.GetString("EPG_Search");
        }

        public override void OnUpdateVisible(ELeftSideMode p, ERightSideMode vmp)
        {
            // Shown only when an implementation exists and asks for the button, and not while
            // search mode and filter mode are both on. Example: with filter mode on, the button is
            // hidden in search mode and shown outside it.
            _bEnabled = (!_Model.IsSearchMode || !_Model.bFilterItemByTextMode) &&
                         _Model.SearchController.SearchingImplementation != null &&
                       _Model.SearchController.SearchingImplementation.ISearchingImplementation_IsNeedSearchButton();
            ApplyVisible();
        }

        public override void OnClick()
        {
            if (_Model.IsSearchMode)
            {
                // In search mode with no implementation, the click does nothing.
                if (_Model.SearchController.SearchingImplementation != null)
                {
                    _Model.SearchController.SearchingImplementation.ISearchingImplementation_OnEnterKey(
                        _Model.SearchText.Text);
                }
            }
            else
            {
                _Model.SearchController.SwitchSearchModeView(SearchState.ESearchMode.NormalChars);
            }
        }
    }
}
