using TALSALIA;
using TALSALIA.Customization;
using Microsoft.Maui.Controls.Shapes;
using PriroRel.FtvAppWindows;
using PriroRel.MainForm;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using PriroRel.UIElements;
using ProgSharedRes;
using System.Threading;
using UIC;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.PopupDialogs;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using StackOrientation = Microsoft.Maui.Controls.StackOrientation;
using Thickness = Microsoft.Maui.Thickness;

namespace PriroRel.PopupDialogs;

public class PopupBaseDialog : Grid
{
    public bool bDisappearing;
#if DEBUG
    public String CreateSTACK;
#endif
    protected bool CloseWhenBackgroundIsClicked = true;
    protected bool bForceDisableHideAnimation;
    protected bool bOnFullWidth;
    protected Microsoft.Maui.Graphics.Point RootElementPosition;
    protected Microsoft.Maui.Graphics.Point PopupDialogPosition;

    private GridWithMeasureOverride PopupDialogRoot = new();

    // заголовок
    protected CaptionLabel _Caption;

    protected MyListView _ListView;

    private Grid _PopupChildElementsLayout;
    protected MyGridGroupVert _PopupChildElementsGroup;

    protected Grid _ButtonsLayout;
    protected TextButtonView _OK = new TextButtonView();
    protected TextButtonView _Cancel = new TextButtonView();
    protected TextButtonView _Custom = new TextButtonView();
    public Microsoft.Maui.Controls.View Content { get { return PopupDialogRoot; } }
    protected Grid PopupChildElementsLayout { get { return _PopupChildElementsLayout; } }
    private bool _bClosedEvent;
    private String _CaptionForCheck;
    protected Microsoft.Maui.Controls.View _FocusedBeforeDialog;
    protected bool IsSkipDialog { get { return _CaptionForCheck == null; } }
    public UIC.AppWindows.AppWindow OwnerAppWindow;
    private int CHILD_ROW_INDEX;
    private int CHILD_COLUMN_INDEX;

    public PopupBaseDialog(UIC.AppWindows.AppWindow wnd, bool isTransparentBack2 = false, double topMenuHeight = 0)
    {
#if DEBUG
        CreateSTACK = new TALSALIA.UI.DebugCallStackInfoObject().DebugCallStack;
#endif
        _IsTransparentBack = TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.PopupBackgroundВarkening) || isTransparentBack2;
        OwnerAppWindow = wnd;
        _FocusedBeforeDialog = ((AppWindowForms)OwnerAppWindow).FocusManager.CurrentFocusRO;
        PopupDialogsManager.OnOpen(this);

