using System.Collections.Generic;
using BaseTypes;
using UIC.UIElementModels;
using static TALSALIA.Loc;

namespace UIC.DialogPanels.ChListDlgPanels.ChannelProperies.Helpers
{
    /// <summary>
    /// Where the channel comes from: the URL of a network or file channel, or the transponder of a
    /// DVB channel (frequency in kHz, symbol rate, vertical polarization; SID shown only, it is part of the channel's ID; with the special
    /// properties also NID and TID). A field whose value differs between the selected channels is
    /// disabled and not applied.
    /// </summary>
    internal class ChannelPropertiesTransponderHelpers
    {
        private readonly TextBoxModel _Url, _Frequency, _SymbolRate, _Sid, _Nid, _Tid;
        private readonly UIElementModels.CheckBox.BaseModel2 _VertPol;
        private readonly HashSet<UIElementBaseModel> _Disabled = new HashSet<UIElementBaseModel>();

        public ChannelPropertiesTransponderHelpers(ChannelPropertiesDlgPanel owner, Channel channel, bool bSpecialProperties)
        {
            IGroup g0 = owner.Creator.RootGroup;
            if (channel.DVB == null)
            {
                _Url = new TextBoxModel(owner, g0, "URL", channel.m_Url, "ChUrl");
                return;
            }
            _Frequency = new TextBoxModel(owner, g0, g.GetString("Frequency"), channel.DVB.m_Frequency.ToString(), "ChFrequency");
            _SymbolRate = new TextBoxModel(owner, g0, g.GetString("Symbol rate"), channel.DVB.m_SymbolRate.ToString(), "ChSymbolRate");
            if (channel.m_TunerType == ETunerType.DVB_S)
                _VertPol = new UIElementModels.CheckBox.BaseModel2(owner, g.GetString("Tr_Pol_Vertical"), channel.DVB.m_IsVertPol, g0);
            _Sid = new TextBoxModel(owner, g0, "SID", channel.m_ID.m_SID.ToString(), "ChSid");
            _Sid.SetEnabled(false);
            if (bSpecialProperties)
            {
                _Nid = new TextBoxModel(owner, g0, "NID", channel.DVB.m_NID.ToString(), "ChNid");
                _Tid = new TextBoxModel(owner, g0, "TID", channel.DVB.m_TID.ToString(), "ChTid");
            }
        }

        public void OnChangeSelectedChannel(Channel channel)
        {
            _Url?.SetUIText(channel.m_Url);
            if (channel.DVB == null)
                return;
            _Frequency?.SetUIText(channel.DVB.m_Frequency.ToString());
            _SymbolRate?.SetUIText(channel.DVB.m_SymbolRate.ToString());
            _VertPol?.SetValue(channel.DVB.m_IsVertPol);
            _Sid?.SetUIText(channel.m_ID.m_SID.ToString());
            _Nid?.SetUIText(channel.DVB.m_NID.ToString());
            _Tid?.SetUIText(channel.DVB.m_TID.ToString());
        }

        void DisableIf(UIElementBaseModel m, bool differs)
        {
            if (m != null && differs && _Disabled.Add(m))
                m.SetEnabled(false);
        }

        public void DisableDifferentFields(List<Channel> channels, Channel currentChannel)
        {
            foreach (Channel ch in channels)
            {
                if (ch == currentChannel)
                    continue;
                DisableIf(_Url, ch.m_Url != currentChannel.m_Url);
                bool noDvb = ch.DVB == null || currentChannel.DVB == null;
                DisableIf(_Frequency, noDvb || ch.DVB.m_Frequency != currentChannel.DVB.m_Frequency);
                DisableIf(_SymbolRate, noDvb || ch.DVB.m_SymbolRate != currentChannel.DVB.m_SymbolRate);
                DisableIf(_VertPol, noDvb || ch.DVB.m_IsVertPol != currentChannel.DVB.m_IsVertPol);
                DisableIf(_Nid, noDvb || ch.DVB.m_NID != currentChannel.DVB.m_NID);
                DisableIf(_Tid, noDvb || ch.DVB.m_TID != currentChannel.DVB.m_TID);
            }
        }

        bool IsEditable(UIElementBaseModel m)
        {
            return m != null && !_Disabled.Contains(m);
        }

        /// <summary>the number typed in the box when it is editable, valid and not the old value</summary>
        bool TryGetNew(TextBoxModel box, long old, long max, out long v)
        {
            v = 0;
            return IsEditable(box) && long.TryParse(box.GetValueFromUI().Trim(), out v) && v >= 0 && v <= max && v != old;
        }

        public EApplyDialogResult SetCommonPropertiesToChannel(Channel ch)
        {
            bool changed = false;
            if (IsEditable(_Url) && !string.IsNullOrEmpty(_Url.GetValueFromUI()) && _Url.GetValueFromUI() != ch.m_Url)
            {
                ch.m_Url = _Url.GetValueFromUI();
                changed = true;
            }
            if (ch.DVB != null)
            {
                long v;
                if (TryGetNew(_Frequency, ch.DVB.m_Frequency, int.MaxValue, out v)) { ch.DVB.m_Frequency = (int)v; changed = true; }
                if (TryGetNew(_SymbolRate, ch.DVB.m_SymbolRate, int.MaxValue, out v)) { ch.DVB.m_SymbolRate = (int)v; changed = true; }
                if (TryGetNew(_Nid, ch.DVB.m_NID, ushort.MaxValue, out v)) { ch.DVB.m_NID = (ushort)v; changed = true; }
                if (TryGetNew(_Tid, ch.DVB.m_TID, ushort.MaxValue, out v)) { ch.DVB.m_TID = (ushort)v; changed = true; }
                if (IsEditable(_VertPol) && _VertPol.GetValueFromUI() != ch.DVB.m_IsVertPol)
                {
                    ch.DVB.m_IsVertPol = _VertPol.GetValueFromUI();
                    changed = true;
                }
            }
            return changed ? EApplyDialogResult.ChangedNeedRefreshChannel : EApplyDialogResult.NoChanged;
        }
    }
}
