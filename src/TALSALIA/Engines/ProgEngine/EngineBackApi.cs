/*
 * Holds the application-side events that engine callbacks are routed into, giving each event its
 * own lock object for adding and removing handlers. The Do… and On… methods turn engine values
 * (packed integers, text records, numeric codes) into typed arguments before raising. Most of them
 * raise on the caller's thread while holding that event's lock. DoChangeTunerState and
 * DoChannelTextInfo2 run on Task.Run, and DoAfterChangeGraph does so on platforms outside its
 * list. OnAddEpgEvent builds EPG events from packed text and forwards them to StaticEngineEvents.
 */
using BaseEngine;
using BaseTypes;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Scheduler;
using EPG.Data;
using LibVLCSharp.Shared;
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using TALSALIA.Customization;
using Tools;

namespace TALSALIA.Engines.ProgEngine
{
    /// <summary>
    /// Поддерживает события c BackAPI
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class EngineBackApi
    {
        /// <summary>
        /// DoNotSupportedChannel casts the engine's int to this enum, so a number without a named
        /// member still passes through as that raw value.
        /// </summary>
        public enum ENotSupportOperation
        {
            TryMediaPlayer = 0,
            TryMediaPlayerPlus2 = 1,
            ExternalPlayer = 2,
            TryExoPlayer = 3,
            TryLibVLC = 4,
            ErrorMessage = 30,
            ErrorMessageAc3 = 31,
        };

        /// <summary>
        /// Each cs… field boxes its own int, so every event has a separate lock object.
        /// </summary>
        object csChannelTextInfo = 1;
        /// <summary>
        /// Adding and removing handlers is locked, but DoChannelTextInfo2 reads this delegate
        /// without taking csChannelTextInfo.
        /// </summary>
        private event OnChannelTextInfoHandler ChannelTextInfo;
        public void ChannelTextInfo_AddEvent(OnChannelTextInfoHandler p)
        {
            lock (csChannelTextInfo)
            {
                ChannelTextInfo += p;
            }
        }
        public void ChannelTextInfo_RemoveEvent(OnChannelTextInfoHandler p)
        {
            lock (csChannelTextInfo)
            {
                ChannelTextInfo -= p;
            }
        }
        public delegate void OnChannelTextInfoHandler(ChannelTextInfo info);

        object csAfterChangeGraph = 1;
        private event OnAfterChangeGraphHandler? OnAfterChangeGraph;
        public void AfterChangeGraph_AddEvent(OnAfterChangeGraphHandler p)
        {
            lock (csAfterChangeGraph)
            {
                OnAfterChangeGraph += p;
            }
        }
        public void AfterChangeGraph_RemoveEvent(OnAfterChangeGraphHandler p)
        {
            lock (csAfterChangeGraph)
            {
                OnAfterChangeGraph -= p;
            }
        }
        /// <summary>
        /// Raised by DoAfterChangeGraph, either synchronously or on a worker task depending on the
        /// platform.
        /// </summary>
        public delegate void OnAfterChangeGraphHandler(GraphID updatedGraphID);

        object csBeforeStopOldChannelOnGraph = 1;
        private event OnBeforeStopOldChannelOnGraphHandler? OnBeforeStopOldChannelOnGraph;
        public void BeforeStopOldChannelOnGraph_AddEvent(OnBeforeStopOldChannelOnGraphHandler p)
        {
            lock (csBeforeStopOldChannelOnGraph)
            {
                OnBeforeStopOldChannelOnGraph += p;
            }
        }
        public void BeforeStopOldChannelOnGraph_RemoveEvent(OnBeforeStopOldChannelOnGraphHandler p)
        {
            lock (csBeforeStopOldChannelOnGraph)
            {
                OnBeforeStopOldChannelOnGraph -= p;
            }
        }
        public delegate void OnBeforeStopOldChannelOnGraphHandler(GraphID updatedGraphID);


        object csSendSubChannels = 1;
        private event OnSendSubChannelsHandler OnSendSubChannels;
        public void SendSubChannelsGraph_AddEvent(OnSendSubChannelsHandler p)
        {
            lock (csSendSubChannels)
            {
                OnSendSubChannels += p;
            }
        }
        public void SendSubChannelsGraph_RemoveEvent(OnSendSubChannelsHandler p)
        {
            lock (csSendSubChannels)
            {
                OnSendSubChannels -= p;
            }
        }
        public delegate void OnSendSubChannelsHandler(GraphID id);

        object csOnUpdateSecondScreenState = 1;
        private event OnUpdateSecondScreenStateHandler OnUpdateSecondScreenState;
        public void OnUpdateSecondScreenStateGraph_AddEvent(OnUpdateSecondScreenStateHandler p)
        {
            lock (csOnUpdateSecondScreenState)
            {
                OnUpdateSecondScreenState += p;
            }
        }
        public void OnUpdateSecondScreenStateGraph_RemoveEvent(OnUpdateSecondScreenStateHandler p)
        {
            lock (csOnUpdateSecondScreenState)
            {
                OnUpdateSecondScreenState -= p;
            }
        }
        /// <summary>
        /// The four sides are unpacked from one UInt64 by DoUpdateSecondScreenState.
        /// </summary>
        public delegate void OnUpdateSecondScreenStateHandler(GraphID id, int left, int top, int right, int bottom);

        object csRequestDownloadClipInPlaceOfRecord = 1;
        private event OnRequestDownloadClipInPlaceOfRecordHandler? OnRequestDownloadClipInPlaceOfRecord;
        public void RequestDownloadClipInPlaceOfRecord_AddEvent(OnRequestDownloadClipInPlaceOfRecordHandler p)
        {
            lock (csRequestDownloadClipInPlaceOfRecord)
            {
                OnRequestDownloadClipInPlaceOfRecord += p;
            }
        }
        public void RequestDownloadClipInPlaceOfRecord_RemoveEvent(OnRequestDownloadClipInPlaceOfRecordHandler p)
        {
            lock (csRequestDownloadClipInPlaceOfRecord)
            {
                OnRequestDownloadClipInPlaceOfRecord -= p;
            }
        }
        /// <summary>
        /// closegraph is true when the engine's param was nonzero.
        /// </summary>
        public delegate void OnRequestDownloadClipInPlaceOfRecordHandler(GraphID id, bool closegraph);

        object csNotSupportedChannel = 1;
        private event OnNotSupportedChannelHandler NotSupportedChannel2;
        public void NotSupportedChannel_AddEvent(OnNotSupportedChannelHandler p)
        {
            lock (csNotSupportedChannel)
            {
                NotSupportedChannel2 += p;
            }
        }
        public void NotSupportedChannel_RemoveEvent(OnNotSupportedChannelHandler p)
        {
            lock (csNotSupportedChannel)
            {
                NotSupportedChannel2 -= p;
            }
        }
        public delegate void OnNotSupportedChannelHandler(string url, string type, ENotSupportOperation operation,
            bool permanent);

        object csUpdateDynamicUrl = 1;
        private event OnUpdateDynamicUrlHandler? UpdateDynamicUrl;
        public void UpdateDynamicUrl_AddEvent(OnUpdateDynamicUrlHandler p)
        {
            lock (csUpdateDynamicUrl)
            {
                UpdateDynamicUrl += p;
            }
        }
        public void UpdateDynamicUrl_RemoveEvent(OnUpdateDynamicUrlHandler p)
        {
            lock (csUpdateDynamicUrl)
            {
                UpdateDynamicUrl -= p;
            }
        }
        /// <summary>
        /// ch is parsed from the engine's text line and is typed as nullable.
        /// </summary>
        public delegate void OnUpdateDynamicUrlHandler(GraphID graphID, Channel0 ch);


        object csOnPlaybackFinished = 1;
        private event OnPlaybackFinishedHandler PlaybackFinished;
        public void OnPlaybackFinished_AddEvent(OnPlaybackFinishedHandler p)
        {
            lock (csOnPlaybackFinished)
            {
                PlaybackFinished += p;
            }
        }
        public void OnPlaybackFinished_RemoveEvent(OnPlaybackFinishedHandler p)
        {
            lock (csOnPlaybackFinished)
            {
                PlaybackFinished -= p;
            }
        }
        public delegate void OnPlaybackFinishedHandler(GraphID gr, int frames, int durationMS, int scale100ms);



        public void DoAfterChangeGraph(Boolean fromProgDVBEngine, GraphID id)
        {
            // On the listed platforms, handlers run synchronously under the lock. On any other
            // platform they run on a Task.Run worker, so the engine call returns before they
            // finish.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB ||
                GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3 ||
                GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF ||
                GlobalCPC.CpcPlatform == ECpcPlatform.Windows_UWP_XBOX ||
                GlobalCPC.CpcPlatform == ECpcPlatform.Android)
            {
                lock (csAfterChangeGraph)
                {
                    if (OnAfterChangeGraph != null)
                        OnAfterChangeGraph(id);
                }
            }
            else
            {
                Task.Run(() =>
                {
                    lock (csAfterChangeGraph)
                    {
                        if (OnAfterChangeGraph != null)
                            OnAfterChangeGraph(id);
                    }
                });
            }
        }

