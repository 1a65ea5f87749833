namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Keeps the focused node (in edit mode the selected ones) for Paste, which moves them.
    /// </summary>
    public class CutMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public CutMenuHotKeyAction() : base(Loc.g.GetString("Cut"), Shortcuts.Cut) { }

        public override bool Execute()
        {
            return CopyMenuHotKeyAction.Keep(global::ChList.EListCaps.Cut, true);
        }
    }
}
