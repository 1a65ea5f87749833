using System;
using System.Text;
using System.Collections.Generic;
using Tools;
using BaseTypes;
//
using m_D = System.Diagnostics.Debug;
using m_CLASS = TALSALIA.Engines.ProgEngine.JniTextConvertor;
using m_MB = TALSALIA.Engines.ProgEngine.ProgEngineWrapperManager;

namespace TALSALIA.Engines.ProgEngine {
public class JniTextConvertor
{
    public static List<string> MySplit(string line, string div)
    {
        var l = new List<string>();
        int st = 0;
        for (int i = 0; i < line.Length;)
        {
            int end = line.IndexOf(div, i); // variable end is position of first character of div
            if (end < 0)
                end = line.Length;
            l.Add(line.Substring(st, end - st));
            i = end + div.Length;
            st = i;
        }
        return l;
    }

    public static List<string> MySplit(string line)
    {
        var l = new List<string>();
        int st = 0;
        for (int i = 0; i < line.Length; )
        {
            int end = line.IndexOf("||", i); // variable end is position of first character of div
            if (end < 0)
                end = line.Length;
            l.Add(line.Substring(st, end - st));
            i = end + 2;
            st = i;
        }
        return l;
    }


    public static Channel0 JniToChannel(string text)
    {
        Channel0 ch = null;

        if (!String.IsNullOrEmpty(text) && text.Length > 3)
        {
            ch = new Channel0();
            int iLngIndex = 0;
            var tokens = MySplit(text);
            Channel0.MpegBlock mpegBlock = new Channel0.MpegBlock();
            Channel0.DvbBlock dvbBlock = new Channel0.DvbBlock();
            foreach (var tok in tokens)
            {
                if (tok.Length >= 3)
                {
                    string key = tok.Substring(0, 3);
                    string value = tok.Substring(3);
                    switch (key)
                    {
                        case "sid":
                            ch.m_ID.m_SID = MyStrings.SafeToUInt16(value);
                            break;
                        case "dev":
#if true
                            ch.m_ID.m_DevID.All = MyStrings.SafeToUInt32(value);
#endif
                            break;
                        case "tun":
                            ch.m_TunerType = TunerTypes.FromOld((EOldTunerTypes)MyStrings.SafeToInt(value));
                            break;
                        case "tri":
                            UInt64.TryParse(value, out ch.m_ID.m_TransponderID);
                            break;

                        case "tid":
                            dvbBlock.m_TID = MyStrings.SafeToUInt16(value);
                            break;
                        case "nid":
                            dvbBlock.m_NID = MyStrings.SafeToUInt16(value);
                            break;
                        case "frq":
                            dvbBlock.m_Frequency = MyStrings.SafeToInt(value);
                            break;
                        case "cap":
                            ch.m_Caption = value;
                            break;
                        case "prv":
                            ch.m_FolderName = value;
                            break;
                        case "net":
                            dvbBlock.m_NetworkName = value;
                            break;
                        case "vid":
                            mpegBlock.m_VideoPID = MyStrings.SafeToUInt16(value);
                            break;
                        case "ptg":
                            ch.m_PlaybackTag = (byte)MyStrings.SafeToInt(value);
                            break;
                        case "pcr":
                            mpegBlock.m_PCR_PID = MyStrings.SafeToUInt16(value);
                            break;
                        case "pmt":
                            mpegBlock.m_PMT_PID = MyStrings.SafeToUInt16(value);
                            break;
                        case "ecm":
                            dvbBlock.m_ECM_PID = MyStrings.SafeToUInt16(value);
                            break;
                        case "flg":
                            ch.m_Flags = (EChFlags)MyStrings.SafeToUInt16(value);
                            break;

                        case "cnt":
                            int iCount = MyStrings.SafeToInt(value);
                            if (iCount > 0)
                                mpegBlock.m_LngStreams = new ChannelLngStream[iCount];
                            break;
                        case "lng":
                            if (iLngIndex < mpegBlock.m_LngStreams.Length)
                            {
                                var ar = value.Split(',');
                                ChannelLngStream strm = new ChannelLngStream();
                                if (ar.Length != 6)
                                    break;
                                strm.m_IDorPidValue = (UInt16)MyStrings.SafeToInt(ar[0]);
                                strm.m_StreamType = (EStreamTypes)MyStrings.SafeToInt(ar[1]);
                                strm.m_SubType = (sbyte)MyStrings.SafeToInt(ar[2]);
                                strm.BValue = (UInt16)MyStrings.SafeToInt(ar[3]);
                                strm.AValue = (UInt16)MyStrings.SafeToInt(ar[4]);
                                strm.m_LanguageID.UIntValue = MyStrings.SafeToUInt32(ar[5]);
                                mpegBlock.m_LngStreams[iLngIndex++] = strm;
                            }
                            break;
                        case "cau":
                            mpegBlock.m_rawCurrentAudio = (sbyte)MyStrings.SafeToInt(value);
                            break;
                        case "csb":
                            mpegBlock.m_rawCurrentSubtitle = (sbyte)MyStrings.SafeToInt(value);
                            break;

                        case "smr":
                            dvbBlock.m_SymbolRate = MyStrings.SafeToInt(value);
                            break;

                        case "dvb":
                            dvbBlock.m_DvbModulationPack.Value = MyStrings.SafeToUInt32(value);
                            break;

                        case "vrt":
                            dvbBlock.m_IsVertPol = MyStrings.SafeToUInt32(value) != 0;
                            break;
                        case "s2e":
                            dvbBlock.m_S2Ext.Value = MyStrings.SafeToUInt32(value);
                            break;
                        case "onm":
                            ch.m_OriginalChannelNumberOrFilePositionInSeconds = MyStrings.SafeToUInt16(value);
                            break;
                        case "vfm":
                            mpegBlock.m_VideoFormat = (EVideoFormatType)MyStrings.SafeToInt(value);
                            break;
                        default:
                            m_MB.LogLine("JniToChannel Error " + tok);
                            break;
                    }
                }
            }
            if (dvbBlock.m_TID != 0 || dvbBlock.m_Frequency != 0 || dvbBlock.m_NID != 0 || !String.IsNullOrEmpty(dvbBlock.m_NetworkName))
                ch.DVB = dvbBlock;

            if (mpegBlock.m_PMT_PID > 0 || (mpegBlock.m_LngStreams != null && mpegBlock.m_LngStreams.Length > 1))
                ch.Mpeg = mpegBlock;
            else if (mpegBlock.m_LngStreams != null && mpegBlock.m_LngStreams.Length > 0 && mpegBlock.m_VideoPID == 0)
                ch.ChannelType = EChannelType.Radio;
        }
        return ch;
    }

