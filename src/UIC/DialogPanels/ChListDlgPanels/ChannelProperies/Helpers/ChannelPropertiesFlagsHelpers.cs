/*
 * Manages the radio, adult, 3D and radio-codepage fields for the channel properties panel, which
 * calls OnChangeSelectedChannel, DisableDifferentFields and SetCommonPropertiesToChannel on it.
 * The 3D checkbox exists only where the platform allows 3D, and the codepage control only for
 * radio channels on IPTV or OnlineTV tuners. Turning the adult flag away from its loaded value
 * while parental control is requested opens the parental-control popup, which can reset the
 * checkbox. Enabled flags start true and are only cleared, so differing values in a
 * multi-selection are never overwritten.
 */
using System.Collections.Generic;
using BaseTypes;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using static TALSALIA.Loc;
using UIC.UIElementModels.ComboBox;
using UIC.PopupDialogs;
using UIC.LeftSide;
using UIC.DialogPanels.ChListDlgPanels.ChannelProperies;

namespace UIC.DialogPanels.ChListDlgPanels.ChannelProperies.Helpers
{
    internal class ChannelPropertiesFlagsHelpers
    {
        private bool _bRadioEnabled = true;
        private bool _bAdultEnabled = true;
        private bool _b3DEnabled = true;
        private bool _RadioCodepageEnabled = true;

        private BaseModel2 _Radio;
        private BaseModel2 _Adult;
        private BaseModel2 _3D;
        private RadioCodepage _RadioCodepage = null;

        private ChannelPropertiesDlgPanel _Owner;
        /// <summary>
        /// Adult state as last loaded from parental control. A changed checkbox is compared against
        /// it to decide whether to ask for a password, and the checkbox is reset to it if the
        /// password fails.
        /// </summary>
        private bool _OrigenalAdultChannel;
        public ChannelPropertiesFlagsHelpers(ChannelPropertiesDlgPanel owner, Channel channel)
        {
            this._Owner = owner;

            this._Radio = new BaseModel2(this._Owner, g.GetString("Radio"), channel.ChannelType == EChannelType.Radio);

            // The assignment inside the argument both records the original adult state and sets
            // the checkbox's initial value.
            this._Adult = new BaseModel2(this._Owner, g.GetString("Adult channel"), this._OrigenalAdultChannel = ChList.ChListOptions.g_ParentControl.IsAdultChannel(channel.m_ID));

            if(TALSALIA.Customization.GlobalCPC.Is3DPossible)
                this._3D = new BaseModel2(this._Owner, "3D", Values.Is3D(channel.m_3DFormat));

            // Subscribed after the initial value is set, so the password prompt only fires on
            // later changes.
            this._Adult.Changed += this.AdultFlagChanged;

            if (channel != null && channel.ChannelType == EChannelType.Radio &&
                (channel.m_TunerType == ETunerType.IPTV || channel.m_TunerType == ETunerType.OnlineTV))
            {
                this._RadioCodepage = new RadioCodepage(this._Owner,channel);
            }
        }
        public void OnChangeSelectedChannel(Channel channel)
        {
            // Re-records the original adult state for the newly selected channel before updating
            // the checkbox.
            this._Adult.SetValue(this._OrigenalAdultChannel = ChList.ChListOptions.g_ParentControl.IsAdultChannel(channel.m_ID));
            this._Radio.SetValue(channel.ChannelType == EChannelType.Radio);
            if(this._3D != null)
                this._3D.SetValue(Values.Is3D(channel.m_3DFormat));
        }
        public void DisableDifferentFields(List<Channel> channels, Channel currentChannel)
        {
            // Compares each other channel with the current one. A field is disabled on the first
            // difference and never re-enabled.
            foreach (Channel ch in channels)
            {
                if (ch == currentChannel) continue;

                if (this._bRadioEnabled && ch.ChannelType != currentChannel.ChannelType)
                    this._Radio.SetEnabled(this._bRadioEnabled = false);
                if (this._bAdultEnabled && ch.IsFlag(EChFlags.AdultChannel) != currentChannel.IsFlag(EChFlags.AdultChannel))
                    this._Adult.SetEnabled(this._bAdultEnabled = false);

                if(this._3D != null && this._b3DEnabled && Values.Is3D(ch.m_3DFormat) != Values.Is3D(currentChannel.m_3DFormat))
                    this._3D.SetEnabled(this._b3DEnabled = false);

                if (_RadioCodepageEnabled)
                {
                    // The codepage is treated as differing when either channel has no network
                    // data, not only when the two codepages differ.
                    if (_RadioCodepage != null && (currentChannel.Network == null || ch.Network == null || ch.Network.m_ItvCodePage != currentChannel.Network.m_ItvCodePage))
                        this._RadioCodepage.SetEnabled(this._RadioCodepageEnabled = false);
                }
            }
        }


