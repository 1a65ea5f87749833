/*
 * Holds the tuning and network-source settings for one provider: LNB and DiSEqC data, credentials,
 * buffering and IPTV switches, and the local network interface packed as a 32-bit number. The
 * constructor marks both DiSEqC slots unused, Clone makes a field-by-field copy, and GetDiseqPort
 * picks the port from the first slot of a switching type. The interface IP is packed by the same
 * big-endian rule in two methods, so a value stored by one matches in the other.
 */
using System;
using System.Net;

using BaseTypes;

namespace BaseEngine
{
    public class ProviderParams
    {
        public struct DiseqDevice
        {
            public EDiseqTypes m_Type;
            public int m_PortOrPosition;
        };

        public ETunerType m_TunerType = ETunerType.UNKNOW;

        public ELnbTypes m_LnbType;
        public int m_LOF1;
        public int m_LOF2;
        public int m_Switch;
        public bool m_Power;
        public ushort m_AngularPositionX10;
        /// <summary>
        /// Exactly two slots; the constructor and GetDiseqPort both loop over this fixed length.
        /// </summary>
        public DiseqDevice[] m_DiseqDevices = new DiseqDevice[2];

        public DeviceID m_DeviceID;

        public string m_Login = string.Empty;
        public string m_Password = string.Empty;
        public string m_UserAgent = string.Empty;

        public int m_BufferingInMs;
        public bool m_bDynamicUrl;
        public bool m_bOpenNextClipAfterFinish;
        public EIptvRtpMode m_IptvRtpMode;
        public bool m_bForceTVnoDuration = true;
        public bool m_bNotRawTS;
        public bool m_bDisableSdtParser;
        public EDvbEpgParseMode m_DvbEpgParseMode;
        public bool m_bDisableUseUrlForEmptyName;
        public bool m_bEnableModules;
        public bool m_bSlowScanMode;
        public bool m_bCloseSocketBeforeOpenNew;



        public bool m_bDynamicUrlForRefreshSignal;

        public uint m_NetInterface;

        public ProviderParams()
        {
            for (int c = 0; c < 2; c++)
            {
                this.m_DiseqDevices[c].m_Type = EDiseqTypes.DT_NONE;
            }
        }

        public bool SetNetworkIDFromNetInterfaceIP(IPAddress ip)
        {
            byte[] bytes = ip.GetAddressBytes();

            if (bytes == null || bytes.Length != 4) return false;

            UInt32 b1 = (UInt32)bytes[0];
            UInt32 b2 = (UInt32)bytes[1];
            UInt32 b3 = (UInt32)bytes[2];
            UInt32 b4 = (UInt32)bytes[3];

            UInt32 all = (b1 << 24) | (b2 << 16) | (b3 << 8) | b4;
            m_NetInterface = all;

            return true;
        }

        /// <summary>
        /// Packs the address as SetNetworkIDFromNetInterfaceIP does and compares it with the stored
        /// value; non-IPv4 input gives false.
        /// </summary>
        public bool IsSameNetworkIDFromNetInterfaceIP(IPAddress ip)
        {
            byte[] bytes = ip.GetAddressBytes();

            if (bytes == null || bytes.Length != 4) return false;

            UInt32 b1 = (UInt32)bytes[0];
            UInt32 b2 = (UInt32)bytes[1];
            UInt32 b3 = (UInt32)bytes[2];
            UInt32 b4 = (UInt32)bytes[3];

            UInt32 all = (b1 << 24) | (b2 << 16) | (b3 << 8) | b4;

            return all == m_NetInterface;




        }

        /// <summary>
        /// Copies each field explicitly, so a field added to the class must also be added here.
        /// Strings are shared since they are immutable, and the DiSEqC entries are structs copied
        /// by value into the new array.
        /// </summary>
        public ProviderParams Clone()
        {
            ProviderParams newObj = new ProviderParams();
            newObj.m_LnbType = this.m_LnbType;
            newObj.m_LOF1 = this.m_LOF1;
            newObj.m_LOF2 = this.m_LOF2;
            newObj.m_Switch = this.m_Switch;
            newObj.m_Power = this.m_Power;
            newObj.m_AngularPositionX10 = this.m_AngularPositionX10;

            newObj.m_DiseqDevices[0] = this.m_DiseqDevices[0];
            newObj.m_DiseqDevices[1] = this.m_DiseqDevices[1];
            // The device ID is copied through its All member rather than by assigning the whole
            // value.
            newObj.m_DeviceID.All = this.m_DeviceID.All;
            newObj.m_TunerType = m_TunerType;

            newObj.m_Login = this.m_Login;
            newObj.m_Password = this.m_Password;
            newObj.m_UserAgent = this.m_UserAgent;

            newObj.m_BufferingInMs = m_BufferingInMs;
            newObj.m_bDynamicUrl = m_bDynamicUrl;
            newObj.m_bDynamicUrlForRefreshSignal = m_bDynamicUrlForRefreshSignal;
            newObj.m_bOpenNextClipAfterFinish = m_bOpenNextClipAfterFinish;
            newObj.m_IptvRtpMode = m_IptvRtpMode;
            newObj.m_bForceTVnoDuration = m_bForceTVnoDuration;

            newObj.m_bNotRawTS = m_bNotRawTS;
            newObj.m_bDisableSdtParser = m_bDisableSdtParser;
            newObj.m_DvbEpgParseMode = m_DvbEpgParseMode;
            newObj.m_bDisableUseUrlForEmptyName = m_bDisableUseUrlForEmptyName;
            newObj.m_bEnableModules = m_bEnableModules;
            newObj.m_bSlowScanMode = m_bSlowScanMode;
            newObj.m_bCloseSocketBeforeOpenNew = m_bCloseSocketBeforeOpenNew;
            newObj.m_NetInterface = m_NetInterface;

            return newObj;
        }

        /// <summary>
        /// Scans the two slots in order and returns the port of the first whose type is DT_10,
        /// DT_11, DT_22KHZ or DT_MutltiSwitch, narrowed to a byte; with none found it returns 0.
        /// </summary>
        public byte GetDiseqPort()
        {
            for (int t = 0; t < 2; t++)
                if (
                    m_DiseqDevices[t].m_Type == EDiseqTypes.DT_10 ||
                    m_DiseqDevices[t].m_Type == EDiseqTypes.DT_11 ||
                    m_DiseqDevices[t].m_Type == EDiseqTypes.DT_22KHZ ||
                    m_DiseqDevices[t].m_Type == EDiseqTypes.DT_MutltiSwitch)
                    return (byte)m_DiseqDevices[t].m_PortOrPosition;

            return 0;
        }
    };
}
