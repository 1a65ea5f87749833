/*
 * Opens names of files, folders and URLs handed to the app. Do expands folders into the supported
 * media files under them, then lets the first name pick the route: a .tvst template install, an
 * IPTV list, a playlist or direct playback. TryPlay and TryDoTVST split names between playback and
 * template install and update the caller's startupWay. TryDoTVST downloads web templates to a
 * temporary file, and DoImportFile installs the template and opens the TV sources panel. Local M3U
 * lists go through TryInstallM3u, which either opens the matching TV source or asks before adding
 * a new one.
 */
using ProvidersEngine;
using System;
using System.Collections.Generic;
using System.IO;
using TALSALIA.Engines;
using TALSALIA.Engines.Storage;
using ChList;
using ChList.Import;
using Providers;
using TALSALIA;
using UIC.Actions;
using UIC.AppWindows;
using Tools;
using UIC.UIElementModels;
using NoPCL;
using UIC.LifeCycle;
using UIC.DialogPanels;
using UIC.RightSide;
using UIC.Helpers;
using UIC.LeftSide;
using Providers.TvSourcesTemplates;
using Providers.LocalFiles;
using TALSALIA.PEWrapper;
using UIC.PopupDialogs;
using UIC.PlatformDepended;

namespace UIC.Managers
{
    public class OpenFilesManager
    {
        
        /// <summary>
        /// Returns true as soon as any name has a supported video or audio extension, or is .m3u or
        /// .m3u8. A null or empty array gives false. Extensions are lowercased before the lookup.
        /// </summary>
        public static bool IsSupported(string[] fnames)
        {
            if (fnames == null || fnames.Length == 0)
                return false;

            foreach (var f in fnames)
            {
                string s = Path.GetExtension(f).ToLower();

                if ((LocalFilesProviderBase.VIDEO_EXT.IndexOf(s) >= 0) || (LocalFilesProviderBase.AUDIO_EXT.IndexOf(s) >= 0))
                    return true;

                if ((s == ".m3u") || (s == ".m3u8"))
                    return true;
            }

            return false;
        }

        public static bool Do(MyDialogOwner? parent, string[] fnames)
        {
            // Copied because the list overload edits its argument in place, replacing folders with
            // their contents.
            List<string> list = new List<string>();
            list.AddRange(fnames);
            return Do(parent, list);
        }

        public static bool Do(MyDialogOwner? parent, List<string> fnames)
        {
            if (fnames == null || fnames.Count == 0)
                return false;

            if (parent == null)
                parent = new DialogOwner(null);

            // Each folder is replaced in place by the supported files under it, keeping the
            // original order of names.
            for (int i = 0; i < fnames.Count; i++)
            {
                var n = fnames[i];
                if (Directory.Exists(n))
                {
                    fnames.RemoveAt(i);
                    // When the folder was the last name, its files are appended and the loop ends,
                    // since no later names remain to check.
                    if (i >= fnames.Count)
                    {
                        ScanFiles(n, fnames);
                        break;
                    }

                    var l = new List<string>();
                    ScanFiles(n, l);
                    fnames.InsertRange(i, l);
                    // Skips past the inserted files so the loop's i++ lands on the name that
                    // followed the folder. Example: [a.mp4, Dir, b.mp4], with Dir holding x and y,
                    // becomes [a.mp4, x, y, b.mp4]; i goes from 1 to 2, then to 3, which is b.mp4.
                    // For an empty folder i drops by one, so the next name is not skipped.
                    // Inserted names come from ScanFiles and are never folders.
                    i += l.Count - 1;
                }
            }

            // Nothing playable remained, for instance when only empty folders were given.
            if (fnames.Count == 0)
                return false;

            // Only the first name decides the kind: a .tvst installs its template, an XSPF or M3U
            // opens as an IPTV list, and PLS as a playlist. Otherwise several names become a
            // playlist and a single name plays directly.
            string fname = fnames[0];
            string ext = Path.GetExtension(fname).ToLower();

            if (ext == ".tvst")
            {
                var way = EStartupWay.None;
                return new OpenFilesManager().TryDoTVST(AppWindowsManager.CurrentWindow, fname.Contains("://") ? fname : "file://" + fname, ref way);
            }
            else if (XspfImport.IsXspf(NoPCL.API.Owner.File_FromUri(fname)))
            {
                ProvidersManager._m.SetIptvUrlOrNewIptvProvider(parent, fname);
            }
            else if (M3uFormat.win32_IsM3uFileName(fname, out var isEPL))
            {
                ProvidersManager._m.SetIptvUrlOrNewIptvProvider(parent, fname);
            }
            else if (ext == ".pls")
            {
                // The .pls file itself is passed; the names list is not used.
                FilesPlaybackListProvider.CreatePlaylistAndOpenFirst(fname, null);
            }
            else if (fnames.Count > 1)
            {
                // Several media names, including files expanded from folders, become one playlist.
                FilesPlaybackListProvider.CreatePlaylistAndOpenFirst(null, fnames.ToArray());
            }
            else
            {
                Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(fname, true));
            }