        private void AdultFlagChanged(bool v)
        {
            // Returning the checkbox to its original value never prompts; only a change away from
            // it does, and only when parental control is requested.
            if(v != this._OrigenalAdultChannel && ChList.ChListOptions.g_ParentControl.IsParentControlRequested())
            {
                DlgPanelInitParams pip = new DlgPanelInitParams();
                // The popup receives this callback; it shows an error and puts the checkbox back
                // to the original adult state.
                pip.OKCancelForControlPassword = () =>
                {
                    UIC.PopupDialogs.MessageBox.ShowErrorMessageBox(g.GetString("Password is incorrect. Access denied"), this._Owner.OwnerAppWindow);
                    this._Adult.SetValue(this._OrigenalAdultChannel);
                };
                this._Owner.OwnerAppWindow.RaisePopupDlgPanel(ELeftSideMode.ParentControl, pip);
            }
        }

        public EApplyDialogResult SetCommonPropertiesToChannel(Channel ch)
        {   
            EApplyDialogResult eres = EApplyDialogResult.NoChanged;

            // Turning radio off sets the type to TvSignificant, whatever the channel's earlier
            // non-radio type was. A type change is reported as needing a channel refresh.
            if(this._bRadioEnabled && this._Radio.GetValueFromUI() != (ch.ChannelType == EChannelType.Radio))
            {
                ch.ChannelType = this._Radio.GetValueFromUI() ? EChannelType.Radio : EChannelType.TvSignificant;
                eres |= EApplyDialogResult.ChangedNeedRefreshChannel;
            }

            // The adult state is read and written through parental control rather than directly on
            // the channel.
            if(this._bAdultEnabled && this._Adult.GetValueFromUI() != ChList.ChListOptions.g_ParentControl.IsAdultChannel(ch.m_ID))
            {
                ChList.ChListOptions.g_ParentControl.SetChannelAdultChannelState(ch, this._Adult.GetValueFromUI(), true);
                eres |= EApplyDialogResult.Changed;
            }

            if(this._b3DEnabled && this._3D != null && this._3D.GetValueFromUI() != Values.Is3D(ch.m_3DFormat))
            {
                // 3D on always stores SideBySide.
                ch.m_3DFormat = this._3D.GetValueFromUI() ? E3DFormat.SideBySide : E3DFormat.None;
                ch.m_UserChangedFlags = ch.m_UserChangedFlags | EUserChangedFlags.Video3D;
                eres |= EApplyDialogResult.Changed;
            }

            // Whenever the codepage control exists and is enabled, it is committed and a refresh
            // is reported for every channel passed in, even when nothing changed. The channel
            // being written is not passed to OnOK.
            if(this._RadioCodepage != null && this._RadioCodepageEnabled)
            {
                this._RadioCodepage.OnOK();
                eres |= EApplyDialogResult.ChangedNeedRefreshChannel;
            }

            return eres;
        }

    }
}