    public static string JniFromChannel(Channel ch2)
    {
        Channel0 ch = ch2;
        if (ch == null)
            return null;

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("sid{0}||dev{1:X}||tun{2}||tri{3:X}", ch.m_ID.m_SID, ch.m_ID.m_DevID.All, (int)TunerTypes.ToOld(ch.m_TunerType), ch.m_ID.m_TransponderID);
        if (!String.IsNullOrEmpty(ch.m_Caption))
        {
            sb.Append("||cap");
            sb.Append(ch.m_Caption);
        }
        if (!String.IsNullOrEmpty(ch.m_FolderName))
        {
            sb.Append("||prv");
            sb.Append(ch.m_FolderName);
        }

        if (!String.IsNullOrEmpty(ch2.m_Url))
        {
            sb.Append("||url");
            sb.Append(ch2.m_Url);
        }

        var dvb = ch.DVB;
        if (dvb != null)
        {
            if (!String.IsNullOrEmpty(dvb.m_NetworkName))
            {
                sb.Append("||net");
                sb.Append(dvb.m_NetworkName);
            }
            if (dvb.m_Frequency != 0)
            {
                sb.Append("||frq");
                sb.Append(dvb.m_Frequency);
            }

            if (dvb.m_TID != 0)
            {
                sb.Append("||tid");
                sb.Append(dvb.m_TID);
            }
            if (dvb.m_NID != 0)
            {
                sb.Append("||nid");
                sb.Append(dvb.m_NID);
            }
            if (dvb.m_ECM_PID != 0)
            {
                sb.Append("||ecm");
                sb.Append(dvb.m_ECM_PID);
            }

            if (dvb.m_SymbolRate != 0)
            {
                sb.Append("||smr");
                sb.Append(dvb.m_SymbolRate);
            }
            if (dvb.m_DvbModulationPack.Value != 0)
            {
                sb.Append("||dvb");
                sb.Append(dvb.m_DvbModulationPack.Value.ToString("X"));
            }
            if (dvb.m_IsVertPol)
                sb.Append("||vrt1");
            if (dvb.m_S2Ext.Value != 0)
            {
                sb.Append("||s2e");
                sb.Append(dvb.m_S2Ext.Value.ToString("X"));
            }
        }

        var mpeg = ch.Mpeg;
        if (mpeg != null)
        {
            if (mpeg.m_VideoPID != 0)
            {
                sb.Append("||vid");
                sb.Append(mpeg.m_VideoPID);
            }
            if (mpeg.m_VideoFormat != EVideoFormatType.None)
            {
                sb.Append("||vfm");
                sb.Append((int)mpeg.m_VideoFormat);
            }

            if (mpeg.m_PCR_PID != 0)
            {
                sb.Append("||pcr");
                sb.Append(mpeg.m_PCR_PID);
            }
            if (mpeg.m_PMT_PID != 0)
            {
                sb.Append("||pmt");
                sb.Append(mpeg.m_PMT_PID);
            }

            if (mpeg.m_LngStreams != null && mpeg.m_LngStreams.Length > 0)
            {
                sb.Append("||cnt");
                sb.Append(mpeg.m_LngStreams.Length);
                foreach (var lang in mpeg.m_LngStreams)
                    sb.AppendFormat("||lng{0},{1},{2},{3},{4},{5}", lang.m_IDorPidValue, (int)lang.m_StreamType, (int)lang.m_SubType, lang.BValue, lang.AValue, lang.m_LanguageID.UIntValue);
            }
            if (mpeg.m_rawCurrentAudio > 0)
            {
                sb.Append("||cau");
                sb.Append(mpeg.m_rawCurrentAudio);
            }
            if (mpeg.m_rawCurrentSubtitle > 0)
            {
                sb.Append("||csb");
                sb.Append(mpeg.m_rawCurrentSubtitle);
            }
        }
        if (ch.m_PlaybackTag != 0)
        {
            sb.Append("||ptg");
            sb.Append((int)ch.m_PlaybackTag);
        }
        EChFlags flg = ch.m_Flags;
        if (flg != EChFlags.NONE)
        {
            sb.Append("||flg");
            sb.Append((int)flg);
        }

        if (ch.m_ChannelNumber != 0)
        {
            sb.Append("||num");
            sb.Append(ch.m_ChannelNumber);
        }

        if (ch.m_OriginalChannelNumberOrFilePositionInSeconds != 0)
        {
            sb.Append("||onm");
            sb.Append(ch.m_OriginalChannelNumberOrFilePositionInSeconds);
        }
        if (ch.m_UserChangedFlags != EUserChangedFlags.NoFlags)
        {
            sb.Append("||upd");
            sb.Append((int)ch.m_UserChangedFlags);
        }
        if (ch2.SubStreams != null && ch2.SubStreams.m_SubChannelID != 0)
        {
            sb.Append("||sub");
            sb.Append(ch2.SubStreams.m_SubChannelID);
        }
        if (ch2.Network != null && ch2.Network.m_ItvCodePage != 0)
        {
            sb.Append("||cdp");
            sb.Append(ch2.Network.m_ItvCodePage);
        }
        if (ch2.m_3DFormat != E3DFormat.None)
        {
            sb.Append("||3df");
            sb.Append((int)ch2.m_3DFormat);
        }
        if (ch2.m_Ratio.Value != 0)
        {
            sb.Append("||rat");
            sb.Append(ch2.m_Ratio.Value);
        }
        if (ch2.m_Zoom != 0)
        {
            sb.Append("||zom");
            sb.Append(ch2.m_Zoom);
        }
        if (ch2.m_LetterBox != 0)
        {
            sb.Append("||ltb");
            sb.Append((int)ch2.m_LetterBox);
        }

        if (ch2.m_TextDescription != null)
        {
            if (ch2.m_TextDescription.m_CW != 0)
                sb.AppendFormat("||cwa{0:X}", ch2.m_TextDescription.m_CW);
        }
        return sb.ToString();
    }

    public static string ProviderParamsToJni(BaseEngine.ProviderParams p, int bufferMS)
    {
        if (p == null)
            return null;

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("epg{0}||", (int)p.m_DvbEpgParseMode);
        if (p.m_bDisableSdtParser)
            sb.Append("sdt||");
        if (p.m_bSlowScanMode)
            sb.Append("ssm||");
        if (p.m_bCloseSocketBeforeOpenNew)
            sb.Append("csb||");
        if (p.m_bDisableUseUrlForEmptyName)
            sb.Append("uem||");
        if (p.m_bDynamicUrl)
            sb.Append("dyn||");
        if (p.m_bDynamicUrlForRefreshSignal)
            sb.Append("drs||");
        if (p.m_bForceTVnoDuration)
            sb.Append("ndr||");
        if (p.m_bOpenNextClipAfterFinish)
            sb.Append("clp||");
        if (p.m_BufferingInMs > 0)
            sb.AppendFormat("buf{0}||", bufferMS);

        if (p.m_bNotRawTS)
            sb.Append("nrt||");

        if (p.m_NetInterface > 0)
            sb.AppendFormat("nif{0:X}||", p.m_NetInterface);
        sb.AppendFormat("nif{0:X}||rtp{1:X}||", p.m_NetInterface, (int)p.m_IptvRtpMode);
#if true
        sb.AppendFormat("dev{0:X}||", p.m_DeviceID.All);
#endif
        sb.AppendFormat("tun{0}", (int)TunerTypes.ToOld(p.m_TunerType));

        if (p.m_TunerType == ETunerType.DVB_S)
        {
            sb.AppendFormat("||ltp{0}||lf1{1:X}||lf2{2:X}||lsw{3:X}||pwr{4}||anp{5}", (int)p.m_LnbType, p.m_LOF1, p.m_LOF2, p.m_Switch, p.m_Power ? 1 : 0, p.m_AngularPositionX10);

            if (p.m_DiseqDevices != null)
            {
                if (p.m_DiseqDevices.Length > 0 && p.m_DiseqDevices[0].m_Type != 0)
                    sb.AppendFormat("||d0t{0}||d0p{1}", (int)p.m_DiseqDevices[0].m_Type, p.m_DiseqDevices[0].m_PortOrPosition);
                if (p.m_DiseqDevices.Length > 1 && p.m_DiseqDevices[1].m_Type != 0)
                    sb.AppendFormat("||d1t{0}||d1p{1}", (int)p.m_DiseqDevices[1].m_Type, p.m_DiseqDevices[1].m_PortOrPosition);
            }
        }
        return sb.ToString();
    }

