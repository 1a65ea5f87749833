/*
 * Satellite source item; its constructor only passes the parent to the base.
 */
namespace Providers.Satellite.Objects
{
    public class TVSourceSatelliteItem : TvSourceItem
    {
        public TVSourceSatelliteItem(TvSourceItem parent) : base(parent)
        {
        }
    }
}
