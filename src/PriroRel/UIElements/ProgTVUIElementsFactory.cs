/*
 * Supplies the MAUI view for each platform-neutral UIC element model by implementing
 * IUIElementsFactory. Most methods build one view class of this project from the parent group and
 * the model, and return it through the UIC view interface, so the model code never touches MAUI
 * types. The view classes shown in this document attach themselves to the group in their own
 * constructors, so the factory methods that only construct a view do no placement. Every method is
 * virtual, so a subclass can swap the view for any single element type and keep the rest.
 */
using PriroRel.UIEpg;
using PriroRel.MyViews.CLOLV;
using PriroRel.MyViews;
using PriroRel.UIElements.Scaner;
using UIC.ChannelList;
using UIC.DialogPanels.TVSourcesDlgPanel;
using UIC.MenuModels;
using UIC.RightSide.UicEpg;

using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ColorSelector;
using UIC.UIElementModels.Folder;
using UIC.UIElementModels.NumberUpDownPanel;
using UIC.UIElementModels.Scanner;
using UIC.UIElementModels.TopButtons;
using UIC.UIElementModels.TopPanel;
using UID = UIC.UIElementModels.DateTimePicker;
using PriroRel.UIElements.DateTimePicker;
using Microsoft.Maui.Controls;
using PriroRel.MainForm;
using PriroRel.RightSideForms.VODui;
using ProgSharedRes;
using UIC.Managers;
using PriroRel.UIElements.TopPanel;
using UIC.UIElementModels.SearchPanel;

namespace PriroRel.UIElements
{
    class ProgTVUIElementsFactory : IUIElementsFactory
	{
		/// <summary>
		/// The group is the container the new view is placed in, and the model is the state it
		/// shows.
		/// </summary>
		public virtual ICheckPanelView CreateCheckPanelView(IGroup group, UIC.UIElementModels.CheckBox.BaseModel panel)
		{
			return new CheckBoxView(group, panel);
		}

		public virtual IOptionsButtonView CreateButtonView(IGroup group, ButtonModel panel)
		{
			return new ButtonView(group, panel);
		}
		public virtual ITextBoxBaseView CreateTextBoxView(IGroup group, TextBoxBaseModel panel)
		{
			return new TextBoxView(group, panel);
		}

		/// <summary>
		/// The label is built from the caption and flags passed in, not from the model, and the
		/// wrap flag is followed by a fixed false.
		/// </summary>
		public virtual ILabelView CreateLabelTextView(IGroup group, LabelModel panel, string caption, bool isCaption, bool isWrapContent, bool isFocusable)
		{
			return new LabelView(group, caption,isCaption, isWrapContent,false, isFocusable);
		}
		public virtual IOptionsUrlPanelView CreateUrlPanelView(IGroup group, UrlPanelModel panel)
		{
			return new UrlPanelView(group, panel);
		}
		public virtual ITextBoxBaseView CreateComboBoxView(IGroup group, TextBoxBaseModel panel)
		{
			return new ComboBoxView(group, panel);
		}

		public virtual IBindKeyItemView CreateBindKeyView(IGroup group, BindKeyItemModel model, UIC.Actions.BaseAction a)
		{
			return new BindKeyItemView(group, model, a);
		}

		/// <summary>
		/// A status line uses the same LabelView as ordinary labels, but with an empty caption and
		/// fixed flags, so its text must come in later.
		/// </summary>
		public virtual ILabelView CreateStatusLineView(IGroup group, StatusLineModel panel)
		{
			return new LabelView(group, "",true, true,true, false);
		}

		public virtual IOptionsProgressBarView CreateProgressBarView(IGroup group, ProgressBarModel panel)
		{
			return new ProgressBarView(group, panel);
		}


		public virtual UIC.UIElementModels.TrackBar.ITrackBarView CreateTrackBarBarView(IGroup group, UIC.UIElementModels.TrackBar.TrackBarBaseModel model, string caption, int min, int max, int current)
		{
			return null;
		}

		public virtual IFolderView CreateFolderView(IGroup group, UIC.UIElementModels.Folder.BaseModel panel)
		{
			return new FolderBoxView(group, panel);
		}