    public static string TransponderInfoParamsToJni(TransponderInfo p)
    {
        if (p == null)
            return null;
        return $"url{p.m_Url}||chn{p.m_ChName}||grn{p.m_GroupName}||frq{p.m_Frequency}||srt{p.m_SymbolRate}||ver{(p.m_IsVertPol ? 1 : 0)}||mod{p.m_DvbModulationPack.Value}||s2e{p.m_S2Ext.Value}";
    }

    public static string ChannelExtFieldsParamsToJni(BaseEngine.ProviderParams pp, Channel ch, TimeSpan fileStartPosition)
    {
        if (ch == null)
            return null;
        StringBuilder sb = new StringBuilder();
        if (pp != null)
        {
            if (ch.Network != null && !String.IsNullOrEmpty(ch.Network.m_IptvUserAgent))
                sb.AppendFormat("age{0}||", ch.Network.m_IptvUserAgent);
            else if (!String.IsNullOrEmpty(pp.m_UserAgent))
                sb.AppendFormat("age{0}||", pp.m_UserAgent);
            if (!String.IsNullOrEmpty(pp.m_Login))
                sb.AppendFormat("lgn{0}||", pp.m_Login);
            if (!String.IsNullOrEmpty(pp.m_Password))
                sb.AppendFormat("psw{0}||", pp.m_Password);
        }
        if (fileStartPosition != TimeSpan.Zero)
        {
            sb.Append("fsp");
            sb.Append((int)(fileStartPosition.TotalSeconds));
            sb.Append("||");
        }
        if (ch.FileMetaData != null && ch.FileMetaData.m_ChapterInfo != null )
        {
            sb.Append("chs");
            sb.Append(ch.FileMetaData.m_ChapterInfo.m_PositionInMS / 1000);
            sb.Append("||");
            sb.Append("chd");
            sb.Append(ch.FileMetaData.m_ChapterInfo.m_DurationInMS / 1000);
            sb.Append("||");
        }

        if (ch.Network != null && !String.IsNullOrEmpty(ch.Network.m_IptvReferer))
            sb.AppendFormat("ref{0}||", ch.Network.m_IptvReferer);

        if (ch.SubStreams != null && ch.SubStreams.m_AdditionLinks.Count > 0)
        {
            foreach (var v in ch.SubStreams.m_AdditionLinks)
            {
                sb.Append("l_i");
                sb.Append(v.m_ID);
                sb.Append("||");
                sb.Append("l_c");
                sb.Append(v.m_Caption);
                sb.Append("||");
                sb.Append("l_u");
                sb.Append(Helper.Fix(v.m_Url));
                sb.Append("||");
                sb.Append("l_f");
                sb.Append(v.m_FormatPack);
                sb.Append("||");
            }
        }

        return sb.ToString();
    }

    public static BaseEngine.AdditionStreamUrlCollection JniToAdditionStreamUrlCollection(string text)
    {
        if (String.IsNullOrEmpty(text) || text.Length < 3)
            return null;
        BaseEngine.AdditionStreamUrlCollection res = new BaseEngine.AdditionStreamUrlCollection();
        BaseEngine.AdditionStreamUrl u = new BaseEngine.AdditionStreamUrl();
        int iCurrent = -1;
        var tokens = MySplit(text);
        foreach (var tok in tokens)
        {
            if (tok.Length >= 3)
            {
                string key = tok.Substring(0, 3);
                string value = tok.Substring(3);
                switch (key)
                {
                    case "cur": iCurrent = MyStrings.SafeToInt(value); break;
                    case "sci":
                        if (!String.IsNullOrEmpty(u.m_Url))
                            res.m_SubChannels.Add(u);
                        u = new BaseEngine.AdditionStreamUrl();
                        u.m_ID = (UInt16)MyStrings.SafeToInt(value);
                        break;
                    case "cap": u.m_Caption = value; break;
                    case "url": u.m_Url = value; break;
                    case "trf": u.m_TransportFormat = value; break;
                    case "lit": u.m_LinkType = (BaseEngine.EAdditionStreamUrlType)MyStrings.SafeToInt(value); break;
                    case "lev": u.m_Level = MyStrings.SafeToInt(value); break;
                    case "rex": u.m_RecordExt = value; break;
                    case "plb": u.m_IsSupportedForPlayback = MyStrings.SafeToInt(value) != 0; break;
                    case "rcp": u.m_IsRecordPossible = value == "1"; break;
                    case "dlb": u.m_IsDownloadPossible = value == "1"; break;
                    case "bit": u.m_BitrateBPS = MyStrings.SafeToInt(value); break;
                    case "vwd": u.m_VideoWidth = MyStrings.SafeToInt(value); break;
                    case "vht": u.m_VideoHeight = MyStrings.SafeToInt(value); break;
                    case "fmt": u.m_FormatData = value; break;
                    case "3ds": u.m_Is3D = value == "1"; break;
                    case "rad": u.m_IsRadio = value == "1"; break;
                    case "tag": u.m_GuiTag = MyStrings.SafeToInt(value); break;
                }
            }
        }
        if (!String.IsNullOrEmpty(u.m_Url))
            res.m_SubChannels.Add(u);

        if (iCurrent >= 0 && iCurrent < res.m_SubChannels.Count)
            res.m_Current = res.m_SubChannels[iCurrent];
        else if (res.m_SubChannels.Count > 0)
            res.m_Current = res.m_SubChannels[0];

        return res;
    }

