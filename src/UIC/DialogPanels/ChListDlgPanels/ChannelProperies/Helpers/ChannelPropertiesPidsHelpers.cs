using System;
using System.Collections.Generic;
using System.Linq;
using BaseTypes;
using UIC.UIElementModels;
using static TALSALIA.Loc;

namespace UIC.DialogPanels.ChListDlgPanels.ChannelProperies.Helpers
{
    /// <summary>
    /// The PIDs of the channel (video, PCR, PMT, ECM; audio streams shown as text), folded behind a
    /// "PIDs" button until ShowProc opens them. A PID whose value differs between the selected
    /// channels is disabled and not applied.
    /// </summary>
    internal class ChannelPropertiesPidsHelpers
    {
        private readonly ChannelPropertiesDlgPanel _Owner;
        private readonly ButtonModel _ShowButton;
        private readonly TextBoxModel _VideoPid, _PcrPid, _PmtPid, _EcmPid;
        private readonly LabelModel _Audio;
        private readonly HashSet<TextBoxModel> _Disabled = new HashSet<TextBoxModel>();

        public ChannelPropertiesPidsHelpers(ChannelPropertiesDlgPanel owner, Channel channel)
        {
            _Owner = owner;
            IGroup g0 = owner.Creator.RootGroup;
            _ShowButton = new ButtonModel(owner, g0, "PIDs", "", ShowProc);
            _VideoPid = new TextBoxModel(owner, g0, "Video PID", "", "ChVideoPid");
            _PcrPid = new TextBoxModel(owner, g0, "PCR PID", "", "ChPcrPid");
            _PmtPid = new TextBoxModel(owner, g0, "PMT PID", "", "ChPmtPid");
            _EcmPid = new TextBoxModel(owner, g0, "ECM PID", "", "ChEcmPid");
            _Audio = new LabelModel(owner, g0, "", false, true);
            OnChangeSelectedChannel(channel);
            SetFieldsVisible(false);
        }

        IEnumerable<TextBoxModel> Boxes { get { return new[] { _VideoPid, _PcrPid, _PmtPid, _EcmPid }; } }

        void SetFieldsVisible(bool v)
        {
            foreach (var b in Boxes)
                b.SetVisible(v);
            _Audio.SetVisible(v);
        }

        public void ShowProc(object sender, EventArgs e)
        {
            _ShowButton.SetVisible(false);
            SetFieldsVisible(true);
            _Owner.Creator.LeftMenuPageOwnerApi?.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
        }

        static ushort[] Pids(Channel ch)
        {
            return new ushort[] { ch.Mpeg?.m_VideoPID ?? 0, ch.Mpeg?.m_PCR_PID ?? 0, ch.Mpeg?.m_PMT_PID ?? 0, ch.DVB?.m_ECM_PID ?? 0 };
        }

        public void OnChangeSelectedChannel(Channel channel)
        {
            ushort[] p = Pids(channel);
            int i = 0;
            foreach (var b in Boxes)
                b.SetUIText(p[i++].ToString());
            var audio = channel.Mpeg?.m_LngStreams?.Where(s => s.m_StreamType == EStreamTypes.Audio)
                .Select(s => s.m_IDorPidValue + " " + s.m_LanguageID.GetName(-1));
            _Audio.SetText(audio == null ? "" : g.GetString("Audio streams") + ": " + string.Join(", ", audio));
        }

        public void DisableDifferentFields(List<Channel> channels, Channel currentChannel)
        {
            ushort[] cur = Pids(currentChannel);
            foreach (Channel ch in channels)
            {
                if (ch == currentChannel)
                    continue;
                ushort[] p = Pids(ch);
                int i = 0;
                foreach (var b in Boxes)
                    if (p[i] != cur[i++] && _Disabled.Add(b))
                        b.SetEnabled(false);
            }
        }

        public EApplyDialogResult SetCommonPropertiesToChannel(Channel ch)
        {
            ushort[] old = Pids(ch);
            ushort[] now = (ushort[])old.Clone();
            int i = 0;
            foreach (var b in Boxes)
            {
                ushort v;
                if (!_Disabled.Contains(b) && ushort.TryParse(b.GetValueFromUI().Trim(), out v) && v <= 0x1FFF)
                    now[i] = v;
                i++;
            }
            if (now.SequenceEqual(old))
                return EApplyDialogResult.NoChanged;
            if (ch.Mpeg == null)
                ch.Mpeg = new Channel0.MpegBlock();
            ch.Mpeg.m_VideoPID = now[0];
            ch.Mpeg.m_PCR_PID = now[1];
            ch.Mpeg.m_PMT_PID = now[2];
            if (ch.DVB != null)
                ch.DVB.m_ECM_PID = now[3];
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }
    }
}
