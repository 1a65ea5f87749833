/*
 * Model for a URL or path field with an action menu followed by history entries. The menu can
 * offer editing, pasting from the clipboard, choosing a file, picking a line from a text file and
 * one optional extra item. OptionsUrlPanel_Click shows the menu that GetActionMenu builds, and
 * DoMenuAction runs a chosen action by matching localized captions in a fixed order. Chosen values
 * reach the view through IOptionsUrlPanelView_SetValue, and the value is saved to the panel bundle
 * under the state name given to the constructor.
 */
using System;
using System.Collections.Generic;
using Tools;
using TALSALIA.Customization;
using static TALSALIA.Loc;

using UIC.DialogPanels;
using Providers;
using static UIC.PlatformDepended.API;
using NoPCL;

namespace UIC.UIElementModels
{
    public class UrlPanelModel : UIElementBaseModel
    {
        public object Tag;
        public delegate void TextChangedEventHandler(UrlPanelModel sender, string text);
        /// <summary>
        /// Raised by OnTextChange with this model and the new text; nothing happens while it is
        /// null.
        /// </summary>
        public TextChangedEventHandler TextChanged;
        private string m_StateSaveName;
        /// <summary>
        /// History entries, possibly null. They are shown after the action items, and GetHistory
        /// returns this same list.
        /// </summary>
        private List<string> _Cases;

        private IOptionsUrlPanelView _View;

        /// <summary>
        /// Set by AddAdditionItem; while the caption is null the menu has no extra item.
        /// </summary>
        private string _AdditionItemCaption;
        private EventHandler _AdditionItemClick;

        /// <summary>
        /// "Select file" is offered only when this flag and the platform's external-file flag are
        /// both true.
        /// </summary>
        public bool bPossibleSelectFile;
        public string m_FileExtsList;

        public ExchangeHub.XmlTvSource _EpgAlias;

        /// <summary>
        /// Colon-separated lists of file extensions for playlists and for guide files.
        /// </summary>
        public const string EXTS_M3U_LISTS = "m3u:m3u8:xspf:json";
        public const string EXTS_GUIDE_LISTS = "xml:xmltv:zip:gz";

        public UrlPanelModel(BaseDlgPanel context, IGroup group, string caption, string value, string description, string stateName, List<string> casesOrNull, ExchangeHub.XmlTvSource epgAlias, bool bPossibleSelectFile, string fileExtsList = null)
            : base(context)
        {
            _Cases = casesOrNull;
            _EpgAlias = epgAlias;
            m_FileExtsList = fileExtsList;
            _View = (IOptionsUrlPanelView)UIElementModelsViewCreator.Factory.CreateUrlPanelView(group, this);

            m_StateSaveName = stateName;
            // With a saved bundle, the bundle's string for the state name, or an empty string,
            // replaces the value argument.
            _View.IOptionsUrlPanelView_SetValue(context.State == null ? value : context.State.GetString(m_StateSaveName, ""));
            _View.IOptionsUrlPanelView_SetCaption(caption);
            _View.IOptionsUrlPanelView_SetDescription(description);
            this.bPossibleSelectFile = bPossibleSelectFile;
        }

        public List<string> GetHistory()
        {
            return _Cases;
        }

        public void AddAdditionItem(string cap, EventHandler ev)
        {
            _AdditionItemCaption = cap;
            _AdditionItemClick = ev;
        }

