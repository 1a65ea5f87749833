/*
 * Wraps a native playback engine that is reached only through the static
 * IEnginePlatformApi.g_EnginePlatformApi instance. Graph is an abstract per-graph handle: each of
 * its calls forwards the graph's GraphID to one platform function. RecordProcessID, CurrentGraph,
 * AllGraphs, StaticEngine and StaticDevice do the same for recordings, the current graph, all
 * graphs, the whole engine and tuner devices. Many platform results come back as strings, which
 * JniTextConvertor turns into objects; the recording-start reply is split here. The platform
 * instance must be set before use, because only StaticEngine.Finalization, IsAnyRecording and
 * IsAnyRecording2 check it for null.
 */
using System;
using System.Collections.Generic;
using TALSALIA.Engines;
using TALSALIA.Engines.ProgEngine;
using BaseEngine;
using BaseTypes;
using System.Runtime.InteropServices;
using BaseEngine.VideoSurface;

namespace BaseEngine {

        /// <summary>
        /// Base for engine-specific graphs. Most methods forward to the platform with this graph's
        /// ID, while the virtual ones with empty or constant bodies give defaults for derived
        /// classes to replace. The abstract members must be supplied by each engine.
        /// </summary>
        public abstract class Graph
        {
                /// <summary>
                /// Key passed to every platform call this graph makes. ID and m_ID are read on
                /// every call, so after XtvSetGraphID all later calls go to the new graph.
                /// </summary>
                protected    GraphID             m_ID;
                /// <summary>
                /// True only between XtvGraph_BeforeSetChannel and XtvGraph_AfterSetChannel. It is
                /// protected so derived classes can tell that a channel switch is in progress.
                /// </summary>
                protected  bool                bSkipStateUpdateInSetChannelTime;
                /// <summary>
                /// Becomes true when XtvGraph_BeforeStop runs or when XtvGraph_BeforeSetChannel
                /// gets a null channel. It goes back to false when a non-null channel is about to
                /// be set.
                /// </summary>
                bool                _bStoped  = false;
                /// <summary>
                /// One reference count shared by every graph in the process, used by
                /// ApSpecterEnable to turn the spectrum on and off.
                /// </summary>
                static int          ApSpecterEnableCounter = 0;

                    public Graph                         (GraphID id)
                {
                        m_ID                        = id;
                }

                public GraphID  ID
                {
                        get
                        {
                                return m_ID;
                        }
                }

                public bool                 Select ()
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_Select (ID);
                }

                public abstract RecordPossibility   GetRecordPossibility ();

