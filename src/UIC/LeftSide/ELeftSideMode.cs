using System.Collections.Generic;
using System.Linq;

namespace UIC.LeftSide
{
    /// <summary>
    /// Which panel the left side shows. The high byte groups the modes: 0x1xx channel list, 0x2xx
    /// options, 0x3xx other panels.
    /// </summary>
    public enum ELeftSideMode
    {
        /// <summary>
        /// Unknow (0) differs from None (1): the state has not been set yet.
        /// </summary>
        Unknow = 0,
        None  = 1,
        /// <summary>
        /// A transient state between an open panel and None.
        /// </summary>
        NoneButHiding = 2, //текущее состояние - подготовка левой панели к скрытию 
                           //current state - preparation of the left panel to hide
        /// <summary>
        /// In a mode request: keep the left side as it is.
        /// </summary>
        NoChange = 3,
        
        // Список каналов tv/radio, 
        // HiddenEncrypted, Scrambled, Odd, Ghost,
        // Teletexr, Hide, Zero, Deleted, Other.
        ChannelList_TvRadio = 0x100,
        /// <summary>
        /// Other names of the channel list panel used by the playback code.
        /// </summary>
        TvChannels_teletext_zero = ChannelList_TvRadio,
        RadioChannels_teletext_zero = ChannelList_TvRadio,
        OtherSources = ChannelList_TvRadio,
        /// <summary>
        /// Mask for LeftSideMode.IsOptionsOrMenu: the channel list bit, which options pages lack
        /// and the other panels (0x3xx) share.
        /// </summary>
        __ChannelList_OR_Options = 0x100,


        /// <summary>
        /// Options pages are numbered in order from 0x200; add new ones at the end of the range.
        /// </summary>
        Options_UI = 0x200,
        Options_ChannelList = 0x201,
        Options_Controls = 0x202,
        Options_Controls_Bind = 0x203,
        Options_AudioParams = 0x204,
        Options_AudioCodecs = 0x205,
        Options_Subtitles = 0x206,
        Options_VideoGeo = 0x207,
        Options_VideoColor = 0x208,
        Options_VideoCodecs = 0x209,
        Options_Video3D = 0x20A,
        Options_Debug = 0x20B,
        Options_Player = 0x20C,
        Options_Codecs = 0x20D,
        Options_Timeshift = 0x20E,
        Options_Record = 0x20F,
        Options_Scanner = 0x210,
        Options_Scheduler = 0x211,
        Options_Debug_MediaCodecs = 0x212,
        Options_ProgDvbOsdOptions = 0x213,
        Options_ProgDvbGuide = 0x214,
        Options_ResetAppConfics = 0x215,
        Options_Network = 0x216,
        Options_AppData = 0x217,
        Options_ParentControl = 0x218,
        

        /// <summary>
        /// Numbers from 0x300 go up one by one; new panels take the next free value.
        /// </summary>
        TvSources = 0x300,

        ChannelList_Undelete = 0x301,
        ChannelList_Properties = 0x302,
        ChannelList_RemoveChannelsFromBase = 0x303,
        Menu = 0x304,

        ///< IPTV-настройки
        IPTV_Properties = 0x305,
        ///< IPTV-генератор URL
        IPTV_GenUrl = 0x306,
        ///< IPTV-панель аккаунта PelroFen
        IPTV_PelroFen = 0x307,
        IPTV_VodList = 0x308,
        IPTV_VodFilesFolder = 0x309,
        IPTV_Tricolor = 0x30A,
        IPTV_IptvOrg = 0x30B,

        ///< Мои папки
        LocalFolderProperties = 0x30C,

        ///< Менеджер Xtream
        XtreamCustom = 0x30D,

        ///< Менеджер DVBoverIP
        DVB_OverIP = 0x30E,

        ///< Менеджер m3u-шаблонов
        M3U_Template = 0x30F,

        ///< Менеджер OTT-Key
        OTTProperties = 0x310,

        ///< Менеджер LNB
        LnbProperties = 0x311,

        ///< Настройка списка сателлитных позиций
        SatPositionsProperties = 0x312,

