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
    /// Video zoom one step in; the static members serve the zoom views and gestures.
    /// </summary>
    public class ZoomIn : BaseItemAction
    {
        public ZoomIn() : base(EAction.ZoomIn, EActionType.Video, "zoomin", "Action_ZoomIn", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            SetZoom(GetZoom() + ZoomStep);
        }
        public const int ZoomMin = 50, ZoomMax = 300, ZoomStep = 5;
        /// <summary>zoom of the video in percent (100: no zoom)</summary>
        public static int GetZoom()
        {
            var g = Main.GetCurrentGraph();
            int v = g != null ? g.VideoWindow_GetZoom() : 100;
            return v <= 0 ? 100 : v;
        }
        public static void SetZoom(int v)
        {
            if (v < ZoomMin) v = ZoomMin;
            if (v > ZoomMax) v = ZoomMax;
            var g = Main.GetCurrentGraph();
            if (g == null)
                return;
            g.VideoWindow_SetZoom2(v);
            var ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch != null)
                ch.m_Zoom = (ushort)v;
            CurrentOSD?.OnZoomChanged();
        }
    }
}
