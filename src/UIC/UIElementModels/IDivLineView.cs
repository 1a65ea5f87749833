/*
 * Divider line view whose only call sets visibility.
 */
namespace UIC.UIElementModels
{
    public interface IDivLineView
    {
        void IDivLineView_SetVisible (bool v);
    }
}
