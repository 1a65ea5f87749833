/*
 * Channel list options page. The constructor adds the history and most-popular settings with their
 * clear buttons. Unless customization hides TV options, it also adds the display, numbering, logo
 * and platform-specific behaviour controls, plus layout options on iOS and Android. Many fields
 * stay null depending on platform and flags. SwitchSimpleMode hides three advanced controls, and
 * ApplyOptions reinitializes the user logos folder when its path has changed.
 */
using System.Text;
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;
using ChList;
using UIC.DialogPanels;
using UIC.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.OptionsDlgPanels;

public class ChannelListOptions : BaseDlgPanel
{
    private ChListStyleForLogos _ChListStyleForLogos;

    private ChListOnAllScreenOption _ChListOnAllScreenOption;

    private ChListInOneColumnOption _ChListInOneСolumnOption;

    private ChannelsHistory _ChannelsHistory;

    private ButtonModel _ChannelsHistoryClear;

    private ChannelsLastImported _ChannelsLastImported;

    private ChannelsMostPopular _ChannelsMostPopular;

    private ButtonModel _ChannelsMostPopularClear;

    private ShowChannelParamsOptions _ShowChannelParamsOptionsCheckBoxPanel;

    private ShowChannelGuideDescrOption _ShowChannelGuideDescrOption;

    private ChNumberStrategy _ChNumberStrategy;

    private SkipCryptedChannels _SkipCryptedChannels;

    private SearchInAllLists _SearchInAllLists;

    private CloseListAfterSetChannel _CloseListAfterSetChannel;

    private UIElementModels.Folder.EnterLogosPath _EnterLogosPathPanel;

    private UserLogosMostPriority _UserLogosMostPriority;

    private Helpers.MoreOptionsButtonHelper _MoreOptionsButtonHelper;

    private bool _bSimpleMode;

