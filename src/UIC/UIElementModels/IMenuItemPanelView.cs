/*
 * Menu item view that adds a visibility query to the base element view.
 */
namespace UIC.UIElementModels
{
    public interface IMenuItemPanelView : IBaseUIElementView
    {
        bool IsVisible ();
    }
}
