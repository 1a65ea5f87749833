/*
 * Represents one network receiver host with four satellite tuners, one terrestrial tuner and one
 * cable tuner, all created in the constructor. A tuner appears in the provider list only once it
 * is configured, unless disabled ones are requested. The whole receiver still needs setup while
 * none of the listed tuners is configured. The host, HTTP and all-PIDs fields are read by the
 * tuners when they build their URLs.
 */
using NoPCL;
using System;
using System.Collections.Generic;
using BaseTypes;
using TALSALIA.Customization;
using Providers.Devices;

namespace Providers
{
    public class SatIpProviderType : DvbTunerProviderType
    {
        public string m_Host;

        public bool m_bHttpMode;

        public List<SatIpProvider> SatTuners;

        public SatIpProvider TerTuner;

        public SatIpProvider CableTuner;

        public bool m_bAllPidsMode;

        public int m_TunerIndex = 1;

        public SatIpProviderType(DeviceIDWT devID)
            : base(devID)
        {
            SatTuners = new List<SatIpProvider>();
            DeviceIDWT devID2 = devID;
            ushort num = devID2.DllID;
            // The clamp keeps the highest ID, base plus 17, within ushort range. For example,
            // DllID 100 gives satellite IDs 100 to 103, terrestrial 116 and cable 117, while 65530
            // is lowered to 65515.
            num = Math.Min((ushort)65515, num);
            for (int i = 0; i < 4; i++)
            {
                devID2.m_ID.DllID = (ushort)(i + num);
                devID2.m_TunerType = ETunerType.DVB_S;
                SatTuners.Add(new SatIpProvider(devID2, this, i));
            }
            devID2.m_ID.DllID = (ushort)(num + 16);
            devID2.m_TunerType = ETunerType.DVB_T;
            TerTuner = new SatIpProvider(devID2, this, 16);
            devID2.m_ID.DllID = (ushort)(num + 17);
            devID2.m_TunerType = ETunerType.DVB_C;
            CableTuner = new SatIpProvider(devID2, this, 17);
        }

        public override bool ShowBasicDialog(ShowBasicDialogParams p)
        {
            PEMain.st.Dialogs.ProviderPropertiesDlg(new ProvidersEngine.ProviderPropertiesDlgParams(p, GetProvidersOfTuner(EGetProvidersType.All)[0], DeviceID.Empty));
            return true;
        }

        public new static string stGetCaption()
        {
            return "Sat>IP";
        }

        public override string GetCaption()
        {
            return "Sat>IP";
        }

        public override List<Provider> GetProvidersOfTuner(EGetProvidersType type)
        {
            List<Provider> list = new List<Provider>();
            // With the Disabled flag every tuner is returned; otherwise satellite tuners need a
            // positive position, and the other two must not request setup.
            bool flag = (type & EGetProvidersType.Disabled) == EGetProvidersType.Disabled;
            for (int i = 0; i < SatTuners.Count; i++)
            {
                if (SatTuners[i].ProviderParams.m_AngularPositionX10 > 0 || flag)
                {
                    list.Add(SatTuners[i]);
                }
            }
            if (!TerTuner.IsRequestSetup() || flag)
            {
                list.Add(TerTuner);
            }
            if (!CableTuner.IsRequestSetup() || flag)
            {
                list.Add(CableTuner);
            }
            return list;
        }

        public override bool IsRequestSetup()
        {
            // Returns false as soon as one listed provider is set up; an empty list gives true.
            foreach (Provider item in GetProvidersOfTuner(EGetProvidersType.NormalProviders2))
            {
                if (!item.IsRequestSetup())
                {
                    return false;
                }
            }
            return true;
        }

        internal override void Save(ProvidersConfigFile ini, string key)
        {
            // The host is written before the base settings, and Load reads it after them.
            ini.WriteString(key, "Host", m_Host);
            base.Save(ini, key);
        }

        internal override void Load(ProvidersConfigFile ini, string key)
        {
            base.Load(ini, key);
            m_Host = ini.ReadString(key, "Host", "");
        }
    }
}
