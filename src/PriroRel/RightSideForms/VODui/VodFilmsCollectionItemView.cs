/*
 * Builds one cell of the VOD title grid: a logo on the left and either a caption alone or a
 * caption, a four-line description and a favourite marker on the right, all bound to a
 * VodFilmsCollectionItemModel. The layout is fixed in the constructor from the static flags, so
 * they must be set before the cell template creates cells. Every cell registers in the shared
 * g_ViewList, so a detected poster size can resize cells that already exist, while cells made
 * later read the cached size. Clicks and long presses are passed to the item's owning list view.
 */
using UIC;
using PriroRel.MyViews;
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using TALSALIA.Customization;
using Microsoft.Maui.Graphics;
using UIC.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.List;
using UIC.PlatformDepended;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VOD;
using ProgSharedRes;
using PriroRel.Code;
using System;
using UIC.RightSide.UicVOD;

namespace PriroRel.RightSideForms.VODui
{
    class VodFilmsCollectionItemView : FocusableGrid, UIC.RightSide.UicVOD.VodMenu.IVodContextMenuOwner
    {
        public static List<VodFilmsCollectionItemView> g_ViewList = new List<VodFilmsCollectionItemView>();
        /// <summary>
        /// A boxed value that serves only as the lock object guarding g_ViewList.
        /// </summary>
        public static object g_csViewList = 1;
        public static bool g_bNoDescription = true;
        /// <summary>
        /// Zero means no poster size is known yet, so the constructor skips OnImageSize.
        /// </summary>
        public static double g_ImageWidth = 0;
        public static double g_ImageHeight = 0;
        public static AppWindow? OwnerAppWndow = null;

        public VodFilmsCollectionItemView() : base(true)
        {
            // Read once per cell; changing g_bNoDescription later does not rebuild cells that
            // already exist.
            double iLogoHeight = g_bNoDescription ? Dimentions.GridLogoHeight : Dimentions.VodFilmLogoHeight;
            HeightRequest = iLogoHeight + MyPadding * 2;
            HorizontalOptions = LayoutOptions.Fill;

            _LogoView.HeightRequest = iLogoHeight;
            _LogoView.Aspect = Aspect.AspectFit;
            _LogoView.HorizontalOptions = LayoutOptions.Fill;

            _LogoView.VerticalOptions = LayoutOptions.FillAndExpand;
            if (g_bNoDescription)
            {
                // Without descriptions the logo is square, as wide as it is tall.
                _LogoView.WidthRequest = iLogoHeight;
            }
            // First column is fixed to the logo height for square logos, otherwise sized to the
            // logo.
            ColumnDefinitions.Add(new ColumnDefinition() { Width = (g_bNoDescription ? new GridLength(iLogoHeight) : GridLength.Auto) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(iLogoHeight) });
            ColumnSpacing = Dimentions.TextEditLeft;

            _Caption.HorizontalTextAlignment = TextAlignment.Start;
            _Caption.LineBreakMode = LineBreakMode.CharacterWrap;
            _Caption.HorizontalOptions = LayoutOptions.FillAndExpand;

            this.GridAdd(_LogoView, 0);
            if (g_bNoDescription)
            {
                this.GridAdd(_Caption, 1);
                _Caption.VerticalOptions = LayoutOptions.Center;
            }
            else
            {
                var DescrPan = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
                this.GridAdd(DescrPan, 1);
                DescrPan.Children.Add(_Caption);
                _Description = new DescriptionLabel();
                _Description.HorizontalTextAlignment = TextAlignment.Start;
                _Description.LineBreakMode = LineBreakMode.CharacterWrap;
                _Description.HorizontalOptions = LayoutOptions.FillAndExpand;
                _Description.VerticalOptions = LayoutOptions.FillAndExpand;
                _Description.MaxLines = 4;
                DescrPan.Children.Add(_Description);
                DescrPan.VerticalOptions = LayoutOptions.FillAndExpand;
                _Description.SetBinding(Label.TextProperty, "Description");
                Image attrImage = new Image();
                attrImage.Source = ProgSharedRes.UIImagesManager.MyImageFromResource("list_favorite");
                attrImage.HeightRequest = attrImage.WidthRequest = Dimentions.ChannelAttrLogoSizeDip;
                attrImage.VerticalOptions = LayoutOptions.End;
                attrImage.HorizontalOptions = LayoutOptions.End;
                // The favourite marker is added with the same argument as the text panel and
                // anchored to the lower right, so it sits over the text.
                attrImage.SetBinding(Image.SourceProperty, "AttrID");
                this.GridAdd(attrImage, 1);
                Grid.SetRowSpan(attrImage, 2);
            }
            _Caption.MaxLines = 3;

            Padding = new Thickness(MyPadding);

            _Caption.FontSize = Dimentions.VodFilmFontSize;

            _LogoView.SetBinding(Image.SourceProperty, "Logo");

            _Caption.SetBinding(Label.TextProperty, "Caption");
            this.SetBinding(VisualElement.BackgroundColorProperty, "BackColor");
            _FormsMyControlHelper.CallContextMenu += OnCallContextMenu;

            _FormsMyControlHelper.Click += OnClick;
            // AfterDetectImageSize sets the cached size before taking this lock, so a concurrent
            // detection reaches this cell either through its loop or through the size read here.
            lock (g_csViewList)
            {
                g_ViewList.Add(this);
                if (g_ImageWidth > 0)
                {
                    OnImageSize(g_ImageWidth, g_ImageHeight);
                }
            }
            ParentChanged += UWPChannelListView_ParentChanged;
        }

