/*
 * Sets up simple mode for an options panel. Outside advanced mode the panel is switched to simple
 * mode. On platforms other than Windows_ProgDVB it also adds a separator and a More options
 * button, whose click switches the panel to full mode. In advanced mode nothing is created or
 * switched.
 */
using System;
using TALSALIA.Customization;
using static TALSALIA.Loc;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;

namespace UIC.DialogPanels.OptionsDlgPanels.Helpers
{
	internal class MoreOptionsButtonHelper
	{
		#region local data
		private IDivLineView _MoreOptionsDiv;
		private ButtonModel _MoreOptions;
		#endregion
		#region creator
		public MoreOptionsButtonHelper(BaseDlgPanel c)
		{
			if (!Options.AdvancedMode)
			{
				if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
				{
					_MoreOptionsDiv = UIElementModelsViewCreator.Factory.CreateDivLiveView(c.Creator.RootGroup);

					_MoreOptions = new ButtonModel(
						c,
						c.Creator.RootGroup,
						g.GetString("More options"),
						"",
						new EventHandler
							(delegate(Object o, EventArgs ev)
							{
								c.SwitchSimpleMode(simple: false);
							}),
						false, false);
				}
				c.SwitchSimpleMode(simple: true);
			}
		}
		#endregion
		#region  VisibleChanged
		/// <summary>
		/// Both items are shown only in simple mode; they stay null on Windows_ProgDVB or in
		/// advanced mode and are then skipped.
		/// </summary>
		public void OnSimple(bool simple)
		{
			if (_MoreOptionsDiv != null)
				_MoreOptionsDiv.IDivLineView_SetVisible(simple);
			if (_MoreOptions != null)
				_MoreOptions.SetVisible(simple);
		}
		#endregion
	}
}
