using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

using TALSALIA;


using UIC.ChannelList;

using PriroRel.MyViews.Helpers;
using static PriroRel.Code.FtvPopupMenus;


namespace PriroRel.MyViews.CLOLV;



/// <summary>
/// One row of the channel list; the grid shape is chosen once in the constructor from the mode set
/// on ChannelListOverListView before the row is created.
/// </summary>
internal class MyChannelLayout : Grid, IChannelListContextMenuOwner
{
    StackLayout _AttrImagesFrameLayout = null;
    FormsMyProgressBar _GuideProgressBarView = null;

    public TouchReceiverView _TouchBackground = new();
    public CaptionLabel _Caption = new();
    DescriptionLabel _Description = new();	
    Microsoft.Maui.Controls.Image _LogoView = new();
	

    public MyChannelLayout()
    {
        VerticalOptions = LayoutOptions.Fill;

        ColumnSpacing = 0;
        RowSpacing = 0;

        IgnoreSafeArea = UIC.DisplayState.bAllowIgnoreSafeArea;


        // The mode is read from a static, so a row built under one mode keeps that layout even if
        // the mode changes later.
        var Mode = ChannelListOverListView._CreatingMode;

        // LargeLogo and WithLogo2 share a three-row, three-column grid: logo left across two rows,
        // caption and description to its right, and attribute icons in the last column.
        if (Mode == ChannelItemBaseModel.EMode.LargeLogo || Mode == ChannelItemBaseModel.EMode.WithLogo2)
        {
            this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = UIC.Dimentions.ChannelAttrLogoSizeDip });



            // GridAdd is called with column first, then row, as the SetRowSpan and SetColumnSpan
            // calls that follow show.
            this.GridAdd(this._LogoView, 0, 0);
            Microsoft.Maui.Controls.Grid.SetRowSpan(this._LogoView, 2);

            this.GridAdd(this._Caption, 1, 0);
            Microsoft.Maui.Controls.Grid.SetColumnSpan(this._Caption, 2);

            this.GridAdd(this._Description, 1, 1);
            Microsoft.Maui.Controls.Grid.SetColumnSpan(this._Description, 2);

