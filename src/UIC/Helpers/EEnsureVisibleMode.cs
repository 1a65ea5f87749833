/*
 * Placement modes for scrolling an item into view; CenterVertical is another name for Center.
 */
namespace UIC.Helpers
{
    public enum EEnsureVisibleMode
    {
        MakeVisible = 0,
        Center = 1,
        Top = 2,
        CenterVertical = Center,
    }
}
