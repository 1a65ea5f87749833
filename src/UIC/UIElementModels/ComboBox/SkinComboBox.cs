/*
 * Combo box model for choosing a UI skin, with two extra popup entries: one opens the skin
 * download panel and, on some platforms, one imports a skin from a zip file. _List maps skin file
 * names to captions and is reloaded from SkinManager after an import or download. Picking a skin
 * writes Options.SkinFileName immediately and reapplies the skin and theme on the UI thread.
 * SetControls links the colour scheme and transparency controls so they follow the skin; the
 * colour scheme is enabled only when no skin file is set.
 */
using System.Collections.Generic;
using System.IO;
using TALSALIA.Managers;
using static TALSALIA.PlatformDepended;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.PopupDialogs;

namespace UIC.UIElementModels.ComboBox
{
    class SkinComboBox : BaseModel
    {
        /// <summary>
        /// Maps file name to caption; the captions are what the combo shows, and OnChanged maps
        /// them back to file names.
        /// </summary>
        private Dictionary<string, string> _List;
        private string _CurrentFileName;
        private string _CurrentCaption;
        private string _None = TALSALIA.Loc.g.GetString("None");
        /// <summary>
        /// Captions of the Import and Update entries, assigned each time OpenPopupMenuHelper builds
        /// the list and compared against in OnChanged.
        /// </summary>
        private string _Import = "";
        private string _Update = "";
        /// <summary>
        /// Set when the download panel is opened, so the next popup reloads _List.
        /// </summary>
        private bool _bNeedUpdate;


        public SkinComboBox(BaseDlgPanel context)
            : base(context)
        {
            _List = SkinManager.GetSkinsList();
            _CurrentFileName = Options.SkinFileName;
            if (_CurrentFileName != null)
            {
                // _CurrentCaption stays null when the stored file is not in the list, and GetValue
                // then shows None.
                _List.TryGetValue(_CurrentFileName, out _CurrentCaption);
            }
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthPlusPswImage2);
        }

        public bool IsPossibleColorScheme
        {
            // No skin file (null or empty) means the colour scheme can be chosen.
            get { return string.IsNullOrEmpty(_CurrentFileName); }
        }

        #region Value

        protected override string GetValue()
        {
            if (!string.IsNullOrEmpty(_CurrentCaption))
            {
                return _CurrentCaption;
            }
            return _None;
        }

        protected override string GetValueName()
        {
            return "UI_Skin";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Skin");
        }

        #endregion Value

        #region OK

