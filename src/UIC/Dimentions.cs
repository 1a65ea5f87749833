/*
 * Holds the app's layout sizes as static fields and recomputes them from a zoom and a font scale.
 * Three tiers work together: constants, g_-prefixed base values that a skin can override through
 * ApplyValue, and public scaled fields that the UI reads. Init records device facts, may halve
 * some spacings once for small screens and sets the guide progress height, then calls ApplyZoom,
 * which derives the fonts and most sizes from the bases. Skin values loaded by ApplyValue or
 * restored by ResetValues reach the public fields only on the next ApplyZoom, and SaveToText
 * writes the bases out in the same name=value form.
 */
using TALSALIA.Customization;
using NoPCL;
using System.Collections.Generic;
using Tools;
using UIC.AppWindows;
using static UIC.ChannelList.ChannelLayout;

namespace UIC
{
    public class Dimentions
    {
        /// <summary>
        /// Scaled font sizes; they stay 0 until ApplyZoom fills them, so reading them before Init
        /// gives 0.
        /// </summary>
        public static double Font_ExtraLarge = 0;
        public static double Font_Large = 0;
        public static double Font_Medium = 0;
        public static double Font_Small = 0;
        public static double FIXED_CAPTION_SIZE = 0;
        public static double AppHeaderHeightPx = 0;
        public static int AppHeaderRightPaddingPx = 0;

        /// <summary>
        /// Skin-overridable font ratios; ApplyZoom divides each by g_Font_Small, so only their
        /// proportions matter, while the actual small size comes from the base font size.
        /// </summary>
        static double g_Font_ExtraLarge = const_Font_ExtraLarge;
        static double g_Font_Large = const_Font_Large;
        static double g_Font_Medium = const_Font_Medium;
        static double g_Font_Small = const_Font_Small;
        const double const_Font_ExtraLarge = 31;
        const double const_Font_Large = 25;
        const double const_Font_Medium = 22;
        const double const_Font_Small = 18;
        public enum EHighResMode { Low, Hight, AutoByResolution }

        public static double TextEditLeft = 10;
        public static double LabelLeft = 4;
        public static double LeftRightBorder = 8;
        public static double ButtonTBPadding = 6;
        public static double ButtonLRPadding = 8;
        public static double OsdIndicatorButtonSize = 25;

        public static double ToolBarButtonSize = 50;
        public static double ToolBarButtonSize_Small = 50;
        public static double ToolBarButtonDiv_Small = 3;
        /// <summary>
        /// Follows the current ToolBarButtonSize, e.g. 29 when the button is 58.
        /// </summary>
        public static double RoundEdgesIndentation => ToolBarButtonSize / 2;


        /// <summary>
        /// Base toolbar button size, 50 unless a skin sets ToolBarButtonSize; it reads the const
        /// g_MinButtonWidthWidth, which is fixed at compile time even though it is declared further
        /// down.
        /// </summary>
        static double g_ToolBarButtonSize = g_MinButtonWidthWidth;

        public static double ChannelsItemsBorderDip = 2;

        public static float GridCellsPaddingDip = 2;
        public static float GridCellsMarginDip = 2;

        public static int ChannelsItemsBorderPix;

        public static double ToolBarButtonDiv = 3;
        static double g_ToolBarButtonDiv = 3;
        public static double ChannelInfoLogoWidth = 100;
        public static double ChannelInfoLogoHeight = 75;
        static double g_ChannelInfoLogoWidth = 100;
        static double g_ChannelInfoLogoHeight = 75;
        public static double ScrollbarWidth = 2;

        public static double CaptionAndDescriptionMinusDiv = 0;
        public static double GridLogoHeight = 0;
        public static double GridLogoWidth = 0;
        const double g_GridImageHeight = 80;
        public const double ChannelListLogoLeftDiv = 5;

        public const double FocusStrokeWidth = 2;
        public const double FocusStrokeWidthMinus = -2;
        public const double FocusStrokeWidthD = FocusStrokeWidth * 2;

        const double g_VerticalGroupsDiv = 10.0;
        public static double VerticalGroupsDiv = g_VerticalGroupsDiv;

