/*
 * Defines a family of OSD indicator buttons built on IndicatorBase. Each button supplies an icon
 * resource, a localized tooltip, a visibility predicate over UpdateVisibleParams and a click
 * handler. Most handlers return early unless IsVisible2 is set, then run an ActionsManager action,
 * open a dialog or send a right-side command. Related buttons share rules: the previous, back-step
 * and forward-step buttons inherit PlayNextItem's visibility, and IndicatorTimeShift checks an
 * IndicatorArchive so the two are not shown together. The favorites, dislike and crypted buttons
 * keep the last drawn state in a field that GetResourceID sets and IsItRequiredToShow compares to
 * request a redraw. The crypted and DVB EPG buttons subscribe to static engine events in their
 * constructors and unsubscribe in OnDestroy.
 */
using BaseTypes;
using TALSALIA.Engines;
using static TALSALIA.Loc;
using static TALSALIA.PlatformDepended;
using UIC.RightSide;
using UIC.RightSide.UicVOD;
using TALSALIA.Customization;
using UIC.OptionsElements;
using UIC.AppWindows;

namespace UIC.OSD.ChannelInfo.Indicators
{
    /// <summary>
    /// Кнопка следующий.
    /// </summary>
    class PlayNextItem : IndicatorBase
    {
        // ---------------------------------------------------------------------------
        /// <summary>
        /// Конструктор.
        /// </summary>
        // ---------------------------------------------------------------------------
        public PlayNextItem(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.control_end;
        }

        public override string GetToolTip()
        {
            return g.GetString("Action_SkipForward");
        }

        /// <summary>
        /// Always shown when HybridTimeShift reports IsFileOld. Otherwise the right side must be in
        /// a radio layout and the channel must be a local file or a radio channel. For example, a
        /// radio channel in RadioOnTop2 shows the button, but the same channel in Video2 hides it
        /// unless IsFileOld is set.
        /// </summary>
        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            if (TALSALIA.Engines.HybridTimeShift._m.IsFileOld)
                return true;

            ERightSideMode rsm = OwnerAppWindow.RightSideManager.RightSideMode;

            return
                (rsm == ERightSideMode.RadioOnRight || rsm == ERightSideMode.RadioOnTop2) &&
                (p.Channel != null && (p.Channel.m_TunerType == ETunerType.LocalFiles || p.Channel.ChannelType == EChannelType.Radio));
        }

