/*
 * Builds a fresh WebProxy from the engine's proxy settings on each call. When no proxy is
 * configured or enabled, it returns a proxy with no address.
 */
using BaseEngine;
using TALSALIA.Engines.Settings;
using System.Net;

namespace NoPCLImp
{
  public class ProxySettings
  {
    public static WebProxy Get()
    {
      var rez = new WebProxy();

      var setup = EnginesSettings.Other.m_Proxy;

      if (setup != null)
      {
        if (setup.m_bEnabled)
        {
          try
          {
            // Credentials are attached only when authentication is enabled; if the host and port
            // cannot form a valid URI, the constructor throws and the proxy falls back to one with
            // no address.
            rez = new WebProxy(setup.m_Host, setup.m_Port);
            if (setup.m_bAuthenticationEnabled)
              rez.Credentials = new System.Net.NetworkCredential(
                  setup.m_Login,
                  setup.m_Password);
          }
          catch
          {
            rez = new WebProxy();
          }
        }
      }

      return rez;
    }
  }
}
