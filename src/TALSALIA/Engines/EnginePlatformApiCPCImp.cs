/*
 * Connects the engine layer to an OS-specific IEnginePlatformApi back end. An instance wraps one
 * such wrapper and builds back, scanner and teletext helpers over it, and the static members reach
 * a process-wide default instance. Most methods forward one call to the wrapper, then either turn
 * its text reply into typed objects through JniTextConvertor or turn typed input into the text the
 * wrapper expects. Startup takes two steps, PreinitIfNeed (at most once per instance) and then
 * Start; GetNotNetDevices calls PreinitIfNeed itself, so listing devices does not depend on an
 * earlier preinit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;





namespace TALSALIA.Engines
{
    namespace ProgEngine
    {

        public class EnginePlatformApiCPCImp
        {
            /// <summary>
            /// Default instance read by the static members; no code in this class assigns it.
            /// GetEnginePlatformApi and GetScannerAPI dereference it directly, so it must be set
            /// before they are called, while IsPossible and EnableLog tolerate null.
            /// </summary>
            public static EnginePlatformApiCPCImp g_DefaultEnginePlatformApi;

            public static bool IsPossible => (g_DefaultEnginePlatformApi != null && g_DefaultEnginePlatformApi.OsWrapper.IsPossible());

            public static IEnginePlatformApi GetEnginePlatformApi()
            {
                return g_DefaultEnginePlatformApi.OsWrapper;
            }

            public static BaseEngine.EngineScannerApi GetScannerAPI()
            {
                return g_DefaultEnginePlatformApi._ScannerAPI;
            }

            IEnginePlatformApi _OsWrapper;
            public EngineBackApi _BackApi;
            public ProgEngineScannerAPI _ScannerAPI;
            public EngineTeletextApi _TeletextAPI;

            public IEnginePlatformApi OsWrapper { get { return _OsWrapper; } }
            /// <summary>
            /// Besides building the helpers, this overwrites the static
            /// IEnginePlatformApi.g_EnginePlatformApi, so the wrapper of the most recently
            /// constructed instance becomes the global one, whether or not that instance is the
            /// default.
            /// </summary>
            public EnginePlatformApiCPCImp(IEnginePlatformApi oswrapper)
            {
                _OsWrapper = oswrapper;
                _BackApi = new EngineBackApi();
                _ScannerAPI = new ProgEngineScannerAPI(_OsWrapper);
                _TeletextAPI = new EngineTeletextApi(_OsWrapper);

                IEnginePlatformApi.g_EnginePlatformApi = oswrapper;
            }

            /// <summary>
            /// Does nothing when no default instance exists. Unlike PreinitIfNeed, the log path
            /// comes from ProgEngineWrapperManager rather than from the caller.
            /// </summary>
            public static void EnableLog(BaseEngine.ELogMode v)
            {
                if (g_DefaultEnginePlatformApi != null)
                    g_DefaultEnginePlatformApi.OsWrapper.EnAPI_EnableLog(ProgEngineWrapperManager.GetLogPath(), (int)v);
            }

            /// <summary>
            /// Set before the attempt rather than after success, so preinit runs at most once per
            /// instance and every later call returns true whatever the first outcome was.
            /// </summary>
            bool _Preinited;
            public bool PreinitIfNeed(BaseEngine.EngineInitParams p, string logPath, BaseEngine.ELogMode logLevel, ref string err)
            {
                if (_Preinited)
                    return true;
                _Preinited = true;
                try
                {
                    _OsWrapper.EnAPI_EnableLog(logPath, (int)logLevel);

                    var platform = Customization.GlobalCPC.CpcPlatform;
                    // Only the Windows_WPF and Windows_ProgDVB platforms run without the async
                    // thread; every other platform requests it. isProgDVB is true only for
                    // Windows_ProgDVB, and the graph-less, restart, crash-report and service flags
                    // are always passed as false.
                    bool needAsyncThread = !(platform == Customization.ECpcPlatform.Windows_WPF || platform == Customization.ECpcPlatform.Windows_ProgDVB);
                    return _OsWrapper.EnAPI_Preinit(false, p.configPath, false, false, false, (int)p.CustomMode, p.CustomParams, (platform == Customization.ECpcPlatform.Windows_ProgDVB), needAsyncThread);
                }
                catch (Exception e)
                {
                    // Only a thrown exception fills err and the log; a false return from
                    // EnAPI_Preinit leaves err as passed in.
                    err =e.ToString();
                    ProgEngineWrapperManager.LogLine("engine_API_Start Error! " + e.ToString());
                    return false;
                }
            }

            /// <summary>
            /// Runs three steps in order and stops at the first that returns false: the wrapper
            /// start, then applying engine settings and codecs, then starting devices and
            /// refreshing tuners. Only an exception fills err.
            /// </summary>
            public bool Start(ref string err, bool notBeforeSetChannel)
            {
                try
                {
                    if (!_OsWrapper.EnAPI_Start(notBeforeSetChannel))
                    {
                        return false;
                    }
                    if (!TALSALIA.Engines.Settings.ProgDvbEngineSettings.ApplySettingsAndCodecs())
                    {
                        return false;
                    }
                    return Providers.TvSourcesManager._m.StartDevicesAndUpdateTuners2(null);
                }
                catch( Exception e)
                {
                    err = e.ToString();
                    ProgEngineWrapperManager.LogLine("engine_API_Start Error! " + e.ToString());
                    return false;
                }
            }

            /// <summary>
            /// The converter receives the wrapper's state text together with a RecordProcessID made
            /// from the same graph and record IDs.
            /// </summary>
            public BaseEngine.RecordStatus GetRecordState(BaseEngine.GraphID graphID, int recordID)
            {
                return JniTextConvertor.String2RecordStatus(_OsWrapper.EnAPI_Record_GetState(graphID, recordID), new BaseEngine.RecordProcessID(graphID, recordID));
            }

            //API Engine Devices

            public List<BaseEngine.DeviceInfo.DeviceInfo> GetNotNetDevices(BaseEngine.EModuleListType listType)
            {
                // Preinits with default parameters first; any error text from that step is
                // collected here and discarded.
                string lastErr = "";
                PreinitIfNeed(BaseEngine.EngineInitParams.Default, ProgEngineWrapperManager.GetLogPath(), Engines.Settings.CpcEnginesOptions.LogEnabled, ref lastErr);
                List<BaseEngine.DeviceInfo.DeviceInfo> res = new List<BaseEngine.DeviceInfo.DeviceInfo>();
                if (_OsWrapper.IsPossible())
                {
                    string s = _OsWrapper.EnAPI_Devices_GetList(listType);
                    // Each record holds seven comma-separated fields: hex device ID, old tuner
                    // type, state, hex capability flags, DLL name ID, hex sub ID and display name,
                    // and records with fewer than six commas are skipped. For example,
                    // "1A,2,0,FF,dev,000A,Tuner" gives ID 0x1A, caps 0xFF, DllNameID "dev", SubID
                    // 10 and name "Tuner". A null reply counts as empty and yields an empty list.
                    foreach (string x in JniTextConvertor.MySplit((s == null) ? "" : s.ToString()))
                    {
                        int p1 = x.IndexOf(',');
                        if (p1 >= 0)
                        {
                            int p2 = x.IndexOf(',', p1 + 1);
                            if (p2 >= 0)
                            {
                                int p3 = x.IndexOf(',', p2 + 1);
                                if (p3 >= 0)
                                {
                                    int p4 = x.IndexOf(',', p3 + 1);
                                    if (p4 >= 0)
                                    {
                                        int p5 = x.IndexOf(',', p4 + 1);
                                        if (p5 >= 0)
                                        {
                                            int p6 = x.IndexOf(',', p5 + 1);
                                            if (p6 >= 0)
                                            {
                                                BaseEngine.DeviceInfo.DeviceInfo info = new BaseEngine.DeviceInfo.DeviceInfo();
                                                // A hex field that fails to parse leaves 0 in its
                                                // target, because TryParse writes the default on
                                                // failure, and the record is still added.
                                                uint.TryParse(x.Substring(0, p1), System.Globalization.NumberStyles.HexNumber, null, out info.m_ID.m_ID.All);
                                                info.m_ID.m_TunerType = BaseTypes.TunerTypes.FromOld((BaseTypes.EOldTunerTypes)(int)Tools.MyStrings.SafeToUInt32(x.Substring(p1 + 1, p2 - p1)));
                                                info.m_State = (BaseEngine.DeviceInfo.EState)(int)Tools.MyStrings.SafeToUInt32(x.Substring(p2 + 1, p3 - p2));
                                                
                                                uint caps = 0;
                                                uint.TryParse(x.Substring(p3 + 1, p4 - p3 - 1), System.Globalization.NumberStyles.HexNumber, null, out caps);
                                                info.m_Caps = (BaseEngine.DeviceInfo.ECaps)(int)caps;
                                                
                                                info.m_DllNameID = new BaseEngine.DeviceInfo.DevDllNameID();
                                                info.m_DllNameID.DllNameID = x.Substring(p4 + 1, p5 - p4 - 1);
                                                ushort.TryParse(x.Substring(p5 + 1, p6 - p5 - 1), System.Globalization.NumberStyles.HexNumber, null, out info.m_DllNameID.SubID);
                                                // The name takes everything after the sixth comma,
                                                // so any commas inside it are kept.
                                                info.m_Name2 = x.Substring(p6 + 1);

                                                res.Add(info);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                return res;
            }

            /// <summary>
            /// Each entry becomes DllNameID, a colon, SubID as four uppercase hex digits and then
            /// "||", so "dev" with SubID 10 becomes "dev:000A||". A null or empty list sends an
            /// empty string.
            /// </summary>
            public bool StartDevices(List<BaseEngine.DeviceInfo.DevDllNameID> list)
            {
                System.Text.StringBuilder bld = new StringBuilder();
                if (list != null)
                {
                    foreach (BaseEngine.DeviceInfo.DevDllNameID x in list)
                    {
                        bld.AppendFormat("{0}:{1:X4}||", x.DllNameID, x.SubID);
                    }
                }
                return _OsWrapper.EnAPI_Devices_StartDevices(bld.ToString());
            }

            /// <summary>
            /// current stays -1 when the ProgDVB engine is not possible or the reply is null or
            /// empty; otherwise Text2Modules sets it.
            /// </summary>
            public List<BaseEngine.ModuleInfo> Module_GetList(BaseEngine.EModuleListType type, out int current)
            {
                current = -1;
                if (!Customization.GlobalCPC.IsProgDVBEnginePossible)
                    return new List<BaseEngine.ModuleInfo>();
                string res = _OsWrapper.EnAPI_Devices_GetList(type);
                if (string.IsNullOrEmpty(res))
                    return new List<BaseEngine.ModuleInfo>();
                return JniTextConvertor.Text2Modules(res, out current);
            }


            /// <summary>
            /// Reads the reply as line pairs, key then value, and writes them into list,
            /// overwriting existing keys; a key prefixed with '!' is the selected one and is stored
            /// without the prefix. For lines ["!a","A","b","B"], list gains a→A and b→B and "a" is
            /// returned. With several marked keys the last one wins, and with none the result is
            /// "". A null reply returns null, and a reply with an odd line count or fewer than two
            /// lines is returned as raw text with list unchanged.
            /// </summary>
            public string EnAPI_EnumCodecs(string type, Dictionary<string, string> list)
            {
                string selected = _OsWrapper.EnAPI_EnumCodecs(type);
                if (selected != null)
                {
                    var lines = JniTextConvertor.MySplit(selected);
                    if (lines.Count % 2 == 0 && lines.Count >= 2)
                    {
                        selected = "";
                        for (int i = 0; i < lines.Count; i += 2)
                        {
                            string s = lines[i];
                            if (s.Length > 0)
                            {
                                if (s[0] == '!')
                                {
                                    s = s.Substring(1);
                                    selected = s;
                                }
                                list[s] = lines[i + 1];
                            }
                        }
                    }
                }
                return selected;
            }

            public BaseEngine.GraphDescriptionList EnAPI_GraphsGetList2()
            {
                return JniTextConvertor.JniToGraphDescriptionList(_OsWrapper.EnAPI_GraphsGetList());
            }

            public GraphPlaybackInfo EnAPI_ThGetAllState2(ref string criticalMessage)
            {
                return _OsWrapper.EnAPI_ThGetAllState2(ref criticalMessage);
            }

            public BaseEngine.AboutEngineInfo GetAboutEngineInfo2()
            {
                // A null reply yields an empty AboutEngineInfo rather than null.
                string about = _OsWrapper.GetAboutEngineInfo();
                if (about == null)
                    return new BaseEngine.AboutEngineInfo();
                return JniTextConvertor.Jni2AboutEngineInfo(about);
            }

            public BaseTypes.Channel0 EnAPI_Graph_GetChannel(BaseEngine.GraphID graphID)
            {
                var s = _OsWrapper.EnAPI_Graph_GetChannel(graphID);
                return JniTextConvertor.JniToChannel(s);
            }

            public BaseEngine.AdditionStreamUrlCollection EnAPI_Graph_GetSubChannels2(int graphid)
            {
                var s = _OsWrapper.EnAPI_Graph_GetSubChannels(graphid);
                if (s == null)
                    return null;
                return JniTextConvertor.JniToAdditionStreamUrlCollection(s);
            }

            /// <summary>
            /// Exceptions from the wrapper or from the conversion are logged and mapped to null,
            /// the same result as a null reply.
            /// </summary>
            public BaseEngine.MediaProperties EnAPI_ThMediaProperties2(BaseEngine.GraphID graphID)
            {
                try
                {
                    var s = _OsWrapper.EnAPI_ThMediaProperties(graphID);
                    if (s == null)
                        return null;
                    return JniTextConvertor.JniToMediaProperties(s);
                }
                catch (System.Exception ex)
                {
                    ProgEngineWrapperManager.LogLine("Except MediaProperties.Get " + ex.ToString());
                }
                return null;
            }

            public BaseEngine.EngineRegistrationState Reg_GetStatus2()
            {
                // Registration is not tied to a device, so the empty DeviceID is passed.
                var s = _OsWrapper.Dialogs_Get(IEnginePlatformApi.ECPDialogs.Reg, BaseTypes.DeviceID.Empty);
                if (s == null)
                    return null;
                return JniTextConvertor.Jni2EngineRegistrationState(s);
            }

            public IEnginePlatformApi.EDialogResult Reg_Set(BaseEngine.EngineRegistrationParams p)
            {
                // With a name, the name and key are joined by "||||", so "N" and "K" give
                // "N||||K"; with a null or empty name only the key is sent.
                string s = string.IsNullOrEmpty(p.m_Name) ? p.m_Key : p.m_Name + "||||" + p.m_Key;
                return _OsWrapper.Dialogs_Set(IEnginePlatformApi.ECPDialogs.Reg, BaseTypes.DeviceID.Empty, s);
            }

            public BaseEngine.BDAOptions Get_BDA(BaseTypes.DeviceID devID)
            {
                var s = _OsWrapper.Dialogs_Get(IEnginePlatformApi.ECPDialogs.BDA, devID);
                if (s == null)
                    return null;
                return JniTextConvertor.Jni2BDA(s);
            }

            public IEnginePlatformApi.EDialogResult BDA_Set(BaseTypes.DeviceID devID, BaseEngine.BDAOptions p)
            {
                return _OsWrapper.Dialogs_Set(IEnginePlatformApi.ECPDialogs.BDA, devID, JniTextConvertor.JniFromBDA(p));
            }

            public IEnginePlatformApi.EDialogResult ProxyParams_Set(BaseEngine.ProxyParams p)
            {
                return _OsWrapper.Dialogs_Set(IEnginePlatformApi.ECPDialogs.Proxy, BaseTypes.DeviceID.Empty, JniTextConvertor.JniFromProxyParams(p));
            }

            public IEnginePlatformApi.EDialogResult NetworkRecommendations_Set(BaseEngine.NetworkRecommendations p)
            {
                return _OsWrapper.Dialogs_Set(IEnginePlatformApi.ECPDialogs.NetworkRecommendations, BaseTypes.DeviceID.Empty, JniTextConvertor.JniFromNetworkRecommendations(p));
            }

            /// <summary>
            /// Null or empty text gives null. Otherwise the first item is the DVB flag, true only
            /// for "1", and each further item becomes one stream byte, so items "1","5","7" give
            /// m_bIsDVB true and streams 5 and 7.
            /// </summary>
            public BaseTypes.MisInfo Device_GetMisInfo2(BaseTypes.DeviceID dev)
            {
                string s = _OsWrapper.EnAPI_Devices_GetMisInfo(dev);
                if (string.IsNullOrEmpty(s))
                    return null;
                var l = JniTextConvertor.MySplit(s);
                BaseTypes.MisInfo mi = new BaseTypes.MisInfo();
                mi.m_Streams = new List<byte>();
                mi.m_bIsDVB = l[0] == "1";

                for (int i = 1; i < l.Count; i++)
                    mi.m_Streams.Add((byte)Tools.MyStrings.SafeToUInt16(l[i]));
                return mi;
            }

          
        }
    }
}
