/*
 * Property panel for a YouTube provider with one field that takes a channel or playlist link or
 * plain search text, plus a status line. Applying unchanged text does nothing and returns true.
 * Changed text is added to input history; a strict URL goes to ProvTryYoutubeList and any other
 * text to UpdateToSearchParams. Both calls get AfterUpdate as the callback that shows the
 * provider's caption in the status line.
 */
using System.Text;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class YouTubeProviderProperties : BaseProviderProperties
    {
        UIElementModels.UrlPanelModel _SearchListOrID;

        public YouTubeProviderProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            Providers.YouTubeProvider provider = _Provider as Providers.YouTubeProvider;
            _SearchListOrID = new UIElementModels.UrlPanelModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Link to YouTube channel or playlist"), provider.SearchLineOrURLorID, null, "Options_URL", TALSALIA.Engines.Storage.InputHistory._m.GetHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.YoutubeUrl), null, false, "");
            AddStatusLine();
        }

        public override void AfterCreateLeftPanel()
        {
        }

        public override string GetCustomButtonCaptionOrNull()
        {
            return null;
        }

        void AfterUpdate()
        {
            SetNormalStatus(_Provider.GetCaption());
        }

        protected override bool ApplyProviderParams()
        {
            string urlOrNormalText = _SearchListOrID.GetValueFromUI();
            Providers.YouTubeProvider provider = _Provider as Providers.YouTubeProvider;
            if (provider.SearchLineOrURLorID != urlOrNormalText)
            {
                TALSALIA.Engines.Storage.InputHistory._m.AddHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.YoutubeUrl, urlOrNormalText);
                // An unsupported URL shows an error and returns false; by then the history entry
                // has already been added.
                if (Tools.MyUrl.IsUrlStrict(urlOrNormalText))
                {
                    if (!provider.ProvTryYoutubeList(urlOrNormalText, AfterUpdate))
                    {
                        TALSALIA.PlatformDepended.Dialogs.ErrorMessageBox("This is URL format not supported in current version.");
                        return false;
                    }
                }
                else
                    provider.UpdateToSearchParams(urlOrNormalText, AfterUpdate);
            }

            return true;
        }
    }
}
