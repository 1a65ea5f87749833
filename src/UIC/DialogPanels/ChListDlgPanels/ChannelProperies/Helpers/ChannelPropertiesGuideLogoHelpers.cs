/*
 * Manages the EPG relation, EPG time offset and logo-from-list controls for the channel properties
 * panel. In multi-selection, the EPG relation and logo are disabled and skipped on apply, while
 * the EPG offset is always written to every channel.
 */
using System;
using System.Collections.Generic;
using BaseTypes;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.ChListDlgPanels.ChannelProperies.Helpers
{
    internal class ChannelPropertiesGuideLogoHelpers
    {
        private bool _bLogoEnabled = true;

        private ChannelEpgRelation _ChannelEpgRelation;
        private ChannelEpgTimeOffset _EpgShift;
        private ChannelLogoFromList _ChannelLogoFromList;

        private ChannelPropertiesDlgPanel _Owner;
        /// <summary>
        /// Stays false unless DisableDifferentFields sees more than one channel, so a single
        /// channel always writes its EPG relation.
        /// </summary>
        private bool m_bMultiChannelMode;

        public ChannelPropertiesGuideLogoHelpers(ChannelPropertiesDlgPanel owner, Channel channel)
        {
            this._Owner = owner;

            this._ChannelEpgRelation = new ChannelEpgRelation(owner, channel);
            this._EpgShift = new ChannelEpgTimeOffset(this._Owner, channel);
            this._ChannelLogoFromList = new ChannelLogoFromList(this._Owner, channel);
        }
        public void OnChangeSelectedChannel(Channel channel)
        {
            this._ChannelEpgRelation.OnSelectChannel(channel);
            this._EpgShift.OnSelectChannel(channel);
            this._ChannelLogoFromList.OnSelectChannel(channel);
        }
        /// <summary>
        /// A one-item list keeps both controls enabled; two or more disable the EPG relation and
        /// the logo.
        /// </summary>
        public void DisableDifferentFields(List<Channel> channels, Channel currentChannel)
        {
            this.m_bMultiChannelMode = channels.Count > 1;
            this._ChannelEpgRelation.SetEnabled(!this.m_bMultiChannelMode);

            this._bLogoEnabled = channels.Count < 2;
            this._ChannelLogoFromList.SetEnabled(this._bLogoEnabled);
        }

        public EApplyDialogResult SetCommonPropertiesToChannel(Channel ch)
        {
            EApplyDialogResult eres = EApplyDialogResult.NoChanged;

            if (!this.m_bMultiChannelMode && this._ChannelEpgRelation.SetToChannel(ch))
                eres |= EApplyDialogResult.Changed;

            if (this._EpgShift.SetToChannel(ch))
                eres |= EApplyDialogResult.Changed;

            if (this._bLogoEnabled && this._ChannelLogoFromList.SetToChannelIfNeed())
                eres = EApplyDialogResult.Changed;

            return eres;
        }

    }
}
