/*
 * Connects the search text panel to an EPG searcher: typing and the Enter key both run the same
 * DoSearch, so results follow every text change.
 */
namespace UIC.RightSide.UicEpg;

public class EpgSearchingImplementation : ChannelList.Search.SearchingImplementationBase
{
    EpgListBaseSearcher _Searcher;
	public EpgSearchingImplementation(ChannelList.Search.SearchTextPanelController sc, AppWindows.AppWindow ownerAppWindow, EpgListBaseSearcher searcher) : base(sc, ownerAppWindow)
    {
        _Searcher = searcher;
    }
    public override void ISearchingImplementation_OnEnterKey(string txt)
    {
		ISearchingImplementation_OnTextChanged(txt);
	}
    public override void ISearchingImplementation_OnTextChanged(string txt)
    {
        _Searcher.DoSearch(txt, false);
    }
    /// <summary>
    /// Requests a search button in the panel.
    /// </summary>
    public override bool ISearchingImplementation_IsNeedSearchButton() => true;
    public override void ISearchingImplementation_OnSearchButton(Helpers.UICKeyEventArgs args)
    {
    }
}