    public static BaseEngine.MediaProperties JniToMediaProperties(string text)
    {
        BaseEngine.MediaProperties res = new BaseEngine.MediaProperties();
        var tokens = MySplit(text);
        foreach (var tok in tokens)
        {
            if (tok.Length >= 3)
            {
                string key = tok.Substring(0, 2);
                string value = tok.Substring(2);
                switch (key)
                {
                    case "vp": res.m_VideoPid = MyStrings.SafeToInt(value); break;
                    case "vw": res.m_Width = MyStrings.SafeToInt(value); break;
                    case "vh": res.m_Height = MyStrings.SafeToInt(value); break;
                    case "cw": res.m_WidthAfterCut = MyStrings.SafeToInt(value); break;
                    case "ch": res.m_HeightAfterCut = MyStrings.SafeToInt(value); break;
                    case "vb": res.m_VideoBitrate = MyStrings.SafeToInt(value); break;
                    case "vc": res.m_VideoFormat = value; break;
                    case "tt": res.m_bTSModeTransport = value == "1"; break;
                    case "tr": res.m_Transport = value; break;
                    case "vr": res.m_AspectRatio = new Ratio(MyStrings.SafeToUInt16(value)); break;
                    case "vf": res.m_FrameRate = value; break;
                    case "vi":
                        int i = MyStrings.SafeToInt(value);
                        res.m_VideoProfile = i >> 16;
                        res.m_VideoLevel = i & 0xFFFF;
                        break;
                    case "vx": res.m_VideoPixelFormat = value; break;
                    case "vn": res.m_VideoRenderer = value; break;
                    case "sp": res.m_SubtitlesPid = MyStrings.SafeToInt(value); break;
                    case "st": res.m_SubtitlesType = MyStrings.SafeToInt(value); break;
                    case "ap": res.m_AudioPid = MyStrings.SafeToInt(value); break;
                    case "ab": res.m_AudioBitrate = MyStrings.SafeToInt(value); break;
                    case "ac": res.m_AudioChannels = MyStrings.SafeToInt(value); break;
                    case "as": res.m_AudioBitsPerSample = MyStrings.SafeToInt(value); break;
                    case "at": res.m_AudioSampleRate = MyStrings.SafeToInt(value); break;
                    case "af": res.m_AudioFormat = value; break;
                    case "ar": res.m_AudioRenderer = value; break;
                    case "ax": res.m_AudioStreams = MyStrings.SafeToInt(value); break;
                    case "tx": res.m_IsTeletextPresent = value == "1"; break;
                    case "ss": res.m_IsTeletextPresent = value == "1"; break;
                }
            }
        }
        return res;
    }

    public static DateTime DateTimeFromStateString(string s)
    {
        try
        {
            long l = 0;
            if (!long.TryParse(s, out l) || l <= 0)
                return DateTime.MinValue;
            return DateTime.FromFileTimeUtc(l << 20);
        }
        catch 
        {
            return DateTime.MinValue;
        }
    }

    public static BaseEngine.MediaChannelStatus JniToMediaChannelStatus(string text)
    {
        BaseEngine.MediaChannelStatus res = new BaseEngine.MediaChannelStatus();
        if (String.IsNullOrEmpty(text))
            return res;

        var tokens = text.Split(',');
        foreach (var tok in tokens)
        {
            if (tok.Length >= 2)
            {
                string key = tok.Substring(0, 2);
                string value = tok.Substring(2);
                switch (key)
                {
                    case "cr": res.m_bCrypted = value == "1"; break;
                    case "nk": res.m_bNoKey = value == "1"; break;
                    case "tp": res.m_bTrafficPressent = value == "1"; break;
                }
            }
        }
        return res;
    }

    public static BaseEngine.SignalInfo JniToTimeTunerStatus(string text)
    {
        BaseEngine.SignalInfo res = new BaseEngine.SignalInfo();
        if (String.IsNullOrEmpty(text))
            return res;

        res.m_LevelMDecibelOrMinus2 = -1000000;
        res.m_SNR = -1000000.0f;
        res.m_BER = -1000000.0f;
        res.m_MinSNR = -1000000.0f;

        var tokens = text.Split(',');
        foreach (var tok in tokens)
        {
            if (tok.Length >= 2)
            {
                string key = tok.Substring(0, 2);
                string value = tok.Substring(2);
                switch (key)
                {
                    case "dn":
                        res.m_NetworkStatus = (BaseEngine.ENetworkConnectionStatus)MyStrings.SafeToInt(value);
                        break;
                    case "dt":
                        Int64.TryParse(value, out res.m_TrafficCounter);
                        break;
                    case "ds":
                        res.m_TrafficSpeedMiddle = MyStrings.SafeToInt(value);
                        break;
                    case "dc":
                        res.m_TrafficSpeedCurrent = MyStrings.SafeToInt(value);
                        break;
                    case "db":
                        res.m_LevelOrBufferingPercent = MyStrings.SafeToInt(value);
                        break;
                    case "dd":
                        res.m_DroppedTraffic = MyStrings.SafeToInt(value);
                        break;
                    case "dl":
                        res.m_bSignalLockedOrMinus = MyStrings.SafeToInt(value);
                        break;
                    case "dq":
                        res.m_QualityOrMinus = MyStrings.SafeToInt(value);
                        break;
                    case "di":
                        res.m_bSignalPresentOrMinus = MyStrings.SafeToInt(value);
                        break;
                    case "dm":
                        res.m_LevelMDecibelOrMinus2 = MyStrings.SafeToInt(value);
                        break;
                    case "de":
                        res.m_bErrorMessagePresent = value == "1";
                        break;
                    case "dp":
                        res.m_Peers = MyStrings.SafeToInt(value);
                        break;
                    case "sn":
                        res.m_SNR = MyStrings.SafeToInt(value) / 1000.0f;
                        break;
                    case "br":
                        res.m_BER = MyStrings.SafeToInt(value) / 1000.0f;
                        break;
                    case "mr":
                        res.m_MinSNR = MyStrings.SafeToInt(value) / 1000.0f;
                        break;
                }
            }
        }
        return res;
    }

    public static BaseEngine.TimeShiftStatus JniToTimeShiftStatus(string text)
    {
        BaseEngine.TimeShiftStatus res = new BaseEngine.TimeShiftStatus();
        if (text == null)
            return null;

        var tokens = text.Split(',');
        foreach (var tok in tokens)
        {
            if (tok.Length >= 2)
            {
                string key = tok.Substring(0, 2);
                string value = tok.Substring(2);
                switch (key)
                {
                    case "pt":
                        res.m_Type = (BaseEngine.EPlaybackType)MyStrings.SafeToInt(value);
                        break;
                    case "tb":
                        res.m_UtcBeginTime = DateTimeFromStateString(value);
                        break;
                    case "te":
                        res.m_UtcEndTime = DateTimeFromStateString(value);
                        break;
                    case "tv":
                        res.m_UtcViewTime = DateTimeFromStateString(value);
                        break;
                    case "tr":
                        res.m_UtcRecordTime = DateTimeFromStateString(value);
                        break;
                    case "ta":
                        res.m_UtcEngineStartTime = DateTimeFromStateString(value);
                        break;
                    case "tp":
                        res.m_UtcProviderStartTime = DateTimeFromStateString(value);
                        break;
                    case "tc":
                        res.m_UtcStartRecordTime = DateTimeFromStateString(value);
                        break;

                    case "tu":
                        res.m_BufferUsedPercent = MyStrings.SafeToInt(value) / 1000.0f;
                        break;

                    case "tg":
                        res.m_Generation = MyStrings.SafeToInt(value);
                        break;
                }
            }
        }
        return res;
    }

