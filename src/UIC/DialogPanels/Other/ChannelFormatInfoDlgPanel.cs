/*
 * Shows live details of the current playback: transport, video, audio and subtitle format lines,
 * traffic and lost-byte figures, and renderer names in Windows codecs mode. Format lines are
 * filled by UpdateInfo, which runs once in the constructor and again, through UIRunAsync, whenever
 * the engine reports changed media properties or a new channel or file. A one-second thread timer
 * posts UpdateTrafficInfo the same way. The _Disposed flag, read under a lock on the panel, stops
 * timer work once BeforeDestroy has run; BeforeDestroy also unsubscribes both engine events.
 */
using System;
using System.Text;
using UIC.UIElementModels;
using UIC.UIElementModels.Folder;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;
using BaseEngine;
using Tools;

namespace UIC.DialogPanels.Other
{
    class ChannelFormatInfoDlgPanel : BaseDlgPanel
    {
        LabelModel _TransportLabel;
        LabelModel _AudioLabel;
        LabelModel _VideoLabel;
        LabelModel _SubtitlesLabel;
        LabelModel _TrafficLabel;
        LabelModel _LostedTrafficLabel;
        /// <summary>
        /// The two renderer labels exist only in Windows codecs mode and stay null otherwise;
        /// UpdateInfo tests _VideoRendererLabel for null to decide whether to touch either of them.
        /// </summary>
        LabelModel _AudioRendererLabel;
        LabelModel _VideoRendererLabel;
        System.Threading.Timer _Timer;
        /// <summary>
        /// Set by BeforeDestroy and read under lock(this) by OnTimer and UpdateTrafficInfo.
        /// </summary>
        bool _Disposed;
        bool _bChildWindowMode;
        /// <summary>
        /// Prefix for the lost-bytes line, localized once when the panel is constructed.
        /// </summary>
        string _LostedStd = TALSALIA.Loc.g.GetString("BytesAreLost") + ": ";

        public ChannelFormatInfoDlgPanel(ContextParams cp): base(cp)
        {
            // Labels join the root group in creation order: transport, video, audio, subtitles, a
            // divider, then the two traffic labels.
            _TransportLabel = new LabelModel(this, Creator.RootGroup, "", true, true, false);
            _VideoLabel = new LabelModel(this, Creator.RootGroup, "", true, true, false);
            _AudioLabel = new LabelModel(this, Creator.RootGroup, "", true, true, false);
            _SubtitlesLabel = new LabelModel(this, Creator.RootGroup, "", true, true, false);
            UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);
            _TrafficLabel = new LabelModel(this, Creator.RootGroup, "", true, true, false);
            _LostedTrafficLabel = new LabelModel(this, Creator.RootGroup,"", true, true, false);

            if ((TALSALIA.Customization.GlobalCPC.IsWinCodecsMode))
            {
                UIElementModelsViewCreator.Factory.CreateVerticalDivForButtonsView(Creator.RootGroup);
                _VideoRendererLabel = new LabelModel(this, Creator.RootGroup, "", true, true, false);
                _AudioRendererLabel = new LabelModel(this, Creator.RootGroup, "", true, true, false);
            }
            // A panel hosted in any window other than the main window shows dialog buttons (see
            // IsNeedButtons).
            _bChildWindowMode = ( cp.OwnerAppWindow!= AppWindows.AppWindowsManager.MainWindow);
            // Fills the labels before the event handlers are attached, so the panel is not blank
            // until the first event.
            UpdateInfo();
            TALSALIA.Engines.StaticEngineEvents.MediaPropertiesChanged += new TALSALIA.Engines.StaticEngineEvents.OnMediaPropertiesHandler(StaticEngineEvents_MediaPropertiesChanged);
            TALSALIA.Engines.Main.OnSetChannelOrFile += new TALSALIA.Engines.Main.OnPlaybackHandler(Main_OnSetChannelOrFile);
            // Due time 0 gives an immediate first tick, then one every 1000 ms; the callback is on
            // a thread-pool thread, so it only posts work through UIRunAsync.
            _Timer = new System.Threading.Timer(OnTimer, this, 0, 1000);
        }

        void Main_OnSetChannelOrFile(BaseTypes.Channel channel, string fname, BaseEngine.ESetChildChannelMode mode)
        {
            // Labels are not touched here; the refresh is queued through UIRunAsync.
            TALSALIA.PlatformDepended.Sync.UIRunAsync(new Action(UpdateInfo));
        }

        public override void BeforeDestroy()
        {
            // The flag is set before taking the lock, so any OnTimer tick or queued
            // UpdateTrafficInfo that acquires the lock afterwards sees it and returns.
            _Disposed = true;
            lock (this)
            {
                // Disposing inside the lock means no OnTimer call is part-way through posting work
                // while the timer goes away.
                _Timer.Dispose();
            }
            // Removing a fresh delegate works because delegate equality compares target and
            // method, so the handler added in the constructor is matched.
            TALSALIA.Engines.Main.OnSetChannelOrFile -= new TALSALIA.Engines.Main.OnPlaybackHandler(Main_OnSetChannelOrFile);
            TALSALIA.Engines.StaticEngineEvents.MediaPropertiesChanged -= new TALSALIA.Engines.StaticEngineEvents.OnMediaPropertiesHandler(StaticEngineEvents_MediaPropertiesChanged);
        }

