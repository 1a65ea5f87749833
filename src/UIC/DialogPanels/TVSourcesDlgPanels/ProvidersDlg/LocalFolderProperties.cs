/*
 * Edits a local media-folder source through a folder path box, a caption box and three checkboxes
 * for caption-from-tags, hidden extensions and hidden numbers. A disable-source button follows and
 * is always shown. ApplyProviderParams writes everything to the provider and returns true when
 * anything differs from before.
 */
using System;
using UIC.AppWindows;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.Folder;
using UIC.UIElementModels.CheckBox;
using TALSALIA.Customization;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class LocalFolderProperties : BaseProviderProperties
    {
        public LocalFolderProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            Providers.LocalFiles.MyMusicFolderProvider prov = _Provider as Providers.LocalFiles.MyMusicFolderProvider;
            
            _FolderPanel = new SimplePath(this, "Folder", prov.m_Folder, "path", "");
            _CaptionTextBox = new UIElementModels.TextBox.CaptionTextBox(this, Creator.RootGroup, _Provider.GetCaption());

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

            _MyMediaCaptionFromTags = new UIElementModels.CheckBox.MyMediaCaptionFromTags(this, prov);
            _MyMediaHideExt = new UIElementModels.CheckBox.MyMediaHideExt(this, prov);
            _MyMediaHideNumber = new UIElementModels.CheckBox.MyMediaHideNumber(this, prov);

            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);
            UIC.UIElementModels.OptionsDisableTvSourceButton2 ob = new UIC.UIElementModels.OptionsDisableTvSourceButton2(this, _Provider == null ? null : _Provider.GetProviderType().DeviceInfo, _ResultAction);
        }
        public override string GetCustomButtonCaptionOrNull()
        {
            return null;
        }

        protected override bool ApplyProviderParams()
        {
            var prov = _Provider as Providers.LocalFiles.MyMusicFolderProvider;
            // Compared before the folder is overwritten, because afterwards the two would be
            // equal.
            bool bChange = prov.m_Folder != _FolderPanel.GetValueFromUI();
            prov.m_Folder = _FolderPanel.GetValueFromUI();

            string strCaptionOld = prov.GetCaption();
            // Trailing spaces are trimmed from the new caption, so a caption that differs only by
            // them still counts as unchanged. For example, stored Music and typed "Music " give no
            // change.
            string strCaptionNew = _CaptionTextBox.GetValueFromUI().TrimEnd();

            // Each checkbox's OnOK runs in its own check, so all three commit their values even
            // when an earlier one already set bChange.
            if (_MyMediaCaptionFromTags.OnOK() != EApplyDialogResult.NoChanged) bChange = true;
            if (_MyMediaHideExt.OnOK() != EApplyDialogResult.NoChanged) bChange = true;
            if (_MyMediaHideNumber.OnOK() != EApplyDialogResult.NoChanged) bChange = true;

            // SetUserCaption is called only when the caption actually differs.
            if (strCaptionOld != strCaptionNew)
            {
                prov.SetUserCaption(strCaptionNew, true);
                bChange = true;
            }
            return bChange;
        }

       /// <summary>
       /// Adds nothing to the base state saving.
       /// </summary>
       public override void OnSaveInstanceState(MyBundle v)
       {
            base.OnSaveInstanceState(v);
        }
        SimplePath _FolderPanel;
        TextBoxModel _CaptionTextBox;
        UIElementModels.CheckBox.MyMediaCaptionFromTags _MyMediaCaptionFromTags;
        UIElementModels.CheckBox.MyMediaHideExt _MyMediaHideExt;
        UIElementModels.CheckBox.MyMediaHideNumber _MyMediaHideNumber;
    }
}
