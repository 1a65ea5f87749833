/*
 * Provider type for a local DVB tuner device, owning either one DvbTunerProvider or sub items in
 * the tree. Its helpers read the first provider of the tuner to return a single provider, its
 * transponder list ID, or a short satellite description for the TV sources view.
 */
using NoPCL;
using System.Collections.Generic;
using BaseTypes;
using ProvidersEngine;

namespace Providers
{
    public class DvbTunerProviderType : ProviderType
    {
        public DvbTunerProvider GetSingleTunerProvider()
        {
            List<Provider> providersOfTuner = GetProvidersOfTuner(EGetProvidersType.All);
            // Returns null when the tuner has no providers; a first provider of another class
            // makes the cast throw.
            return (DvbTunerProvider)((providersOfTuner.Count > 0) ? providersOfTuner[0] : null);
        }

        public DvbTunerProviderType(DeviceIDWT devID)
            : base(devID)
        {
            m_TvSourceItems.Add(null);
            // A single provider is created only when the tree shows no sub items; otherwise
            // m_SingleProvider is not set here.
            if (!IsNeedSubItemsInTree())
            {
                m_SingleProvider = new DvbTunerProvider(devID, this);
            }
        }

        public override bool IsNetProvider()
        {
            return false;
        }

        public override string GetCaption()
        {
            if (DeviceInfo != null)
            {
                return DeviceInfo.Name;
            }
            return base.GetCaption();
        }

        public override bool ShowBasicDialog(ShowBasicDialogParams p)
        {
            PEMain.st.Dialogs.ProviderPropertiesDlg(new ProvidersEngine.ProviderPropertiesDlgParams(p, null, GetDeviceID()));
            return true;
        }

        public Providers.Satellite.CTransponderListID GetSingleProviderTransponderID()
        {
            // Returns null when the type uses sub items or has no providers.
            if (!IsNeedSubItemsInTree())
            {
                List<Provider> providersOfTuner = GetProvidersOfTuner(EGetProvidersType.All);
                if (providersOfTuner.Count != 0)
                {
                    return providersOfTuner[0].GetTransponderListID();
                }
            }
            return null;
        }

        public string GetDesctionForTVSources()
        {
            if (GetTunerType() == ETunerType.DVB_S)
            {
                List<Provider> providersOfTuner = GetProvidersOfTuner(EGetProvidersType.All);
                // For DVB-S the first provider's satellite name is used, with " ..." appended when
                // there are several providers. Every other tuner type gets an empty string.
                if (providersOfTuner.Count >= 1)
                {
                    string text = Providers.Satellite.TranspondersBase.MuxTablesManager._m.GetSatelliteName(providersOfTuner[0].ProviderParams.m_AngularPositionX10, true);
                    if (providersOfTuner.Count > 1)
                    {
                        text += " ...";
                    }
                    return text;
                }
            }
            return "";
        }
    }
}
