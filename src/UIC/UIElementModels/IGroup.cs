/*
 * Container of child views addressed by integer index. Children are passed as plain objects and
 * can be added, counted, fetched, shown or hidden by index, and cleared. The container also
 * exposes its own parent.
 */
namespace UIC.UIElementModels
{
    public interface IGroup
    {
        void AddChild (object child);
        int AddStarChild (object child, bool toLastUsedItem = false);
        void SetVisible (int index, bool visible);
        object IGroup_GetParent ();
        object IGroup_GetChild (int index);
        int GetChildCount ();
        void ClearChilds ();
    }
}