		public virtual INumberUpDownPanelView CreateNumberUpDownPanelView(IGroup group, UIC.UIElementModels.NumberUpDownPanel.BaseModel panel)
		{
			return new NumberUpDownView(group,panel);
		}

		public virtual UID.IDateTimePickerView CreateDateTimePicker(IGroup group, UID.DateTimePickerModel panel)
		{
			return new OptionsDateTimePickerMauiView(group, panel);
		}

		/// <summary>
		/// Unlike the other methods, this one takes the date-time picker view as its parent instead
		/// of a group, because each number field sits inside a picker.
		/// </summary>
		public virtual UID.IMyNumberPicker CreateMyNumberPickerView(UID.IDateTimePickerView parent, UID.MyNumberPicker panel, UID.EMyNumberPickerType type, int maxChars)
		{
			return new MyNumberPickerView(parent, panel, type,maxChars);
		}

		public virtual ITextBoxBaseView CreatePasswordView(IGroup group, UIC.UIElementModels.TextBoxBaseModel panel)
		{
			return new PasswordTextBoxView(group, panel);
		}

		public virtual void CreateVerticalDivForButtonsView(IGroup group)
		{
			new VerticalDivForButtonsView(group);
		}

		public virtual IDivLineView CreateDivLiveView(IGroup group)
		{
			return new DivLineView(group);
		}

		/// <summary>
		/// The extra true is a fixed constructor argument to MyGroupLayout and is not taken from
		/// the model.
		/// </summary>
		public virtual IMyGroupView CreateMyGroupView(IGroup group, MyGroupModel panel)
		{
			return new MyGroupLayout(group, panel, true);
		}

		public virtual IHorisontalGrid CreateMyHorizontalGrid(IGroup group)
		{
			return new MyHorisontalGroupLayout(group);
		}


		public virtual UIC.DialogPanels.TVSourcesDlgPanel.ITvSourcesMenuPanelItemView CreateTvSourcesMenuPanelItemView(IGroup group, TvSourcesMenuPanelItem panel)
		{
			return new TvSourcesItemView(group, panel);
		}


		/// <summary>
		/// The view is built from the menu item, its index and the radio index, and the panel model
		/// itself is not passed on.
		/// </summary>
		public virtual IMenuItemPanelView CreateMenuItemPanelView(IGroup group, UIC.UIElementModels.MenuItemModel panel, UicMenuItem item, int index, int radioIndexIndex)
		{
			return new MenuItemView(group, item, index, radioIndexIndex);
		}


		/// <summary>
		/// Unlike most methods here, this one places the view itself, and it always returns the
		/// list view, never the wrapper grid. For example, with group null the list is returned
		/// unattached; with a group and needPackToGrid false the list becomes a star child
		/// directly; with needPackToGrid true it is first put in a grid that fills both ways, and
		/// that grid becomes the star child.
		/// </summary>
		public virtual IChannelListViewBeforeCreate CreateChannelListView(ChannelListModel model, IGroup group, bool readOnly, ChannelListModel.EColumnMode columnMode, bool needPackToGrid)
		{
			MauiNativeChannelListView view = new MauiNativeChannelListView(model, readOnly, columnMode);
			// Fill-and-expand lets the list take the vertical space left in its star row.
			view.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;

			if (group != null)
			{
				if (needPackToGrid)
				{
					if (group != null)
					{
						// The wrapper grid stretches in both directions, so the list inside it
						// fills the whole slot the group gives it.
						Microsoft.Maui.Controls.Grid grd = new DefaultFrameworkGrid("tmp1");
						grd.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
						grd.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
						grd.Children.Add(view);
						group.AddStarChild(grd, false);
					}
				}
				else
				{
					// Without a wrapper the list view itself is the group's star child.
					group.AddStarChild(view, false);
				}
			}
			return view;
		}


		public virtual IScannerLayoutView CreateScannerLayoutView(UIC.UIElementModels.IGroup group, UIC.UIElementModels.Scanner.ScannerLayoutModel model)
		{
			return new PriroRel.UIElements.Scaner.ScannerLayoutView(group, model);
		}

