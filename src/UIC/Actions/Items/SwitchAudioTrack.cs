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
    /// Next audio track; the static members set a chosen audio or subtitles track.
    /// </summary>
    public class SwitchAudioTrack : BaseItemAction
    {
        public SwitchAudioTrack() : base(EAction.SwitchAudioTrack, EActionType.Sound, "audiotrack", "Action_SwitchAudioTrack", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var list = Main.CurrentGraph_GetAudioStreams(out int cur);
            if (list == null || list.Count < 2)
            {
                PlayError(p);
                return;
            }
            SetAudioTrack(list[(cur + 1) % list.Count]);
        }
        public static void SetAudioTrack(StreamItem item)
        {
            var g = Main.GetCurrentGraph();
            if (g == null || !g.Graph_SetAudioTrack(item))
                return;
            ShowInfoText(item.Text, OSD.OSDManager.ETextInfoType.Audio);
        }
        /// <summary>null turns the subtitles off</summary>
        public static void SetSubtitlesTrack(StreamItem item)
        {
            var g = Main.GetCurrentGraph();
            if (g == null || !g.Graph_SetSubtitlesTrack(item))
                return;
            ShowInfoText(item != null ? item.Text : Loc.g.GetString("Off"), OSD.OSDManager.ETextInfoType.Subtitles);
        }
    }
}
