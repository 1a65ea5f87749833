/*
 * Builds the scheduler screen's top toolbar from a clock, a divider and a button that leaves the
 * EPG panel for TV. AfterCreate runs only after the button is in _AllButtons. For width checks the
 * clock is listed as important and the button as ordinary.
 */
using UIC.Layouts;
using UIC.PlatformDepended;
using UIC.UIElementModels.TopPanel;
using static UIC.Layouts.ToolBarLayoutBase;
using System.Collections.Generic;
using NoPCL;
using UIC.UIElementModels.TopButtons;
using UIC.RightSide.UicEpg;
using UIC.AppWindows;

namespace UIC.RightSide.Scheduler
{
	/// <summary>
	/// верщний левый бар с кнопками
	/// </summary>
	public class SchedulerToolbarLayout : ToolBarLayoutBase
	{
		/// <summary>
		/// Часы
		/// </summary>
		ClockModel _ClockModel;
		TopButtonEpgPanelToTV _TopButtonEpgPanelToTV;
		public SchedulerToolbarLayout(IButtonsAndSearchLayoutOwner o, UIElementModels.IGroup buttonsGroup, AppWindow wnd): base(o, wnd, true, buttonsGroup)
		{
			_ClockModel = new ClockModel(wnd, buttonsGroup);
			new HorizontalDivModel(buttonsGroup);
			_AllButtons.Add(_TopButtonEpgPanelToTV = new TopButtonEpgPanelToTV(buttonsGroup, _ButtonBaseParams));

			AfterCreate(true);
		}

		protected override void GetImportantButtonsForWidthCheck(List<ITopPanelItem> items)
		{
			items.Add(_ClockModel);
		}

		protected override void GetButtonsForWidthCheck(List<ITopPanelItem> items)
		{
			items.Add(_TopButtonEpgPanelToTV);
		}
	}
}