    public static TALSALIA.Engines.GraphPlaybackInfo JniToEngineState(string text, ref string criticalMessage)
    {
        TALSALIA.Engines.GraphPlaybackInfo gs = new TALSALIA.Engines.GraphPlaybackInfo();
        if (!String.IsNullOrEmpty(text))
        {
            var tokens = text.Split(',');
            foreach (var tok in tokens)
            {
                if (tok.Length >= 2)
                {
                    string key = tok.Substring(0, 2);
                    string value = tok.Substring(2);
                    switch (key)
                    {
                        case "dn":  // Signal.m_NetworkStatus
                            gs.Signal.m_NetworkStatus = (BaseEngine.ENetworkConnectionStatus)MyStrings.SafeToInt(value);
                            break;
                        case "dt":  // Signal.m_TrafficCounter
                            Int64.TryParse(value, out gs.Signal.m_TrafficCounter);
                            break;
                        case "ds":  // Signal.m_TrafficSpeedMiddle
                            gs.Signal.m_TrafficSpeedMiddle = MyStrings.SafeToInt(value);
                            break;
                        case "db":  // Signal.m_LevelOrBufferingPercent
                            gs.Signal.m_LevelOrBufferingPercent = MyStrings.SafeToInt(value);
                            break;
                        case "dq":  // Signal.m_QualityOrMinus
                            gs.Signal.m_QualityOrMinus = MyStrings.SafeToInt(value);
                            break;
                        case "dl":  // Signal.m_bSignalLockedOrMinus
                            gs.Signal.m_bSignalLockedOrMinus = value == "1" ? 1 : 0;
                            break;
                        case "dp":  // Signal.m_Peers
                            gs.Signal.m_Peers = MyStrings.SafeToInt(value);
                            break;
                        case "dr":  // Signal.m_DroppedTraffic
                            gs.Signal.m_DroppedTraffic = MyStrings.SafeToInt(value);
                            break;
                        case "tt":  // TunerType
                            gs.TunerType = TunerTypes.FromOld((EOldTunerTypes)MyStrings.SafeToInt(value));
                            break;
                        case "gp":  // IsPaused
                            gs.bIsPaused2 = value == "1";
                            break;
                        case "pc":  // IsCrypted
                            gs.bIsCrypted2 = value == "1";
                            break;
                        case "nk":  // m_bNoKey
                            gs.bNoKey = value == "1";
                            break;
                        case "ms":  // Multistream
                            gs.IsMoreOneStream = value == "1";
                            break;
                        case "pm":  // PlaybackMode
                            gs.EnginePlayBackMode = (EPlayerWay)MyStrings.SafeToInt(value);
                            break;
                        case "ts":  // isTs
                            gs.bIsTS = value == "1";
                            break;
                        case "cm":
                            criticalMessage = value.Replace("|",",");  // на самом деле только последнее сообщение!
                            break;
                        case "vf":  // VideoType
                            gs.VideoType = (EVideoFormatType)MyStrings.SafeToInt(value);
                            break;
                    }
                }

            }
        }
        return gs;
    }

    public static BaseEngine.GraphDescriptionList JniToGraphDescriptionList(string text)
    {
        BaseEngine.GraphDescriptionList res = new BaseEngine.GraphDescriptionList();
        if (!String.IsNullOrEmpty(text))
        {
            var tokens = MySplit(text);
            int current = 0;
            foreach (var tok in tokens)
            {
                if (tok.Length >= 2)
                {
                    string key = tok.Substring(0, 2);
                    string value = tok.Substring(2);
                    switch (key)
                    {
                        case "mx":  // m_MaxGraphsCount
                            res.m_MaxGraphsCount = MyStrings.SafeToInt(value);
                            break;
                        case "wl": // m_MainDisplayLeft 
                            res.m_MainDisplayLeft = MyStrings.SafeToInt(value);
                            break;
                        case "wt": // m_MainDisplayTop
                            res.m_MainDisplayTop = MyStrings.SafeToInt(value);
                            break;
                        case "wr": // m_MainDisplayRight 
                            res.m_MainDisplayRight = MyStrings.SafeToInt(value);
                            break;
                        case "wb": // m_MainDisplayBottom
                            res.m_MainDisplayBottom = MyStrings.SafeToInt(value);
                            break;
                        case "ct": // m_List and elements
                            int iCount = MyStrings.SafeToInt(value);
                            if (iCount > 0)
                            {
                                res.m_List = new BaseEngine.GraphDescription[iCount];
                                for (int i = 0; i < iCount; i++)
                                    res.m_List[i] = new BaseEngine.GraphDescription();
                            }
                            break;
                        case "cu":  // m_CurrentGraphID
                            var cur = new BaseEngine.GraphID(MyStrings.SafeToInt(value));
                            res.m_CurrentGraphID = cur;
                            break;
                        case "id":
                            res.m_List[current].m_GraphID = new BaseEngine.GraphID(MyStrings.SafeToInt(value));
                            break;
                        case "dv":
                            res.m_List[current].m_ChannelID.m_DevID.All = MyStrings.SafeToUInt32(value);
                            break;
                        case "si":
                            res.m_List[current].m_ChannelID.m_SID = MyStrings.SafeToUInt16(value);
                            break;
                        case "tr":
                            UInt64.TryParse(value, out res.m_List[current].m_ChannelID.m_TransponderID);
                            break;
                        case "nm":
                            res.m_List[current].m_Caption = value;
                            break;
                        case "tp":
                            res.m_List[current].m_Type = (BaseEngine.GraphDescription.EType)MyStrings.SafeToInt(value);
                            break;
                        case "ed":
                            current++;
                            break;
                    }
                }
            }
        }
        return res;
    }

    public static BaseEngine.AboutEngineInfo Jni2AboutEngineInfo(string text)
    {
        BaseEngine.AboutEngineInfo about = new BaseEngine.AboutEngineInfo();
        if (!String.IsNullOrEmpty(text))
        {
            var tokens = MySplit(text);
            foreach (var tok in tokens)
            {
                if (tok.Length >= 2)
                {
                    string key = tok.Substring(0, 2);
                    string value = tok.Substring(2);
                    switch (key)
                    {
                        case "ev":
                            about.m_EngineVersion = MyStrings.SafeToInt(value);
                            break;
                        case "rl":
                            about.m_bRelease = value == "1";
                            break;
                        case "ed":
                            about.m_ExtName = value;
                            break;
                        case "ap":
                            about.m_EngineApiVersion = MyStrings.SafeToInt(value);
                            break;
                        case "rs":
                            about.m_RegistrationState = (BaseEngine.ERegistrationState)MyStrings.SafeToInt(value);
                            break;
                        case "rt":
                            about.m_TrialDays = MyStrings.SafeToInt(value);
                            break;
                        case "lt":
                            about.m_LicenseType = (BaseEngine.ELicenseType)MyStrings.SafeToInt(value);
                            break;
                        case "pv":
                            about.m_bProgTvActived = value == "1";
                            break;
                        case "pd":
                            about.m_bProgDVBActived = value == "1";
                            break;
                    }
                }
            }
        }
        return about;
    }
    public static BaseEngine.EngineRegistrationState Jni2EngineRegistrationState(string text)
    {
        if (!String.IsNullOrEmpty(text))
        {
            BaseEngine.EngineRegistrationState res = new BaseEngine.EngineRegistrationState();
            var tokens = MySplit(text);
            foreach (var tok in tokens)
            {
                if (tok.Length >= 2)
                {
                    string key = tok.Substring(0, 2);
                    string value = tok.Substring(2);
                    switch (key)
                    {
                        case "lt":
                            res.m_LicenceType = (BaseEngine.ELicenseType)MyStrings.SafeToInt(value);
                            break;
                        case "st":
                            res.m_LongState = (BaseEngine.EngineRegistrationState.ELongRegistrationState)MyStrings.SafeToInt(value);
                            break;
                        case "rn":
                            res.m_bRequestName = value == "1";
                            break;
                        case "nm":
                            res.m_Name = value;
                            break;
                        case "id":
                            res.m_HardwareID = value;
                            break;
                        case "tr":
                            res.m_TrialDays = MyStrings.SafeToInt(value);
                            break;
                    }
                }
            }
            return res;
        }
        return null;
    }