        public static double ChList_LogoWidthDip = 0;
        public static double ChList_LogoHeightDip = 0;
        public static int ChList_MaxCaptionLines = 2;
        /// <summary>
        /// Caption and description fonts read Font_Medium and Font_Small on each access, so they
        /// follow every ApplyZoom.
        /// </summary>
        public static double ChList_CaptionFont => Font_Medium;

        public static int ChList_LargeMaxCaptionLines = 3;
        public static double ChList_LargeLogoWidthDip = 0;
        public static double ChList_LargeLogoHeightDip = 0;

        public static int ChList_MaxDescriptionLines = 2;
        public static double ChList_DescriptionFont => Font_Small;

        public static int ChList_LargeMaxDescriptionLines = 3;
        public static double ChList_SmallWidthDip => Font_Large;
        public static double ChList_SmallHeightDip => Font_Large;
        public const double g_ImageButtonPadding = 5;


        public static double g_ChannelAttrLogoSizeDip = 16;
        public static double ChannelAttrLogoSizeDip = g_ChannelAttrLogoSizeDip;
        /// <summary>
        /// Starts at 16 and is replaced in ApplyZoom by ChannelAttrLogoSizeDip times the main
        /// window density.
        /// </summary>
        public static int ChannelAttrLogoSizePix = (int)g_ChannelAttrLogoSizeDip;
        public const double EpgArchiveMarkWidth = 8;
        public const double ResizePanelsMarker = 2;

        public static double VerticalDivForElements = 4;
        public static double VerticalDivForButtons = 30;

        public const double g_SmallLogoAndCaptionDivSpace = 2;
        public static double SmallLogoAndCaptionDivSpace = g_SmallLogoAndCaptionDivSpace;

        public const double g_MinButtonWidthWidth = 50;
        public static double MinButtonWidthWidth = 0;
        public const double g_ButtonsDiv = 6;
        public static double ButtonsDiv = g_ButtonsDiv;
        public static double ImageButtonPadding = 4;
        public const double g_PosswordVisibleImageWidth = 35;
        public static double PosswordVisibleImageWidth = g_PosswordVisibleImageWidth;
        public const double g_TextBoxHalf2NumberWidth = 30;
        public static double TextBoxHalf2NumberWidth = g_TextBoxHalf2NumberWidth;
        public const double g_TextBoxUpTo100NumberWidth = 40;
        public const double g_TextBoxShortWidth = 100;
        public static double TextBoxShortWidth = g_TextBoxShortWidth;
        public static double TextBoxUpTo100NumberWidth = g_TextBoxUpTo100NumberWidth;
        public const double g_TextBoxWidth = 150;
        public static double TextBoxWidth = g_TextBoxWidth;
        public const double g_TextBoxLongWidth = 250;
        public static double TextBoxLongWidth = g_TextBoxLongWidth;
        public const double g_TextBoxExtraLongWidth = 400;
        public static double TextBoxExtraLongWidth = g_TextBoxExtraLongWidth;
        public const double g_MenuCaptionButtonWidth = 35;
        public static double MenuCaptionButtonWidth = g_MenuCaptionButtonWidth;
        public const double g_MinDialogHeight = 100;
        public static double MinDialogHeight = g_MinDialogHeight;
        public static double ToolBarVolumeHeight;
        /// <summary>
        /// Twice the current maximum, e.g. 440 when ToolBarVolumeMaxWidth is 220.
        /// </summary>
        public static int ToolBarVolumeSecondLineMaxWidth => ToolBarVolumeMaxWidth * 2;
        public static int TrafficChartWidth => ToolBarVolumeMinMinWidth;
        public static double g_TextBox2NumberWidth = 60;
        public static double TextBox2NumberWidth = g_TextBox2NumberWidth;
        const float g_EpgGridChannelList = 180;
        const int g_TimeshiftCursorActiveWidth = 20;
        const int g_ToolBarVolumeMaxWidth = 220;
        const int g_ToolBarVolumeMinWidth = 120;
        public static double g_EpgDurationLineHeight = 6;
        public static double EpgDurationLineHeight = g_EpgDurationLineHeight;
       