        public void DoBeforeStopOldChannelOnGraph(GraphID id)
        {
            // Handlers run while the lock is held, so an add or remove from another thread waits
            // until they return. Adding or removing from the same thread still works because
            // Monitor locks are reentrant.
            lock (csBeforeStopOldChannelOnGraph)
            {
                if (OnBeforeStopOldChannelOnGraph != null)
                    OnBeforeStopOldChannelOnGraph(id);
            }
        }

        public void DoRequestDownloadClipInPlaceOfRecord(GraphID id, Boolean closeGraph)
        {
            lock (csRequestDownloadClipInPlaceOfRecord)
            {
                if (OnRequestDownloadClipInPlaceOfRecord != null)
                    OnRequestDownloadClipInPlaceOfRecord(id, closeGraph);
            }
        }

        public void DoOnSendSubChannels(GraphID id)
        {
            lock (csSendSubChannels)
            {
                if (OnSendSubChannels != null)
                    OnSendSubChannels(id);
            }
        }

        public void DoUpdateSecondScreenState(GraphID id, UInt64 v)
        {
            lock (csOnUpdateSecondScreenState)
            {
                // Bits 63–48 give left, 47–32 top, 31–16 right and 15–0 bottom. For example,
                // 0x0001000200030004 gives 1, 2, 3, 4.
                if (OnUpdateSecondScreenState != null)
                    OnUpdateSecondScreenState(
                        id,
                        (int)((v >> 48) & 0xffff),
                        (int)((v >> 32) & 0xffff),
                        (int)((v >> 16) & 0xffff),
                        (int)((v >> 0) & 0xffff));
            }
        }