        void StaticEngineEvents_MediaPropertiesChanged(GraphID graphID, MediaProperties mp)
        {
            TALSALIA.PlatformDepended.Sync.UIRunAsync(new Action(UpdateInfo));
        }

        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Information");
        }
        /// <summary>
        /// Timer callback on a thread-pool thread: checks the flag under the lock and only queues
        /// the UI update.
        /// </summary>
        private void OnTimer(object param)
        {
            lock (this)
            {
                if (_Disposed) return;
                TALSALIA.PlatformDepended.Sync.UIRunAsync(new Action(UpdateTrafficInfo));
            }
        }
        /// <summary>
        /// Work queued by OnTimer can run after BeforeDestroy, so the flag is checked again before
        /// writing to the labels.
        /// </summary>
        private void UpdateTrafficInfo()
        {
            lock (this)
            {
                if (_Disposed)
                    return;
                _TrafficLabel.SetText(MyStrings.MyInt64SizeToStringSpeed(SpeedArchive.GetMiddleLastSpeedValue(5)));
                // The lost-bytes line is blank while LastErrorValue is zero or below; a value of
                // 1500 gives the prefix followed by "1500".
                _LostedTrafficLabel.SetText(SpeedArchive.LastErrorValue > 0 ? _LostedStd + SpeedArchive.LastErrorValue.ToString() : "");
            }
        }
        private void UpdateInfo()
        {
            // When the engine returns no media info, the labels are reset and the method ends
            // early.
            TALSALIA.Engines.GraphStatus status = TALSALIA.Engines.GraphStatus.g_CurrentStatus;
            TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
            MediaProperties mp = TALSALIA.Engines.Main.CurrentGraph_GetMediaInfo();
            if (mp == null)
            {
                _TransportLabel.SetText("");
                _VideoLabel.SetVisible(false);
                _AudioLabel.SetText("A: ");
                _SubtitlesLabel.SetVisible(false);
                if (_VideoRendererLabel != null)
                {
                    _AudioRendererLabel.SetText("");
                    _VideoRendererLabel.SetText("");
                }
                return;
            }
            _TransportLabel.SetText(mp.m_Transport);
            // The transport line is hidden when the transport string is null or empty.
            _TransportLabel.SetVisible(!string.IsNullOrEmpty(mp.m_Transport));

            // Each stream line is shown only when its pid is above zero; otherwise that label is
            // hidden.
            if(mp.m_VideoPid>0)
            {
                _VideoLabel.SetVisible(true);
                _VideoLabel.SetText("V: " + TALSALIA.Helpers.GetChannelDescription.GetVideoMaxFormatInfo(mp));
            }else
                _VideoLabel.SetVisible(false);

            if (mp.m_AudioPid > 0)
            {
                _AudioLabel.SetVisible(true);
                _AudioLabel.SetText("A: " + TALSALIA.Helpers.GetChannelDescription.GetAudioMaxFormatInfo(mp));
            }else
                _AudioLabel.SetVisible(false);

            if (mp.m_SubtitlesPid > 0)
            {
                _SubtitlesLabel.SetVisible(true);
                // With pid 33 and subtype Teletext the line reads "S: #33 - Teletext"; an unmapped
                // subtype leaves "S: #33 - ".
                _SubtitlesLabel.SetText("S: #" + mp.m_SubtitlesPid.ToString() + " - " + GetBitmapTypeCaption(mp.m_SubtitlesType));
            }
            else
                _SubtitlesLabel.SetVisible(false);

            if (_VideoRendererLabel != null)
            {
                // A null renderer name leaves only the "VR: " or "AR: " prefix.
                _VideoRendererLabel.SetText("VR: " + (mp.m_VideoRenderer == null ? "" : mp.m_VideoRenderer));
                _AudioRendererLabel.SetText("AR: " + (mp.m_AudioRenderer == null ? "" : mp.m_AudioRenderer));
            }
        }

        /// <summary>
        /// Maps the integer subtitle subtype to a short caption; any value not listed gives an
        /// empty string.
        /// </summary>
        string GetBitmapTypeCaption(int subType)
        {
            switch ((BaseTypes.ESubtitleSubTypes)subType)
            {
                default:
                    return "";
                case BaseTypes.ESubtitleSubTypes.Teletext:
                    return "Teletext";
                case BaseTypes.ESubtitleSubTypes.Bitmap:
                    return "DVB";
                case BaseTypes.ESubtitleSubTypes.ClosedCaptioning:
                    return "CC";
                case BaseTypes.ESubtitleSubTypes.CC_Arib:
                    return "CC-Arib";
            }
        }
        /// <summary>
        /// Buttons appear only when the panel is in a window other than the main window.
        /// </summary>
        public override bool IsNeedButtons()
        {
            return _bChildWindowMode;
        }
        public override string GetCancelCaption()
        {
            return TALSALIA.Loc.g.GetString("Button_OK");
        }
        /// <summary>
        /// No OK button is shown; the cancel button, captioned with the localized OK text, closes
        /// the panel.
        /// </summary>
        public override string GetOKButtonCaptionOrNull()
        {
            return NO_OK_BUTTON;
        }
    }
}
