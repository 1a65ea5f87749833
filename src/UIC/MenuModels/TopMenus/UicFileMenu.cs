/*
 * Builds the File top menu. Off iOS it adds open file and local folder; it always adds open URL;
 * off iOS and Android it adds save playlist. Unless the ProgTV menu is in use, it ends with
 * Android picture-in-picture and Exit.
 */
using ChList;
using ChList.Import;
using TALSALIA;
using TALSALIA.Customization;
using Tools;
using ExchangeHub;
using ProvidersEngine;
using System.IO;
using UIC.Actions;
using UIC.Actions.Items;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.Managers;
using UIC.PlatformDepended;
using UIC.RightSide;
using static System.Net.WebUtility;
using static UIC.PlatformDepended.IPlatformDialogs;

namespace UIC.MenuModels.TopMenus
{
    public class UicFileMenu
    {
        public virtual UicMenuItemList Create(UIC.AppWindows.AppWindow wnd)
        {
            UicMenuItemList uicMenu = new UicMenuItemList(wnd);


            if (TALSALIA.Customization.GlobalCPC.IsAnyIOSPlatform == false)
            {
                // Open file appears only when the OS multi-file dialog is available; local folder
                // is added on every non-iOS platform.
                if (API.PlatformDialogs.IsOsOpenMultiFilesPossible())
                {

                    uicMenu.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.OpenFile);
                }
                uicMenu.AddProcItem(TALSALIA.Loc.g.GetString("Local folder"), OpenFilesManager.OpenFolderWithDialog);

            }

            uicMenu.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.OpenURL);




            if (TALSALIA.Customization.GlobalCPC.IsAnyIOSPlatform == false && TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Android )
            {
                uicMenu.AddSeparatorMark();

                // Save playlist is enabled only when M3uFormat judges the current tree fit for
                // export.
                bool isListNonEmpty = M3uFormat.IsGoodForExportToM3u(ChList.ChannelList._m.GetCurrentTree());
                uicMenu.AddProcItem(TALSALIA.Loc.g.GetString("Save playlist"), DoSaveFileList).bEnabled = isListNonEmpty;

            }





            if (ProgTVAppMenu.UseProgTVMenu == false)
            {
                // Picture-in-picture needs Android, a PiP API and IsPossible; the item is then
                // enabled per AndroidPip.IsPossible for this window.
                if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Android && (API.OsPictureInPicture != null) && API.OsPictureInPicture.IsPossible())
                {
                    
                    uicMenu.AddSeparatorMark();
                    uicMenu.AddActionItem(EAction.AndroidPiP).bEnabled = Actions.Items.AndroidPip.IsPossible(uicMenu.OwnerAppWindow);
                }
                                

                uicMenu.AddSeparatorMark();
                uicMenu.AddActionItem(EAction.Exit);
            }


            return uicMenu;
        }

        /// <summary>
        /// With no current tree it does nothing. Otherwise it opens a save dialog at the export
        /// path with "playlist.m3u" as the default name, and the callback exports the tree taken
        /// before the dialog to the chosen name, using neither the stream nor the caption.
        /// </summary>
        static public void DoSaveFileList()
        {
            var tree = ChList.ChannelList._m.GetCurrentTree();
            if (tree == null) return;

            API.PlatformDialogs.CreateFileDlg(Options.ExportPath, "playlist.m3u", delegate (string fname,Stream streamOrNull, string fileCaptionm )
            {
                M3uFormat.ExportToM3u(tree, fname);
            });
        }


    }
}