        public void DoChangeTunerState(GraphID graphID, int state, int bufferLevel, int peers)
        {
            // Runs on a worker task, and state is cast directly to ENetworkConnectionStatus.
            Task.Run(() =>
            {
                StaticEngineEvents.DoTunerStatus(graphID, (ENetworkConnectionStatus)state, bufferLevel, peers);
            });
        }

        public void DoNotSupportedChannel(String url, String type, int operation, Boolean permament)
        {
            lock (csNotSupportedChannel)
            {
                // A null url drops the notification even when handlers exist.
                if (url != null && NotSupportedChannel2 != null)
                    NotSupportedChannel2(url, type, (ENotSupportOperation)operation, permament);
            }
        }

        /// <summary>
        /// Static, so it is shared by all instances; it is set on the first EPG event that gets
        /// past the text parsing.
        /// </summary>
        public static Boolean _bDvbEpgPresent = false;

        public void DoChannelTextInfo2(ChannelTextInfo info)
        {
            Task.Run(() =>
            {
                // Copies the delegate before the null check. Any exception from a handler is
                // swallowed, and the remaining handlers in the chain are skipped.
                OnChannelTextInfoHandler call = null;
                call = ChannelTextInfo;
                try
                {
                    if (call != null)
                        call(info);
                }
                catch { }
            });
        }

