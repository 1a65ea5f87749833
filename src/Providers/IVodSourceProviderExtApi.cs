/*
 * Exposes a provider's VOD source and its series source.
 */
using VOD;

namespace Providers;

public interface IVodSourceProviderExtApi
{
	IVodSource ProviderExtApi_GetVodSource();
	IVodSource ProviderExtApi_GetSeriesSource();
}
