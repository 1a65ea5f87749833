/*
 * VOD collection list view. It receives a list of VodNode items with a first-list flag and a
 * selected index, and returns the count and items by index. It moves and reports focus, and takes
 * notices after panel init, before requests and before destruction.
 */
using System.Collections.Generic;
using VOD;

namespace UIC.UIElementModels
{
    public interface IVodCollectionModelView
    {
        void IVodCollectionModelView_BeforeDestroy ();
        void IVodCollectionModelView_AfterInitPanel ();
        void IVodCollectionModelView_BeforeRequest (bool beforeNewChannels);
        void IVodCollectionModelView_ApplyList (bool isFirst, List<VodNode> list, int selectedIndex);
        int IVodCollectionModelView_GetCount ();
        void IVodCollectionModelView_SetFocusItem (int index);
        int IVodCollectionModelView_GetFocusIndex ();
        void IVodCollectionModelView_RequestFucus ();
        VodNode IVodCollectionModelView_GetItem (int index);
    }
}