            // Reached by every branch except .tvst, whatever the called method returned.
            return true;
        }

        public static void OpenFolderWithDialog()
        {
            // Starts the folder dialog at the last chosen folder, or with an empty string when
            // none is stored.
            string v = Options.OsIni.ReadString("History", "LastOpenFolder", "");
            PlatformDepended.API.PlatformDialogs.SelectFolderDialogAsync(v, (f) =>
            {
                // Stored before scanning, so a folder that fails to scan is still offered next
                // time.
                Options.OsIni.WriteString("History", "LastOpenFolder", f);
                var l = new List<string>();
                // Exceptions from scanning, such as those from folders that cannot be read, are
                // logged and shown to the user here.
                try
                {
                    ScanFiles(f, l);
                    FilesPlaybackListProvider.CreatePlaylistAndOpenFirst(null, l.ToArray());
                }
                catch (Exception e)
                {
                    ChList.ChannelList.g_Log.WriteLine("Error! OpenFolderWithDialog " + e.ToString());
                    PopupDialogs.MessageBox.ShowMessageBox(TALSALIA.Loc.g.GetString("Caption_Error"), e.Message, null, AppWindowsManager.PlaybackWindow);
                }
            });
        }

        /// <summary>
        /// Recursive and depth-first: files in subfolders are added before the folder's own files.
        /// Only supported media files are collected, never folder names. Exceptions from the
        /// Directory calls pass to the caller.
        /// </summary>
        private static void ScanFiles(string folder, List<string> files)
        {
            var l = Directory.GetDirectories(folder);
            foreach (var d in l)
                ScanFiles(d, files);

            var l2 = Directory.GetFiles(folder);
            foreach (var fn in l2)
            {
                string ext = Path.GetExtension(fn).ToLower();

                if (LocalFilesProviderBase.IsSupportedVideoOrAudio(ext))
                    files.Add(fn);
            }
        }

        private static bool TryInstallM3u(AppWindow w, string url, ref EStartupWay startupWay)
        {
            // Cleared first, so the caller's startup way is None whatever happens below.
            startupWay = EStartupWay.None;
            // A list already set up as a TV source only opens its properties, with no install.
            if (ShowIPTVOptionsByUrl(url))
                return true;

            StartupLog.stWriteLine("AppParamsProcessor: installing new m3u");
            // Shows the main menu behind the confirmation dialog.
            w.IUIMainApi_SwitchMode(ELeftSideMode.Menu, ERightSideMode.NoneExtOrRadio, new DlgPanelInitParams(LeftSide.EMenuMode.MainMenu));
            // The install and its error sounds happen only inside the confirmation callback; the
            // method returns true right after asking.
            Helpers.ShortFunctions.MessageBox_Dlg(TALSALIA.Loc.g.GetString("Caption_Confirmation"), TALSALIA.Loc.g.GetString("Do you wish use this file like list of channels"), () =>
            {
                StartupLog.stWriteLine("AppParamsProcessor: installing...");

                DialogOwner o = new DialogOwner(null);
                if (!Providers.ProvidersManager._m.SetIptvUrlOrNewIptvProvider(o, url))
                {
                    PlatformDepended.API.UiSounds.PlayError();
                    return;
                }
                else
                {
                    // After the provider is added, its properties dialog is opened. If it cannot
                    // be found by URL, the error sound plays.
                    if (!ShowIPTVOptionsByUrl(url))
                    {
                        PlatformDepended.API.UiSounds.PlayError();
                        return;
                    }
                }

                StartupLog.stWriteLine("AppParamsProcessor: installing OK");
            }, AppWindowsManager.DefaultDialogWindow);

            return true;
        }

        private static bool ShowIPTVOptionsByUrl(string url)
        {
            // A non-null node means a TV source for this URL already exists.
            var c = ProvidersManager._m.FindTvSourceNodeForUrlOrEmpty(url);
            if (c != null)
            {
                StartupLog.stWriteLine("AppParamsProcessor: installing m3u but same in TV sources");
                DialogOwner o = new DialogOwner(null);
                PEMain.st.Dialogs.ProviderPropertiesDlg(new ProvidersEngine.ProviderPropertiesDlgParams(new ProviderType.ShowBasicDialogParams(o, null), c));
                return true;
            }
            return false;
        }

