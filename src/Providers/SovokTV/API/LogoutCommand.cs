/*
 * Reuses its base class's logout command unchanged.
 */
using Providers.OTTBase;


namespace Providers.SovokTV.API
{
    class LogoutCommand : Providers.KartinaTV.API.LogoutCommand
    {
        internal LogoutCommand(ApiManagerBase m)
            : base(m)
        {
        }
    }
}
