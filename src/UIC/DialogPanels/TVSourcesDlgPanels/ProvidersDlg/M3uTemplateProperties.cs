/*
 * Builds the settings panel for an M3U source created from a template, with one M3uTemplateUrl
 * control per URL in the template. A global guide links button is added only when no template URL
 * has a GuideUrl1, and a link to the template's website follows. The panel caption comes from the
 * provider type. ApplyProviderParams commits every URL control and reports whether any of them
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.TextBox;
using UIC.UIElementModels.CheckBox;
using Providers;
using Providers.TvSourcesTemplates;
using Providers.IPTV;
using TALSALIA.Customization;
using static TALSALIA.Loc;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class M3uTemplateProperties: BaseProviderProperties
    {
        public M3uTemplateProperties(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            TemplateM3uListProviderType type = _Provider.GetProviderType() as TemplateM3uListProviderType;

            bool guideExist = false;
            foreach (TvSourcesTemplate.UrlItem item in type.Template.Urls)
            {
                guideExist = guideExist || (!String.IsNullOrEmpty(item.GuideUrl1) || !String.IsNullOrEmpty(item.GuideUrl1));
                M3uTemplateUrl cb = new M3uTemplateUrl(this, item);
                _CheckBoxs.Add(cb);
            }

            if (!guideExist)
            {
                _GuideButton = new ButtonModel(this, Creator.RootGroup, g.GetString("Global Guide links"), "", GlobalLinks, false, false);
            }


            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            new UIC.UIElementModels.OptionsUrl(this, type.WebSite);

            AddStatusLine();
        }

        public override string GetCaption()
        {
            // Uses the provider type's caption, not the provider's own.
            return _Provider.GetProviderType().GetCaption();
        }
        private void GlobalLinks(object sender, EventArgs ev)
        {
            TemplateM3uListProviderType prov = _Provider.GetProviderType() as TemplateM3uListProviderType;
            // Indexes the first provider of the template type, so at least one must exist.
            OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.GlobalGuideLinks, RightSide.ERightSideMode.NoneExtOrRadio, new DlgPanelInitParams(prov.GetProvidersOfTuner(EGetProvidersType.All)[0]));
        }

        protected override bool ApplyProviderParams()
        {
            bool bChanged = false;
            // There is no early exit. Every control's OnOK runs so each commits its state, and one
            // change is enough to return true.
            foreach(M3uTemplateUrl cb in _CheckBoxs)
            {
                if(cb.OnOK() != EApplyDialogResult.NoChanged)
                {
                    bChanged = true;
                }
            }
            return bChanged;
        }

        ButtonModel _GuideButton;
        List<M3uTemplateUrl> _CheckBoxs = new List<M3uTemplateUrl>();
    }
}
