namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// A menu command with a fixed hotkey (Shortcuts): the key map runs it, and menus show it with
    /// its caption and key.
    /// </summary>
    public abstract class BaseMenuHotKeyAction
    {
        public string Caption { get; protected set; }
        public MyKeycode Key { get; }

        protected BaseMenuHotKeyAction(string caption, MyKeycode key)
        {
            Caption = caption;
            Key = key;
        }
        /// <summary>false when the command could not be done (the caller plays the error sound)</summary>
        public abstract bool Execute();

        protected static AppWindows.AppWindow Window
        {
            get { return BaseAction.ActionsWindow; }
        }
    }
}
