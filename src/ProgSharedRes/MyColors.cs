/*
 * Holds the program's shared palette as static Color fields and moves it between built-in
 * defaults, a name=hex text form and the list widgets. ResetValues2 fills the public fields with
 * defaults for a white or dark background. OnColorScheme can then override the focus and volume
 * colors for contrast mode and push the list colors out through UpdateListStateValues. SaveToText
 * writes one line per color under a "#colors" header, and ApplyValue takes one such name and value
 * back using the same keys. The getter-only properties alias other fields or library colors and
 * are re-evaluated on every read. GetListItemColor and GetEpgRightMarkColor choose a color from an
 * item's state, and OSDValues groups layout numbers for on-screen displays.
 */
using UIC.RightSide.UicEpg;

namespace ProgSharedRes;

/// <summary>
/// Все цвета
/// </summary>
public class MyColors
{
    /// <summary>
    /// These public fields hold default values until ResetValues2 or ApplyValue assigns them, so
    /// code that reads them earlier gets whatever the Color type defaults to.
    /// </summary>
    public static Color MainColor;
    public static Color DisabledMainColor;
    public static Color SecondColor;
    public static Color ThirdColor;
    public static Color ErrorColor;
    public static Color ScannerMark2;

    public static Color ProgressBarBackground;
    public static Color ProgressBarForeground;

    public static Color OSDTimeshiftBackground;
    public static Color OSDTextInfoBackground;
    public static Color OSDStateInChannelInfoBackground;
    public static Color VolumeBackgroundInMuteState;

    public static Color VolumeBackground;
    public static Color VolumeFrame;
    public static Color VolumeFrameInMute;
    public static Color VolumeValueBackground;

    /// <summary>
    /// The OSD zoom colors are read-only aliases of the volume colors, so changing the volume
    /// fields also changes these on their next read.
    /// </summary>
    public static Color OsdZoomBackgroundColor => VolumeBackground;
    public static Color OsdZoomFrameColor => VolumeFrame;
    public static Color OsdZoomValueColor => VolumeValueBackground;

    /// <summary>
    /// The two contrast focus colors are chosen only by OnColorScheme when hiContrast is true. They
    /// are private and are never saved or loaded.
    /// </summary>
    private static Color FocusedColorForColor = ColorConv.FromUint(0xFF303030);
    private static Color FocusedColorForBlack = ColorConv.FromUint(0xFF000055);

    public static Color FocusedColor;
    public static Color ActiveButNotFocusedColor;
    public static Color PressedColor;
    public static Color MouseOverColor;

    public static Color ButtonBackColor;
    public static Color TextButtonBackground;
    public static Color CurrentTimeLineInEpgGrid;

    public static Color DebugTransparent20;

    public static Color PopupDialogCaption;
    public static Color PopupDarkBackgroundOfOtherPartOfScreen;

    public static Color PlaybackChannelMarkInList;
    public static Color EpgPanelBackground;
    public static Color RadioButtonsPanel;
    public static Color RadioTopPanel;

    public static Color EditorBackColor;
    public static Color EditorDisabledBackColor;
    public static Color EditorDisabledTextColor;
    public static Color EditorTextColor;

    public static Color epg_day_header_back_color;
    public static Color epg_archive_mark_color;
    public static Color epg_list_record_mark_color;
    public static Color epg_list_reminder_mark_color;
    public static Color epg_grid_record_mark_color;
    public static Color epg_grid_reminder_mark_color;
    public static Color epg_grid_rect_color;
    public static Color epg_special_mark;

    public static Color portret_epg_div_color;

    public static Color GoodSignalColor;
    public static Color BadSignalColor;

    public static Color TsCursorNormalFrame;
    public static Color TsCursorNormalColor;
    public static Color TsCursorNormalDisabledFrame;
    public static Color TsCursorNormalDisabledColor;
    public static Color TsCursorTouchedFrame;
    public static Color TsCursorTouchedColor;
    public static Color TsTimerMarkerColor;
    public static Color TsScaleBufferFullness;
    public static Color TsScaleFrame;
    public static Color TsScaleBackground;
    public static Color TsScaleDisabledBackground;
    public static Color TsScaleDisabledFrame;
    public static Color TsScaleMouseOverFrame;
    public static Color TsScaleMouseOverBackground;

    public static Color ClockColor;

