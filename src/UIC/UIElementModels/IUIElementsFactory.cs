/*
 * Factory through which models get their platform views. Most creators take the IGroup to place
 * the view in and the model that will use it, and return the view interface the model then calls.
 * The channel list, scanner label, signal and state, VOD, cover image, colour selector and guide
 * list creators take the model before the group. CreateMyNumberPickerView places its view in a
 * date-time picker instead of a group, CreateMeldaTraElement returns a model, and
 * CreateVerticalDivForButtonsView returns nothing.
 */
using UIC.ChannelList;
using UIC.UIElementModels.Folder;
using UIC.UIElementModels.NumberUpDownPanel;
using UIC.UIElementModels.TopPanel;

namespace UIC.UIElementModels
{
    public interface IUIElementsFactory
    {
        /// <summary>
        /// CheckBox.BaseModel is qualified because Folder and NumberUpDownPanel, both imported
        /// here, also declare a BaseModel, so the bare name would be ambiguous.
        /// </summary>
        CheckBox.ICheckPanelView CreateCheckPanelView (IGroup group, CheckBox.BaseModel model);
        IOptionsButtonView CreateButtonView (IGroup group, ButtonModel model);
        /// <summary>
        /// The caption text and three layout switches are passed separately from the model.
        /// </summary>
        ILabelView CreateLabelTextView (IGroup group, LabelModel model, string caption, bool isCaption, bool isWrapContent, bool isFocusable);
        IOptionsUrlPanelView CreateUrlPanelView (IGroup group, UrlPanelModel model);
        /// <summary>
        /// Status lines reuse ILabelView, so they get the same text, error colour and click calls
        /// as labels.
        /// </summary>
        ILabelView CreateStatusLineView (IGroup group, StatusLineModel model);
        IOptionsProgressBarView CreateProgressBarView (IGroup group, ProgressBarModel model);
        /// <summary>
        /// Range and starting value are fixed at creation, and afterwards the view only receives
        /// ITrackBarView_SetValue.
        /// </summary>
        TrackBar.ITrackBarView CreateTrackBarBarView (IGroup group, TrackBar.TrackBarBaseModel model, string caption, int min, int max, int current);
        /// <summary>
        /// Text boxes, passwords and combo boxes share TextBoxBaseModel and ITextBoxBaseView, so
        /// one model type can work through any of the three with the same calls.
        /// </summary>
        ITextBoxBaseView CreateTextBoxView (IGroup group, TextBoxBaseModel model);
        ITextBoxBaseView CreatePasswordView (IGroup group, TextBoxBaseModel model);
        ITextBoxBaseView CreateComboBoxView (IGroup group, TextBoxBaseModel model);
        IBindKeyItemView CreateBindKeyView (IGroup group, BindKeyItemModel model, Actions.BaseAction a);
        IFolderView CreateFolderView (IGroup group, Folder.BaseModel model);
        INumberUpDownPanelView CreateNumberUpDownPanelView (IGroup group, NumberUpDownPanel.BaseModel model);
        DateTimePicker.IDateTimePickerView CreateDateTimePicker (IGroup group, DateTimePicker.DateTimePickerModel model);
        /// <summary>
        /// The view goes inside an existing IDateTimePickerView rather than an IGroup. The type
        /// argument picks hours, minutes or seconds, and maxChars is passed along with it.
        /// </summary>
        DateTimePicker.IMyNumberPicker CreateMyNumberPickerView (DateTimePicker.IDateTimePickerView parent, DateTimePicker.MyNumberPicker model, DateTimePicker.EMyNumberPickerType type, int maxChars);
        /// <summary>
        /// Returns nothing, so the caller keeps no handle to this divider.
        /// </summary>
        void CreateVerticalDivForButtonsView (IGroup group);
        IDivLineView CreateDivLiveView (IGroup group);
        IMyGroupView CreateMyGroupView (IGroup group, MyGroupModel model);
        /// <summary>
        /// The returned grid's left and right IGroups can be passed back into the other creators
        /// here as placement targets.
        /// </summary>
        IHorisontalGrid CreateMyHorizontalGrid (IGroup group);
        DialogPanels.TVSourcesDlgPanel.ITvSourcesMenuPanelItemView CreateTvSourcesMenuPanelItemView (IGroup group, DialogPanels.TVSourcesDlgPanel.TvSourcesMenuPanelItem model);
        /// <summary>
        /// Besides the model, the menu item view receives the UicMenuItem, its index and
        /// radioIndexIndex.
        /// </summary>
        IMenuItemPanelView CreateMenuItemPanelView (IGroup group, MenuItemModel model, MenuModels.UicMenuItem item, int index, int radioIndexIndex);

