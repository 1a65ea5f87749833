/*
 * Progress bar view with an integer value, an integer maximum and a visibility switch.
 */
namespace UIC.UIElementModels
{
    public interface IOptionsProgressBarView
    {
        void SetValue (int v);
        void SetVisible (bool v);
        void SetMax (int v);
    }
}