    /// <summary>
    /// PopupBorderColor2 and EmptyListTextColor follow TsScaleFrame and MainColor live, so
    /// ApplyValue on those keys also changes them.
    /// </summary>
    public static Color PopupBorderColor2 => TsScaleFrame;

    public static Color EmptyListTextColor => MainColor;

    /// <summary>
    /// Asks the background manager on each read instead of storing a value, so this color is not
    /// part of SaveToText or ApplyValue.
    /// </summary>
    public static Color PopupMenuBackgroundColor => WFBackgroudManager.GetPopupMenuBackgroundColor();

    public static Color Transparent => Colors.Transparent;

    /// <summary>
    /// NearTransparentIfNeed returns the same fully transparent color as Transparent on every call.
    /// </summary>
    public static Color NearTransparentIfNeed => Colors.Transparent;

    public static Color Black => Colors.Black;
    public static Color White => Colors.White;
    public static Color Red => Colors.Red;
    public static Color Blue => Colors.Blue;

    /// <summary>
    /// AppBackgroundColor is given a value only here. ResetValues2 does not reset it and ApplyValue
    /// does not accept it.
    /// </summary>
    public static Color AppBackgroundColor = Colors.Gray;

    /// <summary>
    /// Picks a list row background by priority: pressed, then selected (only while the
    /// remote-control flag is set), then marked, then transparent. Example: a row that is both
    /// pressed and marked gets PressedColor. A selected, marked row without the flag gets
    /// PlaybackChannelMarkInList.
    /// </summary>
    public static Color GetListItemColor(bool isPressed, bool isSelected, bool isMarked)
    {
        if (isPressed)
        {
            return PressedColor;
        }
        // The bitwise & evaluates both operands, and both must be true for the focus color to
        // apply. With only mouse or touch input, selection alone never colors the row.
        if (UIC.Managers.InputTypeManager.bRcPressent & isSelected)
        {
            return FocusedColor;
        }
        if (isMarked)
        {
            return PlaybackChannelMarkInList;
        }
        return Transparent;
    }




    /// <summary>
    /// Adjusts only FocusedColor and VolumeBackground for contrast mode, then republishes the list
    /// colors. The other colors keep whatever ResetValues2 or ApplyValue left in them.
    /// </summary>
    public static void OnColorScheme(bool blackOrGray, bool hiContrast, bool isWhiteBackground)
    {
        // In skin mode the method leaves before UpdateListStateValues as well, so the list widgets
        // keep their current colors too.
        if (TALSALIA.Managers.SkinManager.g_bSkinMode)//do not change color in skin mode
        {
            return;
        }

        // blackOrGray only matters in high-contrast mode, where it selects between the two private
        // focus colors. The volume background in that mode gets a larger last argument to FromRgba
        // than in normal mode.
        if (hiContrast)
        {
            FocusedColor = blackOrGray ? FocusedColorForBlack : FocusedColorForColor;
            VolumeBackground = ColorConv.FromRgba(0xFF, 0xFF, 0xFF, 120);
        }
        else
        {
            // Outside high contrast, the focus color is the same fixed value whatever blackOrGray
            // is.
            FocusedColor = ColorConv.FromUint(0x80707070);
            VolumeBackground = ColorConv.FromRgba(0xFF, 0xFF, 0xFF, 60);
        }
        // Without this call the list widgets would keep the previous FocusedColor, because they
        // read their own copies in ListStateAndBackground.
        UpdateListStateValues();
    }

    /// <summary>
    /// Writes one "name=hex" line, using the text from Color.ToHex. This is the format that a
    /// loader would split and pass to ApplyValue.
    /// </summary>
    private static void AddLine(List<string> text, string name, Color c)
    {
        string s = string.Format("{0}={1}", name, c.ToHex());
        text.Add(s);
    }

