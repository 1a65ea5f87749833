using System;
using TALSALIA.Engines;

namespace UIC.Actions
{
    /// <summary>
    /// When the playing channel fails (an error status of the current graph), it is started once
    /// more after RetryDelay; a second failure of the same channel is left to the error display.
    /// </summary>
    public class PlaybackErrorHandling
    {
        public static TimeSpan RetryDelay = TimeSpan.FromSeconds(5);
        BaseTypes.ChannelID? _RetriedChannel;

        public PlaybackErrorHandling()
        {
            StaticEngineEvents.TunerStatusChanged += OnTunerStatus;
        }
        void OnTunerStatus(BaseEngine.GraphID graphID, BaseEngine.ENetworkConnectionStatus s, int bufferLevel, int peers)
        {
            if ((int)s >= 0 || !Main.IsCurrentGraphID(graphID))
                return;
            var ch = CurrentChannelStore.UI_GetCurrent_Channel(graphID);
            if (ch == null || (_RetriedChannel.HasValue && _RetriedChannel.Value.CompareIDes(ch.m_ID) == 0))
                return;
            _RetriedChannel = ch.m_ID;
            TALSALIA.UILog.Log("PlaybackErrorHandling: retry " + ch.m_ID);
            System.Threading.Tasks.Task.Delay(RetryDelay).ContinueWith(t => TALSALIA.PlatformDepended.Sync?.UIRunAsync(() =>
            {
                var cur = CurrentChannelStore.UI_GetCurrent_Channel(graphID);
                if (cur != null && cur.m_ID.CompareIDes(ch.m_ID) == 0)
                    Main.SetCurrentChannel(new SetChannelParams(cur));
            }));
        }
    }
}
