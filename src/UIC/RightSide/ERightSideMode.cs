namespace UIC.RightSide
{
    /// <summary>
    /// Selects which content the right-hand panel shows.
    /// </summary>
    public enum ERightSideMode
    {
        /// <summary>
        /// Unknow is the first member, so it is the default value of the enum.
        /// </summary>
        Unknow,
        NoneNone, NoneExtOrRadio, NoneExt2,
        EPG_GridNormal, EPG_GridTV, EPG_List,
        ChannelsRelations, Scheduler,
        Teletext,
        Video2,
        RadioOnRight,
        RadioOnTop2,
        /// <summary>
        /// NoChange sits among the real modes, so code that switches on this enum must handle it as
        /// well.
        /// </summary>
        NoChange,
        RightOptions,
        /// <summary>
        /// Has its own mode, separate from the normal panels, for picture-in-picture on Android.
        /// </summary>
        SmallestInfoForAndroidPiP,
        VOD_Info,
        /// <summary>
        /// The MMTV_ members from here down form one group of modes with a shared prefix.
        /// </summary>
        MMTV_RootMenu,
        MMTV_ChannelList,
        MMTV_OTTProperties,
        MMTV_OptionsParentControl,
        MMTV_Films,
        MMTV_Films_Theaters,
        MMTV_AccountInfo,
        MMTV_AppOptions,
        MMTV_SpeedTest,
        /// <summary>
        /// Other video sizes and states that callers test for; nothing here switches to them.
        /// </summary>
        Video, Video3, Video4, VideoBigPlus, None, NoneDemo, ChannelList,
        /// <summary>
        /// Other names of the radio and guide layouts: landscape radio beside the list, portrait
        /// radio above it, the normal and the TV-style grid.
        /// </summary>
        Radio = RadioOnRight, RadioOnLeft = RadioOnRight,
        RadioOnBottom = RadioOnTop2, RadioOnBottom2 = RadioOnTop2,
        EPG_Grid = EPG_GridNormal, EPG_GridLarge = EPG_GridTV,
    }
}
