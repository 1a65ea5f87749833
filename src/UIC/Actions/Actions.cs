using System;

namespace UIC.Actions
{
    /// <summary>
    /// Действия
    /// Actions
    /// </summary>
    public enum EAction
    {
        None = 0,
        TogglePause = 1,
        TimeShiftLeft = 2,
        TimeShiftRight = 3,
        /// <summary>
        /// Values are not in declaration order; the numbers may be stored or sent, so keep each one
        /// as it is.
        /// </summary>
        TimeShiftStart = 42,
        TimeShiftEnd = 43,
        Stop = 4,
        VolumeUp = 5,
        VolumeDown = 6,
        Mute = 7,
        SwitchAudioTrack = 8,
        Subtitles = 9,
        SwitchRecord = 10,
        StartRecord = 11,
        StopRecord = 12,
        ChannelPlus = 13,
        ChannelMinus = 14,
        FavoriteStateSwitch = 26,
        ToggleDislike = 86,
        ToggleAdult = 92,
        LastChannel = 27,
        PIP = 44,
        ChannelProperties = 45,

        ZoomIn = 15,
        ZoomOut = 16,
        SwitchRatio = 17,
        SwitchLetterBox = 18,

        Guide = 19,
        ChannelInfo = 20,
        ContextMenu = 21,
        ChannelList = 22,
        Exit = 23,
        Sleep = 24,
        UpdateCurrentChannelList = 25,
        Teletext = 28,
        History = 29,
        ToFavoritesChannelList = 30,

        PageUp = 31,
        PageDown = 32,
        AppWindowFullScreen = 33,
        AppWindowWindowedFullScreen = 34,
        Back = 35,
        OK = 36,
        Up = 37,
        Down = 38,
        Left = 39,
        Right = 40,
        PowerOff = 41,

        //для интерфейса для просмотра web-страниц
        GuideDescriptionInfo = 47,
        SetChannelList = 48,

        /// <summary>
        /// The channel is given by id or by name.
        /// </summary>
        SetChannel = 49,//параметр id или name канала
        /// <summary>
        /// Creates an empty channel with no stream yet.
        /// </summary>
        NewChannel = 50, //создание пустого канала

        /// <summary>
        /// Plays a channel in the background without showing it.
        /// </summary>
        BackgroudChannel = 51, //фоновый просмотр канала
        BackgroudRecordChannel = 52, // фоновая запись канала



        Hibernate = 53,
        V3DSwapLR = 54,
        V3DParallaxPlus = 55,
        Switch3D = 56,
        Num = 57,

        TogglePIP = 68,

        ProgDVB_ChannelListGui = 69,
        ProgDVB_OSDMenu = 70,
        PlayFile = 71,

        /// <summary>
        /// Режим отображения "Нормальное окно / Полноэкранный режим"
        /// Display Mode "Normal Window / Full-Screen Mode"
        /// </summary>
        NormalWindowFullscreenMode = 72,

        /// <summary>
        /// Switches the app window to its TV-style mode.
        /// </summary>
        TvModeWindow = 74,

        Screenshot = 75,
        SubtitlesOnOff = 76,
        CancelRecord = 77,
        HistoryForward = 78,
        HistoryBack = 79,
        V3DParallaxMinus = 80,
        Zoom = 81,
        ProgDVBSwitch = 82,
        DownloadVOD = 83,

        /// <summary>
        /// Set pause state.
        /// If the state has been changed, the event OnSetPause.
        /// Event OnSetPause called even if the status has not changed.
        /// </summary>
        SetPause = 84,

        /// <summary>
        /// Set play state.
        /// If the state has been changed, the event OnSetPause.
        /// Event OnSetPause called even if the status has not changed.
        /// </summary>
        SetPlay = 85,

        AppWindowMaximization = 87, // app window maximize 
        AppWindowMinimization = 91, // app window minimize
        /// <summary>
        /// Picture-in-picture on mobile platforms; PIP and TogglePIP cover the desktop windows.
        /// </summary>
        AndroidPiP = 88, // picture in picture - for android and ios(ipad)(phone)
        BrightnessPlus = 89,  // increase the brightness of the screen
        BrightnessMinus = 90,

        /// <summary>
        /// Up/down keys over the video: the key that brings the next channel and the one that brings
        /// the previous one (Options.bNextChannelByUpKey picks which is which).
        /// </summary>
        NextChannel_OrVolumeDown = ChannelMinus,
        PrevChannel_OrVolumeUp = ChannelPlus,
    }

    /// <summary>
    /// Типы действий - группы действий
    /// Action Types - Action Groups
    /// </summary>    
    public enum EActionType
    {
        /// <summary>
        /// Groups actions, for example for key binding lists; the numbers are fixed values.
        /// </summary>
        None = 0,
        Cursor = 1,
        Numbers = 2,
        Sound = 3,
        Video = 4,
        Navigation = 5,
        ChangeChannel = 6,
        Service = 7,
        System = 8,
        Record = 9,
        
        Window = 10,
    }
}
