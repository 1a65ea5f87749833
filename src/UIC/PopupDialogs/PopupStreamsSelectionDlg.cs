using UIC.LeftSide;

namespace UIC.PopupDialogs
{
    /// <summary>
    /// Lets the user pick the audio track, sub-stream or subtitles of the playing channel (the
    /// lists of the playback menus, opened in the playback window).
    /// </summary>
    public static class PopupStreamsSelectionDlg
    {
        static void Show(EMenuMode mode)
        {
            var w = AppWindows.AppWindowsManager.PlaybackWindow ?? AppWindows.AppWindowsManager.CurrentWindow;
            w?.IUIMainApi_DoContextMenu(MenuEventParams.FromBindKey(), mode);
        }
        public static void ShowAudioListDialog()
        {
            Show(EMenuMode.AudioStreams);
        }
        public static void ShowSubStreamsListDialog()
        {
            Show(EMenuMode.ChannelSubStreams);
        }
        public static void ShowsubtitlesListDialog()
        {
            Show(EMenuMode.ChannelSubtitles);
        }
    }
}
