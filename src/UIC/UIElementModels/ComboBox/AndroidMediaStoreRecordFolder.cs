/*
 * Presents the stored record folder setting as a combo box of captions. It maps between the folder
 * keys kept in EnginesSettings.Record.m_AndroidMediaStoreRecordFolder and the display captions in
 * a dictionary that FileSystem.GetMediaStoreApiFolders supplies once per instance. GetValue and
 * UpdateValue turn a stored key into its caption. The popup lists the captions in dictionary
 * order, and OnOK turns the chosen caption back into its key by searching the values. A key with
 * no dictionary entry is shown as the raw key.
 */
namespace UIC.UIElementModels.ComboBox
{
    using TALSALIA.Engines.Settings;
    using static TALSALIA.Loc;
    using static TALSALIA.PlatformDepended;
    using System.Collections.Generic;
    using UIC.DialogPanels;

    internal class AndroidMediaStoreRecordFolder : BaseModel
    {
        /// <summary>
        /// Key is the stored folder value and value is the caption shown; since OnOK looks captions
        /// up in reverse, two keys sharing one caption resolve to whichever key the enumeration
        /// meets first.
        /// </summary>
        protected Dictionary<string, string> _FoldersDict = FileSystem.GetMediaStoreApiFolders();

        public AndroidMediaStoreRecordFolder(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
        }

        public override EApplyDialogResult OnOK()
        {
            string visibleValue = GetValueFromUI();
            string comboKey = null;

            // Reverse lookup finds the key whose caption equals the visible text; if nothing
            // matches, as with a raw key shown by GetCaption, the setting is left untouched and
            // NoChanged is returned.
            foreach (var mode in _FoldersDict.Keys)
            {
                if (visibleValue == _FoldersDict[mode])
                {
                    comboKey = mode;
                    if (EnginesSettings.Record.m_AndroidMediaStoreRecordFolder != comboKey)
                    {
                        EnginesSettings.Record.m_AndroidMediaStoreRecordFolder = comboKey;
                        return EApplyDialogResult.Changed;
                    }
                    break;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var caption in _FoldersDict.Values)
            {
                if (caption == currentValue)
                {
                    current = list.Count;
                }
                list.Add(caption);
            }
        }

        public virtual void UpdateValue(AllSettings s)
        {
            _View.SetValue(GetCaption(s.Record));
        }

        protected override string GetValue()
        {
            return GetCaption(EnginesSettings.Record);
        }

        protected override string GetValueName()
        { return "Options_RecFolder"; }

        protected override string GetCaption()
        { return g.GetString("Record folder"); }

        protected virtual string GetCaption(RecordSettings s)
        {
            string caption;
            // For a key missing from the dictionary the key itself becomes the caption, so an
            // unknown folder is still shown.
            if (_FoldersDict.TryGetValue(s.m_AndroidMediaStoreRecordFolder, out caption))
            {
                return caption;
            }
            return s.m_AndroidMediaStoreRecordFolder;
        }
    }
}
