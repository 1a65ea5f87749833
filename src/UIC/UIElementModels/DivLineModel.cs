/*
 * Horizontal divider line placed in a group; the only thing it controls after creation is its
 * visibility.
 */
using UIC.Actions;
using UIC.DialogPanels;

namespace UIC.UIElementModels
{
    public class DivLineModel : UIElementBaseModel
    {
        IDivLineView _View;

        public DivLineModel(BaseDlgPanel context, IGroup group)
            : base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateDivLiveView(group);
        }
        public override void SetVisible(bool v)
        {
            _View.IDivLineView_SetVisible(v);
        }
    }
}