        /// <summary>
        /// OnChanged and OnImportSkin write Options.SkinFileName as soon as a skin is chosen, so
        /// this reports Changed only if the option differs from _CurrentFileName at OK time.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            if (Options.SkinFileName != _CurrentFileName)
            {
                Options.SkinFileName = _CurrentFileName;
                return EApplyDialogResult.Changed;
            }
            return EApplyDialogResult.NoChanged;
        }
        ColorScheme _ColorScheme;
        UIC.UIElementModels.CheckBox.HiContrastFocusOptions _HiContrast;
        UIC.UIElementModels.NumberUpDownPanel.OsdTransparency _OsdTransparency;

        /// <summary>
        /// Stores the linked controls and at once applies the enabled state for the current skin.
        /// </summary>
        public void SetControls(ColorScheme cs, UIC.UIElementModels.CheckBox.HiContrastFocusOptions HiContrast, UIC.UIElementModels.NumberUpDownPanel.OsdTransparency OsdTransparency)
        {
            _ColorScheme = cs;
            _OsdTransparency = OsdTransparency;
            _HiContrast = HiContrast;
            UpdateEnabledControls();
        }

        public void UpdateEnabledControls()
        {
            bool bEnabled = IsPossibleColorScheme;
            if (_ColorScheme != null)
            {
                _ColorScheme.SetEnabled(bEnabled);
            }
        }

        /// <summary>
        /// Callback of the file dialog. The skin is cleared and the theme reapplied before
        /// importing. On success the list is reloaded, the new file becomes current in the model,
        /// the UI and Options, and the theme is applied again. On failure the previous skin is
        /// restored and reapplied only if one was set, and an error box is shown. Any stream is
        /// disposed in both cases.
        /// </summary>
        private void OnImportSkin(string fname, Stream streamOrNull, string fileCaption)
        {
            Options.LastTextFileForSource = fname;

            string oldSkin = Options.SkinFileName;
            Options.SkinFileName = "";
            AppWindowsManager._m.ApplySkinAndTheme();

            string fileName;
            if (SkinManager.ImportSkinFromZipStream(streamOrNull, fname, out fileName))
            {
                _List = SkinManager.GetSkinsList();
                _CurrentFileName = fileName;
                _List.TryGetValue(_CurrentFileName, out _CurrentCaption);
                SetValue(GetValue());
                Options.SkinFileName = _CurrentFileName;
                AppWindowsManager._m.ApplySkinAndTheme();
            }
            else
            {
                Options.SkinFileName = oldSkin;
                if (!string.IsNullOrEmpty(oldSkin))
                {
                    AppWindowsManager._m.ApplySkinAndTheme();
                }
                MessageBox.ShowErrorMessageBox(TALSALIA.Loc.g.GetString("Some file error"), _Context.OwnerAppWindow);
            }

            if (streamOrNull != null)
            {
                streamOrNull.Dispose();
            }
        }
        /// <summary>
        /// Keeps the Import entry from becoming the combo's value; OnChanged still receives it and
        /// opens the file dialog.
        /// </summary>
        protected override bool IsPossibleForSelection(string v)
        {
            return v != _Import;
        }
        #endregion OK

        /// <summary>
        /// Dispatches on the chosen text. Import opens a zip file dialog whose result goes to
        /// OnImportSkin; Update opens the download panel with AfterDownload on OK; any other text
        /// is looked up as a skin caption. After either special entry, the shown value is set back
        /// to the current skin.
        /// </summary>
        public override void OnChanged(string s)
        {
            if (_Import == s)
            {
                UIC.PlatformDepended.API.PlatformDialogs.OpenFileDialog(Options.LastTextFileForSource, "*.zip", "", OnImportSkin);
                // фокус все равно ушел - переключаем на значение комбо-бокса. Удачно получилось, что это что-кроме import и update
                SetValue(GetValue());
                return;
            }
            else if(_Update == s)
            {
                _bNeedUpdate = true;
                DlgPanelInitParams ps = new DlgPanelInitParams();
                ps.PopupOKEvent += AfterDownload;
                // фокус все равно ушел - переключаем на значение комбо-бокса. Удачно получилось, что это что-кроме import и update
                _Context.OwnerAppWindow.RaisePopupDlgPanel(ELeftSideMode.DownloadSkin, ps);
                SetValue(GetValue());
                return;
            }
            foreach (string fileName in _List.Keys)
            {
                if (s == _List[fileName])
                {
                    _CurrentCaption = s;
                    _CurrentFileName = fileName;
                    // Reselecting the current skin updates the fields but does not reapply the
                    // theme.
                    if(Options.SkinFileName != _CurrentFileName)
                    {
                        Options.SkinFileName = fileName;
                        // Queued on the UI thread in this order: the enabled state of the linked
                        // colour scheme, a reset of the transparency option, the new skin and
                        // theme, and then a reload of the transparency control's value.
                        Sync.UIRunAsync(delegate
                        {
                            UpdateEnabledControls();
                            Options.OsdTransparency = -1;
                            AppWindowsManager._m.ApplySkinAndTheme();

                            if (_OsdTransparency != null)
                            {
                                _OsdTransparency.UpdateTransparencyValue();
                            }
                        });
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Reloads the skin list on the UI thread after the download panel is confirmed; the
        /// current skin stays selected.
        /// </summary>
        private void AfterDownload()
        {
            Sync.UIRunAsync(delegate
            {
                _List = SkinManager.GetSkinsList();
                SetValue(GetValue());
            });
        }
        /// <summary>
        /// Skins come first in _List order, then Update, then Import, which is added only on
        /// Android and WinUI 3 Windows. The * prefix keeps these entries apart from skin captions.
        /// current is left as passed if no skin caption equals currentValue.
        /// </summary>
        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            if (_bNeedUpdate)
            {
                _List = SkinManager.GetSkinsList();
                _bNeedUpdate = false;
            }
            foreach (string key in _List.Values)
            {
                if (currentValue == key)
                {
                    current = list.Count;
                }
                list.Add(key);
            }

            _Update = "* " + TALSALIA.Loc.g.GetString("Update");
            list.Add(_Update);
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Android || TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3)
            {
                _Import = "* " + TALSALIA.Loc.g.GetString("ExportImport_Import") + " (*.zip)";
                list.Add(_Import);
            }
        }
    }
}
