/*
 * Getter and setter pair for a user agent string.
 */
namespace Providers.ProviderExtApi
{
    public interface IUserAgentProperties
    {
        string IUserAgentProperties_Get();
        void IUserAgentProperties_Set(string userAgent);
    }
}