    static void Text2PluginsMenuesHelper(BaseEngine.PluginMenuItem parent, List<string> lines, ref int index, int count)
    {
        BaseEngine.PluginMenuItem item = new BaseEngine.PluginMenuItem();

        if (parent.m_SubItems == null)
            parent.m_SubItems = new List<BaseEngine.PluginMenuItem>();
        parent.m_SubItems.Add(item);

        for (; index < lines.Count; index++)
        {
            var s = lines[index];
            if (s.Length >= 2)
            {
                string key = s.Substring(0, 2);
                string value = s.Substring(2);
                switch (key)
                {
                    case "nm":
                        item.m_Caption = value;
                        break;
                    case "id":
                        item.m_ID = MyStrings.SafeToInt(value);
                        break;
                    case "ck":
                        item.m_bChecked = value == "1";
                        break;
                    case "ds":
                        item.m_bDisabled = value == "1";
                        break;
                    case "sp":
                        item.m_bSeparator = true;
                        break;
                    case "su":
                        index++;
                        Text2PluginsMenuesHelper(item, lines, ref index, MyStrings.SafeToInt(value));
                        break;
                    case "en":
                        count--;
                        if (count <= 0)
                            return;
                        item = new BaseEngine.PluginMenuItem();
                        parent.m_SubItems.Add(item);
                        break;
                }
            }
        }
    }
    public static BaseEngine.PluginMenuItem Text2PluginsMenues(string text)
    {
        if (!String.IsNullOrEmpty(text))
        {
            BaseEngine.PluginMenuItem item = new BaseEngine.PluginMenuItem();
            var tokens = MySplit(text);
            int index = 0;
            Text2PluginsMenuesHelper(item, tokens, ref index, Int32.MaxValue);
            if (item.m_SubItems != null && item.m_SubItems.Count == 1)
                item = item.m_SubItems[0];
            return item;
        }
        return null;
    }

    public static List<BaseEngine.ModuleInfo> Text2Modules(string text, out int selected)
    {
        selected = -1;
        if (!String.IsNullOrEmpty(text))
        {
            List<BaseEngine.ModuleInfo> list = new List<BaseEngine.ModuleInfo>();
            var tokens = MySplit(text);
            BaseEngine.ModuleInfo item = new BaseEngine.ModuleInfo();
            foreach (var tok in tokens)
            {
                if (tok.Length >= 2)
                {
                    string key = tok.Substring(0, 2);
                    string value = tok.Substring(2);
                    switch (key)
                    {
                        case "id":
                            if (!String.IsNullOrEmpty(item.ID))
                            {
                                list.Add(item);
                                item = new BaseEngine.ModuleInfo();
                            }
                            item.ID = value;
                            break;
                        case "nm":
                            item.Name = value;
                            break;
                        case "en":
                            item.bEnabled = value == "1";
                            if (item.bEnabled)
                                selected = list.Count;
                            break;
                        case "ve":
                            item.Version = MyStrings.SafeToInt(value);
                            break;
                    }
                }
            }
            if (!String.IsNullOrEmpty(item.ID))
                list.Add(item);
            if (selected >= list.Count)
                selected = list.Count - 1;
            return list;
        }
        return null;
    }

    public static DeliverySystemInfo Jni2DeliverySystemInfo(string text)
    {
        DeliverySystemInfo res = new DeliverySystemInfo();
        if (!String.IsNullOrEmpty(text))
        {
            var tokens = MySplit(text);
            foreach (var tok in tokens)
            {
                if (tok.Length >= 3)
                {
                    string key = tok.Substring(0, 3);
                    string value = tok.Substring(3);

                    switch (key)
                    {
                        case "nid": res.m_NID = MyStrings.SafeToUInt16(value); break;
                        case "tid": res.m_TID = MyStrings.SafeToUInt16(value); break;
                        case "nam": res.m_Name = value; break;
                        case "frq":
                            var ar = value.Split(',');
                            res.m_Freq = new int[ar.Length];
                            for (int i = 0; i < ar.Length; i++)
                                res.m_Freq[i] = MyStrings.SafeToInt(ar[i]);
                            break;
                        case "sym": res.m_SymbolRate = MyStrings.SafeToInt(value); break;
                        case "mod": res.m_Modulation = (EModulationValues)MyStrings.SafeToInt(value); break;
                        case "isb": res.m_IsVertialPolarization = (value == "1"); break;
                        case "isc": res.m_IsCircual = (value == "1"); break;
                        case "fec": res.m_FEC = (EFecValues)MyStrings.SafeToInt(value); break;
                        case "rol": res.m_RollOff = (ERollOffValues)MyStrings.SafeToInt(value); break;
                        case "tun": res.m_TunerType = TunerTypes.FromOld((EOldTunerTypes)MyStrings.SafeToInt(value)); break;
                        case "pos": res.m_SatPosition = MyStrings.SafeToInt(value); break;
                    }
                }
            }
        }
        return res;
    }

    public static BaseEngine.BDAOptions Jni2BDA(string text)
    {
        BaseEngine.BDAOptions res = new BaseEngine.BDAOptions();
        if (!String.IsNullOrEmpty(text))
        {
            var points = MySplit(text, "||||");
            var tokens = MySplit(points[0]);
            if (points.Count > 1)
                res.m_Modes = MySplit(points[1]);
            else
                res.m_Modes = new List<string>();
            foreach (var tok in tokens)
            {
                if (tok.Length >= 3)
                {
                    string key = tok.Substring(0, 3);
                    string value = tok.Substring(3);
                    switch (key)
                    {
                        case "msl": res.m_ModeIndex = MyStrings.SafeToInt(value); break;
                        case "drc": res.m_DiseqRepeatCount2 = MyStrings.SafeToInt(value); break;
                        case "ddl": res.m_DiseqDelay = TimeSpan.FromMilliseconds(MyStrings.SafeToInt(value)); break;
                        case "mod": res.m_IsNotStartMoreOneDeviceAtOnce = value[0] == '1'; break;
                        case "utr": res.m_IsUseTunerRequest = value[0] == '1'; break;
                        case "drq": res.m_IsUseDemultiplexor = value[0] == '1'; break;
                        case "srk": res.m_IsUseSymbolrateinKS = value[0] == '1'; break;
                        case "hyb": res.m_bHybridTuner_C_T = value[0] == '1'; break;
                        case "hbp": res.m_bHybridTuner_C_T_Possible = value[0] == '1'; break;
                    }
                }
            }
        }
        return res;
    }