        public bool TryDoTVST(AppWindow w, string fname, ref EStartupWay startupWay)
        {
            bool b = false;

            try
            {
                // An empty name means nothing to do. It counts as success and returns directly,
                // skipping the error box below.
                if (string.IsNullOrEmpty(fname))
                {
                    StartupLog.stWriteLine("AppParamsProcessor: none");
                    b = true;
                    return b;
                }

                StartupLog.stWriteLine("AppParamsProcessor: " + fname);
                // Shorter names cannot hold the seven-character scheme checked next.
                if (fname.Length < 7)
                {
                    StartupLog.stWriteLine("AppParamsProcessor: Error! less then 7 chars");
                }
                else
                {
                    string ext = CfgString.ToLower(Path.GetExtension(fname));
                    // Non-template names return false directly and skip the error box, so the
                    // caller can handle them another way.
                    if (ext != ".tvst")
                        return false;

                    // Only these two schemes are handled; any other name falls through to the
                    // error box.
                    bool bIsLocalFile = CfgString.ToLower(fname.Substring(0, 7)) == "file://";
                    bool bIsWeb = CfgString.ToLower(fname.Substring(0, 7)) == "http://";

                    if (!bIsLocalFile && !bIsWeb)
                    {
                        StartupLog.stWriteLine("AppParamsProcessor: Error! not URL and not file.");
                    }
                    else if (bIsWeb)
                    {
                        // The web template is downloaded to a temporary file and installed from
                        // it. The file and the web client are released afterwards.
                        var tmp = NoPCL.API.Owner.File_GetTempFile();
                        StartupLog.stWriteLine("tmp file: " + tmp.GetLongFileName());

                        if (tmp == null)
                        {
                            StartupLog.stWriteLine("AppParamsProcessor: Error! no tmp file");
                        }
                        else
                        {
                            StartupLog.stWriteLine("AppParamsProcessor: downloading...");
                            var wc = NoPCL.API.Owner.WebClient_Create()!;
                            wc.DownloadFile(fname, tmp, null);
                            b = DoImportFile(w, tmp, ref startupWay);
                            tmp.DeleteFile();
                            NoPCL.API.Owner.WebClient_Destroy(wc);
                        }
                    }
                    else if (bIsLocalFile)
                    {
                        b = DoImportFile(w, NoPCL.API.Owner.File_FromUri(fname.Substring(7)), ref startupWay);
                    }
                }
            }
            catch (Exception e)
            {
                StartupLog.stWriteLine("AppParamsProcessor: Error! Exception +" + e.ToString());
            }

            // Every failure after the early returns, exceptions included, shows the same error
            // message.
            if (!b)
            {
                TALSALIA.PlatformDepended.Dialogs.ErrorMessageBox(TALSALIA.Loc.g.GetString("Network error"));
            }

            return b;
        }

        public static bool TryPlay(AppWindow w, string fname, ref EStartupWay startupWay)
        {
            try
            {
                // Empty names and .tvst templates return false so the caller can handle them
                // elsewhere. Every other case returns true, even after an exception or a failed
                // playback start.
                if (string.IsNullOrEmpty(fname))
                    return false;

                string ext = CfgString.ToLower(Path.GetExtension(fname));
                if (ext == ".tvst")
                    return false;

                // This prefix check is case-sensitive and needs at least one character after the
                // prefix.
                if (fname.Length >= 8 && fname.Substring(0, 7) == "file://")
                    fname = fname.Substring(7);

                if (MyUrl.IsLocalStrict(fname))
                {
                    // Only local M3U lists are offered for install; other names, including remote
                    // lists, are played as a URL.
                    if ((ext == ".m3u") || (ext == ".m3u8"))
                        return TryInstallM3u(w, fname, ref startupWay);
                }

                StartupLog.stWriteLine("AppParamsProcessor: try start URL. " + fname);
                OpenUrlManager.bWaitingAddChannelToList = false;
                // startupWay is cleared only when the playback request is valid.
                if (!Main.SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(fname, false)).IsInvalid)
                    startupWay = EStartupWay.None;

            }
            catch (Exception e)
            {
                StartupLog.stWriteLine("AppParamsProcessor: Error! Exception +" + e.ToString());
            }

            return true;
        }

        private bool DoImportFile(AppWindow w, PclFile fname, ref EStartupWay startupWay)
        {
            // The file name taken from the long path is passed as the last argument of the
            // install.
            if (!TvSourcesTemplateManager.Install(fname, null, out TvSourcesTemplate templ, Path.GetFileName(fname.GetLongFileName())))
            {
                StartupLog.stWriteLine("AppParamsProcessor: Import error!");
                return false;
            }
            else
            {
                StartupLog.stWriteLine("AppParamsProcessor: Imported");
            }

            DlgPanelInitParams o = new DlgPanelInitParams();
            // A null template gives DeviceID.Empty.
            o.DeviceID = templ == null ? BaseTypes.DeviceID.Empty : templ.GetDeviceID().m_ID;
            // TV sources may show already (a first start): built again, with the new template
            o.ForceLeftPanelReset = true;
            w.IUIMainApi_SwitchMode(ELeftSideMode.TvSources, ERightSideMode.NoneExtOrRadio, o);
            startupWay = EStartupWay.None;
            return true;
        }

    }
}
