/*
 * Implements a provider for a local DVB tuner whose state is mostly one transponder-list string,
 * m_MuxList. That string builds the transponder list ID, is saved to and loaded from the config
 * file, and decides whether setup is still needed. At startup it is filled with a region default
 * for DVB-T and ATSC. A nested snapshot class records the list ID so that a change to it can
 * trigger an update.
 */
using NoPCL;
using System.Collections.Generic;
using BaseTypes;
using ChList;
using TALSALIA.Customization;
using Providers.Satellite.TranspondersBase;
using ProvidersEngine;

namespace Providers
{
    public class DvbTunerProvider : Provider
    {
        /// <summary>
        /// Snapshot taken by GetDetectChangesForUpdateData; comparing two snapshots tells whether
        /// the provider needs a new update.
        /// </summary>
        public class DvbDetectChangesForUpdateData : Provider.DetectChangesForUpdateData
        {
            public Providers.Satellite.CTransponderListID TransponderListID;

            public DvbDetectChangesForUpdateData(DvbTunerProvider p)
                : base(p)
            {
                TransponderListID = p.GetTransponderListID();
            }

            /// <summary>
            /// Reports a change when the base fields differ, or when both are DVB snapshots with
            /// different transponder list IDs. A snapshot of another kind counts as unchanged once
            /// the base check passes.
            /// </summary>
            public override bool IsChanged(DetectChangesForUpdateData d)
            {
                if (base.IsChanged(d))
                {
                    return true;
                }
                if (!(d is DvbDetectChangesForUpdateData))
                {
                    return false;
                }
                return !TransponderListID.IsSame(((DvbDetectChangesForUpdateData)d).TransponderListID);
            }
        }

        /// <summary>
        /// Transponder list identifier. Empty means no list has been chosen, which IsRequestSetup
        /// treats as not set up.
        /// </summary>
        protected string m_MuxList = "";

        public DvbTunerProvider(BaseTypes.DeviceIDWT dev, ProviderType pt)
            : base(dev, pt)
        {
            // On Android every DVB tuner provider is switched to slow scan mode.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Android)
            {
                ProviderParams.m_bSlowScanMode = true;
            }
        }

        public override AvailableFunctions GetAvailableFunctions()
        {
            return AvailableFunctions.Mosaic | AvailableFunctions.CAM | AvailableFunctions.DvbScan | AvailableFunctions.Teletext | AvailableFunctions.Transponders | AvailableFunctions.PossibleChannelNumberFromSID | AvailableFunctions.Plugins | AvailableFunctions.Subtitles | AvailableFunctions.TsDemux | AvailableFunctions.DvbTuner | AvailableFunctions.Modules | AvailableFunctions.Guide;
        }

        public override bool IsQuickUpdate()
        {
            return false;
        }

        public override void SetDefaultChannelTreeParams(ChList.Tree.ChListTreeParameters p)
        {
            base.SetDefaultChannelTreeParams(p);
            // Cable, terrestrial, ATSC and ISDB-T tuners group by provider name, sort by type and
            // show numbers; other tuner types keep the base defaults.
            switch (GetTunerType())
            {
                case ETunerType.DVB_C:
                case ETunerType.DVB_T:
                case ETunerType.ATSC:
                case ETunerType.ISDB_T:
                    p.m_GroupType = ChList.Tree.EGroupType.ProviderName;
                    p.m_SortType = ChList.Tree.ESortType.Type;
                    p.m_ChannelNumberMode = ChList.Tree.EChannelNumberMode.Numbers;
                    break;
            }
        }

        public override string GetCaption()
        {
            return base.GetCaption();
        }

        public override Providers.Satellite.CTransponderListID GetTransponderListID()
        {
            return new Providers.Satellite.CTransponderListID(GetTunerType(), m_MuxList);
        }

        public override void ShowDialog(ProviderType.ShowBasicDialogParams p)
        {
            PEMain.st.Dialogs.ProviderPropertiesDlg(new ProvidersEngine.ProviderPropertiesDlgParams(p, null, GetDeviceID()));
        }

        internal override void Save(ProvidersConfigFile ini, string key)
        {
            // The list is stored under the same key for every tuner type, before the base
            // settings.
            ini.WriteString(key, "CableTransponderList", m_MuxList);
            base.Save(ini, key);
        }

        internal override void Load(ProvidersConfigFile ini, string key)
        {
            m_MuxList = ini.ReadString(key, "CableTransponderList", "");
            base.Load(ini, key);
        }

        public virtual void SetTransponderID(Providers.Satellite.CTransponderListID id)
        {
            m_MuxList = id.CableID;
        }

        public override void StartupInitSettingsAndUpdateProvidersIfNeed(List<Provider> UpdatedProviders)
        {
            // Only DVB-T and ATSC get a default list. A provider is added to UpdatedProviders only
            // when its empty list was filled, so the caller knows which providers changed.
            switch (GetTunerType())
            {
                case ETunerType.DVB_T:
                    if (string.IsNullOrEmpty(m_MuxList))
                    {
                        // Starts from the generic list, which stays when the region name is null
                        // or is not one of the four matched below. For example, region "Brazil"
                        // gives "brazil##".
                        m_MuxList = "europe##";
                        if (PEMain.st.InitParameters.m_OrigenalRegionName != null)
                        {
                            switch (PEMain.st.InitParameters.m_OrigenalRegionName)
                            {
                                case "Denmark":
                                    m_MuxList = "europe (+ 1.7mhz band)##";
                                    break;
                                case "Australia":
                                    m_MuxList = "australia##";
                                    break;
                                case "Brazil":
                                    m_MuxList = "brazil##";
                                    break;
                                case "Taiwan":
                                    m_MuxList = "taiwan##";
                                    break;
                            }
                        }
                        UpdatedProviders.Add(this);
                    }
                    break;
                case ETunerType.ATSC:
                    // ATSC gets a default only when a region name is known; otherwise the list
                    // stays empty.
                    if (string.IsNullOrEmpty(m_MuxList) && PEMain.st.InitParameters.m_OrigenalRegionName != null)
                    {
                        m_MuxList = "all##";
                        UpdatedProviders.Add(this);
                    }
                    break;
            }
        }

        public override bool IsRequestSetup()
        {
            // DVB-C, DVB-T and ISDB-T need a chosen list before use. Satellite, ATSC and other
            // types never ask for setup here.
            switch (GetTunerType())
            {
                case ETunerType.DVB_C:
                case ETunerType.DVB_T:
                case ETunerType.ISDB_T:
                    return string.IsNullOrEmpty(m_MuxList);
                default:
                    return false;
            }
        }

        public override bool IsRequestOnlyOptionsDialogForSetup()
        {
            return false;
        }

        public override DetectChangesForUpdateData GetDetectChangesForUpdateData()
        {
            return new DvbDetectChangesForUpdateData(this);
        }
    }
}
