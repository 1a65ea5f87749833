/*
 * Defines the EPG toolbar buttons, each with an image name, a localized tooltip and a click
 * action. Each OnUpdateVisible override sets _bEnabled and then calls ApplyVisible. Clicks either
 * send a simple command to the owning window, flip a setting in EpgGridSettings, or call a shared
 * action. Two of the buttons read a search panel model to decide whether they are enabled, so
 * their state depends on search mode.
 */
namespace UIC.RightSide.UicEpg;

using LeftSide;
using UIElementModels;
using UIElementModels.TopButtons;

/// <summary>
/// кнопка перехода к текущему времени в EPG
/// </summary>
public class TopButtonEpgPanelNow: TopButtonBase
{
	/// <summary>
	/// May be null; the grid layout passes null when grid search is off.
	/// </summary>
	UIElementModels.SearchPanel.SearchTextPanelModel2 _SearchTextPanelModel;
    public TopButtonEpgPanelNow(IGroup group, TopButtonsParams prms, UIElementModels.SearchPanel.SearchTextPanelModel2 stp) : base(group, prms) 
	{
		_SearchTextPanelModel = stp;
	}
    public override string GetImageName() => "toolbar_now";
    public override string GetToolTipText() => TALSALIA.Loc.g.GetString("EPG_Now");
    public override void OnClick()
    {
        // The window reports whether it handled the command; a false result plays the error sound
        // instead.
        if (!_ButtonBaseParams.OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.Now))
            PlatformDepended.API.UiSounds.PlayError();
	}
    public override void OnUpdateVisible(ELeftSideMode m, ERightSideMode vm)
    {
		// Enabled unless a filter-by-text search is active: a null model, search mode off, or a
		// search that is not filter-by-text all leave it enabled.
		_bEnabled = _SearchTextPanelModel == null || !_SearchTextPanelModel.IsSearchMode || !_SearchTextPanelModel.bFilterItemByTextMode;
        ApplyVisible();
	}
}

/// <summary>
/// кнопка переключения описания в EPG
/// </summary>
public class TopButtonEpgSwitchDescription: TopButtonBase
{
    public TopButtonEpgSwitchDescription(IGroup group, TopButtonsParams prms) : base(group, prms) { }
    public override string GetImageName() => "toolbar_subtitles";
    public override string GetToolTipText() => TALSALIA.Loc.g.GetString("Guide");
	public override void OnClick()
    {
        // The setting is flipped before the command is sent, so the window's description update
        // reads the new value.
        OptionsElements.EpgGridSettings.ShowDescription = !OptionsElements.EpgGridSettings.ShowDescription;
		_ButtonBaseParams.OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.Epg_UpdateDescription);
    }
    public override void OnUpdateVisible(ELeftSideMode m, ERightSideMode vm)
    {
        // Disabled only in the GridTV view.
        _bEnabled = vm != ERightSideMode.EPG_GridTV;
        ApplyVisible();
    }
}

