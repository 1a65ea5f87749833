/*
 * Compact channel info panel showing the channel caption, the current guide text and a status line
 * in a three-row grid. The caption and guide text refresh on channel and active-telecast events,
 * and the status line refreshes every second from a timer. Each update is posted to the UI thread
 * and skipped, under a lock on this instance, once OnBeforeDestroyView has set bTerminated.
 * Updates that arrive after teardown therefore leave the labels alone.
 */
using UIC;
using System;
using BaseTypes;
using static TALSALIA.PlatformDepended;
using CrossPlatformCpp;
using EPG.Data;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.OSD.ChannelInfo;
using UIC.UIElementModels;

namespace PriroRel.RightSideForms
{
    internal class SmallestInfoForAndroidPiPForms: BaseRightSideUiFragmentForms
    {
        public bool IsFileMode => TALSALIA.Engines.HybridTimeShift._m.IsFile2;
        CaptionLabel _Caption = new CaptionLabel();
        DescriptionLabel _Description = new DescriptionLabel();
        DescriptionLabel _StatusLine = new DescriptionLabel();
        System.Timers.Timer _Timer = new System.Timers.Timer();
        bool bTerminated;

        public SmallestInfoForAndroidPiPForms(AppWindow wnd)
            : base(wnd)
        {
        }

        public override Microsoft.Maui.Controls.View CreateView(MyBundle state)
        {
            Grid b = new Grid() { Padding = Dimentions.LabelLeft };
            b.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            // The middle row takes the remaining height, which keeps the status line at the
            // bottom.
            b.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
            b.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            b.VerticalOptions = LayoutOptions.FillAndExpand;

            _Caption.FontSize = Dimentions.Font_Medium;
            _Caption.MaxLines = 2;
            var ch = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
            _Caption.Text = ChannelInfoFunctions.PrepareChannelCaption(ch);
            FrameworkConverter.GridAdd(b, _Caption, 0, 0);

            _Description.FontSize = Dimentions.Font_Small;
            _Description.MaxLines = 3;
            FrameworkConverter.GridAdd(b, _Description, 0,1);

            _StatusLine.FontSize = Dimentions.Font_Small;
            _StatusLine.TextColor = ProgSharedRes.MyColors.ThirdColor;
            _StatusLine.MaxLines = 1;
            FrameworkConverter.GridAdd(b, _StatusLine, 0, 2);

            // Fills the guide text once now; later updates come from the events subscribed below.
            UpdateDescriptionText();

            TALSALIA.Engines.CurrentChannelStore.CurrentChannelChanged += CurrentChannelChanged;
            EPG.EpgInstance.MainStorage.ActiveTelecastChanged += OnActiveTelecastChanged;


            // Elapsed fires every 1000 ms, and System.Timers.Timer raises it off the UI thread,
            // hence the posting in OnTimer.
            _Timer.Interval = 1000;
            _Timer.Elapsed += OnTimer;
            _Timer.Start();
            return b;
        }

        public override void OnBeforeDestroyView()
        {
            // Set before taking the lock so UI callbacks queued behind it see the flag and return.
            // Timer stop, dispose and event removal happen under the lock.
            bTerminated = true;
            lock(this)
            {
                _Timer.Stop();
                _Timer.Dispose();
                TALSALIA.Engines.CurrentChannelStore.CurrentChannelChanged -= CurrentChannelChanged;
                EPG.EpgInstance.MainStorage.ActiveTelecastChanged -= OnActiveTelecastChanged;
                base.OnBeforeDestroyView();
            }
        }

        void UpdateDescriptionText()
        {
            UICurrentEventEx cs;
            UICurrentEventEx csNext;
            UICurrentEventEx csCatchup;
            bool isOutside;
            string r, r2;
            // Only the r output is used; the guide is prepared on the calling thread and only the
            // label assignment is posted.
            ChannelInfoFunctions.PrepareGuide(null, DateTime.MinValue, null, false, out cs, out csNext, out csCatchup, out isOutside, out r, out r2);

            Sync.UIRunAsync(() =>
            {
                lock (this)
                {
                    if (bTerminated) return;
                    _Description.Text = r;
                }
            });
        }
        void OnActiveTelecastChanged(EpgDataStorage storage, EpgDataChangedEventArgs e)
        {
            UpdateDescriptionText();
        }
        void CurrentChannelChanged(TALSALIA.Engines.SetChannelParams scp)
        {
            Sync.UIRunAsync(() =>
            {
                lock (this)
                {
                    if (bTerminated) return;
                    // The caption uses the channel from the event argument, and the description is
                    // then refreshed as well.
                    _Caption.Text = ChannelInfoFunctions.PrepareChannelCaption(scp.Channel);
                }
            });
            UpdateDescriptionText();

        }


        private void OnTimer(System.Object source, EventArgs e)
        {
            var gs = TALSALIA.Engines.GraphStatus.g_CurrentStatus;

            // With no graph status, the text is empty and the error colour is not used.
            var stateTxt = gs == null ? "" : gs.GetNetworkConnectionStatusAsText(IsFileMode);
            var error = gs != null && gs.IsError;

            // When there is no connection status text in file mode, the line shows the current
            // time, a slash, and the span from UtcBeginTime to UtcEndTime. Outside file mode it
            // stays empty.
            if (string.IsNullOrEmpty(stateTxt))
            {
                string durStr = "";
                string utcNow = Tools.TimeFormat.FlexTimeStringLocal(ChannelTime.FileDateTime2TimeSpan(ChannelTime.UtcNow()));
                if (IsFileMode)
                {
                    var d = TALSALIA.Engines.HybridTimeShift._m.UtcEndTime - TALSALIA.Engines.HybridTimeShift._m.UtcBeginTime;
                    // Spans under one hour (e.g. 45 minutes) use minutes and seconds; one hour or
                    // more (e.g. 2 hours) use the 24-hour long format.
                    durStr = d<TimeSpan.FromHours(1) ? Tools.TimeFormat.DurationStringMinAndSeconds(d) : Tools.TimeFormat.LongTimeStringLocal24(d);
                    stateTxt = utcNow + "/" + durStr;
                }
            }

            Sync.UIRunAsync(() =>
             {
                 lock (this)
                 {
                     if (bTerminated) return;
                     // An error status switches the line to the error colour; otherwise it returns
                     // to the normal third colour.
                     _StatusLine.TextColor = error
                       ? ProgSharedRes.MyColors.ErrorColor
                       : ProgSharedRes.MyColors.ThirdColor;

                     _StatusLine.Text = stateTxt;
                 }
             });
        }
    }
}