        public override void OnClick()
        {
            if (!IsVisible2)
                return;

            // Next is implemented as ChannelPlus, the same action as channel up.
            Actions.ActionsManager._m.Execute(Actions.EAction.ChannelPlus);
        }
    }



    /// <summary>
    /// Overrides only the icon, tooltip and click, so this button appears under exactly the same
    /// conditions as PlayNextItem.
    /// </summary>
    class PlayMinus30SecondsItem : PlayNextItem
    {
        public PlayMinus30SecondsItem(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.control_prev;
        }

        public override string GetToolTip()
        {
            return g.GetString("");
        }

        public override void OnClick()
        {
            if (!IsVisible2)
                return;

            // The size of the backward step is decided by the TimeShiftLeft action, not here.
            Actions.ActionsManager._m.Execute(Actions.EAction.TimeShiftLeft);
        }
    }



    /// <summary>
    /// Derives from PlayMinus30SecondsItem, so it keeps PlayNextItem's visibility rule and replaces
    /// only the icon, tooltip and action.
    /// </summary>
    class PlayPlus30SecondsItem : PlayMinus30SecondsItem
    {
        public PlayPlus30SecondsItem(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.control_next;
        }

        public override string GetToolTip()
        {
            return g.GetString("");
        }

        public override void OnClick()
        {
            if (!IsVisible2)
                return;

            // The size of the forward step is decided by the TimeShiftRight action.
            Actions.ActionsManager._m.Execute(Actions.EAction.TimeShiftRight);
        }
    }



    /// <summary>
    /// Кнопка предыдущий.
    /// </summary>
    class PlayPrevItem : PlayNextItem
    {
        // ---------------------------------------------------------------------------
        /// <summary>
        /// Конструктор.
        /// </summary>
        // ---------------------------------------------------------------------------
        public PlayPrevItem(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.control_start;
        }

        public override string GetToolTip()
        {
            return g.GetString("Action_SkipBackward");
        }

        public override void OnClick()
        {
            if (!IsVisible2)
                return;

            // Previous is implemented as ChannelMinus, mirroring the ChannelPlus used by next.
            Actions.ActionsManager._m.Execute(Actions.EAction.ChannelMinus);
        }
    }



    /// <summary>
    /// Кнопка телетекст.
    /// </summary>
    class IndicatorTeletext : IndicatorBase
    {
        public IndicatorTeletext(object parent, IIndicatorButtonFactory factory) : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.toolbar_teletext;
        }

        public override string GetToolTip()
        {
            return g.GetString("Teletext");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // In TV screenshot mode with the ProgDVB engine possible, the button shows without
            // looking at the stream.
            if (GlobalCPC.ScreenShortMode == GlobalCPC.EScreenShotMode.TV && GlobalCPC.IsProgDVBEnginePossible)
                return true;

            // Otherwise the media parameters must exist and report teletext; a null MP hides the
            // button.
            return p.MP != null && p.MP.m_IsTeletextPresent;
        }

        public override void OnClick()
        {
            // At click time the engine must also allow subtitles, so a visible button can do
            // nothing.
            if (!TALSALIA.Engines.Main.Engine_IsSubtitlesPossible() || !IsVisible2)
                return;

            Actions.ActionsManager._m.Execute(Actions.EAction.Teletext);
        }
    }



    /// <summary>
    /// Кнопка аудио.
    /// </summary>
    class IndicatorAudioPlus : IndicatorBase
    {
        public IndicatorAudioPlus(object parent, IIndicatorButtonFactory factory) : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.toolbar_audio_plus;
        }

        public override string GetToolTip()
        {
            return g.GetString("Audio streams");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {

            // && binds tighter than ||, so this reads as (MP present and more than one audio
            // stream) or TV screenshot mode. For example, one stream in TV mode shows the button,
            // and two streams outside TV mode also show it.
            return p.MP != null && p.MP.m_AudioStreams > 1 || GlobalCPC.ScreenShortMode == GlobalCPC.EScreenShotMode.TV;
        }

        public override void OnClick()
        {
            // The engine check happens at click time, so the button can be visible while switching
            // is not possible.
            if (!TALSALIA.Engines.Main.Engine_IsAudioSwitchPossible() || !IsVisible2)
                return;

            UIC.PopupDialogs.PopupStreamsSelectionDlg.ShowAudioListDialog();
        }
    }



    /// <summary>
    /// Кнопка видео.
    /// </summary>
    class IndicatorVideoPlus : IndicatorBase
    {
        public IndicatorVideoPlus(object parent, IIndicatorButtonFactory factory) : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.toolbar_video_plus;
        }

        public override string GetToolTip()
        {
            return g.GetString("Streams");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // IsFileOld hides this button, which is the opposite of PlayNextItem, where IsFileOld
            // forces it visible.
            if (TALSALIA.Engines.HybridTimeShift._m.IsFileOld)
                return false;

            // Shown for multi-link channels, or in TV screenshot mode when the ProgDVB engine is
            // possible.
            return TALSALIA.Engines.MultiLink.IsMultiLink2(p.Channel) ||
                (GlobalCPC.ScreenShortMode == GlobalCPC.EScreenShotMode.TV && GlobalCPC.IsProgDVBEnginePossible);
        }

        public override void OnClick()
        {
            if (!IsVisible2)
                return;

            UIC.PopupDialogs.PopupStreamsSelectionDlg.ShowSubStreamsListDialog();
        }
    }



    /// <summary>
    /// Кнопка перейти в конец timeshift записи.
    /// </summary>
    class IndicatorToLive : IndicatorBase
    {
        public IndicatorToLive(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        { }

        public override string GetResourceID()
        {
            return UIImages.control_end;
        }

        public override string GetToolTip()
        {
            return g.GetString("");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // Hidden while the right side is in timeshift navigation, where that view has its own
            // navigation.
            if (OwnerAppWindow.RightSideManager != null &&
                OwnerAppWindow.RightSideManager.IsTimeshiftNavigationMode()) return false;

            if (HybridTimeShift._m.IsFile2) return false;

            DateTime endUTC = HybridTimeShift._m.UtcEndTime;

            // DateTime.MinValue means no end time is known yet, so there is no live end to jump
            // to.
            if (endUTC == DateTime.MinValue) return false;

            // The view position must lag the end by more than three minutes. For example, a
            // 2-minute lag hides the button, a 5-minute lag shows it, and exactly 3 minutes hides
            // it because of <=.
            if ((endUTC - HybridTimeShift._m.UtcViewTime) <= TimeSpan.FromMinutes(3)) return false; //3 minutes because time slider end will not move on screen frequently

            return true;
        }

        public override void OnClick()
        {
            if (!IsVisible2) return;

            Actions.ActionsManager._m.Execute(Actions.EAction.TimeShiftEnd);
        }
    }



    // ===============================================================================
    /// <summary>
    /// Кнопка перейти в "Гид"
    /// </summary>
    // ===============================================================================
    class IndicatorGuideButton : IndicatorBase
    {
        // ---------------------------------------------------------------------------
        /// <summary>
        /// Конструктор.
        /// </summary>
        // ---------------------------------------------------------------------------
        public IndicatorGuideButton(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.menu_guide;
        }

        public override string GetToolTip()
        {
            return g.GetString("Guide");
        }

        /// <summary>
        /// Hidden on the Windows_ProgDVB platform, without a usable header API, and for anything
        /// other than a non-local TV channel. It also needs the current EPG channel to hold at
        /// least one event.
        /// </summary>
        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
                return false;

            if (OwnerAppWindow.AppWindowHeaderApi.IsPossible() == false) return false;

            if (p.Channel == null) return false;

            if (p.Channel.m_TunerType == ETunerType.LocalFiles) return false;

            if (p.Channel.ChannelType != EChannelType.Tv) return false;

            // The EPG check reads MainStorage's current EPG channel, not p.Channel.
            EPG.Data.EpgChannel epgChannel = EPG.EpgInstance.MainStorage.CurrentEpgChannel;

            if (epgChannel == null)
                return false;

            return epgChannel.Events.Events.Count > 0;
        }

        /// <summary>
        /// Exposes the protected predicate inside the assembly so other code can ask without
        /// running a visibility update.
        /// </summary>
        internal bool IsItRequiredToShow2(UpdateVisibleParams p)
        {
            return IsItRequiredToShow(p);
        }

        public override void OnClick()
        {
            // Unlike most buttons here, there is no IsVisible2 guard, so a click always runs
            // Guide.
            Actions.ActionsManager._m.Execute(Actions.EAction.Guide);
        }
    }



    // ===============================================================================
    /// <summary>
    /// Кнопка архивного воспроизведения.
    /// </summary>
    // ===============================================================================
    class IndicatorArchive : IndicatorBase
    {
        // ---------------------------------------------------------------------------
        /// <summary>
        /// Конструктор.
        /// </summary>
        // ---------------------------------------------------------------------------
        public IndicatorArchive(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.list_archive;
        }

        public override string GetToolTip()
        {
             return g.GetString("");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // On the ProgDVB platform the archive button is hidden while the main window is in
            // Normal (not full-screen) mode.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB
              && OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_GetFullscreenMode() == UIC.PlatformDepended.EAppMainWindowFullScreenMode.Normal)
                return false;

            if (OwnerAppWindow.RightSideManager != null && OwnerAppWindow.RightSideManager.IsTimeshiftNavigationMode()) return false;

            if (p.Channel == null) return false;

            if (p.Channel.ChannelType != EChannelType.Tv) return false;

            // Needs a TV channel with a positive ArchiveRecordTime; a zero span means the channel
            // has no archive.
            return p.Channel.ArchiveRecordTime > TimeSpan.Zero;
        }

        /// <summary>
        /// IndicatorTimeShift calls this to stay hidden whenever the archive button would show.
        /// </summary>
        internal bool IsItRequiredToShow2(UpdateVisibleParams p)
        {
            return IsItRequiredToShow(p);
        }

        public override void OnClick()
        {
            if (!IsVisible2)
                return;

            // Does nothing without an OSD. Otherwise it resets the OSD mode first and then opens
            // the timeshift view.
            if (OwnerAppWindow.OSD != null)
            {
                OwnerAppWindow.OSD.ToNoneOrRecordMode();
                OwnerAppWindow.OSD.ShowTimeshift(true);
            }
        }
    }



    // ===============================================================================
    /// <summary>
    /// Кнопка timeShift архива.
    /// </summary>
    // ===============================================================================
    class IndicatorTimeShift : IndicatorBase
    {
        /// <summary>
        /// Must be non-null, because IsItRequiredToShow calls it without a check.
        /// </summary>
        IndicatorArchive _Archive;

        internal IndicatorTimeShift(object parent, IIndicatorButtonFactory f, IndicatorArchive archive)
            : base(parent, f)
        {
            _Archive = archive;
        }

        public override string GetResourceID()
        {
            return UIImages.toolbar_now;
        }

        public override string GetToolTip()
        {
            return g.GetString("Timeshift");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
                return false;

            if (OwnerAppWindow.RightSideManager != null && OwnerAppWindow.RightSideManager.IsTimeshiftNavigationMode())
                return false;

            // Makes this button and the archive button mutually exclusive: if the archive button
            // qualifies, this one hides.
            if (_Archive.IsItRequiredToShow2(p))
                return false;

            if (p.Channel == null || p.Channel.ChannelType != EChannelType.Tv)
                return false;

            // The last gate: timeshift data is present but the channel has no archive.
            return HybridTimeShift._m.IsPressentTimeShiftButNotArchive;
        }

        public override void OnClick()
        {
            if (!IsVisible2)
                return;

            if (OwnerAppWindow.OSD != null)
            {
                OwnerAppWindow.OSD.ToNoneOrRecordMode();
                OwnerAppWindow.OSD.ShowTimeshift(true);
            }
        }
    }



    // ===============================================================================
    /// <summary>
    /// Кнопка radio timeShift.
    /// </summary>
    // ===============================================================================
    class IndicatorRadioTimeShift : IndicatorBase
    {
        internal IndicatorRadioTimeShift(object parent, IIndicatorButtonFactory f) : base(parent, f)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.toolbar_now;
        }

        public override string GetToolTip()
        {
             return g.GetString("Timeshift");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // Without a right side manager the button is hidden; OnClick also relies on that
            // manager.
            if (OwnerAppWindow.RightSideManager == null)
                return false;

            ERightSideMode mode = OwnerAppWindow.RightSideManager.RightSideMode;

            return mode != ERightSideMode.RadioOnRight || !(mode == ERightSideMode.RadioOnTop2);
        }

        public override void OnClick()
        {
            // Timeshift handling for radio goes through the right side manager's Timeshift
            // command, not through an action.
            OwnerAppWindow.RightSideManager.SendSimpleCommand(EUICSimpleCommands.Timeshift);
        }
    }



    // ===============================================================================
    /// <summary>
    /// Кнопка начать/прервать запись.
    /// </summary>
    // ===============================================================================
    class IndicatorStartStopRecord : IndicatorBase
    {
        // ---------------------------------------------------------------------------
        /// <summary>
        /// Конструктор.
        /// </summary>
        // ---------------------------------------------------------------------------
        public IndicatorStartStopRecord(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.control_record;
        }

        public override string GetToolTip()
        {
            return g.GetString("Options_Record");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // Visible when recording the current graph is possible in any form. p.RP is passed by
            // ref, so the call can fill the record parameters held in the shared
            // UpdateVisibleParams.
            return TALSALIA.Engines.Record.IsPossibleRecord(BaseEngine.GraphID.Current(), ref p.RP) != TALSALIA.Engines.Record.EPossible.None;
        }

        public override void OnClick()
        {
            if (!IsVisible2) return;

            // SwitchRecord either starts or stops recording, so one button serves both.
            Actions.ActionsManager._m.Execute(Actions.EAction.SwitchRecord);
        }
    }



    /// <summary>
    /// Кнопка Favorite из OSD-окна канала.
    /// </summary>
    class IndicatorFavorites : IndicatorBase
    {
        public IndicatorFavorites(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        /// <summary>
        /// GetResourceID also refreshes _LastValue. For VOD device channels it uses membership in
        /// the VOD favorites list; otherwise it uses a non-zero Favorites mask. A null channel
        /// gives false and the disabled icon.
        /// </summary>
        public override string GetResourceID()
        {
            Channel channel = CurrentChannelStore.UI_GetCurrent_Channel();

            if (channel != null && Providers.Devices.NetProviders.IsVodDeviceID(channel.m_ID.m_DevID))
            {
                _LastValue = IsVodFavorites();
            }
            else
            {
                _LastValue = channel != null ? channel.Favorites != 0 : false;
            }

            if (_LastValue == false)
                return UIImages.list_favorite_disabled;
            else
                return UIImages.list_favorite;
        }

        public override string GetToolTip()
        {
            return g.GetString("ChannelListCaption_Favorites");
        }

        /// <summary>
        /// The favorite state as last drawn; only GetResourceID writes it.
        /// </summary>
        bool _LastValue;

        /// <summary>
        /// Walks the last non-stopped playback params, then the VOD node, the VOD manager, its
        /// processor and the favorites list; any null step yields false.
        /// </summary>
        bool IsVodFavorites()
        {
            TALSALIA.Engines.SetChannelParams prm = CurrentChannelStore.GetLastNotStopedPlaybackParams();
            if (prm == null) return false;
            VOD.VodNode node = prm.VodNode;
            if (node == null) return false;

            if (UicVodManager._m == null || UicVodManager._m.VodProcessor == null) return false;
            VOD.IVodFavorites fav = UicVodManager._m.VodProcessor.GetVodFavoritesList();
            if (fav == null) return false;
            return fav.Contains(node);
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            if (p.Channel == null)
                return false;

            // Hidden for channels from VOD devices.
            if (Providers.Devices.NetProviders.IsVodDeviceID(p.Channel.m_ID.m_DevID))
                return false;

            // If Favorites changed since the last draw, for example from a context menu, a redraw
            // is requested so the icon catches up.
            if (_LastValue != (p.Channel.Favorites != 0))
                if (_Button != null)
                    _Button.UpdateLogoImageAndVisible();

            return true;
        }

        public override void OnClick()
        {
            if (!IsVisible2)
                return;

            // Toggles the current favorite bit index for the current selection and saves it.
            Actions.Items.FavoriteStateSwitch.SwitchFavoriteStateAndSave(null, ChList.ChListOptions._m.m_CurrentFavoriteBitIndex); // Добавлено для необходимости соответствия кнопки фаворитам, когда они уже добавлены из контекстного меню

            // Redraws at once so the icon matches the new state without waiting for the next
            // visibility pass.
            if (_Button != null)
                _Button.UpdateLogoImageAndVisible();
        }
    }



    // ===============================================================================
    /// <summary>
    /// Кнопка Dislike из OSD-окна канала.
    /// </summary>
    // ===============================================================================
    class IndicatorDislike : IndicatorBase
    {
        public IndicatorDislike(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            Channel ch = CurrentChannelStore.UI_GetCurrent_Channel();
            // Caches the dislike state just drawn; a null channel counts as not disliked.
            _LastValue = ch != null && TALSALIA.Engines.Storage.ChannelsCountersManager.IsDislikeChannel(ch);

            if (_LastValue == false)
                return UIImages.list_dislike_disabled;
            else
                return UIImages.list_dislike;
        }

        public override string GetToolTip()
        {
            return g.GetString("Dislike");
        }

        bool _LastValue;

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            if (p.Channel == null)
                return false;

            // Only channels with the LocalFiles tuner type are eligible.
            if (p.Channel.m_TunerType != ETunerType.LocalFiles)
                return false;

            // The device must also be one for which NetProviders reports that skip counters are
            // needed.
            if (Providers.Devices.NetProviders.IsNeedSkipCounter(p.Channel.m_ID.m_DevID) == false)
                return false;

            // Requests a redraw when the stored dislike state no longer matches the counters.
            if (_LastValue != TALSALIA.Engines.Storage.ChannelsCountersManager.IsDislikeChannel(p.Channel))
                if (_Button != null)
                    _Button.UpdateLogoImageAndVisible();

            return true;
        }

        public override void OnClick()
        {
            if (!IsVisible2)
                return;

            // ToggleDislike is followed by an immediate redraw so the icon reflects the new
            // counter state.
            Actions.ActionsManager._m.Execute(Actions.EAction.ToggleDislike);

            if (_Button != null)
                _Button.UpdateLogoImageAndVisible();
        }
    }



    /// <summary>
    /// Кнопка Adult из OSD-окна канала.
    /// </summary>
    class IndicatorAdult : IndicatorBase
    {
        public IndicatorAdult(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.lock_parent_control;
        }

        public override string GetToolTip()
        {
            return g.GetString("Adult channel");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // Only an indicator for channels flagged AdultChannel; clicking does nothing.
            return p.Channel != null && p.Channel.IsFlag(EChFlags.AdultChannel);
        }

        public override void OnClick()
        {
        }
    }



    /// <summary>
    /// Marks encrypted traffic on non-local channels and shows whether a decryption key is missing.
    /// The state arrives through the static NoKeyChanged event and is also synced from
    /// GraphPlaybackInfo.LastValue during visibility checks.
    /// </summary>
    class IndicatorCrypted : IndicatorBase
    {

        // ---------------------------------------------------------------------------
        /// <summary>
        /// Конструктор.
        /// </summary>
        // ---------------------------------------------------------------------------
        public IndicatorCrypted(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory) 
        {
            // A static event holds this instance until OnDestroy removes the handler.
            TALSALIA.Engines.GraphPlaybackInfo.NoKeyChanged += GraphPlaybackInfo_NoKeyChanged;
        }

        public override void OnDestroy()
        {
            TALSALIA.Engines.GraphPlaybackInfo.NoKeyChanged -= GraphPlaybackInfo_NoKeyChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Starts as true, so the lock_crypted icon is shown until key information says otherwise.
        /// </summary>
        bool _bNoKey = true;

        void GraphPlaybackInfo_NoKeyChanged(bool value)
        {
            // Only a real change queues a UI redraw; any exception during the redraw is swallowed.
            if (_bNoKey != value)
            {
                // Stores the incoming value.
                _bNoKey = value;
                Sync.UIRunAsync(() => //> Use UI-Thread, because of a stack overflow otherwise after starting a record.
                {
                    try
                    {
                        if (_Button != null) _Button.UpdateLogoImageAndVisible();
                    }
                    catch { }
                });
            }
        }

        public override string GetResourceID()
        {
            // A key present gives the disabled lock icon, and a missing key gives the active lock.
            if (!_bNoKey) return UIImages.lock_crypted_disabled;

            return UIImages.lock_crypted;
        }

        public override string GetToolTip()
        {
            return g.GetString("Traffic crypted");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // Hidden for a null channel and for local files.
            if (p.Channel == null || p.Channel.m_TunerType == ETunerType.LocalFiles)
                return false;

            TALSALIA.Engines.GraphPlaybackInfo info = TALSALIA.Engines.GraphPlaybackInfo.LastValue;

            if (info == null)
                return false;

            // Hidden unless the last playback info says the stream is encrypted.
            if (info.bIsCrypted2 == false)
                return false;

            // Catches a no-key change that did not come through the event by feeding it through
            // the same handler.
            if (_bNoKey != info.bNoKey)
                GraphPlaybackInfo_NoKeyChanged(info.bNoKey);

            return true;
        }

        public override void OnClick()
        {
        }
    }


    /// <summary>
    /// Shows that DVB EPG data is present, as reported by the engine flag. The button is
    /// re-evaluated on the UI thread when the DvbEpgPresent event fires, and clicking does nothing.
    /// </summary>
    class IndicatorDvbEpg : IndicatorBase
    {
        // ---------------------------------------------------------------------------
        /// <summary>
        /// Конструктор.
        /// </summary>
        // ---------------------------------------------------------------------------
        public IndicatorDvbEpg(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
            // Unsubscribed in OnDestroy.
            TALSALIA.Engines.StaticEngineEvents.DvbEpgPresent += OnDvbEpgPresent;
        }

        public override void OnDestroy()
        {
            TALSALIA.Engines.StaticEngineEvents.DvbEpgPresent -= OnDvbEpgPresent;
        }

        void OnDvbEpgPresent()
        {
            Sync.UIRunAsync(delegate
                {
                    // Passing null params works here because this predicate reads only the engine
                    // flag, not p.
                    UpdateVisible2(null);
                    _Button.UpdateLogoImageAndVisible();
                });
        }

        public override string GetResourceID()
        {
            return UIImages.menu_ind_report;
        }

        // ---------------------------------------------------------------------------
        /// <summary>
        /// Получить подсказку.
        /// </summary>
        /// <returns> Подсказка.</returns>
        // ---------------------------------------------------------------------------
        public override string GetToolTip()
        {
            return g.GetString("DVB");
        }

        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // Visibility comes only from the engine's DVB EPG flag; the channel is not considered.
            return TALSALIA.Engines.ProgEngine.EngineBackApi._bDvbEpgPresent;
        }

        public override void OnClick()
        {
        }
    }


    /// <summary>
    /// Opens the equalizer through a right-side command when the engine allows it.
    /// </summary>
    class IndicatorEqualizer : IndicatorBase
    {
        // ---------------------------------------------------------------------------
        /// <summary>
        /// Конструктор.
        /// </summary>
        // ---------------------------------------------------------------------------
        public IndicatorEqualizer(object parent, IIndicatorButtonFactory factory)
            : base(parent, factory)
        {
        }

        public override string GetResourceID()
        {
            return UIImages.equalizer;
        }

        // ---------------------------------------------------------------------------
        /// <summary>
        /// Получить подсказку.
        /// </summary>
        /// <returns> Подсказка.</returns>
        // ---------------------------------------------------------------------------
        public override string GetToolTip()
        {
            return g.GetString("Eq_Caption");
        }


        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // By De Morgan, this hides the button only in portrait orientation while the right
            // side is Video2. For example, landscape Video2 shows it, and portrait radio also
            // shows it.
            return TALSALIA.Engines.Main.IsEqualizerPossible &&
                (!OwnerAppWindow.DisplayState.IsPortrait || !(OwnerAppWindow.RightSideManager.RightSideMode == ERightSideMode.Video2));
        }

        public override void OnClick()
        {
            // The equalizer is opened by sending the Equalizer command to the right side manager.
            OwnerAppWindow.RightSideManager.SendSimpleCommand(UIC.AppWindows.EUICSimpleCommands.Equalizer);
        }
    }


    //------------------------------------------
    /// <summary>
    /// Кнопка переключения визуализации в режиме радио.
    /// </summary>
    //------------------------------------------
    class IndicatorToggleSpectr : IndicatorBase
    {
        // ---------------------------------------------------------------------------
        /// <summary>
        /// Конструктор.
        /// </summary>
        // ---------------------------------------------------------------------------
        public IndicatorToggleSpectr(object parent, IIndicatorButtonFactory factory)
              : base(parent, factory)
        {
        }

        // ---------------------------------------------------------------------------
        /// <summary>
        /// Получим имя ресурса для картинки.
        /// </summary>
        /// <returns> Имя ресурса картинки.</returns>
        // ---------------------------------------------------------------------------
        public override string GetResourceID()
        {
            return UIImages.equalizer_spectrum;
        }

        // ---------------------------------------------------------------------------
        /// <summary>
        /// Получить подсказку.
        /// </summary>
        /// <returns> Подсказка.</returns>
        // ---------------------------------------------------------------------------
        public override string GetToolTip()
        {
            return g.GetString("Visualization");
        }

        // ---------------------------------------------------------------------------
        /// <summary>
        /// Показывать только для радиостанции, если визуализация возможна для используемого движка.
        /// </summary>
        /// <returns> Показывать? (да/нет).</returns>
        // ---------------------------------------------------------------------------
        protected override bool IsItRequiredToShow(UpdateVisibleParams p)
        {
            // Visible only with the ProgDVB engine selected and a radio channel current.
            return OptionsElements.AudioVisualizationOptions.IsPossibleVisualisation(p.Channel);
        }

        public override void OnClick()
        {
            // Opens the visualizer list, whose choice is stored per layout by
            // AudioVisualizationOptions.
            OptionsElements.AudioVisualizationOptions.ShowListDialog(OwnerAppWindow);
        }
    }

}
