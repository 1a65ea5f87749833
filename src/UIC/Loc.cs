using System;

namespace UIC
{
    /// <summary>
    /// Localization of the UI over TALSALIA.Loc: starts it for the device region, switches the
    /// language and tells the open panels about the switch.
    /// </summary>
    public static class Loc
    {
        /// <summary>the strings (TALSALIA.Loc.g), for code inside the UIC namespaces</summary>
        public static TALSALIA.Loc g { get { return TALSALIA.Loc.g; } }

        public static event NoPCL.SimpleEventHandler OnLocalizationChanged;

        static string GetRegion()
        {
            var l = TALSALIA.PlatformDepended.Localization;
            return l != null ? l.GetLocalRegion() : System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
        }
        /// <summary>
        /// Creates TALSALIA.Loc.g: the saved language, else the one of the device region, else defLanguage.
        /// </summary>
        public static void Init(string defLanguage)
        {
            var c = TALSALIA.Customization.Manager.Current;
            if (c != null)
                defLanguage = c.GetDefault_Localization(defLanguage);
            TALSALIA.Loc.InitWithoutUIC(GetRegion(), defLanguage);
        }
        /// <summary>
        /// Switches to the language file (an empty name: the one of the device region), saves the
        /// choice and raises OnLocalizationChanged.
        /// </summary>
        public static void Set(string fileName)
        {
            fileName = fileName ?? "";
            TALSALIA.Engines.Settings.CpcEnginesOptions.Localization = fileName;
            string def = TALSALIA.Loc.DEFAULT_LANG;
            if (TALSALIA.Loc.g == null)
                Init(def);
            else
                TALSALIA.Loc.g.Init(GetRegion(), fileName == "" ? "" : (fileName.EndsWith(".txt") ? fileName : fileName + ".txt"), ref def);
            OnLocalizationChanged?.Invoke();
        }
        public static string GetUpgradeToPro()
        {
            return g.GetUpgradeToProfessional();
        }
        public static string GetTunerTypeCaption(BaseTypes.ETunerType type)
        {
            return TALSALIA.Loc.GetTunerTypeCaption(type);
        }
        public static string GetM3uLinkHint()
        {
            return g.GetString("M3uLinkHint");
        }
        public static string GetVodLinkHint()
        {
            return g.GetString("VodLinkHint");
        }
    }
}