        /// <summary>
        /// Builds the actions in a fixed order: Edit (if needed), From clipboard, Select file, From
        /// text file (not on Windows_ProgDVB), then the extra item. DoMenuAction depends on these
        /// same localized captions.
        /// </summary>
        public List<string> GetActionMenu(bool needEdit)
        {
            List<string> items = new List<string>();
            if (needEdit)
                items.Add(g.GetString("Edit"));

            items.Add(g.GetString("From clipboard"));

            if (GlobalUI.bPossibleOpenExternalFile)
                if (bPossibleSelectFile)
                    items.Add(g.GetString("Select file"));

            if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
                if (GlobalUI.bPossibleOpenExternalFile)
                    items.Add(g.GetString("From text file"));

            if (_AdditionItemCaption != null)
                items.Add(_AdditionItemCaption);
            return items;
        }
        public void TextEditorTap()
        {
            // A tap opens the virtual keyboard on the view's editor object only if the keyboard is
            // not already shown.
            if (!VirtKeyboard.IsVisible())
                VirtKeyboard.ShowKeyboard(_View.IOptionsUrlPanelView_GetEditorObjectForVirtKeyboard());
        }
        public void OnMainPanelClick()
        {
            // While the virtual keyboard is visible, panel clicks do not open the menu.
            if (!VirtKeyboard.IsVisible())
                OptionsUrlPanel_Click(true);
        }
        public void OptionsUrlPanel_Click(bool needEdit)
        {
            List<string> items = GetActionMenu(needEdit);
            int firstUrl = -1;
            if (_Cases != null && _Cases.Count > 0)
            {
                // firstUrl is the number of action items, so history starts right after them. For
                // example, with Edit and From clipboard, firstUrl is 2, and picking index 3 sets
                // the value to the second history entry.
                firstUrl = items.Count;
                items.AddRange(_Cases);
            }
            PlatformDialogs.ShowCustomListDlg(items, -1, null, (selected) =>
            {
                if (firstUrl >= 0)
                {
                    // Indexes at or past firstUrl always count as history values, even when an
                    // entry's text matches an action caption.
                    if (selected >= firstUrl)
                    {
                        _View.IOptionsUrlPanelView_SetValue(items[selected]);
                        return;
                    }
                }
                string cap = items[selected];
                DoMenuAction(cap);

            }, true);
        }
        public void DoMenuAction(string cap)
        {
            // Captions are checked in order, and the first match runs; the extra item is checked
            // last, so it runs only if its caption differs from all the built-in ones.
            if (cap == g.GetString("Edit"))
            {
                _View.IOptionsUrlPanelView_DoEnterText();
                return;
            }

            if (cap == g.GetString("From clipboard"))
            {
                string url = UIC.PlatformDepended.API.Clipboard.GetClipboardLine();
                // An empty clipboard line leaves the value unchanged and plays the error sound.
                if (!string.IsNullOrEmpty(url))
                {
                    _View.IOptionsUrlPanelView_SetValue(url);
                    return;
                }
                else
                    UiSounds.PlayError();
                return;
            }

            if (cap == g.GetString("From text file"))
            {
                // The dialog starts from the last text file used. The callback reads lines either
                // from the given stream or from the file the name points to.
                PlatformDialogs.OpenFileDialog(Options.LastTextFileForSource, "*.txt", "", (newFN, streamOrNull, fileCaption) =>
                {
                    string[] lines = null;
                    try
                    {
                        if (streamOrNull != null)
                        {
                            try
                            {
                                // A failure while reading leaves lines null, which is reported by
                                // the error box below.
                                lines = MyFileFunctions.ReadAllLines(streamOrNull);
                            }
                            catch { }
                        }
                        else
                        {
                            PclFile f = NoPCL.API.Owner.File_FromUri(newFN);
                            if (f.IsExists())
                                lines = f.ReadAllLines(null);
                        }
                        // The stream is disposed here only when reading did not throw first.
                        if (streamOrNull != null)
                            streamOrNull.Dispose();
                    }
                    catch { }

                    // A file with no lines is treated the same as a read failure: an error box is
                    // shown and the remembered file stays unchanged.
                    if ((lines == null) || (lines.Length == 0))
                    {
                        PopupDialogs.MessageBox.ShowErrorMessageBox(g.GetString("Some file error"), _Context.OwnerAppWindow);
                        return;
                    }
                    // The file is remembered only after it yields lines, so the next dialog opens
                    // at a file that worked.
                    Options.LastTextFileForSource = newFN;

                    List<string> list = new List<string>();
                    list.AddRange(lines);
                    // Each line of the file becomes one choice, and the picked line becomes the
                    // field value as it stands.
                    PlatformDialogs.ShowCustomListDlg(list, -1, null, (selLine) =>
                    {
                        _View.IOptionsUrlPanelView_SetValue(list[selLine]);
                    }, false);
                }, true);
                return;
            }

            if (cap == g.GetString("Select file"))
            {
                string sOld = _View.IOptionsUrlPanelView_GetValue();
                // A current value that is a strict URL is dropped, so the file dialog does not
                // start from a web address.
                if (MyUrl.IsUrlStrict(sOld)) sOld = "";
                PlatformDialogs.OpenFileDialog(sOld, "*.m3u", m_FileExtsList, new PlatformDepended.IPlatformDialogs.SelectFileEventHandler(OnReceiveM3uFileName), false);
                return;
            }
            // Runs only when the caption matches the extra item and a handler was given; the
            // sender is this model and the event args are null.
            if ((cap == _AdditionItemCaption) && (_AdditionItemClick != null))
            {
                _AdditionItemClick(this, null);
            }
        }

