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
    /// Opens the program guide.
    /// </summary>
    public class SwitchToGuide : BaseItemAction
    {
        public SwitchToGuide() : base(EAction.Guide, EActionType.Navigation, "guide", "Action_Guide", MyKeycode.Guide) { }

        public override void Execute(ExecuteParam p)
        {
            ShowGuide(false);
        }
        /// <summary>
        /// Opens the guide of the current window (the list form when listMode, else the form the
        /// guide settings choose).
        /// </summary>
        public static void ShowGuide(bool listMode)
        {
            var w = ActionsWindow;
            if (w == null)
                return;
            var mode = listMode ? ERightSideMode.EPG_List : OptionsElements.EpgGridSettings.EpgMode(w);
            w.ChannelListState?.SetEpgMode(true);
            w.IUIMainApi_SwitchMode(mode == ERightSideMode.EPG_List ? ELeftSideMode.ChannelList_TvRadio : ELeftSideMode.None, mode, new DlgPanelInitParams());
        }
    }
}
