/*
 * Receives item clicks from list items together with their source: short or long OK key, short or
 * long touch, or the right key.
 */
namespace UIC.UIElementModels.List
{
    public enum EClickSource
    {
        KeyboardShortOK, KeyboardLongOK,
        ShortTouch, LongTouch2, RightKey
    }
    public interface IListItemBaseModelClickReceiver
    {
        void OnItemClickFromItem (ListItemBaseModel p, EClickSource eClickSource);
    }
}
