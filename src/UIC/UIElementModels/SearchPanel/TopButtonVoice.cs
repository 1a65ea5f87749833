/*
 * The microphone button of the search bar. Clicking it starts speech-to-text for the owning
 * SearchTextPanelModel2 and stops any recognition already running first.
 */
using UIC.Managers;
using UIC.ChannelList.Search;
using UIC.Managers;
using UIC.LeftSide;
using UIC.RightSide;
using static TALSALIA.Loc;

using UIC.Actions;
using UIC.UIElementModels.TopButtons;

namespace UIC.UIElementModels.SearchPanel
{
    // Обычно имеет два режима : для голосового поиска и распознавания ввода
    public class TopButtonVoice : TopButtonBase
    {
        private SearchTextPanelModel2 _SearchTextPanelModel;

        public TopButtonVoice(IGroup group, TopButtonsParams prms, SearchTextPanelModel2 stp)
            : base(group, prms)
        {
            _SearchTextPanelModel = stp;
            // Starts disabled. Its flag is then recomputed by OnUpdateVisible, by
            // SetVoiceSearchModeForTextBox and by final recognition results.
            _bEnabled = false;
        }

        public override string GetImageName()
        {
            return "menu_mic";
        }

        public override string GetToolTipText()
        {
            return g.GetString("Speak now");
        }

        protected override bool IsForceVisible()
        {
            return true;
        }

        public override void OnClick()
        {
            // A running recognition is stopped first, so only one request is active at a time.
            if (VoiceManager._m.InProcess)
            {
                VoiceManager._m.Stop();
            }
            VoiceManager._m.RequestVoiceToText( _SearchTextPanelModel);
        }

        public void  OnVoiceRecognizedText(VoiceManager.ERecognizedResult result)
        {
            // Only a final result that is not an error re-enables the button; Error and
            // Intermediate results leave it unchanged.
            if (result != VoiceManager.ERecognizedResult.Error &&
                result != VoiceManager.ERecognizedResult.Intermediate)
            {
                _bEnabled = true;
                ApplyVisible();
            }
        }

        public void SetVoiceSearchModeForTextBox(bool voice)
        {
            // The voice argument is ignored; the enabled flag follows search mode only.
            _bEnabled = _SearchTextPanelModel.IsSearchMode;
            ApplyVisible();
        }

        public override void OnUpdateVisible(ELeftSideMode p, ERightSideMode vmp)
        {
            // Hidden while the voice dialog is open, even in search mode.
            _bEnabled = _SearchTextPanelModel.IsSearchMode && !_SearchTextPanelModel.IsVoiceDialog;
            ApplyVisible();
        }
    }
}