        public void DoUpdateDynamicUrl(GraphID graphID, string line3)
        {
            lock (csUpdateDynamicUrl)
            {
                // A null line skips the event entirely.
                if (UpdateDynamicUrl != null && line3 != null)
                {
                    Channel0? ch =
                        JniTextConvertor.JniToChannel(line3 == null ? null : line3.ToString());
                    UpdateDynamicUrl(graphID, ch);
                }
            }
        }

        public void OnPlaybackFinished(GraphID gr, int frames, int durationMS, int scale100ms)
        {
            lock (csOnPlaybackFinished)
            {
                if (PlaybackFinished != null)
                    PlaybackFinished(gr, frames, durationMS, scale100ms);
            }
        }

        public void OnAddEpgEvent(int sid, ulong TransponderID, uint devID, int tid, int nid, int content, long utcTime,
            int duataion, string packedText)
        {
            // Builds the channel key and event separately; both are handed to OnAddNewEvent only
            // when every text item parses.
            NewEpgEventParams p = new NewEpgEventParams();
            EpgEvent ev = new EpgEvent();

            try
            {
                p.ChannelID.m_TransponderID = TransponderID;
                p.ChannelID.m_SID = (ushort)sid;
                p.ChannelID.m_DevID.All = devID;
                p.TID = tid;
                p.NID_SourceID = nid;
                p.FromEIT = true;

                // utcTime is a Windows file time (100-ns ticks since 1601 UTC). duataion is
                // integer-divided by 1000, so 5400000 gives DurationSec 5400.
                ev.UtcTimeAsDT = DateTime.FromFileTimeUtc(utcTime);
                ev.DurationSec = duataion / 1000;
                // The cast keeps only the low 16 bits, e.g. 0x12345 becomes 0x2345.
                ev.m_ContentFlags32 = (ushort)content;

                // Items are read in pairs: "tag:first" followed by a second item. For example,
                // ["5:Title","Plot"] gives tag 5 with text "TitlePlot" and lengths 5 and 4; a
                // missing second item counts as "".
                var props = JniTextConvertor.MySplit(packedText == null ? "" : packedText.ToString());
                for (int i = 0; i < props.Count; i++)
                {
                    string p1 = props[i];
                    int pos;

                    pos = p1.IndexOf(':');
                    if (pos < 0)
                    {
                        ProgEngineWrapperManager.LogLine("OnAddEpgEvent Error " + p1);
                        // An item without ':' abandons the whole event: no DoDvbEpgPresent and no
                        // OnAddNewEvent.
                        return;
                    }

                    // The tag is read by SafeToUInt32 from the part of the item before the ':'.
                    uint tag = MyStrings.SafeToUInt32(p1.Substring(0, pos));

                    string t = p1.Substring(pos + 1);
                    // Steps past the second item of the pair, so the loop's own i++ moves on to
                    // the next tag.
                    i++;
                    string t2 = i >= props.Count ? "" : props[i];
                    ev.AddText(new EpgEventText(t + t2, t.Length, t2.Length) { LngID32 = tag });
                }

                // Only the first successfully parsed event raises DoDvbEpgPresent.
                if (!_bDvbEpgPresent)
                {
                    _bDvbEpgPresent = true;
                    StaticEngineEvents.DoDvbEpgPresent();
                }

                if (StaticEngineEvents.OnAddNewEvent != null)
                {
                    StaticEngineEvents.OnAddNewEvent(p, ev);
                }
            }
            catch (Exception ex)
            {
                // On any exception the event is logged and not delivered.
                ProgEngineWrapperManager.LogLine("Crash in OnAddEpgEvent: " + ex.ToString());
            }
        }

    }
}
