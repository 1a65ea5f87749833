/*
 * Provider type that holds a single provider of the class above, bound to the fixed base device ID
 * of its network provider entry.
 */
using TALSALIA.Customization;
using Providers.Devices;

namespace Providers;

public class TricolorTVProviderType : BaseNetProviderType
{
    public TricolorTVProviderType()
        : base(NetProviders.g_TricolorTV.m_BaseDeviceID)
    {
        m_SingleProvider = new TricolorTVProvider(NetProviders.g_TricolorTV.m_BaseDeviceID, this);
    }
}