        ///< Надстройка позиционера
        PositionerProperties = 0x313,

        ///< Менеджер DVBTuner
        DVBTunerProperties = 0x314,

        ////< Интерент ТВ
        InternetTVProperties = 0x315,

        ///< Меню настроек провайдера Youtube
        YoutubeProviderProperties  = 0x316,

        ///< Меню настроек плеера ProgMedia
        ProgMediaClientProperties = 0x317,

        ///< Меню с отображением статуса запросов библиотек
        UpdatingStatus = 0x318,

        ///< О программе
        AboutMe = 0x319,

        AppRegistration = 0x31A,

        ///< Благодарности
        AboutMe_Credits = 0x31B,

        DebugInfo2 = 0x31C,

        ///< Панел поиска каналов
        ChannelSearching = 0x31D,

        ///< Меню параметры поиска заново
        BlindSearchParams = 0x31E,
        

        Sat2IpProperties = 0x31F,

        SchedulerCommandsMenu = 0x320,
        ChannelsRelationsCommandMenu = 0x321,
        GlobalGuideLinks = 0x322,

        ///< Окно с надписью - ожидание загрузки списка
        /// Window with the inscription - waiting for the list to load
        WaitingUpdateOfList = 0x323,

        ///< Окно с надписью - ожидание сохранения данных
        /// Window with the inscription - waiting for the data to be saved
        WaitingSavingData = 0x324,

        TeletextMenu = 0x325,

        ///< Меню списков видеопотоков
        /// Video stream list menu
        VOD = 0x326,

        ///< Информация о видеопотоках
        /// Videostream information
        VODInfo = 0x327,

        ChFormatInfo = 0x328,
        
        /// <summary>
        /// From here on the panel numbers do not follow their topic, so search before reusing a
        /// value.
        /// </summary>
        ProgDVB_TvSourcesAdvanced = 0x329,
        ProgDVB_DoBack = 0x32A,
        ProgDVB_TvRecordFormatWmv = 0x32B,
        ///< Список транспондеров
        ProgDVB_TransponderList = 0x32C,
        Options_Modules = 0x32D,

        ProgDVB_Playback = 0x32E,
        ProgDVB_ChannelList = 0x32F,

        ProgDvb_ParentControl = 0x330,

        ProgDvb_PositionerCommandsDialog = 0x331,
        ChannelProperties = 0x332,
        
        ///Message about the appearance of a new version
        NewVersionNotify = 0x333,
        
        ///Message about the need to enter a login or password for authentication
        AccessAuthentication = 0x334,


        ///Start page - content loading preset selection
        PresetupOnFirstStart = 0x335,

        ///Left menu with a list of EPG on the current channel
        LeftMenuEpgList = 0x336,

        /// command 'download with installer' !!!
        DownloadInstaller = 0x337,

        ///channel call template
        OpenURL = 0x338,

        ///Channel renaming
        Rename = 0x339,

        ///Parent control
        ParentControl = 0x33A,

        ///Fill in the missing password
        AskPassword = 0x33B,

        ///< Программирование кнопки
        LearnKey = 0x33C,

        ///< Настройки задания в планировщик
        SchedulerTask = 0x33D,

        /// <summary>
        /// Панель свойств напоминания
        /// Reminder properties panel
        /// </summary>
        ReminderPropertiesTask = 0x33E,
        /// <summary>editors of a scheduler task by its type: record tasks, other tasks</summary>
        SchedulerItemEditRecEvent = SchedulerTask,
        SchedulerItemEditRecCurrentEvent = ReminderPropertiesTask,

        /// <summary>
        /// Panel shown when a reminder becomes due.
        /// </summary>
        DoReminder = 0x33F,

        ///< balance check result form
        MessageBox = 0x340,
        SleepTimer = 0x341,
        PurchasesDlg = 0x342,

