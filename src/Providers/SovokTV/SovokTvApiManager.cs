/*
 * Plugs this provider's commands into the inherited manager: the login, logout, stream URL and
 * both settings commands are created here, and the rest comes from the base manager. The provider
 * type is held in a static field, so every instance, including the shared g_SovokApi, reports the
 * same type.
 */
using Providers.KartinaTV;
using Providers.OTTBase;
using Providers.SovokTV.API;
using Tools;


namespace Providers.SovokTV
{
    class SovokTvApiManager : Providers.KartinaTV.ApiManager
    {
        public override Providers.OTTBase.OTTBaseProviderType GetProviderType()
        {
            return g_ProviderType;
        }

        protected override void SetProviderType(Providers.OTTBase.OTTBaseProviderType prov)
        {
            g_ProviderType = (SovokTvProviderType)prov;
        }

        protected override Providers.OTTBase.LoginBaseCommand MakeLoginCommand()
        {
            return new Providers.SovokTV.API.LoginCommand(this);
        }

        protected override Providers.OTTBase.LogoutBaseCommand MakeLogoutCommand()
        {
            return new Providers.SovokTV.API.LogoutCommand(this);
        }

        protected override Providers.OTTBase.GetUrlBaseCommand MakeGetUrlCommand(Providers.OTTBase.GetUrlBaseParams prms, Providers.OTTBase.IGetUrlBaseCommandResult resultApi)
        {
            return new Providers.SovokTV.API.GetUrlCommand(this, prms, resultApi);
        }

        protected override Providers.OTTBase.GetSettingsBaseCommand MakeGetSettingsCommand(Providers.OTTBase.OTTBaseProvider.OnReceiveSettinsEventHandler proc)
        {
            return new Providers.SovokTV.API.GetSettingsCommand(this, proc);
        }

        protected override Providers.OTTBase.SetSettingsBaseCommand MakeSetSettingsCommand(Providers.OTTBase.SessionSettings ss, bool bUpdateListAfterSettings)
        {
            // The settings command is built first to learn whether anything differs. When nothing
            // does, null is returned instead of the command.
            bool needUpdate;
            SetSettingsCommand cmd = new Providers.SovokTV.API.SetSettingsCommand(this, ss, out needUpdate, bUpdateListAfterSettings);
            if (!needUpdate)
                cmd = null;
            return cmd;
        }

        public static SovokTvApiManager g_SovokApi = new SovokTvApiManager();
        /// <summary>
        /// Assigned only through SetProviderType.
        /// </summary>
        private static SovokTvProviderType g_ProviderType = null;
    }
}