        public static float GuideProgressHeightDip = 8;
        public static int GuideProgressHeightPix = 8;
        public static int TimeshiftCursorActiveWidth = g_TimeshiftCursorActiveWidth;
        /// <summary>
        /// These start values hold only until ApplyZoom overwrites them from the g_ constants.
        /// </summary>
        public static int ToolBarVolumeMaxWidth = 240;
        public static int ToolBarVolumeMinWidth = 140;
        public static int ToolBarVolumeMinMinWidth = 140;
        static double g_GuideProgressHeightDip = 8;
        public static float EpgGridChannelList = 150;
        static double g_ToolBarVolumeHeight = 25;
        public const double MaxEqualizerBandWidth = 80;
        public const double MaxEqualizerHeight = 300;
        public const double MaxSpectrumMaxBarHeight = 4;      // без масштабирования
        public const double SpectrumRectsHeight = 10;
        public static double g_TsScaleHeight = 12;
        public static double g_TsCursorTouchedHeight = 20;
        public static double g_TsCursorTouchedWidth = 12;
        public static double g_TsCursorNormalHeight = 14;
        public static double g_TsCursorNormalWidth = 10;
        public static double g_TsScaleMarkerHeight = g_TsScaleHeight;
        public static double g_TsScaleMarkerVerticalShift = 0;
        public static double TsScaleHeight = g_TsScaleHeight;
        public static int TsScaleBorderThicknessPx = 1;
        public static int TsScaleMarkerThicknessPx = 1;
        public static double TsScaleMarkerHeight;
        public static double TsScaleMarkerVerticalShift;
        public static double TsCursorTouchedFrameThickness = 3;
        public static double TsCursorTouchedHeight = g_TsCursorTouchedHeight;
        public static double TsCursorTouchedWidth = g_TsCursorTouchedWidth;
        public static double TsCursorNormalFrameThickness = 0;
        public static double TsCursorNormalHeight = g_TsCursorNormalHeight;
        public static double TsCursorNormalWidth = g_TsCursorNormalWidth;

        public static double PopupBorderStrokeThickness = 1;
        public static double PopupBorderRadius = 0;

        /// <summary>
        /// Cleared once the resolution branch in Init has run, so repeated Init calls never halve
        /// the same sizes again.
        /// </summary>
        static bool bNeedInitForRelolution = true;
        static double g_BaseFontSize = 21;
        static bool g_IsTV = false;
        static bool g_TouchPresent = false;

        /// <summary>
        /// Zoom given to the last Init; calling ApplyZoom on its own leaves it unchanged.
        /// </summary>
        public static double InitZoom = 1;
        /// <summary>
        /// Stores device state, then derives sizes. The resolution branch runs only for a width
        /// above 0 and only once; passing 0 defers it to a later call that supplies a width.
        /// </summary>
        public static void Init(double zoom, double fontScale, double dip2Pixel, double scaledDensity, bool isTv, double baseFontSize, int displayWidthPixelOr0, int displayHeightPixelOr0, EHighResMode hrm, bool touchPresent)
        {
            InitZoom = zoom;
            g_BaseFontSize = baseFontSize;
            g_IsTV = isTv;
            g_TouchPresent = touchPresent;
            if (displayWidthPixelOr0 > 0 && bNeedInitForRelolution)
            {
                // Low always takes the small sizes; AutoByResolution takes them only when both
                // sides are under 480, so 640×360 keeps full size and 400×300 is halved. Hight
                // never halves.
                if (hrm == EHighResMode.Low ||
                    (hrm == EHighResMode.AutoByResolution && displayHeightPixelOr0 < 480 && displayWidthPixelOr0 < 480))
                {
                    TextEditLeft /= 2;
                    LabelLeft /= 2;
                    LeftRightBorder /= 2;
                    ChannelsItemsBorderDip /= 2;
                  
                    // The scrollbar shrinks by a third rather than half, 2 becoming about 1.33.
                    ScrollbarWidth /= 1.5;
                    VerticalDivForElements /= 2;
                    VerticalDivForButtons /= 2;

                    g_ChannelAttrLogoSizeDip /= 2;

                    // The guide progress base halves from 8 to 4 before the zoom below is applied
                    // to it.
                    g_GuideProgressHeightDip /= 2;
                }
                bNeedInitForRelolution = false;
            }
          
            // On these platforms the progress base is forced to 2 and the item border to 4,
            // replacing both the halving above and any skin value for GuideProgressHeight.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.iOS_Mac ||
                GlobalCPC.CpcPlatform == ECpcPlatform.iOSmobile ||
                GlobalCPC.CpcPlatform == ECpcPlatform.macOS ||
                GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF)
            {
                g_GuideProgressHeightDip = 2;
                ChannelsItemsBorderDip = 4;
            }

