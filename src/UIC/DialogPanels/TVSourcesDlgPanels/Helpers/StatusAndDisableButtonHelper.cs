/*
 * Adds the footer of a provider dialog: an optional divider and disable-source button, then a
 * divider and a status line. Error text is routed to that status line.
 */
using ExchangeHub;
using Providers;
using Providers.Devices;
using System;
using UIC.UIElementModels;

namespace UIC.DialogPanels.TVSourcesDlgPanels.Helpers
{
    public class StatusAndDisableButtonHelper
    {
        public StatusLineModel _StatusLine;

        /// <summary>
        /// The disable button is created only for its effect on the view; no reference to it is
        /// kept.
        /// </summary>
        public StatusAndDisableButtonHelper(BaseDlgPanel context, ProvidersEngine.DialogResultAction ra, Providers.Devices.DeviceInfoWrapper di, bool showDisableSource)
        {
            if (showDisableSource)
            {
                UIElementModels.UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(context.Creator.RootGroup);
                new OptionsDisableTvSourceButton2(context, di, ra);
            }
            UIElementModels.UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(context.Creator.RootGroup);
            _StatusLine = new StatusLineModel(context, context.Creator.RootGroup);
        }

        public void OnDestroy()
        {
            _StatusLine.OnDestroy();
        }

        /// <summary>
        /// Null or empty text hides the status line instead of showing a blank error.
        /// </summary>
        public void ApplyErrorText(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                _StatusLine.Hide();
            }
            else
            {
                _StatusLine.SetErrorText(text);
            }
        }
    }
}
