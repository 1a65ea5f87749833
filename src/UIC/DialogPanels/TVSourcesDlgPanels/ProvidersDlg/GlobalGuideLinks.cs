using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    /// <summary>
    /// The guide links page opened from the TV sources (Provider: the list whose links are shown;
    /// none: all lists). OK saves the links and starts a guide update when they changed.
    /// </summary>
    public class GlobalGuideLinks : BaseDlgPanel
    {
        readonly GlobalGuideLinksHelper _Helper;

        public GlobalGuideLinks(ContextParams cp, DlgPanelInitParams imps) : base(cp)
        {
            _Helper = new GlobalGuideLinksHelper(this, cp.Creator, TALSALIA.Loc.g.GetString("Global Guide links"), imps?.Provider);
            new ButtonModel(this, Creator.RootGroup, TALSALIA.Loc.g.GetString("Update"), "", (s, e) =>
            {
                _Helper.SetParameters();
                _Helper._StatusLine.UpdateGuideLinks(true);
            });
        }

        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Global Guide links");
        }

        public override EApplyDialogResult ApplyOptions()
        {
            EApplyDialogResult r = base.ApplyOptions();
            if (_Helper.SetParameters())
            {
                _Helper._StatusLine.UpdateGuideLinks(false);
                r |= EApplyDialogResult.Changed;
            }
            return r;
        }

        public override void BeforeDestroy()
        {
            _Helper.OnDestroy();
            base.BeforeDestroy();
        }
    }
}