                public virtual bool                 Close ()
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_Close (ID);
                }


                /// <summary>
                /// Uses the special all-graphs ID, so a single platform call closes every graph
                /// instead of one.
                /// </summary>
                public static void                  CloseAllGraphs ()
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_Close (GraphID.ForAllGraphs ());
                }


                /// <summary>
                /// Mirrors the integer codes returned by the platform pause call.
                /// </summary>
                public enum EPauseResult
                {
                        Error                       = -1,
                        Run                         = 0,
                        Paused                      = 1
                }

                /// <summary>
                /// The raw platform integer is cast straight to EPauseResult, so a value other than
                /// -1, 0 or 1 gives an unnamed enum value instead of an error.
                /// </summary>
                public virtual EPauseResult         Pause ()
                {
                        return (EPauseResult)IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_Pause (ID);
                }

                public virtual bool                 IsPaused ()
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_IsPaused (ID);
                }

                public virtual Channel0             GetCurrentChannel ()
                {
                        return JniTextConvertor.JniToChannel (IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_GetChannel (ID));
                }

                /// <summary>
                /// The state query is keyed by the graph's raw ID cast to UInt32 rather than by the
                /// GraphID object, and the returned string is converted by JniTextConvertor.
                /// </summary>
                public MediaChannelStatus           GetMediaChannelStatus()
                {
                        return JniTextConvertor.JniToMediaChannelStatus (IEnginePlatformApi.g_EnginePlatformApi.EnAPI_ThGetState ((UInt32) ID.UnsafeID, IEnginePlatformApi.EStateMode.MediaChannelStatus));
                }

                /// <summary>
                /// The base class has no start time and returns DateTime.MinValue; derived graphs
                /// that know the channel start time override this.
                /// </summary>
                public virtual DateTime             GetUtcStartChannelTime ()
                {
                        return DateTime.MinValue;
                }


                /// <summary>
                /// Starts a recording on this graph. The platform replies with null on failure,
                /// "accesserror" when access is denied, or a "recordId||fileName" string. The out
                /// and ref values are reset first, so callers see Error and an empty name unless a
                /// reply changes them. A non-null result is returned only when the reply contains
                /// the separator after at least one character.
                /// </summary>
                public RecordProcessID              StartRecord(string name, out string resultFileName, ref ERecordResult rr, bool isManual, bool useUiReceiver, TimeSpan clipDurationOr0, int finalAction = 0)
                {
                    RecordProcessID         retVal              = null;
                    resultFileName                      = "";
                    rr                                  = ERecordResult.Error;
                    // The clip length is truncated to whole seconds, so 90.7 s becomes 90 and a
                    // zero TimeSpan gives 0.
                    Int32                   clipSec             = (Int32)clipDurationOr0.TotalSeconds;
                    string                  s                   = IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Record_ThStart (ID, name, isManual, clipSec, finalAction, useUiReceiver);
                    if (s != null)
                    {
                        // The match ignores case, so "AccessError" and "ACCESSERROR" are both
                        // treated as an access error.
                        if (s.ToLower () == "accesserror")
                            rr = ERecordResult.AccessError;
                        else
                        {
                            // Any other non-null reply counts as success, even if it has no
                            // separator. In that case rr is OK but the method returns null and
                            // resultFileName stays empty.
                            rr = ERecordResult.OK;
                            // For example, the reply "7||clip.ts" has its separator at index 1.
                            // That gives a record ID of 7 and a file name of "clip.ts".
                            int          index               = s.IndexOf ("||");
                            if (index > 0)
                            {
                                resultFileName              = s.Substring(index + 2);
                                int          recordID;
                                // If the part before the separator is not a number, TryParse
                                // leaves recordID at 0 and a RecordProcessID with ID 0 is still
                                // built.
                                Int32.TryParse (s.Substring (0, index), out recordID);
                                retVal                      = new RecordProcessID (ID, recordID);
                            }
                        }
                    }
                    return retVal;
                }

                /// <summary>
                /// Asks the platform for any recording ID on this graph, where zero means none. Any
                /// exception from the platform is caught and reported as null, the same as no
                /// recording.
                /// </summary>
                public RecordProcessID              IsAnyRecordingInGraph ()
                {
                        try
                        {
                                IntPtr                  id                  = IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_GetObject (ID, IEnginePlatformApi.EObjectType.AnyRecordID);
                                if (id == IntPtr.Zero)
                                        return null;
                                return new RecordProcessID (ID, (Int32)id);
                        }
                        catch (Exception)
                        {
                                return null;
                        }
                }

                /// <summary>
                /// Works like IsAnyRecordingInGraph but asks for the manual recording ID and has no
                /// try block, so platform exceptions reach the caller.
                /// </summary>
                public RecordProcessID              GetManualRecordProcessID ()
                {
                        IntPtr                      id                  = IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_GetObject (ID, IEnginePlatformApi.EObjectType.ManualRecordID);
                        if (id == IntPtr.Zero)
                                return null;
                        return new RecordProcessID (ID, (Int32)id);
                }

                public DeviceID                     GetDeviceID ()
                {
                        // The device ID comes back through the generic object query as a
                        // pointer-sized value and is narrowed to UInt32.
                        return new DeviceID ((UInt32)IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_GetObject(ID, IEnginePlatformApi.EObjectType.DeviceID));
                }

#pragma warning disable CA1416 // Проверка совместимости платформы

                public IntPtr                       SetSourfaceOfParentWnd (IntPtr v, string debugStr)
                {
                    var surface                     = new VideoSurfaceWrapper ((object)v, v, false);
                    IntPtr retVal                       = IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_SetSurfaceOrParentWnd (m_ID, surface, debugStr);
                    return retVal;
                }

