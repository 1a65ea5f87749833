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
        /// <summary>the guide key may be another one in a customized build (BaseCustom.GetDefault_GuideKey)</summary>
        public SwitchToGuide() : base(EAction.Guide, EActionType.Navigation, "guide", "Action_Guide", MyKeycode.Guide)
        {
            var c = TALSALIA.Customization.Manager.Current;
            if (c != null)
                _BindKey_OS = c.GetDefault_GuideKey();
        }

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
