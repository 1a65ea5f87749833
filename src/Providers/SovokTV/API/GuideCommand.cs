/*
 * Reuses its base class's guide command unchanged.
 */
using Providers.OTTBase;


namespace Providers.SovokTV.API
{
    class GuideCommand : Providers.KartinaTV.API.GuideCommand
    {
        internal GuideCommand(ApiManagerBase api, OTTBaseProvider p)
            : base(api, p)
        {
        }
    }
}
