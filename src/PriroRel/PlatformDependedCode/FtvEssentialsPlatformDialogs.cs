using System.Collections.Generic;
using PriroRel.PopupDialogs;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.PlatformDepended;

namespace PriroRel.PlatformDependedCode
{
    /// <summary>
    /// The dialogs the program draws itself: dialog panels in a popup, pick lists and the channel
    /// picker. OS file pickers are left to the platform (none here).
    /// </summary>
    class FtvEssentialsPlatformDialogs : IPlatformDialogs
    {
        public override void PopupBaseUIElementsDlg(ELeftSideMode id, DlgPanelInitParams pip)
        {
            new PopupBaseUIElementsDlg(pip.OwnerAppWindowForPpopup ?? AppWindowsManager.CurrentWindow).Show(id, pip);
        }

        public override void ShowCustomListDlg(List<string> list, int current, string caption, SelectItemEventHandler onSelect, bool notReturnFocusAfterSelect = false)
        {
            new PopupCustomListMenu(AppWindowsManager.CurrentWindow).Show(list, current, caption, null, onSelect, notReturnFocusAfterSelect);
        }

        public override void ShowChannelSelectionDlg(BaseTypes.ChannelID chID, SelectChannelEventHandler SelectChannelEvent)
        {
            new PopupChannelSelectionDlg(AppWindowsManager.CurrentWindow).Show(chID, SelectChannelEvent);
        }
    }
}