            this._AttrImagesFrameLayout = new StackLayout();
            this.GridAdd(this._AttrImagesFrameLayout, 2, 0);
            Grid.SetRowSpan(this._AttrImagesFrameLayout, 2);
        }


        switch (Mode)
        {
            case ChannelItemBaseModel.EMode.Grid:
                this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                this._LogoView.WidthRequest = UIC.Dimentions.GridLogoWidth;
                this._LogoView.HeightRequest = UIC.Dimentions.GridLogoHeight;
                this._LogoView.HorizontalOptions = LayoutOptions.Center;

                this.GridAdd(_LogoView, 0, 0);

                // With a fixed row height the caption is limited to one line so every row keeps
                // the same height.
                _Caption.MaxLines = ChannelListOverListView.FIXED_ROW_HIEGHT ? 1 : UIC.Dimentions.ChList_MaxCaptionLines;

                _Caption.HorizontalTextAlignment = TextAlignment.Center;
                _Caption.FontSize = UIC.Dimentions.ChList_CaptionFont;


                this.GridAdd(this._Caption, 0, 1);

                break;

            case ChannelItemBaseModel.EMode.WithLogo2:

                this._LogoView.WidthRequest = UIC.Dimentions.ChList_LogoWidthDip;
                this._LogoView.HeightRequest = UIC.Dimentions.ChList_LogoHeightDip;
                _Caption.MaxLines = ChannelListOverListView.FIXED_ROW_HIEGHT ? 1 : UIC.Dimentions.ChList_MaxCaptionLines;

                break;

            case ChannelItemBaseModel.EMode.LargeLogo:

                this._LogoView.WidthRequest = UIC.Dimentions.ChList_LargeLogoWidthDip;
                this._LogoView.HeightRequest = UIC.Dimentions.ChList_LargeLogoHeightDip;
                // Unlike the other modes, a fixed row height here still allows the normal caption
                // line count, and the large count is used otherwise.
                _Caption.MaxLines = ChannelListOverListView.FIXED_ROW_HIEGHT ? UIC.Dimentions.ChList_MaxCaptionLines : UIC.Dimentions.ChList_LargeMaxCaptionLines;
                break;


            case ChannelItemBaseModel.EMode.NoLogoWithDescription:
            case ChannelItemBaseModel.EMode.NoLogoNoDescr:

                // Both no-logo modes share the code below; only the row count and the description
                // differ.
                if (Mode == ChannelItemBaseModel.EMode.NoLogoWithDescription)
                {

                    this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    this.GridAdd(_Description, 0, 1);
                    Microsoft.Maui.Controls.Grid.SetColumnSpan(_Description, 2);
                }
                else
                {
                    this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }

                this.GridAdd(_LogoView, 0, 0);

                this.GridAdd(_Caption, 1, 0);

                // The logo is sized to the caption font size, so it shows as a small square icon
                // beside the text.
                this._LogoView.HeightRequest = this._LogoView.WidthRequest = UIC.Dimentions.ChList_CaptionFont;

                _Caption.MaxLines = ChannelListOverListView.FIXED_ROW_HIEGHT ? 1 : UIC.Dimentions.ChList_MaxCaptionLines;

                this._AttrImagesFrameLayout = new StackLayout { HorizontalOptions = LayoutOptions.End };

                this.GridAdd(_AttrImagesFrameLayout, 1, 0);
                // The icon stack spans all three rows with a description and the single row
                // without one.
                Grid.SetRowSpan(_AttrImagesFrameLayout, Mode == ChannelItemBaseModel.EMode.NoLogoWithDescription ? 3 : 1);



                break;
        }


        // The touch background is added after the other children and spans every row and column,
        // so it sits on top and takes touches for the whole row.
        this.GridAdd(_TouchBackground, 0, 0);
        // Spans are set only above 1, since a span of 1 is already the default.
        if (this.RowDefinitions.Count > 1)
            Grid.SetRowSpan(_TouchBackground, this.RowDefinitions.Count);
        if (this.ColumnDefinitions.Count > 1)
            Grid.SetColumnSpan(_TouchBackground, this.ColumnDefinitions.Count);


        _LogoView.Aspect = Aspect.AspectFit;

        // Grid mode has no description and no progress bar; its logo stays horizontally centred
        // and keeps no margin.
        if (Mode != ChannelItemBaseModel.EMode.Grid)
        {
            _LogoView.VerticalOptions = LayoutOptions.Center;

            bool bSmallLogo2 = Mode == ChannelItemBaseModel.EMode.NoLogoNoDescr || Mode == ChannelItemBaseModel.EMode.NoLogoWithDescription;
            _LogoView.Margin = new(0, 0, bSmallLogo2 ? UIC.Dimentions.SmallLogoAndCaptionDivSpace : 5, 0);


            // The description binding and the progress bar exist in every mode except
            // NoLogoNoDescr.
            if (Mode != ChannelItemBaseModel.EMode.NoLogoNoDescr)
            {
                _Description.SetBinding(Label.TextProperty, new Binding(nameof(ChannelItemModel.DescriptionText)));
                _Description.MaxLines = ChannelListOverListView.FIXED_ROW_HIEGHT ? 1 : (Mode == ChannelItemBaseModel.EMode.LargeLogo ? UIC.Dimentions.ChList_LargeMaxDescriptionLines : UIC.Dimentions.ChList_MaxDescriptionLines);
                _Description.TextColor = ProgSharedRes.MyColors.SecondColor;
                _Description.FontSize = UIC.Dimentions.ChList_DescriptionFont;
                _Description.Margin = new Thickness(0, UIC.Dimentions.CaptionAndDescriptionMinusDiv, 0, 0);
                _Description.HorizontalOptions = LayoutOptions.FillAndExpand;




                _GuideProgressBarView = new FormsMyProgressBar();
                _GuideProgressBarView.HeightRequest = UIC.Dimentions.GuideProgressHeightDip;
                _GuideProgressBarView.Margin = new Thickness(0, 0, 0, UIC.Dimentions.ChannelsItemsBorderDip);
                // Hidden until the IsProgressVisible binding below sets visibility.
                _GuideProgressBarView.IsVisible = false;

                _GuideProgressBarView.SetBinding(Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new Binding(nameof(ChannelItemModel.IsProgressVisible)));
                _GuideProgressBarView.SetBinding(MyProgressBar.Value100Property, new Binding(nameof(ChannelItemModel.ProgressValue)));

                // Column 1, row 2 puts the progress bar under the caption and description, to the
                // right of the logo.
                this.GridAdd(_GuideProgressBarView, 1, 2);
                Microsoft.Maui.Controls.Grid.SetColumnSpan(_GuideProgressBarView, 2);
            }
        }


        this.Padding = new Thickness(UIC.Dimentions.LeftRightBorder, UIC.Dimentions.ChannelsItemsBorderDip, UIC.Dimentions.LeftRightBorder, UIC.Dimentions.ChannelsItemsBorderDip);

        _Caption.SetBinding(Label.TextProperty, new Binding(nameof(ChannelItemModel.Caption)));
        this._LogoView.SetBinding(Microsoft.Maui.Controls.Image.SourceProperty, new Binding(nameof(ChannelItemModel.Logo)));

        // The visibility binding is also set in modes where the description was never added to the
        // grid, where it has no visible effect.
        _Description.SetBinding(Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new Binding(nameof(ChannelItemModel.IsDescriptionVisible)));

        this.SetBinding(Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, new Binding(nameof(ChannelItemModel.BackgroundColor)));


        // Only the modes that created the stack get attribute icons; Grid mode and WithLogo2-free
        // paths without one skip this.
        if (this._AttrImagesFrameLayout != null)
        {


            this._AttrImagesFrameLayout.Spacing = 0;
            this._AttrImagesFrameLayout.Orientation = StackOrientation.Vertical;
            this._AttrImagesFrameLayout.WidthRequest = UIC.Dimentions.ChannelAttrLogoSizeDip;

            // Two icons, bound to AttrLogo1 and AttrLogo2 by name, so the model must expose
            // properties with exactly those names.
            for (int i = 0; i < 2; i++)
            {
                Microsoft.Maui.Controls.Image img = new();
                img.WidthRequest = UIC.Dimentions.ChannelAttrLogoSizeDip;
                img.HeightRequest = UIC.Dimentions.ChannelAttrLogoSizeDip;

                string sPropertyName = "AttrLogo" + (i + 1).ToString();
                img.SetBinding(Microsoft.Maui.Controls.Image.SourceProperty, new Binding(sPropertyName));

                _AttrImagesFrameLayout.Children.Add(img);
            }
        }


        // Virtual call from the constructor; an override runs before the derived class's own
        // constructor body.
        InitClockEvent();
    }



    /// <summary>
    /// On WinUI, when the platform view is a ListView, its focus visual thickness is set to 0 so no
    /// focus frame is drawn.
    /// </summary>
    protected override void OnParentSet()
    {
        base.OnParentSet();

        //platform-specific
#if WINDOWS
        if (this.Handler?.PlatformView is Microsoft.UI.Xaml.Controls.ListView lv)
        {
            lv.FocusVisualPrimaryThickness = new Microsoft.UI.Xaml.Thickness(0);
            lv.FocusVisualSecondaryThickness = new Microsoft.UI.Xaml.Thickness(0);
        }
#endif

    }

    /// <summary>
    /// Routes touch and context-menu gestures from the background to the list's click handler.
    /// </summary>
    protected virtual void InitClockEvent()
    {
        _TouchBackground._FormsMyControlHelper.CallContextMenu += OnCallContextMenu;
        _TouchBackground._FormsMyControlHelper.Click += OnClick;
    }



    /// <summary>
    /// Does nothing when the binding context is not a ChannelItemModel, such as before a model is
    /// bound.
    /// </summary>
    void OnCallContextMenu(UIC.UIElementModels.List.EClickSource eClickSource)
    {
        if (this.BindingContext is ChannelItemModel model)
            model.ClickReceiver.OnItemClickFromItem(model, eClickSource);
    }


    void OnClick()
    {
        if (this.BindingContext is ChannelItemModel model)
            model.ClickReceiver.OnItemClickFromItem(model, UIC.UIElementModels.List.EClickSource.ShortTouch);
    }


    /// <summary>
    /// Throws NullReferenceException when the binding context is not a ChannelItemModel.
    /// </summary>
    public ChList.Node IChannelListContextMenuOwner_GetCurrentNode()
    {
        return (this.BindingContext as ChannelItemModel).Node;
    }
}

/// <summary>
/// Used inside list views, where the list itself handles item selection, so no touch handlers are
/// attached.
/// </summary>
internal class MyChannelLayoutForListView : MyChannelLayout
{

    protected override void InitClockEvent()
    {
    }
}