        InputTransparent = false;
        if (!_IsTransparentBack)
        {
            BackgroundColor = MyColors.PopupDarkBackgroundOfOtherPartOfScreen;
            GestureRecognizers.Add(new Microsoft.Maui.Controls.TapGestureRecognizer { Command = new Microsoft.Maui.Controls.Command(OnOutPopupClick) });
            this.CHILD_ROW_INDEX = this.CHILD_COLUMN_INDEX = 1;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = 3 });

            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        }
        else if (!PopupDialogsManager.IsAnyPopupMenu(this))
        {
            Grid mainC = new Grid();
            mainC.GestureRecognizers.Add(new Microsoft.Maui.Controls.TapGestureRecognizer { Command = new Microsoft.Maui.Controls.Command(OnOutPopupClick) });
            PopupDialogPosition = new Microsoft.Maui.Graphics.Point(0, topMenuHeight);
            mainC.Margin = new Thickness(0, topMenuHeight, 0, 0);
            mainC.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
            FrameworkConverter.GridAdd(this, mainC, this.CHILD_COLUMN_INDEX, this.CHILD_ROW_INDEX);
        }
        else
        {
            _bFullscreenBackgroundMode = false;
        }
        VerticalOptions = HorizontalOptions = _bFullscreenBackgroundMode ? Microsoft.Maui.Controls.LayoutOptions.FillAndExpand : Microsoft.Maui.Controls.LayoutOptions.Start;


    }
    public virtual bool IsTextBoxPresent()
    {
        return false;
    }

    protected virtual void OnAppearingAnimationBegin()
    {
    }
    protected virtual void OnAppearingAnimationEnd()
    {

    }
    private void OnOutPopupClick()
    {
        if (CloseWhenBackgroundIsClicked)
            TALSALIA.PlatformDepended.Sync.UIRunAsync(PopupDialogsManager.CloseAll);
    }

    public bool Show()
    {
        if (IsSkipDialog)
            return false;
        try
        {
            if (OwnerAppWindow.PanelsLayout != null)
            {
                ((PanelsLayoutManagerForms)(object)OwnerAppWindow.PanelsLayout).AddPopupDialog(this);
            }
        }
        catch (Exception ex)
        {
            TALSALIA.UILog.Log("ShowDialog error " + ex.ToString());
        }
        OnAppearing();
        return true;
    }
    public void Close()
    {
        bDisappearing = false;
        PopupDialogsManager.OnClose(this, _FocusedBeforeDialog);

        try
        {
            if (OwnerAppWindow.PanelsLayout != null)
                ((PanelsLayoutManagerForms)(object)OwnerAppWindow.PanelsLayout).RemovePopupDialog(this);
            OnDisappearing();
        }
        catch (Exception ex)
        {
            TALSALIA.UILog.Log("CloseDialog error " + ex.ToString());
        }
    }
    protected virtual void OnDisappearing()
    {
        bDisappearing = true;
        DoOnCloseDialog();
        if (!IsSkipDialog)
            ((AppWindowForms)OwnerAppWindow).FocusManager.OnClosingDialog(Content);

    }

    void DoOnCloseDialog()
    {
        if (!_bClosedEvent)
        {
            OnCloseDialog();
            _bClosedEvent = false;
        }
        PopupUniqCheck.RemoveUniq(_CaptionForCheck);
    }


    protected virtual void OnCloseDialog()
    {
    }
    protected virtual void OnAppearing()
    {
        bDisappearing = false;
        OnAppearingAnimationBegin();
        OnAppearingAnimationEnd();
        UpdateSize();

        if (PopupDialogRoot.Width > 0)
        {
            Task.Run(() =>
            {
                Thread.Sleep(200);
                _MainContent_ParentChanged(null, null);
            }
            );
        }
        else
        {
            PopupDialogRoot.SizeChanged += new EventHandler(_MainContent_ParentChanged);


        }

    }
    protected virtual void OnParentInit()
    {

    }
    bool _bAfterParentInit = false;

    private void _MainContent_ParentChanged(object? sender, EventArgs e)
    {
        if (!_bAfterParentInit)
        {
            _bAfterParentInit = true;
            OnParentInit();
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                if (!bDisappearing)
                    ((AppWindowForms)OwnerAppWindow).FocusManager.FindFocus(this.Content);

            });
            Task.Run(() =>
                {
                    Thread.Sleep(300);
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                    {
                        if (!bDisappearing)
                            ((AppWindowForms)OwnerAppWindow).FocusManager.FindFocus(this.Content);
                    });
                }
                );
        }
    }

    protected virtual bool IsWideDialog()
    {
        return OwnerAppWindow.DisplayState.IsPortrait && UIC.DisplayState.DisplayFormat2 == EDisplayFormat.Phone;
    }
    double GetMaxWidth()
    {
        if (bOnFullWidth)
            return OwnerAppWindow.DisplayState.ScreenWidthDip;
        if (!IsWideDialog())
            return OwnerAppWindow.DisplayState.ScreenWidthDip / 2;
        else
            return OwnerAppWindow.DisplayState.ScreenWidthDip * 0.80;
    }

    bool _IsTransparentBack = false;
    bool _bFullscreenBackgroundMode = true;
    protected bool CreateLayout2(String caption, MyListView listOrAddScrollViewIfNull, String checkCaption)
    {
        if (!PopupUniqCheck.CheckUniq(checkCaption))
        {
            TALSALIA.UILog.Log("Skip not uniq dialog " + caption);
            this.Close();
            return false;
        }
        _CaptionForCheck = checkCaption;
        _ListView = listOrAddScrollViewIfNull;

        FrameworkConverter.GridAdd(this, PopupDialogRoot, this.CHILD_COLUMN_INDEX, this.CHILD_ROW_INDEX);


        PopupDialogRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });


        Microsoft.Maui.Controls.View toReturn = null;
        Thickness DefaultPadding = new Thickness((UIC.Dimentions.PopupBorderRadius > 0 ? 5 : 1) + UIC.Dimentions.PopupBorderStrokeThickness + 2);
        if (toReturn == null)
        {
            var rc = new Microsoft.Maui.Controls.Shapes.Rectangle();
            toReturn = rc;
            rc.StrokeThickness = UIC.Dimentions.PopupBorderStrokeThickness;
            rc.RadiusX = rc.RadiusY = UIC.Dimentions.PopupBorderRadius;
            rc.Stroke = new Microsoft.Maui.Controls.SolidColorBrush(MyColors.PopupBorderColor2);
            rc.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
            rc.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
            rc.Fill = new Microsoft.Maui.Controls.SolidColorBrush(MyColors.PopupMenuBackgroundColor);
            PopupDialogRoot.Add(rc, 0);
        }
        PopupDialogRoot.InputTransparent = false;
        PopupDialogRoot.GestureRecognizers.Add(new Microsoft.Maui.Controls.TapGestureRecognizer());
        if (toReturn == null)
            PopupDialogRoot.BackgroundColor = MyColors.PopupMenuBackgroundColor;
        PopupDialogRoot.MaximumWidthRequest = GetMaxWidth();
        PopupDialogRoot.MinimumHeightRequest = Math.Min(GetMaxHeight(), Dimentions.Font_ExtraLarge * 2);
        PopupDialogRoot.DisplayState = OwnerAppWindow.DisplayState;
        if (RootElementPosition.IsEmpty)
        {
            PopupDialogRoot.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
            PopupDialogRoot.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
        }
        else
        {
            PopupDialogRoot.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Start;
            PopupDialogRoot.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Start;
            PopupDialogRoot.Position = RootElementPosition;
            PopupDialogRoot.PopupDialogPosition = PopupDialogPosition;
            PopupDialogRoot.Owner = this;
            PopupDialogRoot.bFullScreenMode = _bFullscreenBackgroundMode;
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Android)
                Opacity = 0;

            else
                PopupDialogRoot.UpdatePosition(PopupDialogRoot.Position);
        }
        if (!String.IsNullOrEmpty(caption))
        {
            PopupDialogRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });


            {
                // заголовок
                FrameworkConverter.GridAdd(PopupDialogRoot,
                 new Grid { BackgroundColor = MyColors.PopupDialogCaption, HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand }
                   , 0, 0);

                PopupDialogRoot.RowSpacing = Dimentions.VerticalDivForElements;

                _Caption = new CaptionLabel();
                _Caption.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                SetCaption(caption);
                _Caption.FontSize = Dimentions.Font_Medium;
                _Caption.Padding = new Thickness(DefaultPadding.Left, DefaultPadding.Top, DefaultPadding.Right, 0);
                FrameworkConverter.GridAdd(PopupDialogRoot, _Caption, 0, 0);

            }
        }

        if (listOrAddScrollViewIfNull == null)
        {
            CreateChildElementsLayoutIfNeed();
            PopupChildElementsLayout.RowSpacing = 0;
            var scrWithContent = new ScrollView();

            PopupChildElementsLayout.HorizontalOptions = RootElementPosition.IsEmpty ? Microsoft.Maui.Controls.LayoutOptions.Center : Microsoft.Maui.Controls.LayoutOptions.Start;

            PopupChildElementsLayout.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;
            PopupChildElementsLayout.MaximumWidthRequest =
                PopupDialogRoot.MaximumWidthRequest - PopupChildElementsLayout.Margin.HorizontalThickness;
            scrWithContent.MaximumHeightRequest =
                GetMaxHeight();

            scrWithContent.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
            scrWithContent.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
            scrWithContent.Content = PopupChildElementsLayout;
            scrWithContent.Padding = DefaultPadding;
            PopupDialogRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            FrameworkConverter.GridAdd(PopupDialogRoot, scrWithContent, 0, PopupDialogRoot.RowDefinitions.Count - 1);

        }

        else
        {
            _ListView.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
            _ListView.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;
            _ListView.Margin = DefaultPadding;
            PopupDialogRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            FrameworkConverter.GridAdd(PopupDialogRoot, _ListView, 0, PopupDialogRoot.RowDefinitions.Count - 1);
        }

        if (toReturn != null)
            Grid.SetRowSpan(toReturn, PopupDialogRoot.RowDefinitions.Count);
        return true;
    }
    private double GetMaxHeight()
    {
        if (RootElementPosition.IsEmpty)
            return OwnerAppWindow.DisplayState.ScreenHeightDip * 0.8;
        return (OwnerAppWindow.DisplayState.ScreenHeightDip - RootElementPosition.Y - PopupDialogPosition.Y -
               (PopupDialogRoot != null ? PopupDialogRoot.Padding.VerticalThickness : 0)) -
                MinBottomMargin;
    }
    static double MinBottomMargin { get { return UIC.Dimentions.LeftRightBorder; } }
    protected void CreateChildElementsLayoutIfNeed()
    {
        if (this._PopupChildElementsLayout == null)
        {
            this._PopupChildElementsLayout = new DefaultFrameworkGrid("Popup");
            this._PopupChildElementsGroup = new MyGridGroupVert(this._PopupChildElementsLayout);
        }
    }


    protected void UpdateListViewSize()
    {
        UpdateSize();
    }

    public void UpdateSize()
    {
        if (_ListView != null)
        {
            _ListView.WidthRequest = UIC.Dimentions.ListViewWidth(OwnerAppWindow);
            PopupDialogRoot.MinimumWidthRequest = _ListView.WidthRequest;
            double hh = OwnerAppWindow.DisplayState.ScreenHeightDip * 0.9;
            _ListView.HeightRequest = hh;
            return;
        }
        else if (_PopupChildElementsLayout != null)
        {
            var MaximumWidthRequest = PopupChildElementsLayout.MaximumWidthRequest;
            if (_Caption != null)
                _Caption.MaximumWidthRequest = PopupChildElementsLayout.MaximumWidthRequest;
            foreach (var c in PopupChildElementsLayout.Children)
                ((View)c).MaximumWidthRequest = MaximumWidthRequest;
            var scr = (ScrollView)_PopupChildElementsLayout.Parent;
            var applyScroll = _PopupChildElementsLayout.Height + _PopupChildElementsLayout.Margin.VerticalThickness;
            var captionHeight = _Caption == null ? 0 : _Caption.Height;
            captionHeight = captionHeight > 0 ? captionHeight + PopupDialogRoot.RowSpacing : 0;
            if (applyScroll + captionHeight > GetMaxHeight())
            {
                scr.VerticalScrollBarVisibility = Microsoft.Maui.ScrollBarVisibility.Always;
            }
            scr.MaximumWidthRequest = MaximumWidthRequest;
        }
    }


    protected void AfterAllControlsAdded(bool needButtons)
    {
        if (_PopupChildElementsLayout != null)
            foreach (View item in _PopupChildElementsLayout.Children)
                item.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;

        if (needButtons)
        {
            _ButtonsLayout = new DefaultFrameworkGrid("ButtonsLayoutParent");
            _ButtonsLayout.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
            _ButtonsLayout.Margin = new Thickness(UIC.Dimentions.LeftRightBorder, UIC.Dimentions.VerticalDivForButtons, UIC.Dimentions.LeftRightBorder, 0);
            _ButtonsLayout.ColumnSpacing = UIC.Dimentions.ButtonsDiv;
            _ButtonsLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _ButtonsLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _ButtonsLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            FrameworkConverter.GridAdd(_ButtonsLayout, _OK, 0, 0);
            _Cancel.IsVisible = false;
            FrameworkConverter.GridAdd(_ButtonsLayout, _Cancel, 1, 0);
            _Custom.IsVisible = false;
            FrameworkConverter.GridAdd(_ButtonsLayout, _Custom, 2, 0);

            _PopupChildElementsGroup.AddChild(_ButtonsLayout);
        }
    }
    protected TextButtonView GetButton2(ELeftSideDialogButton btnType)
    {
        lock (this)
            switch (btnType)
            {
                case ELeftSideDialogButton.OK:
                    return this._OK;
                case ELeftSideDialogButton.Cancel:
                    return this._Cancel;
                case ELeftSideDialogButton.Custom:
                    return this._Custom;
            }
        return null;
    }
    protected TextButtonView SetButtonTextHelper(ELeftSideDialogButton btnType, string caption)
    {
        var v = this.GetButton2(btnType);
        if (v == null)
            return null;
        if (String.IsNullOrEmpty(caption) || caption == BaseDlgPanel.NO_OK_BUTTON)
            v.IsVisible = false;
        else
        {
            v.IsVisible = true;
            v.Text = (caption);
        }
        return v;
    }
    protected void SetButton(ELeftSideDialogButton btnType, String caption, Action ev)
    {
        var v = SetButtonTextHelper(btnType, caption);
        if (v != null && v.IsVisible)
        {
            if (ev != null)
                v._FormsMyControlHelper.Click += ev;
            v._FormsMyControlHelper.DebugName = caption;
        }
    }

    protected void SetCaption(String caption)
    {
        if (_Caption != null)
            if ((_Caption.IsVisible = !String.IsNullOrEmpty(caption)))
                _Caption.Text = (" " + caption + " ");


    }
    class GridWithMeasureOverride : Microsoft.Maui.Controls.Grid
    {
        public DisplayState DisplayState;
        public Microsoft.Maui.Graphics.Point Position;
        public Microsoft.Maui.Graphics.Point PopupDialogPosition;
        Microsoft.Maui.Graphics.Size MeasureSize;
        public bool bFullScreenMode;
        bool bInited;
        public Microsoft.Maui.Controls.Layout Owner;
        protected override void OnParentChanged()
        {
            base.OnParentChanged();
            if (GlobalCPC.CpcPlatform != ECpcPlatform.Android)
            {
                if (this.Parent is Microsoft.Maui.Controls.Layout layout)
                    layout.SizeChanged += ParentGridWithMeasureOverride_SizeChanged;
            }
            this.SizeChanged += GridWithMeasureOverride_SizeChanged1;
        }

        protected override Microsoft.Maui.Graphics.Size MeasureOverride(double widthConstraint, double heightConstraint)
        {
            var sTmp = base.MeasureOverride(widthConstraint, heightConstraint);
            return sTmp;
        }
        bool _bAllocated = false;
        private void GridWithMeasureOverride_SizeChanged1(object? sender, EventArgs e)
        {
            var w = this;
            MeasureSize = new Microsoft.Maui.Graphics.Size(w.Width, w.Height);
            if (this.MeasureSize.Width > 0 && !_bAllocated)
            {
                CheckBounds();
            }
        }

        private void ParentGridWithMeasureOverride_SizeChanged(object? sender, EventArgs e)
        {
            var p = (this.Parent as View);
            if (Math.Abs(DisplayState.ScreenWidthDip - p.Width) < 1 &&
                Math.Abs(DisplayState.ScreenHeightDip - p.Height) < 1)
                return;
            this.MeasureSize = new Microsoft.Maui.Graphics.Size(p.Width, p.Height);
            if (this.MeasureSize.Width > 0 && !_bAllocated)
            {
                CheckBounds();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (GlobalCPC.CpcPlatform != ECpcPlatform.Android)
            {
                this.MeasureSize = new Microsoft.Maui.Graphics.Size(width, height);
                if (this.MeasureSize.Width > 0 && !_bAllocated)
                {
                    CheckBounds();
                }
            }
        }

        private void CheckBounds()
        {
            var parent = this.Parent as View;
            var p = Position;
            if (parent != null && parent.Width > 0 && this.Owner != null)
            {
                if (GlobalCPC.CpcPlatform != ECpcPlatform.Android)
                    _bAllocated = true;
                bool changed = false;
                {
                    double screenW = DisplayState.ScreenWidthDip;
                    double screenH = DisplayState.ScreenHeightDip;

                    if (screenW < p.X + MeasureSize.Width + MinBottomMargin)
                    {
                        p.X = Math.Max(0, screenW - MeasureSize.Width - MinBottomMargin - Code.FTVDisplayState.SafeAreaPadding.Left);
                        changed = true;
                    }
                    if (screenH < p.Y + MeasureSize.Height)
                    {
                        p.Y = Math.Max(0, screenH - MeasureSize.Height
                                - MinBottomMargin
                                - Code.FTVDisplayState.SafeAreaPadding.Top
                            );
                        changed = true;
                    }

                    if (changed || !bInited)
                        UpdatePosition(p);
                }
            }
        }

        public void UpdatePosition(Microsoft.Maui.Graphics.Point position)
        {
            bInited = true;
            if (bFullScreenMode)
            {
                this.TranslationX = position.X;
                this.TranslationY = position.Y - PopupDialogPosition.Y;
                this.Owner.TranslationX = PopupDialogPosition.X;
                this.Owner.TranslationY = PopupDialogPosition.Y;
            }
            else
            {
                this.Owner.TranslationX = position.X;
                this.Owner.TranslationY = position.Y;
            }
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Android && position.X>0)
            {
                var parent = this.Parent as Microsoft.Maui.Controls.Layout;
                if (parent.Opacity < 1)
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(() => { parent.Opacity = 1; });
            }
        }
    }
}
