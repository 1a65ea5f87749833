/*
 * Reuses its base class's channel list command unchanged, passing the manager and provider
 * through.
 */
using Providers.OTTBase;

namespace Providers.SovokTV.API
{
    class ChannelListCommand : Providers.KartinaTV.API.ChannelListCommand
    {
        internal ChannelListCommand(ApiManagerBase api, OTTBaseProvider ownProvider)
            : base(api, ownProvider)
        {
        }
    }
}
