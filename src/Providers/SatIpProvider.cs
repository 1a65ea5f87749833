/*
 * Provides one tuner of a network receiver that is tuned by URL, with one instance for each
 * satellite input and one each for the terrestrial and cable sources. Before a transponder scan or
 * before a channel opens, it builds a URL from the owning SatIpProviderType's host and HTTP flag
 * plus the tuning data, then appends a PID filter. The index given at construction sets the source
 * number in satellite URLs and the config key name. Satellite tuners save only their orbital
 * position; the others save their transponder-list string.
 */
using NoPCL;
using System;
using System.Collections.Generic;
using System.Text;
using BaseTypes;
using ProvidersEngine;
using static BaseTypes.Channel0;

namespace Providers
{
    public class SatIpProvider : DvbTunerProvider
    {
        /// <summary>
        /// 0 to 3 for the satellite inputs, 16 for terrestrial and 17 for cable, as assigned by
        /// SatIpProviderType.
        /// </summary>
        private int _Index;

        public SatIpProvider(DeviceIDWT dev, ProviderType pt, int index)
            : base(dev, pt)
        {
            _Index = index;
            ProviderParams.m_bDisableUseUrlForEmptyName = true;
            ProviderParams.m_bEnableModules = true;
            ProviderParams.m_bNotRawTS = true;
            // Slow scan is switched on for every platform here, not only for Android as in the
            // base constructor.
            ProviderParams.m_bSlowScanMode = true;
        }

        public override AvailableFunctions GetAvailableFunctions()
        {
            // Starts from the DVB tuner set and removes SID-based channel numbers, TS demux and
            // guide.
            return base.GetAvailableFunctions() & ~AvailableFunctions.PossibleChannelNumberFromSID & ~AvailableFunctions.TsDemux & ~AvailableFunctions.Guide;
        }

        public override string GetCaption()
        {
            switch (GetTunerType())
            {
                case ETunerType.DVB_S:
                    // Satellite captions name the satellite for the stored position; tuner types
                    // not listed get an empty caption.
                    return "SAT>IP: " + Providers.Satellite.TranspondersBase.MuxTablesManager._m.GetSatelliteName(ProviderParams.m_AngularPositionX10, true);
                case ETunerType.DVB_T:
                    return "Sat>IP Teristeral";
                case ETunerType.DVB_C:
                    return "Sat>IP Cable";
                default:
                    return "";
            }
        }

        public override void ShowDialog(ProviderType.ShowBasicDialogParams p)
        {
            PEMain.st.Dialogs.ProviderPropertiesDlg(new ProvidersEngine.ProviderPropertiesDlgParams(p, this));
        }

        public override void SetTransponderID(Providers.Satellite.CTransponderListID id)
        {
            // For satellite the position is kept both as text in m_MuxList and as the angular
            // position. For example, SatPosition 192 gives "192" and 192, while a negative
            // position gives angular position 0.
            if (GetTunerType() == ETunerType.DVB_S)
            {
                m_MuxList = id.SatPosition.ToString();
                ProviderParams.m_AngularPositionX10 = ((id.SatPosition > 0) ? ((ushort)id.SatPosition) : ((ushort)0));
            }
            else
            {
                base.SetTransponderID(id);
            }
        }

        /// <summary>
        /// Left empty, so the base DVB-T and ATSC region defaults are never applied to these
        /// tuners.
        /// </summary>
        public override void StartupInitSettingsAndUpdateProvidersIfNeed(List<Provider> UpdatedProviders)
        {
        }

        /// <summary>
        /// Reads only the value under the GetSaveName key. For satellite, the stored integer
        /// becomes the angular position and m_MuxList holds the same value as text.
        /// </summary>
        internal override void Load(ProvidersConfigFile ini, string key)
        {
            switch (GetTunerType())
            {
                case ETunerType.DVB_C:
                    m_MuxList = ini.ReadString(key, GetSaveName(), "");
                    break;
                case ETunerType.DVB_T:
                    m_MuxList = ini.ReadString(key, GetSaveName(), "");
                    break;
                case ETunerType.DVB_S:
                    ProviderParams.m_AngularPositionX10 = (ushort)ini.ReadInt(key, GetSaveName(), 0);
                    m_MuxList = ProviderParams.m_AngularPositionX10.ToString();
                    break;
            }
        }

        private int GetIndex()
        {
            return _Index;
        }

        private string GetSaveName()
        {
            switch (GetTunerType())
            {
                case ETunerType.DVB_C:
                    return "CableTransponderList";
                case ETunerType.DVB_T:
                    return "TerTransponderList";
                case ETunerType.DVB_S:
                    {
                        int num = GetIndex();
                        // Index 0 gives "SatPosition", index 1 gives "SatPosition2" and index 3
                        // gives "SatPosition4", so the first input keeps an unsuffixed key.
                        return "SatPosition" + ((num == 0) ? "" : (num + 1).ToString());
                    }
                default:
                    return "noname";
            }
        }