        /// <summary>
        /// A stream, when given, is copied into the IPTV transponders folder and the field then
        /// gets the path of the copy; with no stream the received name is used as it is.
        /// </summary>
        private void OnReceiveM3uFileName(string newFN, System.IO.Stream streamOrNull, string fileCaption)
        {
            if (streamOrNull != null)
            {
                try
                {
                    PclFolder _Path = Providers.Satellite.TranspondersBase.MuxTablesManager._m.GetTranspondersPath2(BaseTypes.ETunerType.IPTV,true);
                    // The copy is named "local_" plus the file caption, and ".m3u" is added unless
                    // the extension is already .m3u or .m3u8. So "list.m3u8" becomes
                    // "local_list.m3u8", and "list.txt" becomes "local_list.txt.m3u".
                    string nfn = "local";
                    if (!string.IsNullOrEmpty(nfn))
                        nfn = nfn + "_" + fileCaption;

                    string ext = System.IO.Path.GetExtension(nfn);
                    if (ext != ".m3u" && ext != ".m3u8")
                        nfn += ".m3u";

                    PclFile f = _Path.OpenFileInfo(nfn);
                    MyFileFunctions.StreamToFile(streamOrNull, f.GetLongFileName());
                    // newFN is replaced only after the copy succeeds; if anything throws, the
                    // original name reaches the view.
                    newFN = f.GetLongFileName();

                    if (streamOrNull != null)
                        streamOrNull.Dispose();
                }
                catch { }
            }
            _View.IOptionsUrlPanelView_SetValue(newFN);
        }

        public void OnTextChange(string s)
        {
            if (TextChanged != null)
            {
                TextChanged(this, s);
            }
        }

        public override void OnSkinChanged()
        {
            _View.OnSkinChanged();
        }

        public override void OnChangeLocalization()
        {
        }
        public void Enable(bool en)
        {
            _View.IOptionsUrlPanelView_SetEnabled(en);
        }

        public void SetUIValue(string s)
        {
            _View.IOptionsUrlPanelView_SetValue(s);
        }
        public override void OnSaveInstanceState(MyBundle state)
        {
            state.PutString(m_StateSaveName, GetValueFromUI());
        }
        public string GetValueFromUI()
        {
            return _View.IOptionsUrlPanelView_GetValue();
        }
        public string GetEpgAliasValueOrNull()
        {
            return _View.IOptionsUrlPanelView_GetEpgAliasValueOrNull();
        }
        public void SetMinWidthID(ESetMinWidthIDParam param)
        {
            _View.IOptionsUrlPanelView_SetMinWidthID(param);
        }
    }
}
