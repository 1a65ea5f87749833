/*
 * Common base for element views: a visibility switch and a skin-change notification.
 */
namespace UIC.UIElementModels
{
    public interface IBaseUIElementView
    {
        void SetVisible (bool en);
        void OnSkinChanged ();
    }
}
