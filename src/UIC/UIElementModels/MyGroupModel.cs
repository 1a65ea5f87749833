
/*
 * Creates a group view in the panel's root group and exposes the group inside it, so other
 * elements can be placed there.
 */
namespace UIC.UIElementModels
{
    public class MyGroupModel : UIElementBaseModel
    {
        private IMyGroupView _View;

        public MyGroupModel(UIC.DialogPanels.BaseDlgPanel context)
            : base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateMyGroupView(context.Creator.RootGroup, this);
        }

        public IGroup GetGroup()
        {
            return _View.IMyGroupView_GetGroup();
        }

        public void RemoveAll()
        {
            _View.IMyGroupView_RemoveAll();
        }
    }
}