            // Computed before ApplyZoom because ApplyZoom adds GuideProgressHeightDip into the
            // channel-list logo heights. E.g. base 8 at zoom 1.5 gives 12 dip; with dip2Pixel 2
            // that is 24 px, truncated toward zero.
            GuideProgressHeightDip = (float)(g_GuideProgressHeightDip * zoom);
            GuideProgressHeightPix = (int)(GuideProgressHeightDip * dip2Pixel);

            ApplyZoom(zoom, fontScale);
        }

        /// <summary>
        /// Recomputes the scaled fields from the bases: zoom scales sizes, fontZoom scales fonts
        /// and text boxes. It reads mostly g_ bases, so running it again with a new zoom replaces
        /// earlier results.
        /// </summary>
        public static void ApplyZoom(double zoom, double fontZoom )
        {
            // Logo zoom grows at half the rate above 1: zoom 2 gives 1.5, while zoom 0.8 stays
            // 0.8.
            double zoomChLogo = zoom > 1 ? 1 + (zoom - 1) / 2 : zoom;

            // Each font is the base font times its skin ratio to Font_Small: with base 21, default
            // ratios and zoom 1, ExtraLarge is 21×31/18 ≈ 36.2, Large ≈ 29.2, Medium ≈ 25.7 and
            // Small 21. A Font_Small of 0 from a skin makes the other three infinite.
            Font_ExtraLarge = g_BaseFontSize * g_Font_ExtraLarge/ g_Font_Small * zoom * fontZoom;
            Font_Large = g_BaseFontSize * g_Font_Large / g_Font_Small * zoom * fontZoom;
            Font_Medium = g_BaseFontSize * g_Font_Medium / g_Font_Small * zoom * fontZoom;
            Font_Small = g_BaseFontSize * zoom * fontZoom;

            // Logo height fits a large caption, two or three small lines and the progress bar:
            // 29.2 + 42 + 8 ≈ 79.2 at zoom 1.
            ChList_LogoHeightDip = Font_Large + Font_Small * 2 + GuideProgressHeightDip;
            ChList_LargeLogoHeightDip = Font_Large + Font_Small * 3 + GuideProgressHeightDip;
            // Width is 4:3 of the height with fontZoom taken out and zoom traded for the slower
            // logo zoom: 79.2 gives 105.6 at zoom 1; at zoom 2 the result is further divided by
            // 2/1.5.
            ChList_LogoWidthDip = ChList_LogoHeightDip * 4 / 3/ fontZoom/(zoom/ zoomChLogo);
            ChList_LargeLogoWidthDip = ChList_LargeLogoHeightDip * 4 / 3 / fontZoom / (zoom / zoomChLogo);
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3)
            {
                ChList_LargeLogoHeightDip *= 1.2;
                ChList_LargeLogoWidthDip *= 1.2;
            }

            var app = AppWindowsManager.MainWindow;
            // Density falls back to 1 while no main window exists, so the pixel size then equals
            // the dip size.
            var density = app == null ? 1 : app.DisplayState.Density;
            ChannelAttrLogoSizePix = (int)(ChannelAttrLogoSizeDip * density);
            // ImageButtonPadding here still holds its value from before the reassignment further
            // down: 4 on the first pass, 5 times the previous zoom after that; ToolBarButtonSize
            // below reads it the same way.
            OsdIndicatorButtonSize = Font_Large + ImageButtonPadding * 2;
            // From here zoom also carries the base-font ratio: base 24 at zoom 1 gives 24/21 ≈
            // 1.14, so the sizes below grow with the base font, while the fonts above already
            // include it.
            zoom = zoom * g_BaseFontSize / 21;

           