    /// <summary>
    /// Appends the palette to the caller's list and does not clear it first. Each key written here
    /// has a matching case in ApplyValue, so loading the saved text restores these fields.
    /// </summary>
    public static void SaveToText(List<string> text)
    {
        // The "#colors" header line and the empty lines between groups are part of the output;
        // ApplyValue has no case for either.
        text.Add("#colors");
        AddLine(text, "MainColor", MainColor);
        AddLine(text, "DisabledMainColor", DisabledMainColor);
        AddLine(text, "SecondColor", SecondColor);
        AddLine(text, "ThirdColor", ThirdColor);
        AddLine(text, "ErrorColor", ErrorColor);

        text.Add("");
        AddLine(text, "ProgressBarBackground", ProgressBarBackground);
        AddLine(text, "ProgressBarForeground", ProgressBarForeground);

        AddLine(text, "OSDTimeshiftBackground", OSDTimeshiftBackground);
        AddLine(text, "OSDTextInfoBackground", OSDTextInfoBackground);
        AddLine(text, "OSDStateInChannelInfoBackground", OSDStateInChannelInfoBackground);
        AddLine(text, "VolumeBackgroundInMuteState", VolumeBackgroundInMuteState);

        AddLine(text, "VolumeFrameInMute", VolumeFrameInMute);
        AddLine(text, "VolumeBackground", VolumeBackground);
        AddLine(text, "VolumeFrame", VolumeFrame);
        AddLine(text, "VolumeValueBackground", VolumeValueBackground);

        text.Add("");
        AddLine(text, "FocusedColor", FocusedColor);

        text.Add("");
        AddLine(text, "PressedColor", PressedColor);
        AddLine(text, "MouseOverColor", MouseOverColor);
        AddLine(text, "ButtonBackColor", ButtonBackColor);
        AddLine(text, "TextButtonBackground", TextButtonBackground);

        text.Add("");
        AddLine(text, "CurrentTimeLineInEpgGrid", CurrentTimeLineInEpgGrid);
        AddLine(text, "PopupDialogCaption", PopupDialogCaption);
        AddLine(text, "PlaybackChannelMarkInList", PlaybackChannelMarkInList);

        text.Add("");
        AddLine(text, "EpgPanelBackground", EpgPanelBackground);
        AddLine(text, "RadioButtonsPanel", RadioButtonsPanel);
        AddLine(text, "RadioTopPanel", RadioTopPanel);

        text.Add("");
        AddLine(text, "EditorBackColor", EditorBackColor);
        // The keys spelled "EditorDisabed..." are matched with the same spelling in ApplyValue.
        // Renaming the key on only one side would stop saved values from loading.
        AddLine(text, "EditorDisabedBackColor", EditorDisabledBackColor);
        AddLine(text, "EditorDisabedTextColor", EditorDisabledTextColor);
        AddLine(text, "EditorTextColor", EditorTextColor);

        text.Add("");
        AddLine(text, "epg_day_header_back_color", epg_day_header_back_color);
        AddLine(text, "epg_archive_mark_color", epg_archive_mark_color);
        AddLine(text, "epg_list_record_mark_color", epg_list_record_mark_color);
        AddLine(text, "epg_list_reminder_mark_color", epg_list_reminder_mark_color);
        AddLine(text, "epg_grid_record_mark_color", epg_grid_record_mark_color);
        AddLine(text, "epg_grid_reminder_mark_color", epg_grid_reminder_mark_color);
        AddLine(text, "epg_special_mark", epg_special_mark);

        AddLine(text, "portret_epg_div_color", portret_epg_div_color);

        AddLine(text, "GoodSignalColor", GoodSignalColor);
        // BadSignalColor is saved under the key "BadSignalIndicator", and ApplyValue maps that key
        // back to the same field.
        AddLine(text, "BadSignalIndicator", BadSignalColor);

        text.Add("");
        AddLine(text, "TsCursorNormalFrame", TsCursorNormalFrame);
        AddLine(text, "TsCursorNormalColor", TsCursorNormalColor);
        AddLine(text, "TsCursorNormalDisabledFrame", TsCursorNormalDisabledFrame);
        AddLine(text, "TsCursorNormalDisabledColor", TsCursorNormalDisabledColor);
        AddLine(text, "TsCursorTouchedFrame", TsCursorTouchedFrame);
        AddLine(text, "TsCursorTouchedColor", TsCursorTouchedColor);
        AddLine(text, "TsTimerMarkerColor", TsTimerMarkerColor);
        AddLine(text, "TsScaleBufferFullness", TsScaleBufferFullness);
        AddLine(text, "TsScaleFrame", TsScaleFrame);
        AddLine(text, "TsScaleBackground", TsScaleBackground);
        AddLine(text, "TsScaleDisabledBackground", TsScaleDisabledBackground);
        AddLine(text, "TsScaleDisabledFrame", TsScaleDisabledFrame);
        AddLine(text, "TsScaleMouseOverFrame", TsScaleMouseOverFrame);
        AddLine(text, "TsScaleMouseOverBackground", TsScaleMouseOverBackground);
        // TsScaleMouseOverBackground is written on two lines with the same key. Loading both lines
        // assigns the same value twice.
        AddLine(text, "TsScaleMouseOverBackground", TsScaleMouseOverBackground);

        text.Add("");
        AddLine(text, "ClockColor", ClockColor);
    }

