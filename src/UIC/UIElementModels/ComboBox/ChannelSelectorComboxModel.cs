using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    /// <summary>
    /// Shows the caption of a channel of the channel list; a click opens the platform's channel
    /// selection dialog. Channel is null while no existing channel is picked.
    /// </summary>
    class ChannelSelectorComboxModel : BaseModel
    {
        string _Caption;

        public BaseTypes.Channel Channel { get; private set; }

        public ChannelSelectorComboxModel(BaseDlgPanel context, BaseTypes.ChannelID current, string caption)
            : base(context)
        {
            _Caption = caption;
            Channel = ChList.ChannelList._m?.FindChannel(current);
            CreateView(context);
        }

        protected override string GetValue()
        {
            return Channel == null ? "" : Channel.m_Caption;
        }

        protected override string GetCaption()
        {
            return _Caption;
        }

        public override void OnShowPopupDialog()
        {
            PlatformDepended.API.PlatformDialogs.ShowChannelSelectionDlg(Channel == null ? new BaseTypes.ChannelID() : Channel.m_ID, (id) =>
            {
                var ch = ChList.ChannelList._m?.FindChannel(id);
                if (ch == null)
                    return;
                Channel = ch;
                SetValue(GetValue());
            });
        }
    }
}
