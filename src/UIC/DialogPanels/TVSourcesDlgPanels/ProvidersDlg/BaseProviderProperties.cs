/*
 * Base panel for provider property dialogs. It holds the provider and a result callback, and adds
 * a status line. On OK, update or apply, it runs the subclass's ApplyProviderParams and saves the
 * source tree when something changed. OK, apply and cancel each report to the callback and then
 * clear it.
 */
using System;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class BaseProviderProperties : BaseDlgPanel
    {
        /// <summary>
        /// Both fields are static, so every instance shares them. A new panel replaces them only
        /// when its init params carry a provider; otherwise it keeps the previous ones.
        /// </summary>
        protected static Providers.Provider _Provider;
        protected static ProvidersEngine.DialogResultAction _ResultAction;
        private StatusAndDisableButtonHelper _StatusAndDisable;
        private bool _bShowDisable;

        public BaseProviderProperties(BaseDlgPanel.ContextParams cp, DlgPanelInitParams imps) : base(cp)
        {
            _bShowDisable = imps.bShowDisableTvSource;
            if (imps.Provider != null)
            {
                _Provider = imps.Provider;
                _ResultAction = imps.ResultAction;
            }
        }

        /// <summary>
        /// Must run before SetErrorStatus or SetNormalStatus, which use the helper without a null
        /// check. The disable button is offered only when requested and the
        /// TvSources_DevProperiesInPlaceOfSources2 hide flag is off.
        /// </summary>
        protected void AddStatusLine()
        {
            bool devPropertiesInPlace = TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.TvSources_DevProperiesInPlaceOfSources2);
            _StatusAndDisable = new StatusAndDisableButtonHelper(this, _ResultAction,
                _Provider == null ? null : _Provider.GetProviderType().DeviceInfo,
                _bShowDisable && !devPropertiesInPlace);
        }

        protected void SetErrorStatus(string s)
        {
            _StatusAndDisable.ApplyErrorText(s);
        }

        protected void SetNormalStatus(string s)
        {
            _StatusAndDisable._StatusLine.SetNormalText(s);
        }

        protected virtual bool ApplyProviderParams()
        {
            return false;
        }

        /// <summary>
        /// A non-empty account string from the customization overrides the provider's caption.
        /// </summary>
        public override string GetCaption()
        {
            string account = TALSALIA.Customization.Manager.Current.GetStringValue(TALSALIA.Customization.BaseCustom.EString.UserAccountOrEmpty);
            if (!String.IsNullOrEmpty(account))
            {
                return account;
            }
            return _Provider.GetCaption();
        }

        public override string GetCustomButtonCaptionOrNull()
        {
            return TALSALIA.Loc.g.GetString("Update");
        }

        /// <summary>
        /// The non-short-circuit | makes ApplyProviderParams run even when the base already
        /// reported a change. The channel tree is renamed and saved whenever its caption differs
        /// from the provider's, independent of isChanged. The callback fires once with isChanged
        /// and is then cleared, and the method reports Changed in every case.
        /// </summary>
        public override EApplyDialogResult ApplyOptions()
        {
            bool isChanged = base.ApplyOptions() != EApplyDialogResult.NotChanged;
            isChanged = ApplyProviderParams() | isChanged;
            Providers.Provider provider = _Provider;
            if (provider != null)
            {
                ChList.ChannelTree tree = ChList.ChannelList._m.FindTreeForProvider(provider);
                if (tree != null && tree.GetTreeCaption() != provider.GetCaption())
                {
                    tree.SetTreeCaption(provider.GetCaption());
                    tree.Save(null);
                }
            }
            if (isChanged)
            {
                Providers.TvSourcesManager._m.SaveTree(null, null);
            }
            if (_ResultAction != null)
            {
                _ResultAction.Action(isChanged);
                _ResultAction = null;
            }
            return EApplyDialogResult.Changed;
        }

        /// <summary>
        /// Applies and saves like OK but keeps the dialog and its callback open, then refreshes the
        /// status line for the provider.
        /// </summary>
        protected virtual void DoUpdate()
        {
            if (ApplyProviderParams())
            {
                Providers.TvSourcesManager._m.SaveTree(null, null);
            }
            if (_StatusAndDisable != null)
            {
                _StatusAndDisable._StatusLine.UpdateProvider(_Provider, null);
            }
        }

        public override bool DoCustomButton()
        {
            DoUpdate();
            return true;
        }

        /// <summary>
        /// Unlike ApplyOptions, reports true to the callback even when nothing changed.
        /// </summary>
        public override BaseDlgPanel.EResult DoSelfOK(bool isHardwareKey)
        {
            if (ApplyProviderParams())
            {
                Providers.TvSourcesManager._m.SaveTree(null, null);
            }
            if (_ResultAction != null)
            {
                _ResultAction.Action(true);
            }
            _ResultAction = null;
            return BaseDlgPanel.EResult.Normal;
        }

        /// <summary>
        /// Reports false to the callback and clears it so a later close cannot report twice.
        /// </summary>
        public override bool OnCancel()
        {
            if (_ResultAction != null)
            {
                _ResultAction.Action(false);
            }
            _ResultAction = null;
            return false;
        }

        public override void BeforeDestroy()
        {
            if (_StatusAndDisable != null)
            {
                _StatusAndDisable.OnDestroy();
            }
            base.BeforeDestroy();
        }
    }
}