    /// <summary>
    /// Assigns the built-in palette. Only MainColor, SecondColor, ThirdColor, DisabledMainColor and
    /// MouseOverColor depend on isWhiteBack; PressedColor gets the same value in both branches, and
    /// everything after the if/else is shared.
    /// </summary>
    public static void ResetValues2(bool isWhiteBack)
    {
        if (isWhiteBack)
        {
            DisabledMainColor = ColorConv.FromRgba(96, 96, 96, 160);
            MainColor = ColorConv.FromRgba(0, 0, 0, 255);
            SecondColor = ColorConv.FromRgba(0, 0, 0, 255);
            ThirdColor = ColorConv.FromRgba(0, 0, 0, 255);
            PressedColor = ColorConv.FromUint(0x80AAAAAA);
            MouseOverColor = ColorConv.FromUint(0xDFAAAAAA);
        }
        else
        {
            DisabledMainColor = ColorConv.FromRgba(160, 160, 160, 160);
            MainColor = ColorConv.FromRgba(255, 255, 255, 255);
            SecondColor = ColorConv.FromRgba(255, 255, 255, 208);
            ThirdColor = ColorConv.FromRgba(255, 255, 255, 160);
            PressedColor = ColorConv.FromUint(0x80AAAAAA);
            MouseOverColor = ColorConv.FromUint(0x20AAAAAA);
        }
        // From here on the defaults do not depend on the background, including FocusedColor, which
        // is set from 0x00000000 and can be replaced later by OnColorScheme.
        ErrorColor = ColorConv.FromRgba(255, 0, 0, 255);
        ProgressBarForeground = ColorConv.FromRgba(255, 255, 255, 255);
        ScannerMark2 = ColorConv.FromRgba(255, 255, 255, 30);

        ProgressBarBackground = ColorConv.FromUint(0x80808080);
        // FromTransparency(0.2) is the shared default for several panel and caption backgrounds,
        // so they start out identical and differ only after ApplyValue.
        OSDTimeshiftBackground = ColorConv.FromTransparency(0.2);
        OSDTextInfoBackground = ColorConv.FromTransparency(0.2);
        OSDStateInChannelInfoBackground = ColorConv.FromTransparency(0.2);
        VolumeBackgroundInMuteState = ColorConv.FromUint(0x10FFFFFF);
        VolumeFrameInMute = ColorConv.FromUint(0x40FFFFFF);
        VolumeBackground = Transparent;
        VolumeFrame = ColorConv.FromUint(0xD0FFFFFF);
        VolumeValueBackground = ColorConv.FromUint(0xA0FFFFFF);
        FocusedColor = ColorConv.FromUint(0x00000000);
        ActiveButNotFocusedColor = ColorConv.FromUint(0x60404040);
        ButtonBackColor = ColorConv.FromRgba(0, 0, 0, 64);
        TextButtonBackground = ColorConv.FromTransparency(0.2);
        CurrentTimeLineInEpgGrid = ColorConv.FromUint(0x80FFFFFF);
        DebugTransparent20 = ColorConv.FromTransparency(0.2);
        PopupDialogCaption = ColorConv.FromTransparency(0.2);
        PopupDarkBackgroundOfOtherPartOfScreen = ColorConv.FromRgba(0, 0, 0, 150); ;
        PlaybackChannelMarkInList = ColorConv.FromTransparency(0.2);
        EpgPanelBackground = ColorConv.FromTransparency(0.2);
        RadioButtonsPanel = ColorConv.FromTransparency(0.1);
        RadioTopPanel = ColorConv.FromTransparency(0.2);
        EditorBackColor = Colors.White;
        EditorDisabledBackColor = Colors.Gray;
        EditorDisabledTextColor = Colors.Black;
        EditorTextColor = Colors.Black;
        epg_day_header_back_color = ColorConv.FromUint(0x40AAAAAA);
        epg_archive_mark_color = ColorConv.FromUint(0x80AAAAAA);
        epg_list_record_mark_color = ColorConv.FromUint(0x80FF0000);
        epg_list_reminder_mark_color = ColorConv.FromUint(0x8000FF00);
        epg_grid_record_mark_color = ColorConv.FromUint(0x20FF0000);
        epg_grid_reminder_mark_color = ColorConv.FromUint(0x2000FF00);
        epg_grid_rect_color = ColorConv.FromUint(0x30000000);
        epg_special_mark = ColorConv.FromUint(0x10FFFFFF);
        portret_epg_div_color = Colors.White;
        GoodSignalColor = Colors.Green;
        BadSignalColor = Colors.Red;
        //==========
        TsCursorNormalFrame = Transparent;
        // The time-shift cursor, scale and clock colors below read MainColor, ThirdColor,
        // DisabledMainColor and TsScaleBackground, which are assigned earlier in this method.
        // Moving these lines above those assignments would make them read the previous call's
        // values instead.
        TsCursorTouchedColor = Transparent;
        TsCursorNormalColor = MainColor;
        TsCursorNormalDisabledFrame = DisabledMainColor;
        TsCursorNormalDisabledColor = DisabledMainColor;
        TsCursorTouchedFrame = MainColor;
        TsTimerMarkerColor = ThirdColor;
        TsScaleBufferFullness = ColorConv.FromRgba(255, 255, 255, 80);
        TsScaleFrame = ColorConv.FromRgba(255, 255, 255, 64);
        TsScaleBackground = ColorConv.FromRgba(255, 255, 255, 16);
        TsScaleDisabledBackground = ColorConv.FromRgba(255, 255, 255, 16);
        TsScaleDisabledFrame = DisabledMainColor;
        TsScaleMouseOverFrame = ColorConv.FromRgba(255, 255, 255, 128);
        TsScaleMouseOverBackground = TsScaleBackground;
        //======
        ClockColor = ThirdColor;
    }
    /// <summary>
    /// Copies the palette fields into the static fields of ListStateAndBackground, which list
    /// rendering reads. ApplyValue and ResetValues2 do not call it, so after either one this must
    /// run before lists show the new values.
    /// </summary>
    public static void UpdateListStateValues()
    {
        UIC.UIElementModels.List.ListStateAndBackground.MouseOverColor = MouseOverColor;
        UIC.UIElementModels.List.ListStateAndBackground.PressedColor = PressedColor;
        UIC.UIElementModels.List.ListStateAndBackground.FocusedColor = FocusedColor;
        UIC.UIElementModels.List.ListStateAndBackground.ActiveButNotFocusedColor = ActiveButNotFocusedColor;
        // Under their list names, the EPG special mark becomes the list mark color and the EPG
        // day-header color becomes the group folder color.
        UIC.UIElementModels.List.ListStateAndBackground.MarkColor = epg_special_mark;
        UIC.UIElementModels.List.ListStateAndBackground.GroupFolderColor = epg_day_header_back_color;
        UIC.UIElementModels.List.ListStateAndBackground.TransparentColor = Transparent;
        UIC.UIElementModels.List.ListStateAndBackground.FocusedColor = FocusedColor;
    }

