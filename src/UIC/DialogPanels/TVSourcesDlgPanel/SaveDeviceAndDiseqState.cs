/*
 * Backs up and restores the tuner device setup around an edit. Save records the enabled network
 * devices and the started devices and writes the provider tree to a backup file in dataPath;
 * Restore writes them all back. Restore must follow a Save on the same instance and folder,
 * otherwise it writes back the empty initial lists.
 */
using System.Collections.Generic;

using ExchangeHub;
using NoPCL;
using Providers;
using Providers.Devices;

namespace UIC.DialogPanels.TVSourcesDlgPanel
{
    public class SaveDeviceAndDiseqState
    {
        List<DeviceInfoWrapper> m_Devices = new List<DeviceInfoWrapper>();
        List<BaseTypes.DeviceIDWT> m_NetProviders = new List<BaseTypes.DeviceIDWT>();
        static string BackupDiseqTreeFile = "DiseqTree_back.ini";
        public void Save(PclFolder dataPath)
        {
            m_NetProviders = EnabledNetDevicesList.ReadNetDeviceList();
            m_Devices = DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.OnlyStarted, true);
            TvSourcesManager._m.SaveTree(dataPath, BackupDiseqTreeFile);
        }
        public void Restore(PclFolder dataPath)
        {
            EnabledNetDevicesList.SaveNetDeviceList(m_NetProviders);

            var currentDevices = DeviceInfoWrapper.GetDeviceList(DeviceInfoWrapper.EGetParams.OnlyStarted, true);
            // The device list is reapplied only when it differs. Equal counts, with every saved ID
            // found among the current ones, count as equal. Example: saved {X, Y} and current {Y,
            // X} are equal, so Set is skipped; current {X} differs in count, so Set runs.
            bool bEqualList = currentDevices.Count == m_Devices.Count;
            for (int i = 0; bEqualList && i < m_Devices.Count; i++)
            {
                bool bExist = false;
                for (int j = 0; j < currentDevices.Count; j++)
                {
                    if (m_Devices[i].m_ID.m_ID.All == currentDevices[j].m_ID.m_ID.All)
                    {
                        bExist = true;
                        break;
                    }
                }
                if (bExist == false)
                {
                    bEqualList = false;
                    break;
                }
            }
            if (bEqualList == false)
            {
                DeviceInfoWrapper.Set(m_Devices);
            }

            // The tree is reloaded from the backup file in every case, after the device list is
            // settled.
            TvSourcesManager._m.LoadTree(dataPath, BackupDiseqTreeFile, true);
        }
    }
}
