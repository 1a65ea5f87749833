/*
 * Builds the EPG toolbars, one for the grid view and one for the list view, on top of
 * ToolBarLayoutBase. Each constructor creates its buttons in a fixed order inside the buttons
 * group and adds each one to _AllButtons. The search panel's search button, when there is one, is
 * appended last, and AfterCreate runs after that. The search panel controller is handed to the
 * window's search manager as soon as it is built. The two width-check overrides split the created
 * items into ones reported as important and ones reported as ordinary.
 */
using UIC.Layouts;

namespace UIC.RightSide.UicEpg;

using ChannelList.Search;
using OptionsElements;
using UIElementModels;
using UIElementModels.List;
using UIElementModels.TopPanel;
using UIElementModels.TopButtons;

/// <summary>
/// Grid variant: the caption has its own controller and group, and the search panel exists only
/// when the customization allows grid search, so _SearchTextPanelController may stay null here.
/// </summary>
public class EpgGridButtonsAndSearchLayout : ToolBarLayoutBase
{
    TopButtonEpgPanelToTV _TopButtonEpgPanelToTV;
    TopButtonEpgTimelineToggle _TopButtonEpgTimelineToggle;
    TopButtonEpgSwitchDescription _TopButtonEpgSwitchDescription;
    TopButtonEpgPanelNow _TopButtonEpgPanelNow;
	TopButtonChannelOrPlaybackContextMenu _TopButtonMenu;
	public EpgGridButtonsAndSearchLayout(IButtonsAndSearchLayoutOwner o, IGroup buttonsGroup, IGroup captionGroup, AppWindows.AppWindow wnd)
		: base(o, wnd, true, buttonsGroup)
	{
		_CaptionController = new(captionGroup, wnd); // заголовок отдельно от кнопок
		// True when the caller passed two different groups for caption and buttons, false when
		// they are the same group.
		_CaptionController.bNotSameGroup = captionGroup != buttonsGroup;

		if (TALSALIA.Customization.GlobalUI.IsEpgGridSearchPossible)
		{
			// The panel's own buttons are collected before any EPG button, so they come first in
			// _AllButtons.
			_SearchTextPanelController = new(buttonsGroup, _ButtonBaseParams, true, false); // режим поиска с левой панелью
            wnd.AppWindowSearchManager.CreatedButNotUsedSearchTextPanelController = _SearchTextPanelController;
            _SearchTextPanelController.Panel.GetButtons(_AllButtons);
		}

        bool bShowOptionalButtons = true;
		// Кнопки
		_AllButtons.Add(_TopButtonEpgPanelNow = new(buttonsGroup, _ButtonBaseParams,
            _SearchTextPanelController != null ? _SearchTextPanelController.Panel: null));

		if (bShowOptionalButtons)
			_AllButtons.Add(_TopButtonEpgTimelineToggle = new(buttonsGroup, _ButtonBaseParams));
            
        _AllButtons.Add(_TopButtonEpgPanelToTV = new(buttonsGroup, _ButtonBaseParams));

		if (bShowOptionalButtons)
			_AllButtons.Add(_TopButtonEpgSwitchDescription = new(buttonsGroup, _ButtonBaseParams));
        _AllButtons.Add(_TopButtonMenu = new(buttonsGroup, _ButtonBaseParams,
                TopButtonChannelOrPlaybackContextMenu.EContextMenuPlace.RightSide));

        // Appended after the menu button, so the search button is the last entry in _AllButtons.
        if (_SearchTextPanelController != null && _SearchTextPanelController.Panel.SearchButton != null)
        {
            _AllButtons.Add(_SearchTextPanelController.Panel.SearchButton);
        }
		AfterCreate(false);
    }
    /// <summary>
    /// The menu button is the only item this layout reports as important for the width check.
    /// </summary>
    protected override void GetImportantButtonsForWidthCheck(List<ITopPanelItem> items)
    {
        items.Add(_TopButtonMenu); // со значком меню не улозится
    }
    /// <summary>
    /// The remaining EPG buttons are reported as ordinary items for the width check.
    /// </summary>
    protected override void GetButtonsForWidthCheck(List<ITopPanelItem> items)
    {
        items.Add(_TopButtonEpgPanelToTV);
        items.Add(_TopButtonEpgTimelineToggle);
        items.Add(_TopButtonEpgSwitchDescription);
        items.Add(_TopButtonEpgPanelNow);
    }
}

