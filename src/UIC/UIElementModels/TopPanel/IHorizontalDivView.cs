/*
 * Horizontal divider view whose only call sets visibility; its width is fixed when the factory
 * creates it.
 */
namespace UIC.UIElementModels.TopPanel
{
    public interface IHorizontalDivView
    {
        void IHorizontalDivView_SetVisible (bool visible);
    }
}
