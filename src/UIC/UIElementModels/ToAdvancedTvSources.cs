/*
 * Button in the panel's root group with the localized caption "Advanced mode"; clicking it asks
 * the owner window to switch the left side to the advanced TV sources mode.
 */
using System.Text;

namespace UIC.UIElementModels
{
    class ToAdvancedTvSources : ButtonModel
    {
        public ToAdvancedTvSources(DialogPanels.BaseDlgPanel context)
            : base(context, context.Creator.RootGroup, TALSALIA.Loc.g.GetString("Advanced mode"), "", null, true, false)
        {
        }
        public override void OnClick()
        {
            _Context.OwnerAppWindow.DoSwitchModeHook(LeftSide.ELeftSideMode.ProgDVB_TvSourcesAdvanced);
        }

    }
}
