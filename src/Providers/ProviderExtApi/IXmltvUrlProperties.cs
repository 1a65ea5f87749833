/*
 * Getter and setter pair for an XMLTV URL string.
 */
namespace Providers.ProviderExtApi
{
    public interface IXmltvUrlProperties
    {
        string IXmltvUrlProperties_Get();
        void IXmltvUrlProperties_Set(string url);
    }
}