            // Logo zoom recomputed from the adjusted zoom with the same half-rate rule.
            zoomChLogo = zoom > 1 ? 1 + (zoom - 1) / 2 : zoom;

            CaptionAndDescriptionMinusDiv = -Font_Small / 3;
            FIXED_CAPTION_SIZE = Font_Large * 1.6;

            // At zoom 1 the grid logo is 80 high and 176 wide.
            GridLogoHeight = g_GridImageHeight * zoom;
            GridLogoWidth = GridLogoHeight * 2.2f;

            double toolBarButtonsZoom = 1;
            if (GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3 )
            {
                toolBarButtonsZoom = 1.2;
            }
            // TV sizes the button from the extra-large font, other devices from the skin base.
            // Non-TV first pass at zoom 1: (50 + 4×2) × 1 × 1 = 58, or 69.6 on WinUI3.
            ToolBarButtonSize = ((g_IsTV ? Font_ExtraLarge * 1.4 : g_ToolBarButtonSize) + ImageButtonPadding * 2) * toolBarButtonsZoom*zoomChLogo;
            ToolBarButtonSize_Small = Font_ExtraLarge * zoomChLogo;
            ToolBarButtonDiv = g_ToolBarButtonDiv * (g_IsTV ? Font_ExtraLarge / g_ToolBarButtonSize : 1)*zoomChLogo;
            // The small divider scales the base gap by ExtraLarge/50: 3 × 36.2/50 ≈ 2.2 at zoom 1.
            ToolBarButtonDiv_Small = g_ToolBarButtonDiv * Font_ExtraLarge / g_ToolBarButtonSize * zoomChLogo;

            ChannelInfoLogoWidth = g_ChannelInfoLogoWidth * zoom;
            ChannelInfoLogoHeight = g_ChannelInfoLogoHeight * zoom;

            VerticalGroupsDiv = g_VerticalGroupsDiv * zoom;

            // Volume height and cursor width are truncated to whole units.
            ToolBarVolumeHeight = (int)(g_ToolBarVolumeHeight * zoom);
            TimeshiftCursorActiveWidth = (int)(g_TimeshiftCursorActiveWidth * zoom);
            // With touch the slider gets 352 max and 180 min at zoom 1 and a fixed, unzoomed 96
            // floor; without touch max and min are 220 and 120 (176 and 96 on TV) and the floor
            // equals the min.
            if (g_TouchPresent)
            {
                ToolBarVolumeMaxWidth = (int)(g_ToolBarVolumeMaxWidth*1.6 * zoom);
                ToolBarVolumeMinWidth = (int)(g_ToolBarVolumeMinWidth * 1.5 * zoom);
                ToolBarVolumeMinMinWidth = 96;
            }
            else
            {
                ToolBarVolumeMaxWidth = (int)(g_ToolBarVolumeMaxWidth * (g_IsTV ? 0.8 : 1) * zoom);
                ToolBarVolumeMinMinWidth = ToolBarVolumeMinWidth = (int)(g_ToolBarVolumeMinWidth * (g_IsTV ? 0.8 : 1) * zoom);
            }
            // Any display format whose value is above zero widens the EPG channel column by a
            // quarter, 180 to 225 before zoom.
            EpgGridChannelList = (float)((DisplayState.DisplayFormat2 > 0 ? g_EpgGridChannelList * 1.25f : g_EpgGridChannelList) * zoom);

            ImageButtonPadding = g_ImageButtonPadding * zoom;
            SmallLogoAndCaptionDivSpace = g_SmallLogoAndCaptionDivSpace * zoom;

            MinButtonWidthWidth = g_MinButtonWidthWidth * zoom;
            ButtonsDiv = g_ButtonsDiv * zoom;

