/*
 * Horizontal grid in the panel's root group that offers two child groups, a left one and a right
 * one, as parents for other elements.
 */
using UIC.DialogPanels;

namespace UIC.UIElementModels
{
    public class MyHorisontalGridModel : UIElementBaseModel
    {
        private IHorisontalGrid _View;

        public MyHorisontalGridModel(UIC.DialogPanels.BaseDlgPanel context)
            : base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateMyHorizontalGrid(context.Creator.RootGroup);
        }

        public IGroup IGroup_GetLeftParent()
        {
            return _View.IGroup_GetLeftParent();
        }

        public IGroup IGroup_GeRightParent()
        {
            return _View.IGroup_GeRightParent();
        }
    }
}