/// <summary>
/// List variant: a clock and a divider are placed in the buttons group before anything else, and
/// the search panel is always created, with its last flag set to true unlike the grid variant.
/// </summary>
public class EpgListButtonsAndSearchLayout : ToolBarLayoutBase
{
    ClockModel _ClockModel;
   
    TopButtonEpgPanelNow _TopButtonEpgPanelNow;
    TopButtonEpgSwitchDescription _TopButtonEpgSwitchDescription;

    TopButtonEpgTimelineToggle _TopButtonEpgTimelineToggle;
    TopButtonEpgPanelToTV _TopButtonEpgPanelToTV;
    TopButtonChannelOrPlaybackContextMenu _TopButtonMenu;

    public EpgListButtonsAndSearchLayout(IButtonsAndSearchLayoutOwner o, IGroup buttonsGroup, AppWindows.AppWindow wnd)
        : base(o, wnd, true, buttonsGroup)
	{		
		// The clock is kept in a field because the width check reports it as important; the
		// divider is created but not kept.
		_ClockModel = new(wnd, buttonsGroup);
		new HorizontalDivModel(buttonsGroup, -1);

		// Built unconditionally here, so the null checks further down always see a controller.
		_SearchTextPanelController = new(buttonsGroup, _ButtonBaseParams, true, true); // режим поиска с левой панелью
        wnd.AppWindowSearchManager.CreatedButNotUsedSearchTextPanelController = _SearchTextPanelController;
        _SearchTextPanelController.Panel.GetButtons(_AllButtons);

        bool bShowOptionalButtons = true;
		//кнопки								
		_AllButtons.Add(_TopButtonEpgPanelNow = new(buttonsGroup, _ButtonBaseParams,
            _SearchTextPanelController != null ? _SearchTextPanelController.Panel : null));

		if (bShowOptionalButtons)
			_AllButtons.Add(_TopButtonEpgTimelineToggle = new(buttonsGroup, _ButtonBaseParams));

		_AllButtons.Add(_TopButtonEpgPanelToTV = new(buttonsGroup, _ButtonBaseParams));

		if (bShowOptionalButtons)
			_AllButtons.Add(_TopButtonEpgSwitchDescription = new(buttonsGroup, _ButtonBaseParams));
		
		_AllButtons.Add(_TopButtonMenu = new(buttonsGroup, _ButtonBaseParams,
                TopButtonChannelOrPlaybackContextMenu.EContextMenuPlace.RightSide));

        if (_SearchTextPanelController != null && _SearchTextPanelController.Panel.SearchButton != null)
        {
            _AllButtons.Add(_SearchTextPanelController.Panel.SearchButton); // вставляем его в конец
        }
        AfterCreate(true);
	}

	/// <summary>
	/// Clock and menu are the items this layout reports as important for its width check.
	/// </summary>
	protected override void GetImportantButtonsForWidthCheck(List<ITopPanelItem> items)
    {
        items.Add(_ClockModel); // без часов не улозится
        items.Add(_TopButtonMenu); // со значком меню не улозится
    }
	protected override void GetButtonsForWidthCheck(List<ITopPanelItem> items)
    {
        items.Add(_TopButtonEpgPanelToTV);
        items.Add(_TopButtonEpgTimelineToggle);
        items.Add(_TopButtonEpgSwitchDescription);
        items.Add(_TopButtonEpgPanelNow);
        items.Add(_TopButtonEpgPanelToTV);
    }
}
