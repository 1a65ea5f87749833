/*
 * Folder path fields that pair a text view with a folder browser. The base translates the caption
 * and description keys into the view's caption and tooltip, fills the value from the saved state
 * bundle or the subclass's GetValue, and saves the view text under GetValueName. The browse button
 * opens the platform folder dialog; the chosen folder replaces the text and then the OnChangePath
 * hook runs. Subclasses compare the UI text with their setting in OnOK, and some of them write it
 * back.
 */
using UIC.DialogPanels;
using static UIC.PlatformDepended.API;
using Tools.ChLogos;
using Tools;
using NoPCL;
using TALSALIA.Engines.Settings;
using System.IO;
using TALSALIA.Customization;

namespace UIC.UIElementModels.Folder
{
    public class BaseModel : UIElementBaseModel
    {
        private IFolderView _View;

        private string _Caption;
        private string _Description;

        public BaseModel(BaseDlgPanel context, IGroup group, string caption, string description) : base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateFolderView(group, this);
            _Caption = caption;
            _Description = description;
            // Runs before the value is set so the view has its texts first; the same method
            // handles language changes.
            OnChangeLocalization();

            string v = context.State == null ? GetValue() : context.State.GetString(GetValueName(), GetValue());
            _View.SetValue(v);
        }

        public override void OnSkinChanged()
        {
            _View.OnSkinChanged();
        }

        public override void OnChangeLocalization()
        {
            // Caption and description are localization keys; a null caption or an empty
            // description gives an empty string instead of a lookup.
            _View.SetCaption((_Caption == null) ? "" : TALSALIA.Loc.g.GetString(_Caption));
            _View.SetTooltip(string.IsNullOrEmpty(_Description) ? "" : TALSALIA.Loc.g.GetString(_Description));
        }

        public void Enable(bool en)
        {
            _View.SetEnabled(en);
        }
        public void SetUIValue(string s)
        {
            _View.SetValue(s);
        }

        public override void SetVisible(bool v)
        {
            _View.SetVisible(v);
        }

        protected virtual string GetValue()
        {
            return "";
        }

        protected virtual string GetValueName()
        {
            return "";
        }

        public void BrowserButton_Click()
        {
            string oldPath = _View.GetValue();
            // A URL is not a folder, so in that case the dialog starts without an initial path.
            if (MyUrl.IsUrlStrict(oldPath))
            {
                oldPath = "";
            }

            // The callback runs when a folder is picked; the UI text is updated before
            // OnChangePath so overrides can read the new value.
            PlatformDialogs.SelectFolderDialogAsync(oldPath, f =>
            {
                _View.SetValue(f);
                OnChangePath();
            });
        }

        protected virtual void OnChangePath()
        {
        }

        public override void OnSaveInstanceState(MyBundle state)
        {
            state.PutString(GetValueName(), GetValueFromUI());
        }

        public string GetValueFromUI()
        {
            return _View.GetValue();
        }

        protected virtual string GetCaption(int v)
        {
            return "";
        }
    }

    class EnterLogosPath : BaseModel
    {
        public EnterLogosPath(BaseDlgPanel context) : base(context, context.Creator.RootGroup, "User logos path", "User logos path tooltip")
        {
            // When logos from a folder are not allowed, the field is disabled and GetValue shows
            // only the last path component.
            if (!GlobalUI.bAllowLogosFromFolder)
            {
                Enable(false);
            }
        }

        protected override string GetValue()
        {
            return GlobalUI.bAllowLogosFromFolder ? ChList.ChListOptions.UserLogosPath : Path.GetFileName(ChList.ChListOptions.UserLogosPath);
        }

        protected override string GetValueName()
        {
            return "Options_LogoPath";
        }

        public override EApplyDialogResult OnOK()
        {
            // Nothing is written while the feature is off; a new folder triggers
            // AfterChangeLogoFolder and asks for a restart.
            if (GlobalUI.bAllowLogosFromFolder && ChList.ChListOptions.UserLogosPath != GetValueFromUI())
            {
                ChList.ChListOptions.UserLogosPath = GetValueFromUI();
                ChannelLogosManager.AfterChangeLogoFolder();
                return EApplyDialogResult.ChangedNeedRefreshRestartApp;
            }

            return EApplyDialogResult.NoChanged;
        }
    }
    class TimeshiftPath : BaseModel
    {
        public TimeshiftPath(BaseDlgPanel context) : base(context, context.Creator.RootGroup, "Folder", "")
        {
        }

        protected override string GetValue()
        {
            // Drops one trailing directory separator, so the field shows e.g. "/data/ts" for
            // "/data/ts/".
            var path = EnginesSettings.TimeShift.m_TsFolder;
            if (!string.IsNullOrEmpty(path) && path[path.Length - 1] == NoPCL.API.DirectorySeparatorChar)
            {
                path = path.Substring(0, path.Length - 1);
            }

            return path;
        }

        /// <summary>
        /// Refreshes the field from another settings instance using the same trimming.
        /// </summary>
        public void UpdateValue(AllSettings ss)
        {
            var path = ss.TimeShift.m_TsFolder;
            if (!string.IsNullOrEmpty(path) && path[path.Length - 1] == NoPCL.API.DirectorySeparatorChar)
            {
                path = path.Substring(0, path.Length - 1);
            }

            SetUIValue(path);
        }

        protected override void OnChangePath()
        {
            string s = GetValueFromUI();
            // Only an existing directory is set back; otherwise the text from the dialog stays as
            // it is.
            if (System.IO.Directory.Exists(s))
            {
                SetUIValue(s);
            }
        }

        protected override string GetValueName()
        {
            return "Options_TimeShiftPath";
        }

        public override EApplyDialogResult OnOK()
        {
            // Compares with the trimmed setting, so a trailing separator alone does not count as a
            // change. It reports that the channel needs refreshing but does not write the setting.
            if (GetValue() != GetValueFromUI())
            {
                return EApplyDialogResult.ChangedNeedRefreshChannel;
            }

            return EApplyDialogResult.NoChanged;
        }
    }

    public class SimplePath : BaseModel
    {
        private string _SaveName;
        private string _Value;

        /// <summary>
        /// The given value is written to the view after the base constructor, so it replaces any
        /// text restored from saved state.
        /// </summary>
        public SimplePath(BaseDlgPanel context, string lngCaption, string value, string SaveName, string descr = "") : base(context, context.Creator.RootGroup, lngCaption, descr)
        {
            _SaveName = SaveName;
            _Value = value;

            SetUIValue(_Value);
        }

        protected override string GetValue()
        {
            return _Value;
        }

        protected override string GetValueName()
        {
            return _SaveName;
        }

        /// <summary>
        /// Only reports a change against the value passed to the constructor; nothing is stored
        /// here.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            if (GetValue() != GetValueFromUI())
            {
                return EApplyDialogResult.Changed;
            }

            return EApplyDialogResult.NoChanged;
        }

        protected override void OnChangePath()
        {
        }
    }

    class ExportPath : BaseModel
    {
        public ExportPath(BaseDlgPanel context) : base(context, context.Creator.RootGroup, "ExportImport_Path", "")
        {
        }

        protected override string GetValue()
        {
            return Options.ExportPath;
        }

        protected override string GetValueName()
        {
            return "Options_ExportPath";
        }

        public override EApplyDialogResult OnOK()
        {
            // Written straight to Options.ExportPath when the text differs.
            if (Options.ExportPath != GetValueFromUI())
            {
                Options.ExportPath = GetValueFromUI();
                return EApplyDialogResult.Changed;
            }

            return EApplyDialogResult.NoChanged;
        }
    }
}
