using UIC.ChannelList.Search;
using UIC.AppWindows;
using static UIC.PlatformDepended.API;
using UIC.Helpers;
using VOD;

namespace UIC.RightSide.UicVOD
{
    /// <summary>
    /// Connects the search text panel to the VOD page. Text changes filter the page locally, and an
    /// online request is sent only when the source supports online search.
    /// </summary>
    class VodSearchingImplementation : SearchingImplementationBase
    {
        UicVodPage _VodPage;

        bool bOnlineRequest
        {
            // True only when the source flags include OnlineSearch. It is false while there is no
            // manager or processor.
            get { return UicVodManager._m != null && UicVodManager._m.VodProcessor != null 
                && (UicVodManager._m.VodProcessor.GetSourceFlags() & VOD.EVodSourceFlags.OnlineSearch) == VOD.EVodSourceFlags.OnlineSearch; }
        }

        public VodSearchingImplementation(SearchTextPanelController sc, AppWindow ownerAppWindow, UicVodPage p)
            : base(sc, ownerAppWindow)
        {
            _VodPage = p;
        }

        public override bool ISearchingImplementation_IsNeedSearchButton()
        {
            return true;
        }

        /// <summary>
        /// Enter is ignored for sources without online search. The request uses CurrentText rather
        /// than the txt argument.
        /// </summary>
        public override void ISearchingImplementation_OnEnterKey(string txt)
        {
            if (bOnlineRequest)
            {
                if (_VodPage != null)
                {
                    UicVodManager._m.VodProcessor.SearchRequest(
                        new VodFilterParams() { Name = this.CurrentText });
                }
            }
        }

        public override void ISearchingImplementation_OnSearchButton(UICKeyEventArgs args)
        {
            if (_SearchTextPanelController == null)
                return;

            // While in search mode the button sends the request directly, when the source supports
            // online search. Outside search mode it hands the button to the panel on the UI thread,
            // so the panel can enter search mode.
            if (_SearchTextPanelController.IsSearchMode)
            {
                if (bOnlineRequest)
                    UicVodManager._m.VodProcessor.SearchRequest(
                        new VodFilterParams() { Name = this.CurrentText });
            }
            else
            {
                if (_VodPage != null)
                {
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                        {
                            // Checked again inside the posted action because a disconnect can
                            // clear the controller before the action runs.
                            if (_SearchTextPanelController != null)
                            {
                                _SearchTextPanelController.OnSearchButton(args);
                            }
                        });
                }
            }
        }

        public override void ISearchingImplementation_OnTextChanged(string txt)
        {
            // Keeps the window awake on typing. The page is still null while the base constructor
            // restores the saved search text.
            OwnerAppWindow.IUIMainApi_AnyEventForNotSleep();
            if (_VodPage != null)
            {
                _VodPage.OnSearchTextChanged(txt);
            }

            _SearchTextPanelController.OnAfterTextChanged(false);
        }

        public override void ISearchingImplementation_OnDisconnect()
        {
            base.ISearchingImplementation_OnDisconnect();
            // After disconnect, page callbacks no longer reach the page.
            _VodPage = null;
        }
    }
}
