/*
 * Setters through which the channel info panel fills its view: caption, transponder line, format
 * or error text, network state, recording details, current and next EPG texts, EPG duration and a
 * signal graph. Several setters hide their field when given empty text; other fields have separate
 * visibility switches.
 */
namespace UIC.OSD.GuideInfo
{
    public interface IUICChannelInfoView
    {
        double GetRootLayoutWidth();

        void SetChannelCaptionText(string caption, bool bLongCaptionMode);

        void SetTransponderInfoText(string txt);
        void SetTransponderInfoVisible(bool visible);

        /// <summary>
        /// isError switches between the error color and the normal format color.
        /// </summary>
        void SetChFormatOrErrorColor(bool isError);
        void SetChFormatOrErrorText(string txt, string tooltip);
        void SetChFormatOrErrorVisible(bool visible);

        void SetNetworkStateOrHintText(string txt);
        /// <summary>
        /// Unlike the setter above, this one also hides the field when the text is empty.
        /// </summary>
        void SetNetworkStateOrHintTextOrHideIfEmpty(string txt);
        void SetNetworkStateOrHintVisible(bool visible);

        void SetRecordInfoVisible(bool v);
        void SetRecordFileNameTextAndHideIfEmpty(string txt);
        void SetRecordedSizeTextAndHideIfEmpty(string txt);

        bool IsCurrentEpgVisible();
        void SetCurrentEpgCaptionTextAndHideIfEmpty(string s, string tooltip);
        void SetCurrentEpgDescriptionTextAndHideIfEmpty(string s, string tooltip);
        void SetCurrentEpgDescriptionMaxLines(int maxLines, bool bForceHide);

        void SetEpgDurationFrameVisible(bool v);
        void SetEpgDurationOrHide(string durationStr, int durationPercent);

        void SetEpgNextTextsOrHide(string next, string nextToolTip, string nextAfterNext, string nextAfterNextToolTip);
        void SetEpgNextMaxLines(int maxLines);
        /// <summary>
        /// отображение графика сигнала
        /// signal graph display
        /// </summary>
        void SetVisibleGraphChart(bool b);
        void RefreshGraphChart();
    }
}
