/*
 * Shows a reminder popup with the channel caption, the start time and text, and a countdown that,
 * after about ten seconds, closes the owner popup and switches to the reminder's channel. The
 * constructor builds the labels and starts a thread-pool timer. Each tick posts work to the UI
 * thread, which either refreshes the countdown label or ends the reminder through DoSelfOK.
 * BeforeDestroy stops the ticks by clearing _bWorking under _csTimer, the same lock the UI-thread
 * work takes, so no tick acts after the panel is torn down.
 */
using System;
using System.Text;
using UIC.LeftSide;
using static TALSALIA.Loc;
using UIC.PopupDialogs;
using BaseTypes;
using TALSALIA.Scheduler;
using UIC.ChannelList;
using UIC.DialogPanels;
using System.Threading;
using UIC.UIElementModels;
using static UIC.PlatformDepended.API;
using Tools;
using UIC.UIElementModels.ComboBox;
using UIC.UIElementModels.DateTimePicker;
using UIC.AppWindows;
using UIC.MenuModels;
using TALSALIA.Customization;
using UIC.MultiChannel;
using TALSALIA.Engines;

namespace UIC.RightSide.Scheduler
{
    class DoReminderDlgPanel : BaseDlgPanel
    {
        static object _cs = 1;
        SReminderParams m_ReminderParams;
        Timer _Timer;
        /// <summary>
        /// Fixed deadline for the countdown, set once in the constructor to ten seconds after
        /// creation; each tick derives the remaining seconds from it instead of counting ticks.
        /// </summary>
        DateTime _UtcEndTime;
        LabelModel _TimerText;
        DlgPanelInitParams _Params;
        /// <summary>
        /// Cleared only in BeforeDestroy; while it is false, ticks do nothing.
        /// </summary>
        bool _bWorking = true;
        object _csTimer = 1;

        public DoReminderDlgPanel(ContextParams p, DlgPanelInitParams pip)
            : base(p)
        {
            _Params = pip;
            m_ReminderParams = (SReminderParams)pip.ObjectParam;

            _UtcEndTime = DateTime.UtcNow + TimeSpan.FromSeconds(10);

            // CRLF pairs become spaces so the reminder text fits one label line.
            string tx = m_ReminderParams.m_Text.Replace("\r\n", " ");
            string str_pr = TextWithTime(m_ReminderParams.m_UtcStartTime, tx);

            // The channel label is added even when the channel is not found, and then it has empty
            // text.
            new LabelModel(this, this.Creator.RootGroup, GetChannelCaptionIfPossible(m_ReminderParams.m_ChannelID), true, true);

            // TextWithTime returns empty when the reminder has no start time, and then no text
            // label is added.
            if (!string.IsNullOrEmpty(str_pr))
            {
                new LabelModel(this, this.Creator.RootGroup, str_pr, false, true);
            }
            UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(this.Creator.RootGroup);

            _TimerText = new LabelModel(this, this.Creator.RootGroup, "", false, true);

            UiSounds.PlayClick();

            if (_Timer == null)
            {
                // The first tick comes after 100 ms and then every 500 ms on a thread-pool thread,
                // which is why OnTimer hands its work to the UI thread.
                _Timer = new Timer(OnTimer, this, 100, 500);
            }
        }

        public override string GetCaption()
        {
            return g.GetString("Reminder");
        }

        void SetTimerText(int seconds)
        {
            string s = g.GetString("Reminder_TimerText").Replace("{0}", seconds.ToString());
            _TimerText.SetText(s);
        }

        void OnTimer(object v)
        {
            if(!_bWorking)
                return;

            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                lock (_csTimer)
                {
                    // Checked again under the lock because BeforeDestroy can run between posting
                    // this work and its execution.
                    if (_bWorking)
                    {
                        // The cast truncates: 9.7 s left shows 9. Anything under one second gives
                        // 0, which ends the reminder.
                        int sec = (int)(_UtcEndTime - DateTime.UtcNow).TotalSeconds;
                        if (sec > 0)
                        {
                            SetTimerText(sec);
                        }
                        else
                        {
                            if (_Params.PopupDoCloseOnwer2 != null)
                                _Params.PopupDoCloseOnwer2();

                            DoSelfOK(false);
                        }
                    }
                }
            });
        }
        public static string GetChannelCaptionIfPossible(ChannelID it_id)
        {
            Channel ch = ChList.ChannelList._m.FindChannel(it_id);
            if (ch != null)
                return g.GetString("Channel") + ": " + ch.m_Caption;

            return "";
        }

        /// <summary>
        /// Prefixes the text with the short start time and returns empty for DateTime.MinValue.
        /// Text over 200 characters is cut to the first 200 plus "...", so 250 characters become
        /// 203.
        /// </summary>
        public string TextWithTime(DateTime UtcStart, string text)
        {
            if (UtcStart == DateTime.MinValue)
                return "";
            
            if (text.Length > 200)
                text = text.Substring(0, 200) + "...";

            return TimeFormat.ShortTimeStringUtc(UtcStart) + " " + text;
        }

        /// <summary>
        /// Switches playback to the reminder's channel when it can still be found, and does nothing
        /// otherwise; the countdown also ends here, passing false.
        /// </summary>
        public override EResult DoSelfOK(bool isHardwareKey)
        {
            Channel ch = ChList.ChannelList._m.FindChannel(m_ReminderParams.m_ChannelID);
            if (ch != null)
            {
                TALSALIA.Engines.SetChannelParams p = new SetChannelParams(ch, true);
                TALSALIA.Engines.Main.SetCurrentChannel(p);
            }
            return EResult.Normal;
        }

        public override void BeforeDestroy()
        {
            try
            {
                // Takes the same lock as the tick's UI work, so clearing the flag and disposing
                // the timer cannot interleave with a running tick. Exceptions from disposing are
                // swallowed so that base.BeforeDestroy still runs.
                lock (_csTimer)
                {
                    _bWorking = false;

                    if (_Timer != null)
                        _Timer.Dispose();

                    _Timer = null;
                }
            }
            catch { }

            base.BeforeDestroy();
        }

        public override String GetOKButtonCaptionOrNull()
        {
            return g.GetString("Button_OK");
        }
    }
}