            PosswordVisibleImageWidth = g_PosswordVisibleImageWidth * zoom;
            // Text-box widths alone among these also take fontZoom: the 150 box at zoom 1.2 and
            // fontZoom 1.1 becomes 198.
            TextBoxHalf2NumberWidth = g_TextBoxHalf2NumberWidth * zoom * fontZoom;
            TextBox2NumberWidth = g_TextBox2NumberWidth * zoom * fontZoom;
            TextBoxUpTo100NumberWidth = g_TextBoxUpTo100NumberWidth * zoom * fontZoom;
            TextBoxShortWidth = g_TextBoxShortWidth * zoom * fontZoom;
            TextBoxWidth = g_TextBoxWidth * zoom * fontZoom;
            TextBoxLongWidth = g_TextBoxLongWidth * zoom * fontZoom;
            TextBoxExtraLongWidth = g_TextBoxExtraLongWidth * zoom * fontZoom;
            // ImageButtonPadding already includes zoom, so the padding is zoomed twice: at zoom 2,
            // (35 + 10×2) × 2 = 110.
            MenuCaptionButtonWidth = (g_MenuCaptionButtonWidth + ImageButtonPadding * 2) * zoom;

            EpgDurationLineHeight = g_EpgDurationLineHeight * zoom;
            MinDialogHeight = g_MinDialogHeight * zoom;

            TsScaleHeight = g_TsScaleHeight * zoom;
            TsCursorTouchedHeight = g_TsCursorTouchedHeight * zoom;
            TsCursorTouchedWidth = g_TsCursorTouchedWidth * zoom;
            TsCursorNormalHeight = g_TsCursorNormalHeight * zoom;
            TsCursorNormalWidth = g_TsCursorNormalWidth * zoom;
            TsScaleMarkerHeight = g_TsScaleMarkerHeight * zoom;
            TsScaleMarkerVerticalShift = g_TsScaleMarkerVerticalShift * zoom;

            // VOD poster sizes start from the grid logo height: 80, 200 and 280 at zoom 1.
            VodFilmLogoHeight = GridLogoHeight;
            VodFilmLogoPortretWidth = GridLogoHeight * 2.5;
            VodFilmLogoLandscapeWidth = GridLogoHeight * 3.5;

            // 4:3 displays get them ×1.6 (128, 320, 448) plus toolbar sizes ×1.3 and the OSD
            // button ×1.5; every other format gets ×2 (160, 400, 560).
            if (DisplayState.DisplayFormat2 == EDisplayFormat.Format4To3)
            {
                VodFilmLogoHeight *= 1.6;
                VodFilmLogoPortretWidth *= 1.6;
                VodFilmLogoLandscapeWidth *= 1.6;

                var vodBtnZoom = 1.3;
                ToolBarButtonSize *= vodBtnZoom;
                ToolBarButtonSize_Small *= vodBtnZoom;
                ToolBarButtonDiv *= vodBtnZoom;
                ToolBarButtonDiv_Small *= vodBtnZoom;

                OsdIndicatorButtonSize *= 1.5;
            }
            else
            {
                VodFilmLogoHeight *= 2;
                VodFilmLogoPortretWidth *= 2;
                VodFilmLogoLandscapeWidth *= 2;
            }

            VodFilmFontSize = Font_Small;

