/*
 * Builds the channel info panel's controls, places them into the zones of a GuideInfoZonesLayout
 * supplied from outside, and exposes setters that the guide info model calls to fill them. The
 * constructor sizes the logo image. It puts the current EPG caption and a row of format-or-error
 * and transponder text into the caption zone. It puts the description and a duration bar into the
 * bottom-left grid and the next two EPG captions into the right panel. InitModel must follow
 * construction to hook taps and root size changes to the model.
 */
using TALSALIA.Customization;
using ExchangeHub;
using ProgSharedRes;
using Tools;
using Tools.ChLogos;
using UIC;
using UIC.AppWindows;
using UIC.Customization;
using UIC.DialogPanels;
using UIC.Helpers;
using UIC.Managers;
using UIC.OSD.GuideInfo;
using UIC.RightSide;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using System;
using UIC.LeftSide;
using UIC.Actions;
using PriroRel.OSD.GuideInfo;
using PriroRel.MyViews;

#pragma warning disable 1591

namespace PriroRel.OSD.GuideInfo
{
    internal class GuideInfoViews : IUICChannelInfoView
    {
        /// <summary>
        /// Window that hosts the panel; the format text tap uses it to switch the left side mode.
        /// </summary>
        public AppWindow OwnerAppWindow;
        const LineBreakMode OsLineBreakMode = LineBreakMode.WordWrap;

        public GuideInfoZonesLayout Zones
        {
            get
            {
                return _Zones;
            }
        }



        protected GuideInfoZonesLayout _Zones;


        /// <summary>
        /// Not created here: it is the zones layout's own top caption label, taken in the
        /// constructor.
        /// </summary>
        public CaptionLabel _ChannelCaptionText;

        public FocusableStackLayout _ChFormatTextAndChartLayout = new FocusableStackLayout() { Orientation = StackOrientation.Horizontal };
        public DescriptionLabel _ChFormatOrErrorText = new DescriptionLabel();
        public DescriptionLabel _TransponderText = new DescriptionLabel();

        public CaptionLabel _CurrentEpgCaption = new CaptionLabel();

        public Grid _EpgDurationFrame = new DefaultFrameworkGrid("duration");
        public MyProgressBar _CurrentEpgProgressBar = new MyProgressBar();
        public DescriptionLabel _CurrentEpgDescription = new DescriptionLabel();

        public DescriptionLabel _EpgDurationLeftTextView = new DescriptionLabel();

        public CaptionLabel _NextEpgCaption = new CaptionLabel();
        public CaptionLabel _NextAfterNextEpgCaption = new CaptionLabel();


