/*
 * Five checkbox models, each bound to one boolean field of a BaseEngine.BDAOptions object handed
 * in by the dialog together with a group. Each constructor stores the options object and then
 * calls UpdateValue and UpdateCaption. GetValue returns false when the object is null, and OnOK
 * copies the UI state into the field. OnOK reports Changed whether or not the value differs, so a
 * caller reading the result sees Changed even for an untouched box. The five classes write
 * distinct fields, so the order in which their OnOK methods run does not change the outcome.
 */
using System.Text;
using UIC.DialogPanels;
using UIC.UIElementModels.ComboBox;
using BaseTypes;

namespace UIC.UIElementModels.CheckBox
{
    class BdaUseDemux : BaseModel
    {
        /// <summary>
        /// Options object this box edits. It may be null, in which case the box reads unchecked and
        /// OnOK writes nothing.
        /// </summary>
        BaseEngine.BDAOptions _BDA = null;
        
        /// <summary>
        /// The field is set before UpdateValue and UpdateCaption, so anything they read through
        /// GetValue sees the supplied object rather than null.
        /// </summary>
        public BdaUseDemux(BaseDlgPanel context, IGroup group, BaseEngine.BDAOptions bda)
            :base(context, group) {
            _BDA = bda;
            UpdateValue();
            UpdateCaption();
        }

        /// <summary>
        /// Returns Changed even when _BDA is null and nothing was written.
        /// </summary>
        public override EApplyDialogResult OnOK() {
            if (_BDA != null)
                _BDA.m_IsUseDemultiplexor = GetValueFromUI();
            return EApplyDialogResult.Changed; 
        }

        /// <summary>
        /// The short-circuit keeps a null _BDA from being dereferenced and shows the box unchecked.
        /// </summary>
        protected override bool GetValue() {
            return _BDA != null && _BDA.m_IsUseDemultiplexor;
        }

        protected override string GetValueName() {
            // Each of the five classes in this file returns a different key string.
            return ("BDA_BdaUseDemux");
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Use Demultiplexor and TIF");
        }
    }

    /// <summary>
    /// Same pattern as BdaUseDemux, bound to m_IsUseTunerRequest.
    /// </summary>
    class BdaUseTunerRequest : BaseModel
    {
        BaseEngine.BDAOptions _BDA = null;
        
        public BdaUseTunerRequest(BaseDlgPanel context, IGroup group, BaseEngine.BDAOptions bda)
            : base(context, group) {
            _BDA = bda;
            UpdateValue();
            UpdateCaption();
        }

        public override EApplyDialogResult OnOK() {
            if (_BDA != null)
                _BDA.m_IsUseTunerRequest = GetValueFromUI();
            return EApplyDialogResult.Changed; 
        }

        protected override bool GetValue() {
            return _BDA != null && _BDA.m_IsUseTunerRequest;
        }

        protected override string GetValueName() {
            return ("BDA_TunerR");
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Use ITunerRequest");
        }
    }

    /// <summary>
    /// Same pattern, bound to m_IsUseSymbolrateinKS.
    /// </summary>
    class BdaSymbolInKS : BaseModel
    {
        BaseEngine.BDAOptions _BDA = null;
        
        public BdaSymbolInKS(BaseDlgPanel context, IGroup group, BaseEngine.BDAOptions bda)
            : base(context, group) {
            _BDA = bda;
            UpdateValue();
            UpdateCaption();
        }

        public override EApplyDialogResult OnOK() {
            if (_BDA != null)
                _BDA.m_IsUseSymbolrateinKS = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return _BDA != null && _BDA.m_IsUseSymbolrateinKS;
        }

        protected override string GetValueName() {
            return ("BDA_SR");
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Symbol Rate in kilo-symbols");
        }
    }

    /// <summary>
    /// Same pattern, bound to m_bHybridTuner_C_T.
    /// </summary>
    class BdaHybrCT : BaseModel
    {
        BaseEngine.BDAOptions _BDA = null;

        public BdaHybrCT(BaseDlgPanel context, IGroup group, BaseEngine.BDAOptions bda)
            : base(context, group) {
            _BDA = bda;
            UpdateValue();
            UpdateCaption();
        }

        public override EApplyDialogResult OnOK() {
            if (_BDA != null)
                _BDA.m_bHybridTuner_C_T = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return _BDA != null && _BDA.m_bHybridTuner_C_T;
        }

        protected override string GetValueName() {
            return ("BDA_Hybr");
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Hybrid DVB-CT tuner");
        }
    }

    /// <summary>
    /// Same pattern, bound to m_IsNotStartMoreOneDeviceAtOnce.
    /// </summary>
    class BdaNoMoreOne : BaseModel
    {
        BaseEngine.BDAOptions _BDA = null;

        public BdaNoMoreOne(BaseDlgPanel context, IGroup group, BaseEngine.BDAOptions bda)
            : base(context, group) {
            _BDA = bda;
            UpdateValue();
            UpdateCaption();
        }

        public override EApplyDialogResult OnOK() {
            if (_BDA != null)
                _BDA.m_IsNotStartMoreOneDeviceAtOnce = GetValueFromUI();
            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return _BDA != null && _BDA.m_IsNotStartMoreOneDeviceAtOnce;
        }

        protected override string GetValueName() {
            return ("BDA_MoreOne");
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("No more than one device");
        }
    }
}
