/*
 * Keeps the saved settings of disabled provider types in one INI file, under a section per device,
 * so a type can later be restored. SetConfigPath must run first, since every other method
 * dereferences the file it opens.
 */
using NoPCL;

namespace Providers
{
    internal class DisabledProvidersData
    {
        private ProvidersConfigFile _Ini;

        /// <summary>
        /// The section name comes from the device's base ID, so each device gets its own section in
        /// the shared file.
        /// </summary>
        private string GetProviderTypeKey(ProviderType pt)
        {
            return "Disabled_" + pt.GetDeviceID().GetNetBaseDeviceID().All;
        }

        public void SetConfigPath(PclFolder folder)
        {
            if (_Ini == null)
            {
                _Ini = new ProvidersConfigFile(folder.OpenFileInfo("ProvidersOldData.ini"));
            }
        }

        public void DisableProviderType(ProviderType pt)
        {
            string key = GetProviderTypeKey(pt);
            pt.Save(_Ini, key);
            _Ini.WriteBool(key, "__IsPressent", value: true);
            _Ini.Save();
        }

        internal void TryGetFromSavedData(ProviderType pt)
        {
            string key = GetProviderTypeKey(pt);
            if (_Ini.ReadBool(key, "__IsPressent", false))
            {
                pt.Load(_Ini, key);
            }
        }

        internal void RemoveData(ProviderType pt)
        {
            string key = GetProviderTypeKey(pt);
            _Ini.WriteBool(key, "__IsPressent", value: false);
            _Ini.Save();
        }
    }
}
