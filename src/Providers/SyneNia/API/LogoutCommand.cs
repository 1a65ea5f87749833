/*
 * Builds the logout URL, sending the session ID under the parameter name that the login reply gave
 * as sid_name.
 */
using System.Security.Cryptography;

using Tools;
using Providers.OTTBase;

namespace Providers.SyneNia.API
{
    class LogoutCommand : LogoutBaseCommand
    {
        internal LogoutCommand(ApiManagerBase m) : base(m)
        {
        }
        
        protected override string MakeUrl()
        {
            return string.Format("{0}/logout?{1}={2}", ApiManagerBase.GetProviderType().ApiServerUrl, ApiManagerBase.m_Session2.m_SidName, ApiManagerBase.m_Session2.m_SID);
        }

        protected override string GetDebugXmlText()
        {
            return "";
        }
    }
}
