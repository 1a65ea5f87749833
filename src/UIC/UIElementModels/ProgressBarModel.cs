/*
 * Progress bar in a group. Value and maximum are passed to the view as they are, with no clamping
 * here.
 */
using UIC.DialogPanels;

namespace UIC.UIElementModels
{
    public class ProgressBarModel : UIElementBaseModel
    {
        private IOptionsProgressBarView _View;

        public ProgressBarModel(BaseDlgPanel context, IGroup group)
            : base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateProgressBarView(group, this);
        }
        public override void SetVisible(bool v)
        {
            _View.SetVisible(v);
        }
        public void SetValue(int v)
        {
            _View.SetValue(v);
        }
        public void SetMax(int v)
        {
            _View.SetMax(v);
        }
    }
}
