using UIC.DialogPanels;
using Providers.LocalFiles;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    /// <summary>
    /// Caption of a local media file taken from its tags (LocalFilesProviderBase.m_bUseCaptionFromTags).
    /// </summary>
    class MyMediaCaptionFromTags : BaseModel
    {
        private LocalFilesProviderBase _Provider;

        public MyMediaCaptionFromTags(BaseDlgPanel context, LocalFilesProviderBase prov)
            : base(context) {
            _Provider = prov;
            UpdateValue();
        }

        public override EApplyDialogResult OnOK() {
            if (_Provider.m_bUseCaptionFromTags == GetValueFromUI())
                return EApplyDialogResult.NoChanged;
            _Provider.m_bUseCaptionFromTags = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return _Provider != null && _Provider.m_bUseCaptionFromTags;
        }

        protected override string GetValueName() {
            return "MyMedia_CaptionFromTags";
        }

        protected override string GetCaption() {
            return g.GetString("Caption from tags");
        }
    }

    /// <summary>
    /// File captions without their extension (LocalFilesProviderBase.m_bHideExt).
    /// </summary>
    class MyMediaHideExt : BaseModel
    {
        private LocalFilesProviderBase _Provider;

        public MyMediaHideExt(BaseDlgPanel context, LocalFilesProviderBase prov)
            : base(context) {
            _Provider = prov;
            UpdateValue();
        }

        public override EApplyDialogResult OnOK() {
            if (_Provider.m_bHideExt == GetValueFromUI())
                return EApplyDialogResult.NoChanged;
            _Provider.m_bHideExt = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return _Provider != null && _Provider.m_bHideExt;
        }

        protected override string GetValueName() {
            return "MyMedia_HideExt";
        }

        protected override string GetCaption() {
            return g.GetString("Hide file extension");
        }
    }

    /// <summary>
    /// File captions without their leading track number (LocalFilesProviderBase.m_bHideFirstNumberInCaption).
    /// </summary>
    class MyMediaHideNumber : BaseModel
    {
        private LocalFilesProviderBase _Provider;

        public MyMediaHideNumber(BaseDlgPanel context, LocalFilesProviderBase prov)
            : base(context) {
            _Provider = prov;
            UpdateValue();
        }

        public override EApplyDialogResult OnOK() {
            if (_Provider.m_bHideFirstNumberInCaption == GetValueFromUI())
                return EApplyDialogResult.NoChanged;
            _Provider.m_bHideFirstNumberInCaption = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return _Provider != null && _Provider.m_bHideFirstNumberInCaption;
        }

        protected override string GetValueName() {
            return "MyMedia_HideNumber";
        }

        protected override string GetCaption() {
            return g.GetString("Hide number in caption");
        }
    }
}