#pragma warning restore CA1416 // Проверка совместимости платформы



                public void                         Video_MoveWindow (int x, int y, int w, int h, bool needToForeground)
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_Video_MoveWindow (m_ID, x, y, w, h, needToForeground);
                }

                public bool                         IsVideoWindowPressent ()
                {
                        // The platform signals presence with any non-zero pointer.
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_GetObject (ID, IEnginePlatformApi.EObjectType.IsVideoWindowPresentTmp) != IntPtr.Zero;
                }

                public virtual int                  VideoWindow_GetZoom ()
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_GetParam (ID, IEnginePlatformApi.EVideoParamID.Zoom);
                }

                public virtual void                 VideoWindow_SetZoom2 (int v)
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_SetParam (ID, IEnginePlatformApi.EVideoParamID.Zoom, v);
                }


                public virtual Ratio                VideoWindow_GetRatio ()
                {
                        // The platform returns the ratio as an integer, which is narrowed to
                        // UInt16 before it is wrapped. VideoWindow_SetRatio sends r.Value back
                        // through the same parameter.
                        return new Ratio ((UInt16)IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_GetParam (ID, IEnginePlatformApi.EVideoParamID.Ratio));
                }

                public virtual void                 VideoWindow_SetRatio (Ratio r)
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_SetParam (ID, IEnginePlatformApi.EVideoParamID.Ratio, r.Value);
                }


                public virtual ELetterBox           VideoWindow_GetLetterBox ()
                {
                        return (ELetterBox) IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_GetParam (ID, IEnginePlatformApi.EVideoParamID.LetterBox);
                }

                public          virtual void        VideoWindow_SetLetterBox (ELetterBox lb)
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_SetParam (ID, IEnginePlatformApi.EVideoParamID.LetterBox, (int)lb);
                }


                public virtual E3DFormat            VideoWindow_Get3DFormat ()
                {
                        return (E3DFormat) IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_GetParam (ID, IEnginePlatformApi.EVideoParamID.Format3D);
                }

                public virtual void                 VideoWindow_Set3DFormat (E3DFormat lb)
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_SetParam (ID, IEnginePlatformApi.EVideoParamID.Format3D, (int)lb);
                }

                /// <summary>
                /// Writes 1 or 0 into this graph's Format3D video parameter.
                /// AllGraphs.ResetParentControlDialogMode writes 0 into the same parameter with
                /// GraphID.Invalid().
                /// </summary>
                public virtual void                 ParentControlDialogMode (bool en)
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_SetParam (ID, IEnginePlatformApi.EVideoParamID.Format3D, en ? 1 : 0);
                }

                /// <summary>
                /// Static, so it acts on GraphID.Current() rather than on any Graph instance.
                /// SetParallax does the same.
                /// </summary>
                public static int                   GetParallax ()
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_GetParam (GraphID.Current (), IEnginePlatformApi.EVideoParamID.Parallax);
                }

                public static void                  SetParallax (int v)
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_SetParam (GraphID.Current (), IEnginePlatformApi.EVideoParamID.Parallax, v);
                }


                public virtual MediaProperties      GetMediaProperties (bool isShort)
                {
                        // The base version ignores this instance and queries the current graph.
                        // When isShort is false it passes 0, which is
                        // EGetMediaPropertiesDetaisl.Long.
                        return CurrentGraph.GetMediaProperties (isShort ? CurrentGraph.EGetMediaPropertiesDetaisl.Short : 0);
                }

                public virtual string               CreateScreenShot (string fname)
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_CreateScreenShot (ID, fname);
                }

                public object                       GetTag ()
                {
                        IntPtr                      v                   = IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_GetObject (ID, IEnginePlatformApi.EObjectType.Tag);
                        if (v == IntPtr.Zero)
                                return null;
                        // Turns the stored pointer back into the GCHandle made by SetTag and
                        // returns its target. A zero pointer means no tag was stored and gives
                        // null.
                        GCHandle                    hnd                 = (GCHandle)v;
                        return hnd.Target;
                }

                public void                         SetTag (object v)
                {
                        // Pins nothing, but allocates a normal GCHandle that keeps v reachable
                        // while the platform holds the handle. GetTag reads the same handle back.
                        GCHandle                    hnd                 = GCHandle.Alloc (v);
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_SetObject (ID, IEnginePlatformApi.EObjectType.Tag, (IntPtr)hnd);
                }

                public virtual bool                 Scanner_UpdateCurrentChannelFromPlayTimePmtTable ()
                {
                        // The base graph cannot refresh the channel from the playback PMT table,
                        // so it reports false.
                        return false;
                }

                public AdditionStreamUrlCollection  GetSubChannels ()
                {
                        return JniTextConvertor.JniToAdditionStreamUrlCollection (IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_GetSubChannels (m_ID.UnsafeID));
                }

                public void                         UpdateChannelParameters (Channel ch)
                {
                        // Sends the serialized channel with mode UpdateChannelCaption and zero or
                        // null for all other arguments. The changed flag is read and then ignored.
                        // UpdateChannelLngStreams is the same call with mode
                        // UpdateChannelLngStreams.
                        string      sch             = JniTextConvertor.JniFromChannel (ch);
                        bool outIsReallyChanged;
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_SetChannel(ID, sch, null, null, 0, ESetChildChannelMode.UpdateChannelCaption, 0, 0, out outIsReallyChanged);
                }

                public void                         UpdateChannelLngStreams (Channel ch)
                {
                        string      sch             = JniTextConvertor.JniFromChannel (ch);
                        bool outIsReallyChanged;
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_SetChannel(ID, sch, null, null, 0, ESetChildChannelMode.UpdateChannelLngStreams, 0, 0, out outIsReallyChanged);
                }

                public virtual bool                 NavChangePosition (TimeSpan seconds, bool isOffset, int generation)
                {
                        // The position is truncated to whole seconds, so 1.9 s becomes 1 and -1.9
                        // s becomes -1. isOffset and generation are passed through as given.
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_ChangePosition (m_ID, (int)seconds.TotalSeconds, isOffset, generation);
                }


                public static void                    ApParams_SetBands (Int32 master, Int32[] b)
                {
                        // Static and not tied to a graph. b must hold at least 10 values, or an
                        // IndexOutOfRangeException is thrown; any values after index 9 are
                        // ignored.
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_AP_Equalizer_SetBands (master, b[0], b[1], b[2], b[3], b[4], b[5], b[6], b[7], b[8], b[9]);
                }


                public static void                  ApParams_SetSettings (bool enabled, bool agcEnabled, int agcPeriudMS, bool agcFirstPeriud)
                {

                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_AP_SetSettings (enabled, agcEnabled, agcPeriudMS, agcFirstPeriud);
                }

                public static bool                   ApSpecterEnable (bool en)
                {
                        // Reference-counted across callers, so the platform is called only on the
                        // first enable and the last disable. Example: enable moves the count 0→1
                        // and calls the platform, enable again moves it 1→2 and returns true,
                        // disable moves it 2→1 and returns true, and disable again moves it 1→0
                        // and calls the platform. Any call that does not reach the platform
                        // returns true.
                        if (en)
                        {
                                if (ApSpecterEnableCounter++ == 0)
                                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_AP_Specter_Enable(en);
                        }
                        else
                        {
                                if ((--ApSpecterEnableCounter) == 0)
                                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_AP_Specter_Enable(en);
                        }
                        return true;
                }

                public static Int32[]                   ApSpecterGetValues (int count, int max)
                {
                        // A null reply from the platform gives null. Otherwise the string is
                        // parsed into count values.
                        string          s               = IEnginePlatformApi.g_EnginePlatformApi.EnAPI_AP_Specter_GetValues (count, max);
                        if (s == null)
                                return null;
                        return          JniTextConvertor.String2SpecterValues (s, count);
                }


                public virtual List <StreamItem>            Graph_GetAudioStreams (out int current)
                {
                        // Base graphs have no track list, so they return an empty list with
                        // current set to -1. Graph_GetSubtitles does the same.
                        current                             = -1;
                        return new List <StreamItem> ();
                }

                public virtual List <StreamItem>            Graph_GetSubtitles (out int current)
                {
                        current                             = -1;
                        return new List <StreamItem> ();
                }

                public virtual bool                         Graph_SetSubtitlesTrack (StreamItem item)
                {
                        // A null item turns subtitles off. Otherwise subtitles are turned on for
                        // the stream's ID, and the third flag is true only when the stream's
                        // m_SubType is 1.
                        if (item == null)
                                return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_SetSubtitles (false, 0, false);
                        bool b = item.LngStream.m_SubType == 1;
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_SetSubtitles (true, item.LngStream.ID, b);
                }

                public virtual bool                         Graph_SetAudioTrack (StreamItem item)
                {
                        // A null item returns false without calling the platform. Otherwise the
                        // stream type and ID select the audio PID on this graph.
                        if (item == null)
                                return false;
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_SetAudioPid(ID, (int)item.LngStream.m_StreamType, item.LngStream.ID);
                }

                public virtual void                         Graph_SetVolume (float volume, float volumeLine)
                {
                        // volumeLine is scaled to a whole percentage by truncation, so 0.756
                        // becomes 75.
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_SetVolume_loc((int)(volumeLine * 100));
                }

                /// <summary>
                /// Re-targets this object to another graph, and every later call uses the new ID.
                /// </summary>
                public void                         XtvSetGraphID (GraphID id)
                {
                        m_ID                            = id;
                }

                public virtual void                 XtvGraph_BeforeSetChannel (Channel ch)
                {
                        // Sets the switch flag and records whether the switch is actually a stop,
                        // meaning a null channel. XtvGraph_AfterSetChannel must follow to clear
                        // the flag.
                        bSkipStateUpdateInSetChannelTime    = true;
                        _bStoped                            = ch == null;
                }

                public virtual void                 XtvGraph_AfterSetChannel ()
                {
                        bSkipStateUpdateInSetChannelTime    = false;
                }

                protected void                      XtvGraph_BeforeStop ()
                {
                        _bStoped                            = true;
                }



                public abstract IBaseEngine         XtvGraph_GetEngine ();

                public abstract void                XtvGraph_UpdateTimeShiftStatus (ref TimeShiftStatus tss);


                /// <summary>
                /// The base answer is false; engines that support picture-in-picture override it.
                /// The next two virtual members likewise give an empty playback info and no
                /// equalizer.
                /// </summary>
                public virtual bool                 IsPipSupported ()
                {
                        return false;
                }

                internal virtual GraphPlaybackInfo  XtvGraph_GetGraphPlaybackInfo (bool force)
                {
                        return new GraphPlaybackInfo ();
                }

                public virtual IEqualizerImplementation         XtvGraph_GetEqualizer (bool force, out bool isPossibleNow)
                {
                        // No equalizer is available by default, so the result is null and
                        // isPossibleNow is false.
                        isPossibleNow                       = false;
                        return null;
                }

                public abstract void                XtvGraph_SetVideoWindowController (IVideoWindowController ipi);

                public abstract IVideoWindowController        XtvGraph_GetVideoWindowController ();
        }


    /// <summary>
    /// Plain pair of an equalizer preset's name and its Int16 ID.
    /// </summary>
    public class    CommonEqPreset
        {
                public string       Name;
                public Int16        ID;
                public CommonEqPreset (string n, Int16 id)
                {
                        Name                            = n;
                        ID                              = id;
                }
        }


        /// <summary>
        /// Identifies one recording by its graph and record number. Status and stop requests are
        /// sent to the platform with both values.
        /// </summary>
        public class RecordProcessID
        {
                protected GraphID       _GraphID;
                protected Int32         _RecordID;

                public                  RecordProcessID                 (GraphID graphID, Int32 recordID)
                {
                        _GraphID                    = graphID;
                        _RecordID                   = recordID;
                }

                public Int32            GetID ()
                {
                        return _RecordID;
                }

                public GraphID          GetGraphID ()
                {
                        return _GraphID;
                }

                public virtual bool     IsSame (RecordProcessID id)
                {
                        // Compares only the record numbers, so two IDs from different graphs that
                        // share a number count as the same. id must not be null.
                        return (this._RecordID == id._RecordID);
                }


                public virtual RecordStatus GetStatus ()
                {
                    // Passes this object along so that the parsed RecordStatus can point back to
                    // the recording it describes.
                    return JniTextConvertor.String2RecordStatus (IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Record_GetState (_GraphID, _RecordID), this);
                }


                public virtual bool     Stop ()
                {
                        // The platform call's outcome is not checked, and the method always
                        // reports true.
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Record_ThStop (_GraphID, _RecordID);
                        return true;
                }


                /// <summary>
                /// Asks across all graphs whether any recording exists. A missing platform instance
                /// or any exception gives false.
                /// </summary>
                public static bool      IsAnyRecording ()
                {
                        IEnginePlatformApi   peng              = IEnginePlatformApi.g_EnginePlatformApi;
                        if (peng == null)
                                return false;
                        try
                        {
                                return peng.EnAPI_Graph_GetObject (GraphID.ForAllGraphs (), IEnginePlatformApi.EObjectType.AnyRecordID) != IntPtr.Zero;
                        }
                        catch (Exception)
                        {
                                return false;
                        }
                }

                /// <summary>
                /// Like IsAnyRecording, but returns the found recording's ID, or null in the same
                /// failure cases.
                /// </summary>
                public static RecordProcessID   IsAnyRecording2 ()
                {
                        IEnginePlatformApi   peng              = IEnginePlatformApi.g_EnginePlatformApi;
                        if (peng == null)
                                return null;
                        try
                        {
                                IntPtr              id                  = peng.EnAPI_Graph_GetObject(GraphID.ForAllGraphs(), IEnginePlatformApi.EObjectType.AnyRecordID);
                                if (id == IntPtr.Zero)
                                        return null;
                                // The ID is built with the all-graphs ID instead of the graph that
                                // owns the recording, so GetStatus and Stop on it address the
                                // platform through that all-graphs ID.
                                return new RecordProcessID (GraphID.ForAllGraphs (), (Int32)id);
                        }
                        catch (Exception)
                        {
                                return null;
                        }
                }
        }


        /// <summary>
        /// Parsed snapshot of a recording's state, filled by JniTextConvertor from the platform
        /// state string.
        /// </summary>
        public class RecordStatus
        {
                public DateTime                 m_UtcStartTime;
                public long                     m_FreeOnDisk;
                public long                     m_FileSize;
                public string                   m_FileName;
                public DateTime                 m_UtcFinishTime;
                public TALSALIA.Scheduler.ESchedulerCommand          m_FinishCommand;
                public bool                     m_bPossibleForRename;
                public RecordProcessID          m_RecordProcessID;
        }


        /// <summary>
        /// Answer from GetRecordPossibility: whether the graph is recording, whether it can record
        /// or download, and the clip URL and extension.
        /// </summary>
        public class RecordPossibility
        {
                public bool                     m_bIsRecodingNow;
                public bool                     m_bPossibleRecord;
                public bool                     m_bPossibleDownload;
                public string                   m_ClipUrl;
                public string                   m_ClipExt;
        }



        public class RemoteControl
        {
                public RemoteControl ()
                {

                }
        }


        /// <summary>
        /// Static queries that address GraphID.Current() or a fixed state ID of 0 rather than a
        /// Graph instance.
        /// </summary>
        public class CurrentGraph
        {
                public static Channel0              GetCurrentChannel2 ()
                {
                        return JniTextConvertor.JniToChannel (IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_GetChannel (GraphID.Current ()));
                }

                /// <summary>
                /// Long is 0, so a plain 0 cast to this type means Long.
                /// </summary>
                public enum EGetMediaPropertiesDetaisl
                {
                        Long = 0,
                        Short,
                        Video
                }

                /// <summary>
                /// Chooses the platform state mode: Short and Video both map to MediaParamsShort,
                /// and Long or any other value keeps MediaParamsLong. A null reply is turned into
                /// an empty string before it is parsed.
                /// </summary>
                public static MediaProperties     GetMediaProperties (EGetMediaPropertiesDetaisl det)
                {
                        IEnginePlatformApi.EStateMode mode          = IEnginePlatformApi.EStateMode.MediaParamsLong;
                        switch (det)
                        {
                                case EGetMediaPropertiesDetaisl.Short:
                                        mode                        = IEnginePlatformApi.EStateMode.MediaParamsShort;
                                        break;
                                case EGetMediaPropertiesDetaisl.Video:
                                        mode = IEnginePlatformApi.EStateMode.MediaParamsShort;
                                        break;
                        }
                        string         m                            = IEnginePlatformApi.g_EnginePlatformApi.EnAPI_ThGetState ((uint)GraphID.Current ().UnsafeID, mode);
                        return JniTextConvertor.JniToMediaProperties (m == null ? "" : m);
                }

                public static TimeShiftStatus       GetTimeShiftStatus ()
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.GetTimeShiftState ();
                }

                public static string                Debug_GetCriticalMessageText ()
                {
                        // Uses state ID 0 instead of a graph ID. GetPlaybackFileName does the same
                        // with a different state mode.
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_ThGetState (0, IEnginePlatformApi.EStateMode.CriticalMessage);
                }

                public static string                GetPlaybackFileName ()
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_ThGetState (0, IEnginePlatformApi.EStateMode.PlaybackFileName);
                }

                public static IEnginePlatformApi.EAPState    AP_IsPressent ()
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_AP_IsPressent ();
                }

                public static IntPtr                GetTimeshiftIcon (DateTime t)
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_GetTimeshiftIconUtc (t);
                }

                public static void                  UpdatePmtAgain ()
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_UpdatePmtAgain (GraphID.Current ());
                }

                public static bool                  SetEcmPid (int pid)
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_SetECMPid (GraphID.Current (), pid);
                }

                public static InputTrafficInformation    GetInputTrafficInformation ()
                {
                        return JniTextConvertor.JniToInputTrafficInformation (IEnginePlatformApi.g_EnginePlatformApi.EnAPI_ThGetState((uint)GraphID.Current().UnsafeID, IEnginePlatformApi.EStateMode.InpurtTraffic));
                }
        }


        public class            AllGraphs
        {
                /// <summary>
                /// Sends video parameters with GraphID.Invalid() instead of a real graph ID, so
                /// they are not aimed at one particular graph.
                /// </summary>
                public static void              ResetParentControlDialogMode ()
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_SetParam (GraphID.Invalid (), IEnginePlatformApi.EVideoParamID.Format3D, 0);
                }

                public static void              MultiChannelRendering (bool renderAllWindows)
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Video_SetParam(GraphID.Invalid(), IEnginePlatformApi.EVideoParamID.MultiChannelRendering, renderAllWindows ? 1 : 0);
                }

                /// <summary>
                /// Forwards the RecordProcessID object itself, not its parts, with the new file
                /// name, end time and finish action.
                /// </summary>
                public static bool              Record_SetClipParameters(RecordProcessID id, string fname, DateTime endTime, int finishAction)
                {
                    return IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Record_SetClipParameters(id, fname, endTime, finishAction);
                }

                public static void              SetSyncRecordMode (bool en)
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_SetSyncRecordMode (en);
                }
        }

        /// <summary>
        /// Engine-wide lifecycle and state calls that are not tied to a graph.
        /// </summary>
        public class StaticEngine
        {
                public static void                OnChangeAppState(EApplicationState state)
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Engine_OnAppState (state);
                }

                public static void                Stop ()
                {
                        IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Stop ();
                }

                public static void                Finalization ()
                {
                        // The only member here that checks the platform instance, so it can run
                        // even after the instance has been cleared.
                        if (IEnginePlatformApi.g_EnginePlatformApi != null)
                                IEnginePlatformApi.g_EnginePlatformApi.EnAPI_UnregistrationBackApi ();
                }

                public static BuffersStatus       GetBufferStatus ()
                {
                        return   JniTextConvertor.JniToBuffersStatus (IEnginePlatformApi.g_EnginePlatformApi.EnAPI_ThGetState (0, IEnginePlatformApi.EStateMode.BuffersInfo));
                }

                public static bool                IsSyncRecording ()
                {
                        string                  s                   = IEnginePlatformApi.g_EnginePlatformApi.EnAPI_ThGetState (0, IEnginePlatformApi.EStateMode.BuffersInfo);
                        // Reads the BuffersInfo state string and is true only when it is exactly
                        // "1". Null or any other text gives false.
                        if (s != null && s == "1")
                                return true;
                        return false;
                }

        }


        /// <summary>
        /// Tuner and device operations addressed by a DeviceID or a GraphID.
        /// </summary>
        public class StaticDevice
        {
                /// <summary>
                /// The two overloads ask for tuner state either by device, using its All value, or
                /// by graph, using its raw ID. Each uses its own state mode, and both replies are
                /// parsed the same way.
                /// </summary>
                public static SignalInfo          GetTunerState (DeviceID deviID)
                {
                        return JniTextConvertor.JniToTimeTunerStatus (IEnginePlatformApi.g_EnginePlatformApi.EnAPI_ThGetState (deviID.All, IEnginePlatformApi.EStateMode.TunerStateForDevice));
                }

                public static SignalInfo          GetTunerState (GraphID grID)
                {
                        return JniTextConvertor.JniToTimeTunerStatus (IEnginePlatformApi.g_EnginePlatformApi.EnAPI_ThGetState ((UInt32) grID.UnsafeID, IEnginePlatformApi.EStateMode.TunerStateForGraph));
                }

                public static bool                StaticCheckAttributes (DeviceID dev, DeviceInfo.EAttributes attr)
                {
                        // The platform returns an integer, and any non-zero value means the
                        // attribute is present.
                        return IEnginePlatformApi.g_EnginePlatformApi.EnApi_Device_StaticCheckAttributes (dev, attr) != 0;
                }

                public static bool                DoDiseqCommand (DeviceID devid, EDiseq12PositionerCmd cmd, int param)
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnApi_Device_Diseq_DoCommand (devid, cmd, param);
                }


                public static bool                PlaytimeParser_PatParserScanNewChannels (DeviceID devid, Dictionary <int, int> list)
                {
                        return IEnginePlatformApi.g_EnginePlatformApi.EnApi_Device_PlaytimeParser_PatParserScanNewChannels (devid, list);
                }


                public static bool                HardwareBlindSearch (ProviderParams providerParams, BlindScannerParams tr)
                {
                        string      k           = JniTextConvertor.ProviderParamsToJni (providerParams, 0);
                        // Encodes the range as "fri<min>||fra<max>||pol<0 or 1>||msr<symbol
                        // rate>". For example, 10700 to 11700 with vertical polarisation and
                        // symbol rate 2000 gives "fri10700||fra11700||pol1||msr2000". A null tr
                        // sends an empty string.
                        string      tq          = tr == null ? "" : string.Format("fri{0}||fra{1}||pol{2}||msr{3}", tr.m_MinFrequency, tr.m_MaxFrequency, tr.m_IsVerticalPolarisation ? 1 : 0, tr.m_MinSymbolRate);
                        return                          IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Scanner_HardwareBlindSearch (k, tq);
                }
        } 

        /// <summary>
        /// Time-shift buffer snapshot for one graph, using UTC times and a generation number.
        /// </summary>
        public class TimeShiftStatus
        {
                public DateTime                 m_UtcBeginTime;
                public DateTime                 m_UtcEndTime;
                public DateTime                 m_UtcViewTime;
                public DateTime                 m_UtcRecordTime;
                public DateTime                 m_UtcStartRecordTime;
                public float                    m_BufferUsedPercent;
                public DateTime                 m_UtcEngineStartTime;
                public DateTime                 m_UtcProviderStartTime;
                public EPlaybackType            m_Type;
                public int                      m_Generation;

        /// <summary>
        /// Sets the five main times to DateTime.MinValue, meaning unknown. The two start-time
        /// fields keep default(DateTime), which is the same value. The type starts as PT_Channel
        /// and the generation at 0.
        /// </summary>
        public TimeShiftStatus ()
                {
                        m_UtcRecordTime                     = DateTime.MinValue;
                        m_UtcBeginTime                      = DateTime.MinValue;
                        m_UtcEndTime                        = DateTime.MinValue;
                        m_UtcViewTime                       = DateTime.MinValue;
                        m_UtcStartRecordTime                = DateTime.MinValue;
                        m_BufferUsedPercent                 = 0f;
                        m_Type                              = EPlaybackType.PT_Channel;
                        m_Generation                        = 0;
                }
        }


        /// <summary>
        /// Blind-scan frequency range and polarisation, sent to the platform as text by
        /// StaticDevice.HardwareBlindSearch.
        /// </summary>
        public class BlindScannerParams
        {
                public Int32                    m_MinFrequency;
                public Int32                    m_MaxFrequency;
                public bool                     m_IsVerticalPolarisation;
                public Int32                    m_MinSymbolRate;

                /// <summary>
                /// Does not set m_MinSymbolRate, which stays 0 and is sent as "msr0" unless set
                /// afterwards.
                /// </summary>
                public BlindScannerParams (Int32 minFrequency, Int32 maxFrequency, bool isVert)
                {
                        m_MinFrequency              = minFrequency;
                        m_MaxFrequency              = maxFrequency;
                        m_IsVerticalPolarisation    = isVert;
                }
        }

        /// <summary>
        /// One transponder found by a blind scan: frequency, symbol rate, modulation, FEC and
        /// polarisation.
        /// </summary>
        public class BlindScannerStepResult
        {
                public int                      m_Frequency;
                public int                      m_SymbolRate;
                public EModulationValues        m_Modulation;
                public EFecValues               m_FEC;
                public bool                     m_IsVertialPolarization;
        }
}