    /// <summary>
    /// Applies one saved "name=hex" pair. It returns true when the name is a known key and false
    /// otherwise, so a caller can skip unknown lines or hand them to another table.
    /// </summary>
    public static bool ApplyValue(string name, string value)
    {
        // Matching is exact and case-sensitive. A key with different case or extra spaces falls
        // through to false, and no field changes.
        switch (name)
        {
            case "MainColor":
                MainColor = ColorConv.FromHex(value);
                return true;
            case "DisabledMainColor":
                DisabledMainColor = ColorConv.FromHex(value);
                return true;
            case "SecondColor":
                SecondColor = ColorConv.FromHex(value);
                return true;
            case "ThirdColor":
                ThirdColor = ColorConv.FromHex(value);
                return true;
            case "ErrorColor":
                ErrorColor = ColorConv.FromHex(value);
                return true;

            case "ProgressBarForeground":
                ProgressBarForeground = ColorConv.FromHex(value);
                return true;
            case "ProgressBarBackground":
                ProgressBarBackground = ColorConv.FromHex(value);
                return true;

            case "OSDTimeshiftBackground":
                OSDTimeshiftBackground = ColorConv.FromHex(value);
                return true;
            case "OSDTextInfoBackground":
                OSDTextInfoBackground = ColorConv.FromHex(value);
                return true;
            case "OSDStateInChannelInfoBackground":
                OSDStateInChannelInfoBackground = ColorConv.FromHex(value);
                return true;
            case "VolumeBackgroundInMuteState":
                VolumeBackgroundInMuteState = ColorConv.FromHex(value);
                return true;
            case "VolumeFrameInMute":
                VolumeFrameInMute = ColorConv.FromHex(value);
                return true;
            case "VolumeBackground":
                VolumeBackground = ColorConv.FromHex(value);
                return true;
            case "VolumeFrame":
                VolumeFrame = ColorConv.FromHex(value);
                return true;
            case "VolumeValueBackground":
                VolumeValueBackground = ColorConv.FromHex(value);
                return true;

            case "FocusedColor":
                FocusedColor = ColorConv.FromHex(value);
                return true;
            case "ActiveButNotFocusedColor":
                ActiveButNotFocusedColor = ColorConv.FromHex(value);
                return true;

            case "PressedColor":
                PressedColor = ColorConv.FromHex(value);
                return true;
            case "MouseOverColor":
                MouseOverColor = ColorConv.FromHex(value);
                return true;
            case "ButtonBackColor":
                ButtonBackColor = ColorConv.FromHex(value);
                return true;
            case "TextButtonBackground":
                TextButtonBackground = ColorConv.FromHex(value);
                return true;

            case "CurrentTimeLineInEpgGrid":
                CurrentTimeLineInEpgGrid = ColorConv.FromHex(value);
                return true;
            case "PopupDialogCaption":
                PopupDialogCaption = ColorConv.FromHex(value);
                return true;

            case "PlaybackChannelMarkInList":
                PlaybackChannelMarkInList = ColorConv.FromHex(value);
                return true;
            case "EpgPanelBackground":
                EpgPanelBackground = ColorConv.FromHex(value);
                return true;
            case "RadioButtonsPanel":
                RadioButtonsPanel = ColorConv.FromHex(value);
                return true;
            case "RadioTopPanel":
                RadioTopPanel = ColorConv.FromHex(value);
                return true;

            case "EditorBackColor":
                EditorBackColor = ColorConv.FromHex(value);
                return true;
            // These keys keep the spelling SaveToText writes, so a file saved by this class loads
            // back into EditorDisabledBackColor and EditorDisabledTextColor.
            case "EditorDisabedBackColor":
                EditorDisabledBackColor = ColorConv.FromHex(value);
                return true;
            case "EditorDisabedTextColor":
                EditorDisabledTextColor = ColorConv.FromHex(value);
                return true;
            case "EditorTextColor":
                EditorTextColor = ColorConv.FromHex(value);
                return true;

            case "epg_day_header_back_color":
                epg_day_header_back_color = ColorConv.FromHex(value);
                return true;
            case "epg_archive_mark_color":
                epg_archive_mark_color = ColorConv.FromHex(value);
                return true;
            case "epg_list_record_mark_color":
                epg_list_record_mark_color = ColorConv.FromHex(value);
                return true;
            case "epg_list_reminder_mark_color":
                epg_list_reminder_mark_color = ColorConv.FromHex(value);
                return true;
            case "epg_grid_record_mark_color":
                epg_grid_record_mark_color = ColorConv.FromHex(value);
                return true;
            case "epg_grid_reminder_mark_color":
                epg_grid_reminder_mark_color = ColorConv.FromHex(value);
                return true;
            case "epg_special_mark":
                epg_special_mark = ColorConv.FromHex(value);
                return true;

            case "portret_epg_div_color":
                portret_epg_div_color = ColorConv.FromHex(value);
                return true;

            case "GoodSignalColor":
                GoodSignalColor = ColorConv.FromHex(value);
                return true;
            // The saved key for BadSignalColor is "BadSignalIndicator", not the field name,
            // matching SaveToText.
            case "BadSignalIndicator":
                BadSignalColor = ColorConv.FromHex(value);
                return true;

            case "TsCursorNormalFrame":
                TsCursorNormalFrame = ColorConv.FromHex(value);
                return true;
            case "TsCursorNormalColor":
                TsCursorNormalColor = ColorConv.FromHex(value);
                return true;
            case "TsCursorNormalDisabledFrame":
                TsCursorNormalDisabledFrame = ColorConv.FromHex(value);
                return true;
            case "TsCursorNormalDisabledColor":
                TsCursorNormalDisabledColor = ColorConv.FromHex(value);
                return true;
            case "TsCursorTouchedFrame":
                TsCursorTouchedFrame = ColorConv.FromHex(value);
                return true;
            case "TsCursorTouchedColor":
                TsCursorTouchedColor = ColorConv.FromHex(value);
                return true;
            case "TsTimerMarkerColor":
                TsTimerMarkerColor = ColorConv.FromHex(value);
                return true;
            case "TsScaleBufferFullness":
                TsScaleBufferFullness = ColorConv.FromHex(value);
                return true;
            case "TsScaleFrame":
                TsScaleFrame = ColorConv.FromHex(value);
                return true;
            case "TsScaleBackground":
                TsScaleBackground = ColorConv.FromHex(value);
                return true;
            case "TsScaleDisabledBackground":
                TsScaleDisabledBackground = ColorConv.FromHex(value);
                return true;
            case "TsScaleDisabledFrame":
                TsScaleDisabledFrame = ColorConv.FromHex(value);
                return true;
            case "TsScaleMouseOverFrame":
                TsScaleMouseOverFrame = ColorConv.FromHex(value);
                return true;
            case "TsScaleMouseOverBackground":
                TsScaleMouseOverBackground = ColorConv.FromHex(value);
                return true;

            case "ClockColor":
                ClockColor = ColorConv.FromHex(value);
                return true;
        }
        // A false return means no field was touched. Of the name=value lines SaveToText writes,
        // every key is handled above.
        return false;
    }

