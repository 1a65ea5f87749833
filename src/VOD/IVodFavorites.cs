/*
 * Favourites collection of VodNode items with add, remove and a membership test.
 */
namespace VOD
{
    public interface IVodFavorites
    {
        void Add (VodNode node);
        void Remove (VodNode node);
        bool Contains (VodNode node);
    }
}
