namespace UIC.Engines.ProgEngine
{
    /// <summary>
    /// The engine's about/registration data, read once from the engine and kept. Without an engine
    /// it is an empty (freeware, unregistered) record, so nothing counts as registered.
    /// </summary>
    public static class EngineParamsCache
    {
        static BaseEngine.AboutEngineInfo _About;

        public static BaseEngine.AboutEngineInfo AboutEngineInfo
        {
            get
            {
                if (_About == null)
                {
                    var api = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi;
                    var a = api != null ? api.GetAboutEngineInfo2() : null;
                    if (a == null)
                        return new BaseEngine.AboutEngineInfo();
                    _About = a;
                }
                return _About;
            }
        }
        /// <summary>the engine reports a valid registration</summary>
        public static bool IsAppRegistered()
        {
            return AboutEngineInfo.m_RegistrationState == BaseEngine.ERegistrationState.Registered;
        }
        /// <summary>reads the data again (after a registration or a new key)</summary>
        public static void Reset()
        {
            _About = null;
        }
    }
}
