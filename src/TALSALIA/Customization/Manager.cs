/*
 * Chooses the active customization from the application package name and keeps it in the static
 * Current. InitCustomization stores both application names, replaces Current through a switch over
 * known package names, and then runs ExtractConfigsIfNeed on the result. An unknown name keeps
 * whatever Current already holds, which at first is the NormalVersion created by the field
 * initializer. Some branches also set CpcEnginesCustomManager.Current, either directly or through
 * the out parameter of the caller's factory.
 */
using Providers;
using static Providers.Devices.NetProviders;

using ProgXTV.Code.Customization.Bridadex;

namespace TALSALIA.Customization
{
    public class Manager
    {
        public static string OrigenalAppName;
        public static string OrigenalLongAppName;

        /// <summary>
        /// Factory supplied by the caller for a mode built outside this switch. By language rule it
        /// must assign the out parameter, and that value becomes the engine customization.
        /// </summary>
        public delegate BaseCustom CreateCustomModePro(EProgTVCustomMode mode, out CpcEnginesBaseCustom cpcCustom);

        internal const string PKG_MUSIC_RUSTORE = "com.meldatra.progmusic.store";
        internal const string PKG_MUSIC_GOOGLE = "com.meldatra.progmusic.gp";
        internal const string PKG_MUSIC_SITE = "com.meldatra.progmusic";

        /// <summary>
        /// The customization in effect before InitCustomization runs, and the result for any
        /// package name the switch does not match.
        /// </summary>
        public static BaseCustom Current = new Customization.NormalVersion();

        public static void InitCustomization(string pkg_name, string appname, string applongname, CreateCustomModePro proc)
        {
            Manager.OrigenalAppName = appname;
            Manager.OrigenalLongAppName = applongname;

            Manager.Current = CreateCurrentIfNeed(pkg_name, appname, proc);
            // Runs even when Current was not replaced, so the stock customization can still unpack
            // an embedded configuration.
            Manager.Current.ExtractConfigsIfNeed();
        }

        private static BaseCustom CreateCurrentIfNeed(string pkg_name, string appname, CreateCustomModePro proc)
        {
            switch (pkg_name)
            {

                case PKG_MUSIC_RUSTORE:
                case PKG_MUSIC_GOOGLE:
                case PKG_MUSIC_SITE:
                    return new UIC.Customization.ProgMusicCustom(pkg_name);

                case "team.bridadex.android.mediaengine":
                case "team.bridadex.android.demotvengine.beta":
                    return new BridadexCustom();
                case "com.meldatra.progtva_Infinity":
                    // Sets the engine-side customization here, before creating the UI
                    // customization.
                    CpcEnginesCustomManager.Current = new InfinityCustomCPC();
                    return new InfinityCustom();
                case "com.meldatra.progtva_magic":
                    // The out argument writes straight into CpcEnginesCustomManager.Current, so
                    // the factory sets the engine customization and returns the UI one.
                    return proc(EProgTVCustomMode.GalnoTor, out CpcEnginesCustomManager.Current);

                case "com.meldatra.progtva_velvavel_ibc":
                    return new Velvavel_ibcCustom();
                case "com.meldatra.progtva_TurkmenistanIptv":
                    return new TurkmenistanIptvCustom();
                case "com.meldatra.progtva_velrenor":
                    return new TurkmenistanIptvCustom2();
                case "com.meldatra.progtva_valrenex":
                    return new VALRENEXTurkmenistanIptvCustom();
                case "com.meldatra.progtva_custom_next_turkmenistan_iptv":
                    return new NextTurkmenistanIptvCustom();

            }

            // Unmatched names, null included, return the existing Current. A second call with an
            // unknown name therefore keeps the earlier choice.
            return Current;
        }

        /// <summary>
        /// Returns true for exactly one package name and false for every other name, null included.
        /// </summary>
        public static bool IsBoolDefault(string pkgname)
        {
            switch (pkgname)
            {
                case "com.meldatra.progtva_magic":
                    return true;
            }
            return false;
        }

    }
}
