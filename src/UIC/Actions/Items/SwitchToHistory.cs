using System;
using System.Collections.Generic;
using BaseEngine;
using TALSALIA.Engines;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.DialogPanels;

namespace UIC.Actions.Items
{
    /// <summary>
    /// Opens the history of played channels.
    /// </summary>
    public class SwitchToHistory : BaseItemAction
    {
        public SwitchToHistory() : base(EAction.History, EActionType.Navigation, "history", "Action_History", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var w = ActionsWindow;
            if (w == null || !global::ChList.ChListHistoryTree.IsNeedHistoryTree())
            {
                PlayError(p);
                return;
            }
            // the history list (HistoryContext is the menu of that list, not the list)
            global::ChList.ChListHistoryTree.CreateHistoryIfNeed();
            global::ChList.ChListHistoryTree.Select();
            MenuModels.MenuPanelFunctions.ShowTvChannelList(w);
        }
    }
}