        /// <summary>
        /// Matches Load: DVB-C and DVB-T write the list string, while DVB-S writes the angular
        /// position as an integer under the per-index key.
        /// </summary>
        internal override void Save(ProvidersConfigFile ini, string key)
        {
            switch (GetTunerType())
            {
                case ETunerType.DVB_C:
                    ini.WriteString(key, GetSaveName(), m_MuxList);
                    break;
                case ETunerType.DVB_T:
                    ini.WriteString(key, GetSaveName(), m_MuxList);
                    break;
                case ETunerType.DVB_S:
                    ini.WriteInt(key, GetSaveName(), ProviderParams.m_AngularPositionX10);
                    break;
            }
        }

        public override void SetDefaultChannelTreeParams(ChList.Tree.ChListTreeParameters p)
        {
            if (GetTunerType() == ETunerType.DVB_S)
            {
                base.SetDefaultChannelTreeParams(p);
                // Satellite channels at the position in this array are grouped by provider name,
                // and all other positions by genre. Both sort by type and show numbers.
                int[] array = new int[1] { 3300 };
                p.m_GroupType = ((Array.IndexOf(array, (int)ProviderParams.m_AngularPositionX10) >= 0) ? ChList.Tree.EGroupType.ProviderName : ChList.Tree.EGroupType.Genre);
                p.m_SortType = ChList.Tree.ESortType.Type;
                p.m_ChannelNumberMode = ChList.Tree.EChannelNumberMode.Numbers;
            }
            else
            {
                base.SetDefaultChannelTreeParams(p);
            }
        }

        public override bool UpdateDynamicUrlBeforeOpenChannel(OTTBase.GetUrlBaseParams prms, OTTBase.IGetUrlBaseCommandResult resultApi, bool forceNewSession)
        {
            // Without a DVB block the channel URL is left as it is, but true is still returned.
            DvbBlock dVB = prms.CopyOfChannel.DVB;
            if (dVB != null)
            {
                StringBuilder stringBuilder = MakeUrl(dVB.m_Frequency, dVB.m_SymbolRate, dVB.m_DvbModulationPack.Modulation, dVB.m_IsVertPol, dVB.m_DvbModulationPack.FEC);
                // Fixed PIDs 0, 16, 2 and 18 come first. Channel PIDs follow in video, PMT, PCR,
                // then per-language order, with absent and repeated values dropped by AddPid.
                List<int> list = new List<int>();
                list.Add(0);
                list.Add(16);
                list.Add(2);
                list.Add(18);
                AddPid(list, prms.CopyOfChannel.Mpeg.m_VideoPID);
                AddPid(list, prms.CopyOfChannel.Mpeg.m_PMT_PID);
                AddPid(list, prms.CopyOfChannel.Mpeg.m_PCR_PID);
                if (prms.CopyOfChannel.Mpeg.m_LngStreams != null)
                {
                    foreach (BaseTypes.ChannelLngStream lngStream in prms.CopyOfChannel.Mpeg.m_LngStreams)
                    {
                        AddPid(list, lngStream.PmtPid);
                    }
                }
                stringBuilder.Append("&pids=");
                bool flag = false;
                // Joins the PIDs with commas; for example, video 256, PMT 100 and PCR 256 give
                // "&pids=0,16,2,18,256,100".
                foreach (int item in list)
                {
                    if (flag)
                    {
                        stringBuilder.Append(",");
                    }
                    flag = true;
                    stringBuilder.Append(item);
                }
                prms.CopyOfChannel.m_Url = stringBuilder.ToString();
            }
            return true;
        }

        public override void UpdateDynamicUrlBeforeSetTransponder(TransponderInfo trInfo)
        {
            // A transponder scan asks either for the whole stream or only for the well-known table
            // PIDs: PAT 0, CAT 1, NIT 16, SDT 17 and EIT 18.
            bool bAllPidsMode = ((SatIpProviderType)GetProviderType()).m_bAllPidsMode;
            StringBuilder stringBuilder = MakeUrl(trInfo.m_Frequency, trInfo.m_SymbolRate, trInfo.m_DvbModulationPack.Modulation, trInfo.m_IsVertPol, trInfo.m_DvbModulationPack.FEC);
            if (bAllPidsMode)
            {
                stringBuilder.Append("&pids=all");
            }
            else
            {
                stringBuilder.Append("&pids=0,1,16,17,18");
            }
            trInfo.m_Url = stringBuilder.ToString();
        }