    /// <summary>
    /// Chooses the mark for an EPG list item by priority: reminder, then recording, then archive,
    /// then transparent. Example: an event that is both a reminder and in the archive gets
    /// epg_list_reminder_mark_color. These are the list colors; the grid variants are not used
    /// here.
    /// </summary>
    public static Color GetEpgRightMarkColor(EpgEventItemModel model)
    {
        // The record intervals come from the list model shared by all items of that list, not from
        // the item itself.
        var iSchedulerTimeIntervals = model._ListModel.ItemsList.RecordIntervals;
        if (iSchedulerTimeIntervals != null)
        {
            // Checking reminders before recordings decides the color when one event has both
            // tasks.
            if (iSchedulerTimeIntervals.IsReminderTask(model._Event))
            {
                return epg_list_reminder_mark_color;
            }
            if (iSchedulerTimeIntervals.IsRecordTask(model._Event))
            {
                return epg_list_record_mark_color;
            }
        }
        // The archive check needs an EPG channel. An item with a null EpgChannel skips it and ends
        // up transparent unless a scheduler task matched.
        if (model.EpgChannel != null && model._ListModel.IsArchive(model.EpgChannel.OrigenalChannel, model._Event))
        {
            return epg_archive_mark_color;
        }
        return MyColors.Transparent;
    }

}




