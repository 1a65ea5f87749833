/*
 * Variant of the record folder model for UWP, where the folder is picked with the platform folder
 * dialog instead of the popup list. The chosen path is kept in _Folder and shown as it is. OnOK
 * writes it to m_AndroidMediaStoreRecordFolder only when it differs.
 */
namespace UIC.UIElementModels.ComboBox
{
    using TALSALIA.Engines.Settings;
    using UIC.DialogPanels;
    using static UIC.PlatformDepended.API;

    internal class UwpMediaStoreRecordFolder : AndroidMediaStoreRecordFolder
    {
        /// <summary>
        /// Field initializers run before the base constructor, so _Folder already holds the stored
        /// folder when the base class creates its view.
        /// </summary>
        protected string _Folder = EnginesSettings.Record.m_AndroidMediaStoreRecordFolder;

        /// <summary>
        /// Model "Record folder" for UWP platform
        /// </summary>
        public UwpMediaStoreRecordFolder(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (EnginesSettings.Record.m_AndroidMediaStoreRecordFolder != _Folder)
            {
                EnginesSettings.Record.m_AndroidMediaStoreRecordFolder = _Folder;
                return EApplyDialogResult.Changed;
            }
            return EApplyDialogResult.NoChanged;
        }

        /// <summary>
        /// Shows the raw path without the dictionary lookup the base class performs.
        /// </summary>
        protected override string GetCaption(RecordSettings s)
        { return _Folder; }


        public override void OnShowPopupDialog()
        {
            PlatformDialogs.SelectFolderDialogAsync(_Folder, ShowPopupDialogResult);
        }

        private void ShowPopupDialogResult(string res)
        {
            // A null or empty result keeps the previous folder and leaves the view as it was.
            if (!string.IsNullOrEmpty(res))
            {
                _Folder = res;
                UpdateValue();
            }
        }
    }
}
