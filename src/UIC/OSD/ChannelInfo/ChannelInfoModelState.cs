/*
 * Flags shared by the channel info models: the last error state, which OnError sets and
 * OnSetChannel clears, and bRecording, which ChannelInfoRecordInfoModel.SetRecordMode writes.
 */
using ChList;
using BaseTypes;
using Tools;
using TALSALIA.Customization;
using UIC.ChannelList;
using EPG;
using UIC.OSD.GuideInfo;


namespace UIC.OSD.ChannelInfo
{
    class ChannelInfoModelState
    {
        public bool _bLastErrorState = false;
        public bool bRecording = false;

        public bool bLastErrorState { get { return _bLastErrorState; } }

        public void OnSetChannel()
        {
            _bLastErrorState = false;
        }
        public void OnError(bool error)
        {
            _bLastErrorState = error;
        }
    }
}
