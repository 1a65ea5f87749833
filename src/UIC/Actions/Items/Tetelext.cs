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
    /// Teletext of the playing channel on/off.
    /// </summary>
    public class Tetelext : BaseItemAction
    {
        public Tetelext() : base(EAction.Teletext, EActionType.Navigation, "teletext", "Action_Teletext", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var w = ActionsWindow;
            if (w == null || !Main.IsAnyPlayback())
            {
                PlayError(p);
                return;
            }
            if (w.IUIMainApi_VideoPanel_GetMode() == ERightSideMode.Teletext)
                w.IUIMainApi_SwitchMode(ELeftSideMode.None, MultiChannel.PlaybackChannelTypeDetector.GetPlaybackVideoPanelModeOrNone(), new DlgPanelInitParams());
            else
                w.IUIMainApi_SwitchMode(ELeftSideMode.TeletextMenu, ERightSideMode.Teletext, new DlgPanelInitParams());
        }
    }
}