    public static string JniFromBDA(BaseEngine.BDAOptions bda)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("msl");
        sb.Append(bda.m_ModeIndex);
        sb.Append("||drc");
        sb.Append(bda.m_DiseqRepeatCount2);
        sb.Append("||ddl");
        sb.Append((int)bda.m_DiseqDelay.TotalMilliseconds);
        sb.Append("||mod");
        sb.Append(bda.m_IsNotStartMoreOneDeviceAtOnce ? 1 : 0);
        sb.Append("||utr");
        sb.Append(bda.m_IsUseTunerRequest ? 1 : 0);
        sb.Append("||drq");
        sb.Append(bda.m_IsUseDemultiplexor ? 1 : 0);
        sb.Append("||srk");
        sb.Append(bda.m_IsUseSymbolrateinKS ? 1 : 0);
        sb.Append("||hyb");
        sb.Append(bda.m_bHybridTuner_C_T ? 1 : 0);
        sb.Append("||hbp");
        sb.Append(bda.m_bHybridTuner_C_T_Possible ? 1 : 0);
        return sb.ToString();
    }

    public static BaseEngine.ProxyParams Jni2ProxyParams(string text)
    {
        BaseEngine.ProxyParams res = new BaseEngine.ProxyParams();
        if (!String.IsNullOrEmpty(text))
        {
            var tokens = MySplit(text);
            foreach (var tok in tokens)
            {
                if (tok.Length >= 3)
                {
                    string key = tok.Substring(0, 3);
                    string value = tok.Substring(3);
                    switch (key)
                    {
                        case "ena": res.m_bEnabled = value == "1"; break;
                        case "hst": res.m_Host = value; break;
                        case "por": res.m_Port = MyStrings.SafeToInt(value); break;
                        case "aut": res.m_bAuthenticationEnabled = value == "1"; break;
                        case "log": res.m_Login = value; break;
                        case "psw": res.m_Password = value; break;
                    }
                }
            }
        }
        return res;
    }

    public static string JniFromProxyParams(BaseEngine.ProxyParams p)
    {
        return $"ena{(p.m_bEnabled ? 1 : 0)}||hst{p.m_Host}||por{p.m_Port}||aut{(p.m_bAuthenticationEnabled ? 1 : 0)}||log{p.m_Login}||psw{p.m_Password}";
    }

    public static string JniFromNetworkRecommendations(BaseEngine.NetworkRecommendations p)
    {
        return $"mvw{p.m_MaxVideoWidth}||wvh{p.m_MaxVideoHeight}||mbt{p.m_MaxBitrate}";
    }

    public static BaseEngine.BlindScannerStepResult Jni2BlindStepResult(string text)
    {
        BaseEngine.BlindScannerStepResult res = new BaseEngine.BlindScannerStepResult();
        if (!String.IsNullOrEmpty(text))
        {
            var ar = MySplit(text);

            res.m_Frequency = MyStrings.SafeToInt(ar[0]);
            res.m_SymbolRate = MyStrings.SafeToInt(ar[1]);
            res.m_Modulation = (EModulationValues)MyStrings.SafeToInt(ar[2]);
            res.m_FEC = (EFecValues)MyStrings.SafeToInt(ar[3]);
            res.m_IsVertialPolarization = ar[4] == "1";
        }

        return res;
    }

    public static BaseEngine.BuffersStatus JniToBuffersStatus(string text)
    {
        var ar = MySplit(text, "||||||||");
        BaseEngine.BuffersStatus bs = new BaseEngine.BuffersStatus();
        bs.m_Transponders = new List<BaseEngine.BuffersStatus.TranponderBufferStatus>();
        if (ar.Count == 2)
        {
            var arg1 = MySplit(ar[0]);
            foreach (var s in arg1)
            {
                if (s.Length >= 3)
                {
                    string key = s.Substring(0, 3);
                    string value = s.Substring(3);
                    switch (key)
                    {
                        case "pch":
                            bs.m_bPerChannelMode = value == "1";
                            break;
                        case "syr":
                            bs.m_bIsSyncRecord = value == "1";
                            break;
                        case "cur":
                            bs.m_CurrentTransponder = MyStrings.SafeToInt(value);
                            break;
                    }
                }
            }

            var arg2 = MySplit(ar[1], "||||||");
            foreach (var s in arg2)
            {
                var tr = MySplit(s, "||||");
                var teng = new BaseEngine.BuffersStatus.TranponderBufferStatus();
                bs.m_Transponders.Add(teng);
                teng.m_OpenChannels = new List<BaseEngine.BuffersStatus.TranponderBufferStatus.OpenChannel>();

                var tparam = MySplit(tr[0]);
                foreach (var s2 in tparam)
                {
                    if (s2.Length >= 3)
                    {
                        string key = s2.Substring(0, 3);
                        string value = s2.Substring(3);
                        switch (key)
                        {
                            case "dev":
                                Int64.TryParse(value, out teng.m_TransponderDeviceID);
                                break;
                            case "sst":
                                Int64 i = 0;
                                if (!Int64.TryParse(value, out i))
                                    break;
                                teng.m_UtcStartTime = DateTime.FromFileTimeUtc(i);
                                break;
                            case "use":
                                teng.m_BufferUsage10000 = MyStrings.SafeToInt(value);
                                break;
                            case "bus":
                                teng.m_BufferingSizeInKBytes = MyStrings.SafeToInt(value);
                                break;
                            case "tss":
                                teng.m_TimeShiftBufferSize = MyStrings.SafeToInt(value);
                                break;
                            case "cas":
                                teng.m_CacheSize = MyStrings.SafeToInt(value);
                                break;
                            case "cau":
                                teng.m_CacheUsage100 = MyStrings.SafeToInt(value);
                                break;
                            case "cae":
                                teng.m_CacheErrors = MyStrings.SafeToInt(value);
                                break;
                        }
                    }
                }

                if (tr.Count > 1)
                {
                    teng.m_TransponserParams = JniToChannel(tr[1]).ToNormalChannel();

                    // rest of lines is OpenChannel
                    for (int i = 2; i < tr.Count; i++)
                    {
                        var informat = new BaseEngine.BuffersStatus.TranponderBufferStatus.OpenChannel();
                        informat.m_RecordInfos = new List<BaseEngine.BuffersStatus.TranponderBufferStatus.RecordFileInfo>();
                        teng.m_OpenChannels.Add(informat);
 
                        var ys = MySplit(tr[i]);
                        foreach (var s2 in ys)
                        {
                            if (s2.Length >= 3)
                            {
                                string key = s2.Substring(0, 3);
                                string value = s2.Substring(3);
                                switch (key)
                                {
                                    case "gid":
                                        informat.m_GraphID = new BaseEngine.GraphID(MyStrings.SafeToInt(value));
                                        break;
                                    case "sid":
                                        informat.m_SID = MyStrings.SafeToInt(value);
                                        break;
                                    case "buf":
                                        informat.m_BufferUsage10000 = MyStrings.SafeToInt(value);
                                        break;
                                    case "stt":
                                        Int64 l = 0;
                                        if (Int64.TryParse(value, out l))
                                            informat.m_UtcStartTime = DateTime.FromFileTimeUtc(l);
                                        break;

                                }
                            }
                        }
                    }
                }
            }
        }

        return bs;

    }

