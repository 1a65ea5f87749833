/*
 * Colour selector view with a caption, a visibility switch and a colour held as a uint.
 */
namespace UIC.UIElementModels.ColorSelector
{
    public interface IColorSelectorView
    {
        void SetCaption (string s);
        void SetValue (uint s);
        uint GetValue ();

        void SetVisible (bool en);
    }
}