        /// <summary>
        /// The model comes first, followed by the group, a read-only switch, a column mode and a
        /// grid-packing switch.
        /// </summary>
        IChannelListViewBeforeCreate CreateChannelListView (ChannelListModel model, IGroup group, bool readOnly, ChannelListModel.EColumnMode СolumnMode, bool needPackToGrid);
        /// <summary>
        /// The layout view exposes left and right groups that the scanner label, signal level and
        /// state creators below can take as their place.
        /// </summary>
        Scanner.IScannerLayoutView CreateScannerLayoutView (IGroup group, Scanner.ScannerLayoutModel model);
        Scanner.IScanerRightLabelView CreateScannerRightLabelView (Scanner.ScanerRightLabelModel model, IGroup place, string caption);
        Scanner.IScanerSignalLevelView CreateScannerSignalLevelView (Scanner.ScanerSignalLevelModel model, IGroup place, string caption);
        /// <summary>
        /// stepsCount is given once here, after which the view only receives SetValue with a step.
        /// </summary>
        Scanner.IScanerStateView CreateScannerStateView (Scanner.ScanerStateModel model, IGroup place, int stepsCount);
        /// <summary>
        /// Later calls to the VOD list go through IVodCollectionModelView.
        /// </summary>
        IVodCollectionModelView CreateVodCollectionModelView (VodCollectionModel model, IGroup place);
        ICoverImageView CreateCoverImageModelView (CoverImageModel model, IGroup place);
        ColorSelector.IColorSelectorView CreateColorSelectorView (ColorSelector.BaseModel model, IGroup place);
        /// <summary>
        /// Returns a ready UIElementBaseModel rather than a view, built for the given dialog panel
        /// from an EMeldaTraElements key.
        /// </summary>
        UIElementBaseModel CreateMeldaTraElement (DialogPanels.BaseDlgPanel context, EMeldaTraElements el);
        ISatPositionItemView CreateSatPositionItemView(IGroup group, SatPositionItemModel model);

        TopButtons.ITopButtonView CreateTopButtonView (IGroup group, TopButtons.TopButtonBase model);
        /// <summary>
        /// Takes no model, so the caller sets text directly on the returned IToolBarLabelView.
        /// </summary>
        TopPanel.IToolBarLabelView CreateTopLabelView (IGroup group);
        SearchPanel.ISearchTextPanelView CreateSearchTextPanelView (IGroup group, SearchPanel.SearchTextModel model);
        /// <summary>
        /// Width is fixed at creation, and the returned view only toggles visibility.
        /// </summary>
        IHorizontalDivView CreateHorizontalDivView (IGroup group, double width);
        /// <summary>
        /// Needs the app window as well as the group.
        /// </summary>
        ILeftMenuCaptionView CreateLeftMenuCaptionView (AppWindows.AppWindow wnd, IGroup group);

        /// <summary>
        /// forceShowDescription is set at creation, and the returned view can change it later
        /// through UpdateShowDescription2.
        /// </summary>
        RightSide.UicEpg.IEpgListView CreateEpgListView(RightSide.UicEpg.EpgListModel model, IGroup group, bool forceShowDescription);
    }
}
