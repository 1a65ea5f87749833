/*
 * Declares one plain enum of option-control keys with implicit numbering.
 */
using NoPCL;
using UIC.DialogPanels;
using UIC.UIElementModels.CheckBox;
using static UIC.UIElementModels.Folder.BaseModel;

namespace UIC.UIElementModels
{
    /// <summary>
    /// Identifiers for option controls that IUIElementsFactory.CreateMeldaTraElement builds for a
    /// dialog panel.
    /// </summary>
    public enum EMeldaTraElements
    {
        /// <summary>
        /// Values follow declaration order from 0, so SingleClick is 0 and TooltipsGuide is 1.
        /// Inserting or reordering members shifts the number of every later member, and anything
        /// that stores or compares these keys as integers would then see different values.
        /// </summary>
        SingleClick, TooltipsGuide, Skin, Localization, TraybarCheck, TaskBarCheck, FontSize,
        SnapToDesktop, DisableScreenSaver,
        DetectVideoSize, HiQualityResize, MD_Display, MD_Mode, MuteMinization, OsdProgTVHint, OpenLogsFolder, RecoveryDialog,
        RestartAfterCrash2,
        SimpleOSDMode, LockTunerEveryCh, SendDiseqEveryCh,
        DisableCAM, MinSR, UsingNIT, ScanDelay, ScanWatchLabel, ScanPMT, ScanPAT,
        SchMode,
        D3Method, D3Swap, D3Parallax,
        ColorProfiles, ChWithoutPlayback, DualTuner,
        CloseChannelWhenFile, PipWindowSize,
        VideoRenderHint, VideoPostProcessorHint,
        SetParentPassword, ProgLauncherEnable, VideoClick
    }
}