            // Runs after every value above has been set.
            CpcEnginesCustomManager.Current.CurrentDimentionsIfNeed();
        }

        /// <summary>
        /// Does nothing while no handler is attached; OnUpdateFontSize is a plain field, so
        /// assigning it replaces earlier handlers while += adds one.
        /// </summary>
        public static void RaiseUpdateFontSize()
        {
            if (OnUpdateFontSize != null)
            {
                OnUpdateFontSize();
            }
        }
        public static SimpleEventHandler OnUpdateFontSize = null;
        /// <summary>
        /// Two thirds of the window's screen width, e.g. 1920 dip gives 1280.
        /// </summary>
        public static float ListViewWidth(AppWindow appWindow)
        {
            return appWindow.DisplayState.ScreenWidthDip * 2 / 3;
        }

        /// <summary>
        /// Converts the pixel padding through the given display's own density.
        /// </summary>
        public static double AppHeaderRightPaddingDip(DisplayState ds)
        {
            return ds.PixelsToDip(AppHeaderRightPaddingPx);
        }

        /// <summary>
        /// Grid mode takes one logo width and list mode 2.5 of them, plus the border on both sides:
        /// 4 + 176 = 180 or 4 + 440 = 444 at zoom 1 with border 2.
        /// </summary>
        public static double GetGridChannelWidth(bool isGrid)
        {
            return ChannelsItemsBorderDip * 2 + (isGrid ? GridLogoWidth : GridLogoWidth * 2.5);
        }

        /// <summary>
        /// The skin Font_Small ratio value, 18 by default, not the scaled Font_Small.
        /// </summary>
        public static double BASE_FONT => g_Font_Small;

        public static double VodFilmLogoHeight;
        public static double VodFilmLogoPortretWidth;
        public static double VodFilmLogoLandscapeWidth;
        public static double VodFilmFontSize;

        /// <summary>
        /// Writes the unscaled bases as name=value lines under section headers, using the keys
        /// ApplyValue reads. The two image keys are written empty and are parsed by
        /// UIImages.ApplyValue instead.
        /// </summary>
        public static void SaveToText(List<string> text)
        {
            text.Add("#Dimentions");
            text.Add("Font_ExtraLarge=" + g_Font_ExtraLarge);
            text.Add("Font_Large=" + g_Font_Large);
            text.Add("Font_Medium=" + g_Font_Medium);
            text.Add("Font_Small=" + g_Font_Small);
            text.Add("");

            text.Add("ChannelInfoLogoWidth=" + g_ChannelInfoLogoWidth);
            text.Add("ChannelInfoLogoHeight=" + g_ChannelInfoLogoHeight);
            text.Add("EpgDurationLineHeight=" + g_EpgDurationLineHeight);
            text.Add("");

            text.Add("ToolBarButtonDiv=" + g_ToolBarButtonDiv);
            text.Add("ToolBarButtonSize=" + g_ToolBarButtonSize);
            text.Add("GuideProgressHeight=" + g_GuideProgressHeightDip);
            text.Add("ChannelAttrLogoSize=" + g_ChannelAttrLogoSizeDip);

            text.Add("#Timeshift");
            text.Add("TsCursorTouchedImg=");
            text.Add("TsCursorNormalImg=");
            text.Add("TsScaleHeight=" + g_TsScaleHeight);
            text.Add("TsCursorTouchedHeight=" + g_TsCursorTouchedHeight);
            text.Add("TsCursorTouchedWidth=" + g_TsCursorTouchedWidth);
            text.Add("TsCursorNormalHeight=" + g_TsCursorNormalHeight);
            text.Add("TsCursorNormalWidth=" + g_TsCursorNormalWidth);
            text.Add("TsScaleBorderThicknessPx=" + TsScaleBorderThicknessPx);
            text.Add("TsScaleMarkerThicknessPx=" + TsScaleMarkerThicknessPx);
            text.Add("TsScaleMarkerHeight=" + g_TsScaleMarkerHeight);
            text.Add("TsScaleMarkerVerticalShift=" + g_TsScaleMarkerVerticalShift);
            text.Add("TsCursorTouchedFrameThickness=" + TsCursorTouchedFrameThickness);
            text.Add("TsCursorNormalFrameThickness=" + TsCursorNormalFrameThickness);
        }

        /// <summary>
        /// Restores skin bases only; the public sizes keep their values until ApplyZoom runs.
        /// Several timeshift values differ from the field initializers (touched width 14, normal
        /// 20×8, marker thickness 2), and the volume base becomes 40 instead of 25.
        /// </summary>
        public static void ResetValues()
        {
            g_Font_ExtraLarge = const_Font_ExtraLarge;
            g_Font_Large = const_Font_Large;
            g_Font_Medium = const_Font_Medium;
            g_Font_Small = const_Font_Small;

            g_ChannelInfoLogoWidth = 100;
            g_ChannelInfoLogoHeight = 75;

            g_ToolBarButtonDiv = 3;
            g_ToolBarButtonSize = g_MinButtonWidthWidth;
            g_GuideProgressHeightDip = 8;

            g_TsScaleHeight = 12;
            g_TsCursorTouchedHeight = 20;
            g_TsCursorTouchedWidth = 14;
            g_TsCursorNormalHeight = 20;
            g_TsCursorNormalWidth = 8;
            g_TsScaleMarkerHeight = g_TsScaleHeight;
            g_TsScaleMarkerVerticalShift = 0;
            TsScaleBorderThicknessPx = 1;
            TsScaleMarkerThicknessPx = 2;
            TsCursorTouchedFrameThickness = 3;
            TsCursorNormalFrameThickness = 0;
            g_ToolBarVolumeHeight = g_TextBoxUpTo100NumberWidth;
        }

        /// <summary>
        /// Stores one skin value into its base and returns true, or returns false for any other
        /// name. Nothing visible changes until ApplyZoom recomputes; e.g. Font_Small=20 with
        /// Font_Large 25 gives Font_Large 21×25/20 = 26.25 at zoom 1.
        /// </summary>
        public static bool ApplyValue(string name, string value)
        {
            switch (name)
            {
                case "Font_ExtraLarge":
                    g_Font_ExtraLarge = MyStrings.SafeToDouble1(value);
                    break;
                case "Font_Large":
                    g_Font_Large = MyStrings.SafeToDouble1(value);
                    break;
                case "Font_Medium":
                    g_Font_Medium = MyStrings.SafeToDouble1(value);
                    break;
                case "Font_Small":
                    g_Font_Small = MyStrings.SafeToDouble1(value);
                    break;
                case "ChannelInfoLogoWidth":
                    g_ChannelInfoLogoWidth = MyStrings.SafeToDouble1(value);
                    break;
                case "ChannelInfoLogoHeight":
                    g_ChannelInfoLogoHeight = MyStrings.SafeToDouble1(value);
                    break;
                case "EpgDurationLineHeight":
                    g_EpgDurationLineHeight = MyStrings.SafeToDouble1(value);
                    break;
                case "ToolBarButtonDiv":
                    g_ToolBarButtonDiv = MyStrings.SafeToDouble1(value);
                    break;
                case "ToolBarButtonSize":
                    g_ToolBarButtonSize = MyStrings.SafeToDouble1(value);
                    break;
                case "GuideProgressHeight":
                    g_GuideProgressHeightDip = MyStrings.SafeToDouble1(value);
                    break;
                case "ChannelAttrLogoSize":
                    g_ChannelAttrLogoSizeDip = MyStrings.SafeToDouble1(value);
                    break;
                case "TsScaleHeight":
                    g_TsScaleHeight = MyStrings.SafeToDouble1(value);
                    break;
                case "TsCursorTouchedHeight":
                    g_TsCursorTouchedHeight = MyStrings.SafeToDouble1(value);
                    break;
                case "TsCursorTouchedWidth":
                    g_TsCursorTouchedWidth = MyStrings.SafeToDouble1(value);
                    break;
                case "TsCursorNormalHeight":
                    g_TsCursorNormalHeight = MyStrings.SafeToDouble1(value);
                    break;
                case "TsCursorNormalWidth":
                    g_TsCursorNormalWidth = MyStrings.SafeToDouble1(value);
                    break;
                case "TsScaleBorderThicknessPx":
                    TsScaleBorderThicknessPx = MyStrings.SafeToInt(value);
                    break;
                case "TsScaleMarkerThicknessPx":
                    TsScaleMarkerThicknessPx = MyStrings.SafeToInt(value);
                    break;
                // These two marker values go through SafeToInt, unlike the other base sizes.
                case "TsScaleMarkerHeight":
                    g_TsScaleMarkerHeight = MyStrings.SafeToInt(value);
                    break;
                case "TsScaleMarkerVerticalShift":
                    g_TsScaleMarkerVerticalShift = MyStrings.SafeToInt(value);
                    break;
                case "TsCursorTouchedFrameThickness":
                    TsCursorTouchedFrameThickness = MyStrings.SafeToDouble1(value);
                    break;
                case "TsCursorNormalFrameThickness":
                    TsCursorNormalFrameThickness = MyStrings.SafeToDouble1(value);
                    break;
                case "ToolBarVolumeHeight":
                    g_ToolBarVolumeHeight = MyStrings.SafeToDouble1(value);
                    break;
                default:
                    return false;
            }
            return true;
        }

    }
}