        /// <summary>
        /// Maps the code rate to its fec parameter with the slash removed, so 3/4 gives
        /// "&amp;fec=34". Any value not listed adds nothing, and the parameter is left out.
        /// </summary>
        private string GetFec(EFecValues fec)
        {
            switch (fec)
            {
                case EFecValues.FEC_1_2:
                    return "&fec=12";
                case EFecValues.FEC_2_3:
                    return "&fec=23";
                case EFecValues.FEC_3_4:
                    return "&fec=34";
                case EFecValues.FEC_3_5:
                    return "&fec=35";
                case EFecValues.FEC_4_5:
                    return "&fec=45";
                case EFecValues.FEC_5_6:
                    return "&fec=56";
                case EFecValues.FEC_5_11:
                    return "&fec=511";
                case EFecValues.FEC_7_8:
                    return "&fec=78";
                case EFecValues.FEC_8_9:
                    return "&fec=89";
                case EFecValues.FEC_9_10:
                    return "&fec=910";
                case EFecValues.FEC_1_4:
                    return "&fec=14";
                case EFecValues.FEC_1_3:
                    return "&fec=13";
                case EFecValues.FEC_2_5:
                    return "&fec=25";
                default:
                    return "";
            }
        }

        private StringBuilder MakeUrl(int freq, int sr, EModulationValues modulation, bool isvert, EFecValues fec)
        {
            SatIpProviderType satIpProviderType = (SatIpProviderType)GetProviderType();
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(satIpProviderType.m_bHttpMode ? "http" : "satip");
            stringBuilder.Append("://");
            stringBuilder.Append(satIpProviderType.m_Host);
            stringBuilder.Append("/?");
            if (GetTunerType() == ETunerType.DVB_S)
            {
                stringBuilder.AppendFormat("src={0}&", GetIndex() + 1);
            }
            else
            {
                stringBuilder.Append("src=1&");
            }
            // The frequency is divided by 1000: 11727000 gives "freq=11727" and 11727500 gives
            // "freq=11727.500".
            if (freq % 1000 == 0)
            {
                stringBuilder.AppendFormat("freq={0}", freq / 1000);
            }
            else
            {
                stringBuilder.AppendFormat("freq={0}.{1}", freq / 1000, freq % 1000);
            }
            switch (GetTunerType())
            {
                case ETunerType.DVB_C:
                    // The symbol rate is divided by 1000, so 6900000 gives "&sr=6900". A
                    // modulation outside the five QAM values adds no mtype.
                    stringBuilder.AppendFormat("&sr={0}", sr / 1000);
                    stringBuilder.Append("&msys=dvbc");
                    switch (modulation)
                    {
                        case EModulationValues.m16QAM:
                            stringBuilder.Append("&mtype=16");
                            break;
                        case EModulationValues.m128QAM:
                            stringBuilder.Append("&mtype=128");
                            break;
                        case EModulationValues.m256QAM:
                            stringBuilder.Append("&mtype=256");
                            break;
                        case EModulationValues.m64QAM:
                            stringBuilder.Append("&mtype=64");
                            break;
                        case EModulationValues.m32QAM:
                            stringBuilder.Append("&mtype=32");
                            break;
                    }
                    break;
                case ETunerType.DVB_T:
                case ETunerType.ISDB_T:
                    // For terrestrial the rate argument carries the bandwidth, so 8000000 gives
                    // "&bw=8"; ISDB-T also gets msys=dvbt.
                    stringBuilder.AppendFormat("&bw={0}", sr / 1000000);
                    stringBuilder.Append("&msys=dvbt");
                    break;
                case ETunerType.DVB_S:
                    stringBuilder.AppendFormat("&sr={0}", sr / 1000);
                    stringBuilder.AppendFormat("&pol={0}", isvert ? 'v' : 'h');
                    // DVB-S2 modulations use 8psk only for 8PSK and qpsk for everything else;
                    // plain DVB-S always uses qpsk.
                    if (BaseTypes.Values.IsDvbS2(modulation))
                    {
                        stringBuilder.Append("&msys=dvbs2");
                        if (modulation == EModulationValues.mNBC_8PSK)
                        {
                            stringBuilder.Append("&mtype=8psk");
                        }
                        else
                        {
                            stringBuilder.Append("&mtype=qpsk");
                        }
                    }
                    else
                    {
                        stringBuilder.Append("&mtype=qpsk");
                        stringBuilder.Append("&msys=dvbs");
                    }
                    break;
            }
            stringBuilder.Append(GetFec(fec));
            return stringBuilder;
        }

        private void AddPid(List<int> pids, int v)
        {
            // Skips values that Channel.IsPidPresent rejects and values already in the list, so
            // PIDs keep the order in which they first appear.
            if (!Channel.IsPidPresent(v))
            {
                return;
            }
            foreach (int pid in pids)
            {
                if (pid == v)
                {
                    return;
                }
            }
            pids.Add(v);
        }
    }
}
