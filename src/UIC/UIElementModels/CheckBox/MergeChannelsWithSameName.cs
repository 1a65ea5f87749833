/*
 * Checkbox models for per-provider import and naming options. Each takes a provider in its
 * constructor, stores it and calls UpdateValue, and GetValue returns false for a null provider.
 * OnOK copies the UI state into the provider. The first two compare first and report NoChanged
 * when nothing differs, while the three import options always write and report Changed.
 * UseOriginalChannelNames and ImportGuidFromStream map the box onto an inverted flag or an enum
 * value rather than a plain matching boolean.
 */
using System.Linq;
using System.Text;
using UIC.DialogPanels;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class MergeChannelsWithSameName : UIC.UIElementModels.CheckBox.BaseModel
    {
        private Providers.CustomListProvider _Provider;

        public MergeChannelsWithSameName(BaseDlgPanel context, Providers.CustomListProvider prov)
            : base(context) {
            _Provider = prov;
            UpdateValue();
        }

        public override EApplyDialogResult OnOK() {
            // Comparing before writing means an unedited box leaves EnhancersSettings untouched
            // and returns NoChanged.
            if (_Provider.EnhancersSettings.bMergeChannelsWithSameName == GetValueFromUI()) {
                return EApplyDialogResult.NoChanged;
            }
            _Provider.EnhancersSettings.bMergeChannelsWithSameName = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            if (_Provider == null) {
                return false;
            }
            return _Provider.EnhancersSettings.bMergeChannelsWithSameName;
        }

        protected override string GetValueName() {
            return ("Options_MergeChannelsWithSameName");
        }

        protected override string GetCaption() {
            return g.GetString("Merge channels with same name");
        }
    }

    /// <summary>
    /// Checked means original names: the box shows the inverse of EnhancersSettings.bCutVertDiv.
    /// </summary>
    class UseOriginalChannelNames : BaseModel
    {
        private Providers.Provider _Provider;

        public UseOriginalChannelNames(BaseDlgPanel context, Providers.Provider prov)
            : base(context) {
            _Provider = prov;
            UpdateValue();
        }

        public override EApplyDialogResult OnOK() {
            // Example: a checked box gives !true, which is false. If bCutVertDiv is already false,
            // nothing is written.
            if (_Provider.EnhancersSettings.bCutVertDiv == !(GetValueFromUI())) {
                return EApplyDialogResult.NoChanged;
            }
            // The chained assignment sets b3HashAsFolder and bCutVertDiv to the same value, so
            // unchecking turns both on and checking turns both off. Only bCutVertDiv takes part in
            // the NoChanged test above.
            _Provider.EnhancersSettings.b3HashAsFolder =
                _Provider.EnhancersSettings.bCutVertDiv = !(GetValueFromUI());
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            // A null provider reads as unchecked. Otherwise the box shows the negation of
            // bCutVertDiv.
            return _Provider != null && !_Provider.EnhancersSettings.bCutVertDiv;
        }

        protected override string GetValueName() {
            return ("Options_OrigName");
        }

        protected override string GetCaption() {
            return g.GetString("Use channel names as source");
        }
    }

    class ImportGuidUrlFromM3u : BaseModel
    {
        private Providers.CustomListProvider _Provider;

        public ImportGuidUrlFromM3u(BaseDlgPanel context, Providers.CustomListProvider prov)
            : base(context) {
            _Provider = prov;
            UpdateValue();
        }

        public override EApplyDialogResult OnOK() {
            // Written on every OK, whether or not the value changed.
            _Provider.m_bImportXmlTVFromM3u = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            if (_Provider == null) {
                return false;
            }
            return _Provider.m_bImportXmlTVFromM3u;
        }

        protected override string GetValueName() {
            return ("Options_GuidUrlFromM3u");
        }

        protected override string GetCaption() {
            return g.GetString("Import Guide links from M3U");
        }
    }

    class ImportGuidFromStream : BaseModel
    {
        private Providers.CustomListProvider _Provider;

        public ImportGuidFromStream(BaseDlgPanel context, Providers.CustomListProvider prov)
            : base(context) {
            _Provider = prov;
            UpdateValue();
        }

        public override EApplyDialogResult OnOK() {
            // Checked stores eIndependent and unchecked stores eAuto. The int casts go through the
            // enum's numeric values and back.
            _Provider.ProviderParams.m_DvbEpgParseMode = (BaseTypes.EDvbEpgParseMode)(GetValueFromUI() 
                ? (int)BaseTypes.EDvbEpgParseMode.eIndependent
                : (int)BaseTypes.EDvbEpgParseMode.eAuto);
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            if (_Provider == null) {
                return false;
            }
            // Any mode other than eAuto reads as checked. If the stored mode is neither eAuto nor
            // eIndependent, the box still shows checked, and OK then overwrites the mode with
            // eIndependent.
            return _Provider.ProviderParams.m_DvbEpgParseMode != BaseTypes.EDvbEpgParseMode.eAuto;
        }

        protected override string GetValueName() {
            return ("Options_ImportGuidFromStream");
        }

        protected override string GetCaption() {
            return g.GetString("Guide from stream");
        }
    }

    class ImportChannelsAsRadio : BaseModel
    {
        private Providers.CustomListProvider _Provider;

        public ImportChannelsAsRadio(BaseDlgPanel context, Providers.CustomListProvider prov)
            : base(context) {
            _Provider = prov;
            UpdateValue();
        }

        public override EApplyDialogResult OnOK() {
            // Always written and reported as Changed.
            _Provider.m_bImportChannelsAsRadio = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            if (_Provider == null) {
                return false;
            }
            return _Provider.m_bImportChannelsAsRadio;
        }

        protected override string GetValueName() {
            return ("Options_ImportChannelsAsRadio");
        }

        protected override string GetCaption() {
            return g.GetString("Import channels as radio");
        }
    }
}
