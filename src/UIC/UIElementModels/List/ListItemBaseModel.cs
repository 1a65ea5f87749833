using System.ComponentModel;

namespace UIC.UIElementModels.List
{
    /// <summary>
    /// One row of a UI list (channels, guide events, popup lists). The list's state object gives
    /// its background colour, and the views bind to the properties it reports as changed.
    /// </summary>
    public abstract class ListItemBaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected ListStateAndBackground _ListStateAndBackground;
        public IListItemBaseModelClickReceiver ClickReceiver;

        public ListItemBaseModel(ListStateAndBackground own, IListItemBaseModelClickReceiver cr)
        {
            _ListStateAndBackground = own;
            ClickReceiver = cr;
        }

        public object BackColor => _ListStateAndBackground == null ? ListStateAndBackground.TransparentColor : _ListStateAndBackground.GetColorForItemModel(this);

        public virtual void UpdateBackgroundColor()
        {
            OnPropertyChanged(nameof(BackColor));
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public virtual bool IsGroupHeaderOrFakeItem()
        {
            return false;
        }

        public virtual string GetTextForWidth()
        {
            return "";
        }

        /// <summary>
        /// True when p shows the same object, so a rebuilt list can find the old selection again.
        /// </summary>
        public abstract bool IsSame(ListItemBaseModel p);
    }
}
