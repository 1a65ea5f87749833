/*
 * A two-stage button in the search bar: while text is present it clears the text, and once the
 * text is empty it leaves search mode. It is enabled only while search mode is on.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UIC.ChannelList.Search;
using UIC.LeftSide;
using UIC.RightSide;
using static TALSALIA.PlatformDepended;
using static TALSALIA.Loc;
using UIC.UIElementModels.TopButtons;

using UIC.Managers;


namespace UIC.UIElementModels.SearchPanel
{
    public class TopButtonSearchClearOrClose : TopButtonBase
    {
        SearchTextPanelModel2 _SearchTextPanelModel;

        public TopButtonSearchClearOrClose(IGroup group, TopButtonsParams prms, SearchTextPanelModel2 m)
            : base(group, prms)
        {
            // Starts disabled until OnUpdateVisible recomputes the flag from the panel's search
            // mode.
            _bEnabled = false;
            _SearchTextPanelModel = m;
        }

        public override string GetImageName()
        {
            return "toolbar_close_osd";
        }

        public override string GetToolTipText()
        {
            return g.GetString("Close");
        }

        public override void OnUpdateVisible(ELeftSideMode p, ERightSideMode vmp)
        {
            _bEnabled = _SearchTextPanelModel.IsSearchMode;
            ApplyVisible();
        }

        public override void OnClick()
        {
            // Null or empty text closes the search by switching the view to Disabled.
            if (String.IsNullOrEmpty(_SearchTextPanelModel.SearchText.Text))
            {
                _SearchTextPanelModel.SearchController.SwitchSearchModeView(SearchState.ESearchMode.Disabled);
            }
            else
            {
                _SearchTextPanelModel.SearchText.Text = "";
                // Focus is requested 300 ms later on a worker thread. The request is posted back
                // through Sync.UIRunAsync so the view is touched on the UI thread.
                Task.Run(()=> {Thread.Sleep(300);
                              Sync.UIRunAsync(() => _SearchTextPanelModel.SearchText.DoRequestFocus()); });
            }
        }
    }
}
