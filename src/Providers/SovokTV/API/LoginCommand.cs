/*
 * Sends the login request with the credentials in the query string and routes error parsing
 * through the manager's helper. Everything else comes from its base class's login handling.
 */
using Providers.OTTBase;

namespace Providers.SovokTV.API
{
    class LoginCommand : Providers.KartinaTV.API.LoginCommand
    {
        internal LoginCommand(ApiManagerBase manager)
            : base(manager)
        {
        }

        protected override string MakeUrl()
        {
            // The login and password go into the query string URL encoded.
            return string.Format("{0}/xml/login?login={1}&pass={2}", ApiManagerBase.GetProviderType().ApiServerUrl, System.Uri.EscapeDataString(ApiManagerBase.GetLogin()), System.Uri.EscapeDataString(ApiManagerBase.GetPassword()));
        }

        /// <summary>
        /// Error elements are decoded by the manager's shared helper, as the settings commands also
        /// do.
        /// </summary>
        protected override string ErrorXmlHelper(System.Xml.XmlReader reader)
        {
            return ((SovokTvApiManager)ApiManagerBase).ErrorXmlHelper(reader);
        }
    }
}
