/*
 * Getter and setter pair for a MAC address string.
 */
namespace Providers.ProviderExtApi
{
    public interface IMacProperties
    {
        string IMacProperties_Get();
        void IMacProperties_Set(string mac);
    }
}
