using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Opens media files picked in the file dialog.
    /// </summary>
    public class OpenFileMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public OpenFileMenuHotKeyAction() : base(Loc.g.GetString("OpenChannel"), Shortcuts.OpenFile) { }

        public override bool Execute()
        {
            var d = PlatformDepended.API.PlatformDialogs;
            if (!d.IsOsOpenMultiFilesPossible())
                return false;
            d.OsOpenMultiFiles("", fnames => Managers.OpenFilesManager.Do(new TALSALIA.PEWrapper.DialogOwner(null), fnames));
            return true;
        }
    }
}