    public static BaseEngine.InputTrafficInformation JniToInputTrafficInformation(string text)
    {
        BaseEngine.InputTrafficInformation res = new BaseEngine.InputTrafficInformation();
        if (!String.IsNullOrEmpty(text))
        {
            var tokens = MySplit(text);
            foreach (var tok in tokens)
            {
                if (tok.Length >= 3)
                {
                    string key = tok.Substring(0, 3);
                    string value = tok.Substring(3);

                    switch (key)
                    {
                        case "aud": Int64.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out res.m_AudioTraffic); break;
                        case "vid": Int64.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out res.m_VideoTraffic); break;
                        case "cha": Int64.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out res.m_ChannelTraffic); break;
                        case "drp": Int64.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out res.m_DroppedChannelTraffic); break;
                        case "tot": Int64.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out res.m_TotalTraffic); break;
                        case "typ": res.m_TransportType = value; break;
                        case "htm": res.m_bHtmlSource = value == "1"; break;
                        case "mfc": Int32.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out res.m_MaxFilterCount); break;
                        case "pid":
                            BaseEngine.InputTrafficInformation.m_Pids_TrafficCounter = new long[8192];
                            BaseEngine.InputTrafficInformation.m_Pids_Crypted = new bool[8192];
                            var pidsvblock = value.Split(',');

                            int iPidsLength = pidsvblock.Length - 1;
                            for (int index = 0; index < iPidsLength; )
                            {
                                int iPid;
                                Int32.TryParse(pidsvblock[index], out iPid);
                                long lTraffic;
                                Int64.TryParse(pidsvblock[index+1], System.Globalization.NumberStyles.HexNumber, null, out lTraffic);
                                bool bCrypted = iPid < 0;
                                iPid = Math.Abs(iPid);
                                BaseEngine.InputTrafficInformation.m_Pids_Crypted[iPid] = bCrypted;
                                BaseEngine.InputTrafficInformation.m_Pids_TrafficCounter[iPid] = lTraffic;
                                index += 2;
                            }

                            break;

                        case "fmg":
                            {
                                BaseEngine.InputTrafficInformation.Socket socket = new BaseEngine.InputTrafficInformation.Socket();
                                var fmgsksvblock = value.Split('|');

                                Int32.TryParse(fmgsksvblock[0], out socket.m_Pid);
                                Int32 itmp;
                                Int32.TryParse(fmgsksvblock[1], out itmp);
                                socket.m_Type = (BaseEngine.InputTrafficInformation.Socket.EType)itmp;
                                Int64.TryParse(fmgsksvblock[2], System.Globalization.NumberStyles.HexNumber, null, out socket.m_TraficCount);
                                socket.m_Streams = new List<BaseEngine.InputTrafficInformation.Socket.Stream>();
                                for (int fm = 3; fm < fmgsksvblock.Length; fm += 3)
                                {
                                    BaseEngine.InputTrafficInformation.Socket.Stream stream = new BaseEngine.InputTrafficInformation.Socket.Stream();
                                    Int32.TryParse(fmgsksvblock[fm], out itmp);
                                    stream.m_Type = (BaseEngine.InputTrafficInformation.Socket.EType)itmp;
                                    Int32.TryParse(fmgsksvblock[fm + 1], out stream.m_UniqID);
                                    stream.m_Caption = fmgsksvblock[fm + 2];

                                    socket.m_Streams.Add(stream);
                                }

                                if (res.m_Sockets == null)
                                    res.m_Sockets = new List<BaseEngine.InputTrafficInformation.Socket>();

                                res.m_Sockets.Add(socket);
                            }

                            break;
                    }
                }
            }
        }

        return res;
    }

    public static BaseEngine.RecordStatus String2RecordStatus(string s, BaseEngine.RecordProcessID recID)
    {
        BaseEngine.RecordStatus stat = new BaseEngine.RecordStatus();
        stat.m_RecordProcessID = recID;
        var ar = MySplit(s == null ? "" : s.ToString());
        foreach (var s2 in ar)
        {
            if (s2.Length >= 3)
            {
                string key = s2.Substring(0, 2);
                string value = s2.Substring(2);
                switch (key)
                {
                    case "st":
                        stat.m_UtcStartTime = DateTimeFromStateString(value);
                        break;
                    case "ec":
                        stat.m_UtcFinishTime = DateTimeFromStateString(value);
                        break;
                    case "sz":
                        Int64.TryParse(value, out stat.m_FileSize);
                        break;
                    case "fd":
                        Int64.TryParse(value, out stat.m_FreeOnDisk);
                        break;
                    case "rp":
                        stat.m_bPossibleForRename = value != "0";
                        break;
                    case "fa":
                        stat.m_FinishCommand = (TALSALIA.Scheduler.ESchedulerCommand)MyStrings.SafeToInt(value);
                        break;
                    case "nm":
                        stat.m_FileName = value;
                        break;
                }
            }
        }

        return stat;
    }

    public static BaseEngine.RecordPossibility String2RecordPossibility(string s)
    {
        BaseEngine.RecordPossibility pos = new BaseEngine.RecordPossibility();
        var ar = MySplit(s == null ? "" : s.ToString());
        foreach (var s2 in ar)
        {
            if (s2.Length >= 3)
            {
                string key = s2.Substring(0, 2);
                string value = s2.Substring(2);
                switch (key)
                {
                    case "rn":
                        pos.m_bIsRecodingNow = value != "0";
                        break;
                    case "pd":
                        pos.m_bPossibleDownload = value != "0";
                        break;
                    case "pr":
                        pos.m_bPossibleRecord = value != "0";
                        break;
                    case "ex":
                        pos.m_ClipExt = value;
                        break;
                    case "ur":
                        pos.m_ClipUrl = value;
                        break;
                }
            }
        }

        return pos;
    }

    public static int[] String2SpecterValues(string text, int count)
    {
        int[] res = null;
        int textLength = text.Length;
        if (textLength < count * 4 && textLength > 32 && textLength % 4 == 0)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(text);
            for (int i = count - textLength / 4; i > 0; i--)
                sb.Append("0000");
            text = sb.ToString();
            textLength = text.Length;
        }

        if (textLength == count * 4)
        {
            res = new int[count];
            for (int i = 0, cur = 0; i < count; i++, cur += 4)
            {
                int tmp = text[cur] - '0';
                tmp = tmp * 10 + (text[cur + 1] - '0');
                tmp = tmp * 10 + (text[cur + 2] - '0');
                res[i] = tmp * 10 + (text[cur + 3] - '0');
            }
        }
        return res;
    }
}

} // namespace TALSALIA.Engines.ProgEngine
