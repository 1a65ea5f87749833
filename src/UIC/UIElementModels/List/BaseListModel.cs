namespace UIC.UIElementModels.List
{
    /// <summary>
    /// Base of the list models (channel list, guide list): holds the selection and colour state of
    /// its items and receives their clicks and keys.
    /// </summary>
    public class BaseListModel
    {
        public AppWindows.AppWindow OwnerAppWindow;
        public ListStateAndBackground ListStateAndBackground = new ListStateAndBackground();

        public virtual void Click(ListItemBaseModel item, EClickSource eClickSource)
        {
        }

        internal virtual void OnRightTapped(ListItemBaseModel item)
        {
        }

        /// <summary>
        /// Returns true when the key is consumed; the base consumes none.
        /// </summary>
        public virtual bool OnKeyPress(Helpers.UICKeyEventArgs args)
        {
            return false;
        }
    }
}
