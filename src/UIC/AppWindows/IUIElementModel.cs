
namespace UIC.AppWindows
{   
    /// <summary>
    /// Tells how a Back press is handled: normally, without leaving the app, one menu level up, or
    /// normally while keeping an open message box.
    /// </summary>
    public enum EBackType
    {
        Normal,
        NotExit,
        UpToNextMenuLevel,
        NormalAndNoCloseMessageBox,
        /// <summary>back from a context menu to the channel list it was opened from</summary>
        Back_Context = UpToNextMenuLevel,
        /// <summary>back as the back key does</summary>
        Back_Arrow = Normal,
    }

    /// <summary>
    /// Names the button that closed a left-side dialog; Unknow means none could be determined.
    /// </summary>
    public enum ELeftSideDialogButton
    {
        Unknow,
        OK,
        Cancel,
        Custom,
        SecondCustom,
    }

    /// <summary>
    /// Простые команды
    /// Simple commands
    /// </summary>
    public enum EUICSimpleCommands
    {
         None,
         BackFocusToMenuPanel,
         Resize,
         FocusToLastItem,
         FocusToFirstItem,
         OpenStrictByMaskOrFirstItem,
         NoTasks,
         AnyTasks,
         /// <summary>the scheduler list became empty / got tasks (names used by the scheduler view)</summary>
         ScheduleTaskRemoved = NoTasks,
         ScheduleTaskAdded = AnyTasks,
         FavoritesSwitch,
         AdultSwitch,
         RefreshChannelList,
         UpdateListEditMode,
         Teletext_InitMenuAfterVideoPanel,
         Teletext_UpdateSubPages,
         Teletext_UpdateCodepageButton,
         /// <summary>
         /// Now and NowWithoutBeep differ only in the audible signal.
         /// </summary>
         Now,
        NowWithoutBeep,
        Focus,

         /// <summary>
         /// Search mode - search for a list of channels by criteria
         /// </summary>
        SearchMode,

        /// <summary>
        /// Disable channel search mode by criteria
        /// </summary>
        DisableSearchMode,
        Equalizer, //< команда для отображения эквалайзера >
        ApplyVisualization, // < команда применить настройки визуализации >

        /// <summary>
        /// command to enable timeshift
        /// </summary>
        Timeshift, 

        UpdateEpgAfterSetLanguage,
        UpdateSchedulerList,

        /// <summary>
        ///  The same as Not Strict Auto set, but forcibly resets the relationship of equivalence where the channels are not equal.
        /// </summary>
        Relation_StrictAutoSet,

        /// <summary>
        /// Strict auto-establish extremely equivalence - automatically establish extremely equivalence, 
        /// if one channel is the way of the other and vice versa. 
        /// </summary>
        Relation_NotStrictAutoSet,
        Relation_OffsetForAll,
        Relation_Reset,
        Relation_RelationsMode,
        Relation_TimeOffset,
        Epg_UpdateZoom,
        Epg_UpdateDescription,
        Teletext_Home,

        ///< отмена завершения записи
        ///< cancel finish record
        Cancel

    }

    public interface IUIKeyEvent
    {
        void IUIKeyEvent_OnRight();
        void IUIKeyEvent_OnLeft();
        void IUIKeyEvent_OnFocus();
    }

}