		public virtual IScanerRightLabelView CreateScannerRightLabelView(UIC.UIElementModels.Scanner.ScanerRightLabelModel model, UIC.UIElementModels.IGroup group, string caption)
		{
			return new ScanerRightLabelView(group, model, caption);
		}

		public virtual IScanerSignalLevelView CreateScannerSignalLevelView(UIC.UIElementModels.Scanner.ScanerSignalLevelModel model, UIC.UIElementModels.IGroup group, string caption)
		{
			return new ScanerSignalLevelView(group, model, caption);
		}

		public virtual IScanerStateView CreateScannerStateView(UIC.UIElementModels.Scanner.ScanerStateModel model, UIC.UIElementModels.IGroup group, int stepsCount)
		{
			return new ScanerStateView(group, model, stepsCount);
		}

		public virtual UIC.UIElementModels.IVodCollectionModelView CreateVodCollectionModelView(UIC.UIElementModels.VodCollectionModel model, UIC.UIElementModels.IGroup group)
		{
			return new VodFilmsCollectionView(model, group);
		}

		public virtual UIC.UIElementModels.ICoverImageView CreateCoverImageModelView(UIC.UIElementModels.CoverImageModel model, UIC.UIElementModels.IGroup group)
		{
			return new CoverImageView(model, group);
		}


		public virtual IColorSelectorView CreateColorSelectorView(UIC.UIElementModels.ColorSelector.BaseModel model, IGroup group)
		{
			return new ColorSelectorView(group, model);
		}

		public virtual UIC.UIElementModels.UIElementBaseModel CreateMeldaTraElement(UIC.DialogPanels.BaseDlgPanel context, UIC.UIElementModels.EMeldaTraElements el)
		{
			return null;
		}

		public virtual ISatPositionItemView CreateSatPositionItemView(IGroup group, SatPositionItemModel model)
		{
			return new SatPositionItemView(group, model);
		}

		/// <summary>
		/// Top panel buttons use this project's TopPanel.TopButtonView, spelled out in full to pick
		/// that class by namespace.
		/// </summary>
		public virtual UIC.UIElementModels.TopButtons.ITopButtonView CreateTopButtonView(UIC.UIElementModels.IGroup group, UIC.UIElementModels.TopButtons.TopButtonBase model)
		{
			return new PriroRel.UIElements.TopPanel.TopButtonView(group, model);
		}

		public virtual UIC.UIElementModels.TopPanel.IToolBarLabelView CreateTopLabelView(UIC.UIElementModels.IGroup group)
		{
			return new SimpleToolBarLabelView(group);
		}

		public virtual UIC.UIElementModels.SearchPanel.ISearchTextPanelView CreateSearchTextPanelView(IGroup group, SearchTextModel model)
		{
			return new SearchTextPanelView(group, model);
		}


		/// <summary>
		/// widthOrMinus passes through unchanged, and HorizontalDivView decides between a fixed and
		/// a stretching width.
		/// </summary>
		public virtual UIC.UIElementModels.TopPanel.IHorizontalDivView CreateHorizontalDivView(UIC.UIElementModels.IGroup group, double widthOrMinus)
		{
			return new HorizontalDivView(group, widthOrMinus);
		}

		/// <summary>
		/// The caption view needs the owning window as well as the group, because it reads the
		/// window's edit mode and layout managers.
		/// </summary>
		public virtual UIC.UIElementModels.TopPanel.ILeftMenuCaptionView CreateLeftMenuCaptionView(UIC.AppWindows.AppWindow wnd, IGroup group)
		{
			return new PriroRel.UIElements.TopPanel.LeftMenuCaptionView(wnd,group);
		}

		/// <summary>
		/// The EPG list view is built from the model alone, and neither the group nor
		/// forceShowDescription is passed to it.
		/// </summary>
		public virtual IEpgListView CreateEpgListView(UIC.RightSide.UicEpg.EpgListModel model, IGroup group, bool forceShowDescription)
		{
			return new NativeEpgListView(model);
		}
	}
}