// файл просто объединяет набор полей в единую таблицу
internal class OSDValues
{
    /// <summary>
    /// Channel-info logo margins. Top, bottom and right are read from the current UIC.Dimentions
    /// values on every access, while LogoMarginLeft is a plain field.
    /// </summary>
    internal class ChInfo
    {
        /// <summary>
        /// LogoMarginLeft is 0 until some code assigns it, because static double fields start at
        /// zero.
        /// </summary>
        public static double LogoMarginLeft;

        public static double LogoMarginTop => UIC.Dimentions.ChannelsItemsBorderDip;

        public static double LogoMarginBottom => UIC.Dimentions.ChannelsItemsBorderDip;

        public static double LogoMarginRight => UIC.Dimentions.LeftRightBorder;


    }
    /// <summary>
    /// Subtitle layout limits: a default line width in characters and a cap on subtitle font size.
    /// </summary>
    internal class Subtitles
    {
        public const int SUBS_DEFAULT_CHARS_PER_LINE = 40;
        /// <summary>
        /// The minimum character count for font calculation is tied to the default line width, so
        /// changing SUBS_DEFAULT_CHARS_PER_LINE changes both values.
        /// </summary>
        public const int SUBS_MIN_CHARS_FOR_FONT_CALC = SUBS_DEFAULT_CHARS_PER_LINE;

        /// <summary>
        /// Recomputed on each read from the current extra-large font size and the user's subtitle
        /// scale. Example: with Font_ExtraLarge 20 and SubtitlesScale 1.0 this gives 20 × 2.5 × 1.0
        /// = 50, and with a scale of 0.8 it gives 40.
        /// </summary>
        public static double MaxSubtitlesSize => UIC.Dimentions.Font_ExtraLarge * 2.5 * TALSALIA.Engines.Settings.AVSettings.SubtitlesScale;

    }
}