/// <summary>
/// кнопка переключения типа guide
/// </summary>
public class TopButtonEpgTimelineToggle: TopButtonBase
{
    public TopButtonEpgTimelineToggle(IGroup group, TopButtonsParams prms): base(group, prms)
    {
        // Evaluated once at construction so the button starts with the right state; this override
        // ignores both arguments.
        OnUpdateVisible(ELeftSideMode.None, ERightSideMode.NoneExt2);
    }
    public override string GetImageName() => "menu_guide";
    public override string GetToolTipText() => TALSALIA.Loc.g.GetString("StyleOfChannelsWithLogoShort");
    public override void OnClick()
    {
        // показать тот же guide, но другого типа (т.е. не выходить из guide)
        if (OptionsElements.EpgGridSettings.IsGridTVPossible(_ButtonBaseParams.OwnerAppWindow))
        {
            // в версии guide с последовательным переключением
            switch (OptionsElements.EpgGridSettings.GridMode)
            {
                // When GridTV is allowed the click cycles List, Grid, GridTV and back to List; a
                // mode value outside these three is left unchanged.
                case OptionsElements.EpgGridSettings.EGuideMode.List:
                    OptionsElements.EpgGridSettings.GridMode = OptionsElements.EpgGridSettings.EGuideMode.Grid; break;
                case OptionsElements.EpgGridSettings.EGuideMode.Grid:
                    OptionsElements.EpgGridSettings.GridMode = OptionsElements.EpgGridSettings.EGuideMode.GridTV; break;
                case OptionsElements.EpgGridSettings.EGuideMode.GridTV:
                    OptionsElements.EpgGridSettings.GridMode = OptionsElements.EpgGridSettings.EGuideMode.List; break;
            }
        }
        else // в версии guide с переключением список/сетка
            OptionsElements.EpgGridSettings.GridMode = OptionsElements.EpgGridSettings.GridMode != OptionsElements.EpgGridSettings.EGuideMode.List
                ? OptionsElements.EpgGridSettings.EGuideMode.List
                : OptionsElements.EpgGridSettings.EGuideMode.Grid;
        // After the mode changes the guide is reopened on the UI thread, so the view matches the
        // new GridMode.
        TALSALIA.PlatformDepended.Sync.UIRunAsync(() => Actions.Items.SwitchToGuide.ShowGuide(false));
    }
    public override void OnUpdateVisible(ELeftSideMode m, ERightSideMode vm)
    {
        _bEnabled = TALSALIA.Customization.GlobalUI.IsEpgGridPossible;
        ApplyVisible();
    }
}

/// <summary>
/// кнопка выхода из EPG на телевизор
/// </summary>
public class TopButtonEpgPanelToTV: TopButtonBase
{
    public TopButtonEpgPanelToTV(IGroup group, TopButtonsParams prms) : base(group, prms)
    {
        // Sets the initial state at construction; Unknow is not Video2, so here only the window
        // class decides it.
        OnUpdateVisible(ELeftSideMode.Unknow, ERightSideMode.Unknow);
    }
    public override string GetImageName() => "toolbar_tv";
    public override string GetToolTipText() => TALSALIA.Loc.g.GetString("Close");
    public override void OnClick() => Actions.Items.LastChannel.BackToChannelClick();
    public override void OnUpdateVisible(ELeftSideMode m, ERightSideMode vm)
    {
        // Enabled only in the main window, and not in the Video2 right-side mode.
        _bEnabled = _ButtonBaseParams.OwnerAppWindow.WindowClassID == AppWindows.EAppWindowClassID.Main
            && vm != ERightSideMode.Video2;
        ApplyVisible();
    }
}

/// <summary>
/// кнопка вызова меню
/// </summary>
public class TopButtonEpgPanelMenu: TopButtonBase
{
    private UIElementModels.SearchPanel.SearchTextPanelModel2 _SearchTextPanelModel;
    public TopButtonEpgPanelMenu(IGroup group, TopButtonsParams prms, UIElementModels.SearchPanel.SearchTextPanelModel2 stp) : base(group, prms) 
    {
        _SearchTextPanelModel = stp;
    }
    public override string GetImageName() => "toolbar_menu";
    public override string GetToolTipText() => TALSALIA.Loc.g.GetString("EPG_Menu");
	/// <summary>
	/// Opens the window's context menu with bind-key event parameters and no menu mode.
	/// </summary>
	public override void OnClick() => _ButtonBaseParams.OwnerAppWindow.IUIMainApi_DoContextMenu(MenuEventParams.FromBindKey(), EMenuMode.None);
	public override void OnUpdateVisible(ELeftSideMode m, ERightSideMode vm)
    {
        // Disabled whenever search mode is on; the model is read without a null check, so the
        // constructor must receive a non-null one.
        _bEnabled = ! (_SearchTextPanelModel.IsSearchMode);
        ApplyVisible();
	}
}