        private IFrameworkFunctions.ToolTipHelper _ToolTipHelper = API.FrameworkFunctions.CreateToolTipHelper();

        private void UWPChannelListView_ParentChanged(object? sender, EventArgs e)
        {
            // Unsubscribes first so the menu and tooltip are set up only on the first parent
            // change.
            ParentChanged -= UWPChannelListView_ParentChanged;
            FtvPopupMenus.SetVodItemContextMenu(this, this, OwnerAppWndow);
            VodFilmsCollectionItemModel? item = BindingContext as VodFilmsCollectionItemModel;
            _ToolTipHelper.SetText(this, item != null ? item.Description : "");
        }

        private static double MyPadding
        {
            get { return Dimentions.LabelLeft; }
        }

        public CaptionLabel _Caption = new CaptionLabel();
        public DescriptionLabel? _Description;
        public Image _LogoView = new Image();
        public static double g_PanelWidth = 0;

        public static void SetDefaultSize()
        {
            // OnImageSize can only switch to the landscape width, never back, so each new list
            // starts again from the portrait width.
            g_PanelWidth = Dimentions.VodFilmLogoPortretWidth;
        }

        public void OnImageSize(double width, double height)
        {
            // Only a poster wider than tall changes the shared width; a portrait or square size
            // keeps the current one.
            if (width > height)
            {
                g_PanelWidth = Dimentions.VodFilmLogoLandscapeWidth;
            }
            // Keeps the poster's aspect ratio against the cell height, padding included. Example:
            // 160 by 90 with HeightRequest 100 gives about 177.8.
            _LogoView.WidthRequest = width / height * HeightRequest;
            // Every cell takes the shared width, which the collection view also uses to work out
            // its column count.
            WidthRequest = g_PanelWidth;
        }

        private void OnCallContextMenu(EClickSource eClickSource)
        {
            VodFilmsCollectionItemModel? item = BindingContext as VodFilmsCollectionItemModel;
            // The owning list view selects the item and notifies its owner.
            item?._OwnerListView.OnItemLongPress(item);
        }

        private void OnClick()
        {
            VodFilmsCollectionItemModel? item = BindingContext as VodFilmsCollectionItemModel;
            if (item != null)
            {
                // The click goes through a worker back to the UI thread, so the owner's OnClick
                // runs in a later UI pass instead of inside this handler.
                Task.Run(() =>
                {
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                    {
                        item._OwnerListView.OnClick(item);
                    });
                });
            }
        }

        public VodNode? IVodContextMenuOwner_GetCurrentItem()
        {
            VodFilmsCollectionItemModel? item = BindingContext as VodFilmsCollectionItemModel;
            if (item is null) return null;
            // Details are requested only when the description is missing and requests are allowed;
            // the node is returned at once either way, possibly before the details arrive.
            if (!item._VodNode.IsReadyDescription() &&
                UicVodManager._m.VodProcessor.IsAllowRequestAdditionData())
            {
                UicVodManager._m.VodProcessor.RequestDetails(item._VodNode, VOD.ERequestDetailsTag.None, TimeSpan.Zero);
            }
            return item._VodNode;
        }

        public void IVodContextMenuOwner_UpdateItemFavoriteAttr(VodNode node)
        {
            VodFilmsCollectionItemModel? item = BindingContext as VodFilmsCollectionItemModel;
            // Refreshes the favourite attribute of the bound item; the marker image is bound to
            // AttrID.
            item?.UpdateAttrID();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            VodFilmsCollectionItemModel? item = BindingContext as VodFilmsCollectionItemModel;
            // Keeps the tooltip in step when a cell is rebound to another item.
            _ToolTipHelper.SetText(this, item != null ? item.Description : "");
        }
    }
}
