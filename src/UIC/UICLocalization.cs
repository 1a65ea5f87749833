/*
 * Supplies localization data to the core: resource text comes from the platform resources, the
 * default language and two-letter ID come from Loc, and the region comes from the current culture.
 */
using TALSALIA;
using static TALSALIA.PlatformDepended;
using System.Globalization;
using Tools;

namespace UIC
{
    public class UICLocalization : ILocalization
    {
        public string ReadLocalizationText(string name)
        {
            return PlatformDepended.API.AppResources.ReadLocalizationTextResource(name);
        }
        public virtual BaseTypes.LanguageID GetLocDefaultLanguageID()
        {
            return TALSALIA.Loc.DefaultLanguageID;
        }
        public virtual string Get2CharsIDOfLocalization()
        {
            // The two-letter ID is read on the first call and cached; the empty initial value
            // marks the cache as not yet filled.
            if (_TwoCharsNameCache == "")
                _TwoCharsNameCache = TALSALIA.Loc.Lng2ID;
            return _TwoCharsNameCache;
        }
        public virtual string GetLocalRegion()
        {
            // Returns the current culture's lower-cased two-letter language name, such as "de" for
            // a German culture; "us" is kept if reading the culture throws.
            string str = "us";
            try
            {
                var cult = System.Globalization.CultureInfo.CurrentCulture;
                str = CfgString.ToLower(cult.TwoLetterISOLanguageName);
            }
            catch (System.Exception ex)
            {
                StartupLog.stWriteLine("loc: GetRegion ex " + ex.ToString());
            }
            return str;
        }
        protected string _TwoCharsNameCache = "";
    }
}
