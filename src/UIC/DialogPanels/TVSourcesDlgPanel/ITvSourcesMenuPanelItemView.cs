/*
 * Declares two contracts. The first lists the dialogs a Diseq tree comparer needs from the
 * platform: confirming channel removal, offering providers for scanning, and showing download
 * progress. The second lists the setters a TV sources menu item view exposes for its caption,
 * description, checked state and error text color.
 */
using System.Collections.Generic;

using UIC.DialogPanels.TVSourcesDlgPanel;
using ExchangeHub;

using UIC.AppWindows;
using UIC.Helpers;
using UIC.LeftSide;


namespace UIC.DialogPanels.TVSourcesDlgPanel
{
    public interface IDiseqTreeComparerDialogs
    {
        bool IDiseqTreeComparerDialogs_RemoveChannelsConfirmation(string msg);

        void IDiseqTreeComparerDialogs_TvSourcesSomeSourcesAddOrUpdate2(string msg, List<Providers.Provider> listForScanner);

        void IDiseqTreeComparerDialogs_ShowDownloadingProgressForm(List<ExchangeHub.Task> list);
    }


    public interface ITvSourcesMenuPanelItemView
    {
        void ITvSourcesMenuPanelItemView_SetCaption(string s);
        void ITvSourcesMenuPanelItemView_SetDesription(string s);
        void ITvSourcesMenuPanelItemView_SetChecked(bool v);
        void ITvSourcesMenuPanelItemView_SetTextColor(bool isError);
    }
}