    public ChannelListOptions(ContextParams cp)
        : base(cp)
    {
        // The history option and its clear button are skipped when the engine customization hides
        // the history list.
        if (!CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.HideHistoryList))
        {
            this._ChannelsHistory = new ChannelsHistory(this);
            // The clear button disables itself after clearing, and it starts disabled when no
            // history tree is needed.
            this._ChannelsHistoryClear = new ButtonModel(this, cp.Creator.RootGroup, g.GetString("Button_Clear"), "", delegate
            {
                ChListHistoryTree.ClearHistory();
                this._ChannelsHistoryClear.SetEnabled(false);
            });
            if (!ChListHistoryTree.IsNeedHistoryTree())
            {
                this._ChannelsHistoryClear.SetEnabled(false);
            }
        }
        this._ChannelsMostPopular = new ChannelsMostPopular(this);
        this._ChannelsMostPopularClear = new ButtonModel(this, cp.Creator.RootGroup, g.GetString("Button_Clear"), "", delegate
        {
            MostPopularTree.ClearMostPopular();
            this._ChannelsMostPopularClear.SetEnabled(false);
        });
        // Starts disabled when there is no most-popular list.
        if (TreesManager.GetMostPopularList() == null)
        {
            this._ChannelsMostPopularClear.SetEnabled(false);
        }
        this._ChannelsLastImported = new ChannelsLastImported(this);
        this._ShowChannelGuideDescrOption = new ShowChannelGuideDescrOption(this);
        if (!TALSALIA.Customization.Manager.Current.IsHide(BaseCustom.EHideFlags.OptionsForTV))
        {
            this._ShowChannelParamsOptionsCheckBoxPanel = new ShowChannelParamsOptions(this);
            if (!TALSALIA.Customization.Manager.Current.IsHide(BaseCustom.EHideFlags.ChannelNumberSettings))
            {
                _ChNumberStrategy = new ChNumberStrategy(this);
            }
            if (GlobalCPC.IsProgDVBEnginePossible)
            {
                _SkipCryptedChannels = new SkipCryptedChannels(this);
            }
            UIElementModelsViewCreator.Factory.CreateDivLiveView(base.Creator.RootGroup);
            // Windows_ProgDVB gets neither the close-after-select option nor the
            // search-in-all-lists option, and so no divider below them; every other platform gets
            // both.
            bool makeDivLine = false;
            switch (GlobalCPC.CpcPlatform)
            {
                case ECpcPlatform.Windows_ProgDVB:
                    break;
                default:
                    {
                        _CloseListAfterSetChannel = new CloseListAfterSetChannel(this);
                        _SearchInAllLists = new SearchInAllLists(this);
                        makeDivLine = true;
                        break;
                    }
            }
            if (makeDivLine)
            {
                UIElementModelsViewCreator.Factory.CreateDivLiveView(base.Creator.RootGroup);
            }
            // The logos folder and the user-logo priority option are left out on both UWP
            // platforms.
            if (
                GlobalCPC.CpcPlatform != ECpcPlatform.Windows_UWP_XBOX
                && GlobalCPC.CpcPlatform != ECpcPlatform.Windows_UWP_Win)
            {
                _EnterLogosPathPanel = new UIElementModels.Folder.EnterLogosPath(this);
                _UserLogosMostPriority = new UserLogosMostPriority(this);
            }
            this._ChListStyleForLogos = new ChListStyleForLogos(this);
        }
        if (GlobalCPC.IsAnyIOSPlatform || GlobalCPC.CpcPlatform == ECpcPlatform.Android)
        {
            // The all-screen option is skipped when TV options are hidden or the window already
            // forces all-screen on a small screen. The one-column option is added on these
            // platforms either way.
            if (
                !TALSALIA.Customization.Manager.Current.IsHide(BaseCustom.EHideFlags.OptionsForTV)
                && !base.OwnerAppWindow.DisplayState.bForceAllScreenOnSmallScreen)
            {
                this._ChListOnAllScreenOption = new ChListOnAllScreenOption(this);
            }
            this._ChListInOneСolumnOption = new ChListInOneColumnOption(this);
        }
        this._MoreOptionsButtonHelper = new Helpers.MoreOptionsButtonHelper(this);
    }

    /// <summary>
    /// The caption depends on whether customization hides the TV options.
    /// </summary>
    public override string GetCaption()
    {
        if (!TALSALIA.Customization.Manager.Current.IsHide(BaseCustom.EHideFlags.OptionsForTV))
        {
            return g.GetString("Options_ChannelList");
        }
        return g.GetString("Epg_List");
    }

    /// <summary>
    /// Only three controls change with simple mode; all others stay visible.
    /// </summary>
    public override void SwitchSimpleMode(bool simple)
    {
        if (this._bSimpleMode == simple)
        {
            return;
        }
        this._bSimpleMode = simple;
        if (this._ShowChannelParamsOptionsCheckBoxPanel != null)
        {
            this._ShowChannelParamsOptionsCheckBoxPanel.SetVisible(!simple);
        }
        if (this._SkipCryptedChannels != null)
        {
            this._SkipCryptedChannels.SetVisible(!simple);
        }
        if (this._SearchInAllLists != null)
        {
            this._SearchInAllLists.SetVisible(!simple);
        }
        if (this._MoreOptionsButtonHelper != null)
        {
            this._MoreOptionsButtonHelper.OnSimple(simple);
        }
        base.Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
    }

    /// <summary>
    /// The logos path is read before and after the base apply. If it changed, the user logos folder
    /// is reinitialized and the result becomes Changed, whatever the base returned.
    /// </summary>
    public override EApplyDialogResult ApplyOptions()
    {
        string befLogosPath = ChListOptions.UserLogosPath;
        EApplyDialogResult r = base.ApplyOptions();
        if (befLogosPath != ChListOptions.UserLogosPath)
        {
            Tools.ChLogos.ChannelLogosUserFolder._m.Init2();
            r = EApplyDialogResult.Changed;
        }
        return r;
    }
}
