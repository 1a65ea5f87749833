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
    /// Back to the channel played before the current one.
    /// </summary>
    public class LastChannel : BaseItemAction
    {
        public LastChannel() : base(EAction.LastChannel, EActionType.ChangeChannel, "lastch", "Action_LastChannel", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            if (!DoLast())
                PlayError(p);
        }
        static bool DoLast()
        {
            string r = TALSALIA.Engines.Storage.ChannelsHistory._m.DoLastChannel();
            return r == null || r.IndexOf('!') < 0;
        }
        /// <summary>
        /// From a guide or list back to the video of the playing channel; with nothing playing, the
        /// last channel is started.
        /// </summary>
        public static void BackToChannelClick()
        {
            var w = ActionsWindow;
            if (w == null)
                return;
            if (Main.IsAnyPlayback())
                w.IUIMainApi_SwitchMode(ELeftSideMode.None, MultiChannel.PlaybackChannelTypeDetector.GetPlaybackVideoPanelModeOrNone(), new DlgPanelInitParams());
            else if (!DoLast())
                PlatformDepended.API.UiSounds?.PlayError();
        }
    }
}
