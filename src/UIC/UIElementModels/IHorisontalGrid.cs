/*
 * Two-column layout that exposes a left and a right IGroup for placing children.
 */
namespace UIC.UIElementModels
{
    public interface IHorisontalGrid
    {
        IGroup IGroup_GetLeftParent();
        IGroup IGroup_GeRightParent();
    }
}
