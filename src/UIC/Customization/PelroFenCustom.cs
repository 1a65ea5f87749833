using Providers.Devices;

namespace UIC.Customization
{
    /// <summary>
    /// UI profile of the PelroFen operator build (AppLoading.CreateCustomMode); its engine part is
    /// PelroFenCustomCPC, which adds this profile's own source to the network sources.
    /// </summary>
    public class PelroFenCustom : TALSALIA.Customization.BaseCustom
    {
        public static NetProviders.MetaProvider ProviderMetaID = NetProviders.g_PelroFen;
    }
}