        DownloadSkin = 0x343,
        RecordingInfoDlg = 0x344,
        RecordingEditDlg = 0x345,
        MMTV_AppOptions = 0x346,
        MMTV_VODSearch = 0x347,
        MMTV_SpeedTest2 = 0x348,
        /// <summary>
        /// The last value used is 0x349; the next panel would take 0x34A.
        /// </summary>
        MMTV_ChannelNumberPopup = 0x349,
        /// <summary>
        /// Xtream Codes source pages: the custom one (its hosts preset), the one where the user gives the panel's server.
        /// </summary>
        IPTV_XtreamCodes = 0x34A,
        Xtream_IptvOrgPrototype_IPTV_Xtream = 0x34B,
    }

    /// <summary>
    /// Which menu a menu panel shows; the values are implicit, so inserting an item shifts every
    /// later one.
    /// </summary>
    public enum EMenuMode
    {
        None,
        MainMenu,
        TopMainMenu,
        ChannelContext,
        ChannelContext_Edit,
        ChannelContext_Playback, ///< Контекстное меню проигрывателя -> кнопка Playback (в app-окне)
        ChannelListContext,
        ListOfChannelList,
        ChannelFolderContext,
        HistoryContext,
        ChannelSubStreams,
        ChannelSubtitles,
        EpgLanguage,
        Video2,
        Audio,
        AudioStreams,
        Ratio,
        LetterBox,
        ChannelList_RatioForAll,
        ChannelList_SortBy,
        ChannelList_GroupBy2,
        ChannelList_Numbers,
        ChannelList_LogoStyle,
        ChannelList_DislikedFunctions,
        /// <summary>
        /// Menu opened by a long press on a channel.
        /// </summary>
        ChannelLongPressMenu,
        EpgToolsMenu_List,
        EpgToolsMenu_ShortList_OnlyForEvent,
        EpgToolsMenu_Grid,
        OptionsRoot, ///< Основное меню настроек - параметры муль тимедиа, параметры интерфейса, визуализация and tc...
        EpgGridZoom,
        EpgGridStyle,

        CustomSubMenu1, ///< Пользовательский подраздел 
        CustomSubMenu2, ///< Пользовательский подраздел 
        CustomSubMenu3, ///< Пользовательский подраздел 

        MultiFavoritesList, ///< Список мульти-избранного
        MultiFavoritesRenameList, ///< Список (выбор) мульти-избранного для переименования

        /// <summary>
        /// Список свойств воспроизведения (кодеков)
        /// List of playback properties (codecs)
        /// </summary>
        WinGraphCodecList,
        PluginsListMenu, ///< Список ProgTV-плагинов
        TeletextLanguages, ///< The list of languages available in the teletext channel

        /// <summary>
        /// Меню каналов для запуска видеофильмов
        /// Channel menu to launch videos
        /// </summary>
        VodMenu,

        /// <summary>
        /// списки провайдеров из TvSources-меню
        /// provider lists from the TvSources menu
        /// </summary>
        Fake_TvSources,

        /// <summary>
        /// Этот вариант использовать не нужно всегда надо задавать параметр  
        /// GuiParams.menuModeEx_param2 (MenuMode param2) и добавлять внешний код,
        /// который подробно опишет тип вывода - для чего?
        /// 
        /// 1. В разных интерфейсах данные в MenuMode отображаются по-разному.
        ///    Например: 
        ///     ListOfChannelList - FileManger  - список всех карт-накопителей
        ///     ListOfChannelList - OptionsMenu - список форматов каналов
        ///     
        /// 2. Если внешний код не указывает конкретный тип вывода (отображения данных), 
        /// то результат будет непредсказуемый   
        /// 
        /// 3. Нужно понимать, что этот параметр не стандартизирован, поэтому для дизайна android-интерфейса 
        /// может потребоваться задать дополнительные параметры:
        ///  HeaderLayout - тип шапки
        ///  BodyLayout - тип списка
        ///  
        /// </summary>
        RESERVED_FOR_SUBLIST_IN_PARAM2,

        /// <summary>
        /// Submenus of the view direction (VOD menu: opening up from the header, down elsewhere).
        /// </summary>
        DirectionUp,
        DirectionDown,
        /// <summary>
        /// The main menu opened from a key or remote (not from the GUI button).
        /// </summary>
        MainMenu_Opened2 = MainMenu,
    }
}
