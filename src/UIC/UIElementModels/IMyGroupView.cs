namespace UIC.UIElementModels
{
    /// <summary>
    /// Group view that exposes its IGroup and can remove all of its contents.
    /// </summary>
    public interface IMyGroupView
    {
        IGroup IMyGroupView_GetGroup ();
        void IMyGroupView_RemoveAll ();
    }
}