        public GuideInfoViews(AppWindow o, GuideInfoZonesLayout zones)
        {
            OwnerAppWindow = o;
            _Zones = zones;

            _ChannelCaptionText = _Zones.TopCaptionCaptionLabel;

            var img = _Zones.LogoView;


            // The logo keeps its aspect ratio inside a fixed-size box centred in its slot, so
            // logos of any shape fit the same area.
            img.Margin = new Thickness(OSDValues.ChInfo.LogoMarginLeft,
                    OSDValues.ChInfo.LogoMarginTop, OSDValues.ChInfo.LogoMarginRight,
                    OSDValues.ChInfo.LogoMarginBottom);

            img.WidthRequest = Dimentions.ChannelInfoLogoWidth;
            img.HeightRequest = Dimentions.ChannelInfoLogoHeight;
            img.VerticalOptions = LayoutOptions.Center;
            img.HorizontalOptions = LayoutOptions.Center;
            img.Aspect = Aspect.AspectFit;


            _CurrentEpgCaption.FontSize = Dimentions.Font_Medium;
            // Limited to one line even though word wrapping is set.
            _CurrentEpgCaption.MaxLines = 1;
            _CurrentEpgCaption.TextColor = MyColors.SecondColor;
            _CurrentEpgCaption.LineBreakMode = LineBreakMode.WordWrap;

            _Zones.EpgCaptionZone.Children.Add(_CurrentEpgCaption);



            _ChFormatOrErrorText.HorizontalOptions = LayoutOptions.FillAndExpand;
            _ChFormatOrErrorText.MaxLines = 2;
            // Tapping the format or error text opens the channel format info on the left side and
            // leaves the right side unchanged.
            _ChFormatOrErrorText.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                    {
                        OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.ChFormatInfo, ERightSideMode.NoChange, new DlgPanelInitParams());
                    })
            });

            _ChFormatTextAndChartLayout.Children.Add(_ChFormatOrErrorText);

            _TransponderText.Margin = new Thickness(0, 0, Dimentions.LabelLeft, 0);
            _ChFormatTextAndChartLayout.Children.Add(_TransponderText);

            _Zones.EpgCaptionZone.Children.Add(_ChFormatTextAndChartLayout);

            _CurrentEpgDescription.LineBreakMode = LineBreakMode.WordWrap;


            // An Auto row sized to the description's content is appended before the description is
            // placed at column 0, row 1.
            _Zones.LeftBottomZone.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            _Zones.LeftBottomZone.GridAdd(_CurrentEpgDescription, 0, 1);


            // Two columns: the progress bar in the Star column takes the free width, and the
            // remaining-time text in the Auto column keeps its own width.
            _EpgDurationFrame.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            _EpgDurationFrame.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            _EpgDurationFrame.ColumnSpacing = Dimentions.LabelLeft;


            _CurrentEpgProgressBar.HeightRequest = Dimentions.EpgDurationLineHeight;
            _CurrentEpgProgressBar.HorizontalOptions = LayoutOptions.FillAndExpand;
            _EpgDurationFrame.GridAdd(_CurrentEpgProgressBar, 0, 0);

            _EpgDurationLeftTextView.FontSize = Dimentions.Font_Small;
            _EpgDurationFrame.GridAdd(_EpgDurationLeftTextView, 1, 0);

            // A Star row gives the duration frame, placed at row 2, the height left over.
            _Zones.LeftBottomZone.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
            _Zones.LeftBottomZone.GridAdd(_EpgDurationFrame, 0, 2);




            // Next and after-next captions are stacked in the right panel with a gap of two
            // vertical dividers.
            _Zones.RightPanelZone.Spacing = Dimentions.VerticalDivForElements * 2;

            _NextEpgCaption.LineBreakMode = LineBreakMode.WordWrap;
            _NextEpgCaption.FontSize = Dimentions.Font_Medium;
            _Zones.RightPanelZone.Children.Add(_NextEpgCaption);

            _NextAfterNextEpgCaption.LineBreakMode = LineBreakMode.WordWrap;
            _NextAfterNextEpgCaption.FontSize = Dimentions.Font_Medium;
            _Zones.RightPanelZone.Children.Add(_NextAfterNextEpgCaption);

        }

        /// <summary>
        /// EPG texts open the EPG on tap only when the right side is in Video2 mode, while the
        /// progress bar and duration frame open it in every mode. Each call adds more recognizers
        /// and another SizeChanged handler, so calling it twice makes each tap and resize fire
        /// twice.
        /// </summary>
        public virtual void InitModel(UICChannelGuideInfoModel model)
        {
            if (OwnerAppWindow.RightSideManager.RightSideMode == ERightSideMode.Video2)
            {
                _CurrentEpgCaption.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(model.EpgFields.ShowEpgClick) });
                _CurrentEpgDescription.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(model.EpgFields.ShowEpgClick) });
                _NextEpgCaption.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(model.EpgFields.ShowEpgClick) });
                _NextAfterNextEpgCaption.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(model.EpgFields.ShowEpgClick) });
            }
            _CurrentEpgProgressBar.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(model.EpgFields.ShowEpgClick) });
            _EpgDurationFrame.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(model.EpgFields.ShowEpgClick) });

            // Root view resizes reach the model through RootViewSizeChanged2.
            Zones.RootView.SizeChanged += model.RootViewSizeChanged2;
        }

        public double GetRootLayoutWidth()
        {
            // Before the first layout pass MAUI reports -1 here.
            return Zones.RootView.Width;
        }



        public void SetChannelCaptionText(String caption, bool bLongCaptionMode)
        {
            _ChannelCaptionText.Text = caption;
            // The zones layout is told about long caption mode together with the new text.
            Zones.bLongCaptionMode = bLongCaptionMode;
        }
        public void SetTransponderInfoText(String txt)
        {
            _TransponderText.Text = txt;
        }

        public void SetTransponderInfoVisible(bool visible)
        {
            _TransponderText.IsVisible = visible;
        }
        public void SetChFormatOrErrorColor(bool isError)
        {
            _ChFormatOrErrorText.TextColor = isError ? MyColors.ErrorColor : MyColors.SecondColor;
        }
        public void SetChFormatOrErrorText(String txt, string tooltip)
        {
            // Null or empty text is passed to the helper as a single space rather than as empty.
            _ChFormatOrErrorText.SetTextAndToolTipAndHideIfEmpty(
                    String.IsNullOrEmpty(txt) ? " " : txt, tooltip);

        }

        public void SetChFormatOrErrorVisible(bool visible)
        {
            _ChFormatOrErrorText.IsVisible = visible; ;
        }
        /// <summary>
        /// These interface members do nothing in this view; being virtual, a subclass can supply
        /// them.
        /// </summary>
        public virtual void SetNetworkStateOrHintText(String txt)
        {
        }
        public virtual void SetNetworkStateOrHintTextOrHideIfEmpty(String txt)
        {
        }
        public virtual void SetNetworkStateOrHintVisible(bool visible)
        {
        }

        public virtual void SetRecordInfoVisible(bool v)
        {
        }
        public virtual void SetRecordFileNameTextAndHideIfEmpty(string txt)
        {
        }
        public virtual void SetRecordedSizeTextAndHideIfEmpty(string txt)
        {
        }

        public bool IsCurrentEpgVisible()
        {
            return _CurrentEpgCaption.IsVisible;
        }
        public void SetCurrentEpgCaptionTextAndHideIfEmpty(string s, string tooltip)
        {
            _CurrentEpgCaption.SetTextAndToolTipAndHideIfEmpty(s, tooltip);
        }
        public void SetCurrentEpgDescriptionTextAndHideIfEmpty(string s, string tooltip)
        {
            _CurrentEpgDescription.SetTextAndToolTipAndHideIfEmpty(s, tooltip); ;
        }
        public void SetCurrentEpgDescriptionMaxLines(int maxLines, bool bForceHide)
        {
            _CurrentEpgDescription.bForceHide = bForceHide;
            _CurrentEpgDescription.MaxLines = maxLines;
        }

        public void SetEpgDurationFrameVisible(bool v)
        {
            _EpgDurationFrame.IsVisible = v;
        }

        public void SetEpgDurationOrHide(string durationStr, int durationPercent)
        {
            _EpgDurationLeftTextView.SetTextAndHideIfEmpty(durationStr);
            // durationPercent is handed to the bar's Value100 as is, with no clamping here.
            _CurrentEpgProgressBar.Value100 = durationPercent;
        }


        public void SetEpgNextTextsOrHide(string next, string nextToolTip, string nextAfterNext, string nextAfterNextToolTip)
        {
            _NextEpgCaption.SetTextAndToolTipAndHideIfEmpty(next, nextToolTip);
            _NextAfterNextEpgCaption.SetTextAndToolTipAndHideIfEmpty(nextAfterNext, nextAfterNextToolTip);
        }

        public void SetEpgNextMaxLines(int maxLines)
        {
            // Both next captions share the same line limit.
            _NextAfterNextEpgCaption.MaxLines = maxLines;
            _NextEpgCaption.MaxLines = maxLines;
        }

        /// <summary>
        /// No graph chart in this view; both chart members are empty virtual hooks.
        /// </summary>
        public virtual void SetVisibleGraphChart(bool b)
        {
        }

        public virtual void RefreshGraphChart()
        {
        }


    }


}
