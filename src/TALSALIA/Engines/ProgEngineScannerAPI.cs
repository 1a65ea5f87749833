/*
 * Runs channel scans through the IEnginePlatformApi wrapper for BaseEngine.EngineScannerApi.
 * Create turns provider parameters into text, ScanTransponder forwards the transponder, and
 * GetChannels and GetDeliverySystemInfoList split the wrapper's "||||"-separated replies into
 * typed objects. Destroy aborts before destroying the scanner. Channel replies may carry "lock"
 * entries that set the _lock flag instead of adding a channel.
 */
using System;
using System.Collections.Generic;

namespace TALSALIA.Engines
{
    namespace ProgEngine
    {   
        public class ProgEngineScannerAPI : BaseEngine.EngineScannerApi
        {
            IEnginePlatformApi _EnginePlatformApi;

            public ProgEngineScannerAPI(IEnginePlatformApi api)
            {
                _EnginePlatformApi = api;
            }


            public override void Abort()
            {
                _EnginePlatformApi.EnAPI_Scanner_DoAbort();
            }

            public override bool Create(BaseEngine.ProviderParams p, BaseEngine.EScannerMode searchMode)
            {
                string s = JniTextConvertor.ProviderParamsToJni(p, 0);
                return _EnginePlatformApi.EnAPI_Scanner_Create(s, searchMode);
            }

            public override bool ScanTransponder(BaseTypes.TransponderInfo tr)
            {
                return _EnginePlatformApi.EnAPI_Scanner_ScanTransponder(tr);
            }

            /// <summary>
            /// _lock starts false and is set by each entry that begins with "lock" and is at least
            /// five characters long, becoming true only for "lock1"; a later marker overrides an
            /// earlier one. Every other entry is parsed as a channel, so "c1||||lock1||||c2" gives
            /// two channels and _lock true.
            /// </summary>
            public override List<BaseTypes.Channel> GetChannels(int fromIndex, ref bool _lock, BaseTypes.TransponderInfo currentTr)
            {
                _lock = false;
                string jni = _EnginePlatformApi.EnAPI_Scanner_GetChannels(fromIndex);
                List<BaseTypes.Channel> result = new List<BaseTypes.Channel>();
                if (jni != null)
                {
                    int lastl = 0;
                    int p = jni.IndexOf("||||");
                    while (p > 0)
                    {
                        if (p - lastl >= 5 && jni.Substring(lastl, 4) == "lock")
                            _lock = (jni.Substring(lastl, 5) == "lock1");
                        else
                            AddNewChannel(result, jni.Substring(lastl, p - lastl), currentTr);
                        // Advances past the whole separator, so the next entry begins at its
                        // first character.
                        lastl = p + 4;
                        p = jni.IndexOf("||||", lastl);
                    }
                    // Text after the last separator, or the whole reply when there is no
                    // separator, forms the final entry; an empty tail adds nothing.
                    if (lastl < jni.Length)
                    {
                        if (jni.Length - lastl >= 5 && jni.Substring(lastl, 4) == "lock")
                            _lock = (jni.Substring(lastl, 5) == "lock1");
                        else
                            AddNewChannel(result, jni.Substring(lastl, jni.Length - lastl), currentTr);
                    }
                }
                return result;
            }

            /// <summary>
            /// Entries the converter returns as null are dropped. Every kept channel takes its URL
            /// from currentTr, so currentTr must be non-null whenever an entry converts.
            /// </summary>
            void AddNewChannel(List<BaseTypes.Channel> result, string txt, BaseTypes.TransponderInfo currentTr)
            {
                var src = JniTextConvertor.JniToChannel(txt);
                if (src != null)
                {
                    var ch = src.ToNormalChannel();
                    ch.m_Url = currentTr.m_Url;
                    result.Add(ch);
                }
            }

            /// <summary>
            /// Each piece is converted separately, and pieces that convert to null are skipped; a
            /// null reply gives an empty list.
            /// </summary>
            public override List<BaseTypes.DeliverySystemInfo> GetDeliverySystemInfoList()
            {
                string jni = _EnginePlatformApi.EnAPI_Scanner_GetDeliverySystemInfo();
                List<BaseTypes.DeliverySystemInfo> result = new List<BaseTypes.DeliverySystemInfo>();
                if (jni != null)
                {
                    int lastl = 0;
                    int p = jni.IndexOf("||||");
                    while (p > 0)
                    {
                        var info = JniTextConvertor.Jni2DeliverySystemInfo(jni.Substring(lastl, p - lastl));
                        if (info != null)
                            result.Add(info);
                        // Advances by only 2, so later entries start with
                        // "||".
                        lastl = p + 2;
                        p = jni.IndexOf("||||", lastl);
                    }
                    if (lastl < jni.Length)
                    {
                        var info = JniTextConvertor.Jni2DeliverySystemInfo(jni.Substring(lastl, jni.Length - lastl));
                        if (info != null)
                            result.Add(info);
                    }
                }
                return result;
            }

            /// <summary>
            /// Runs the base cleanup first, then aborts any scan in progress before the back end's
            /// scanner is destroyed.
            /// </summary>
            public override void Destroy()
            {
                base.Destroy();
                _EnginePlatformApi.EnAPI_Scanner_DoAbort();
                _EnginePlatformApi.EnAPI_Scanner_Destroy();
            }

            /// <summary>
            /// Sends the channel as text. A null or empty reply returns false and leaves
            /// new_channel untouched; otherwise new_channel receives the converted reply.
            /// </summary>
            public override bool UpdateChannel(BaseTypes.Channel channel, ref BaseTypes.Channel0 new_channel)
            {
                string jni = _EnginePlatformApi.EnAPI_Scanner_UpdateChannel(JniTextConvertor.JniFromChannel(channel));
                if (string.IsNullOrEmpty(jni))
                    return false;
                new_channel = JniTextConvertor.JniToChannel(jni);
                return true;
            }
        }
    }
}
