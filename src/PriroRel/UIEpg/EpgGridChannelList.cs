/*
 * Rebuilds the EPG grid's rows from the channel list's current nodes and derives the shared grid
 * state from them. Root and folder nodes are kept, and channel nodes are kept only when EPG data
 * is found for them. Update first disposes the old rows, then picks the focused row, preferring
 * the channel that is playing. It collects the earliest event start and latest event end across
 * all rows, writes that range into _State, refreshes the record intervals and lays out each row.
 * Finally it sizes the canvas. _State must be assigned before Update runs, since every step reads
 * or writes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriroRel.UIEpg
{
    class EpgGridChannelList : List<UIC.RightSide.UicEpg.EpgGridChannel>
    {
        public UIC.RightSide.Scheduler.SchedulerTimeIntervals _SchedulerTimeIntervals = new UIC.RightSide.Scheduler.SchedulerTimeIntervals();
        public EpgGridPanelState _State;
        public float CanvasWidthDip;
        public float CanvasHeightDip;
        public BaseTypes.LanguageID _LanguageID = EPG.EpgInstance.MainStorage.MainBaseDefaultLanguage;

        /// <summary>
        /// Disposes each row's cached logo when it is an image, so the logos of discarded rows are
        /// released; other cache values are left as they are.
        /// </summary>
        public void DisposeItemsAndClear()
        {
            foreach (var item in this)
            {
                var logo = item.LogoCache as Microsoft.Maui.Graphics.IImage;
                if (logo != null)
                    logo.Dispose();
            }
            this.Clear();
        }

        /// <summary>
        /// focusedIndex stays -1 when nodes is null or the focused node is filtered out;
        /// isLogoPresent becomes true once any channel row has a logo link.
        /// </summary>
        public void Update(out int focusedIndex, out bool isLogoPresent)
        {
            isLogoPresent = false;
            focusedIndex = -1;

            ChList.Node curr;
            var nodes = _State.OwnerAppWindow.ChannelListState.GetCurrentItems(out curr);

            this.DisposeItemsAndClear();
            int localPositionCounter = 0;

            if (nodes != null)
            {
                BaseTypes.Channel playedChannel = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
                if (playedChannel != null)
                {
                    // The focus is moved only when it is not already on the playing channel; if
                    // that channel is not among the nodes, curr keeps its value.
                    if (curr == null || curr.Type != ChList.Node.EType.Channel ||
                        curr.Channel.m_ID.CompareIDes(playedChannel.m_ID) != 0)
                    {
                        // set current
                        foreach (var node in nodes)
                        {
                            if (node.Type == ChList.Node.EType.Channel &&
                                node.Channel.m_ID.CompareIDes(playedChannel.m_ID) == 0)
                            {
                                curr = node;
                                break;
                            }
                        }
                    }
                }

                // min starts at int.MaxValue and max at 0, so the first row with events sets both;
                // max still being 0 afterwards means no row had events.
                int min = int.MaxValue;
                int max = 0;
                var tmp_nodes = nodes.ToArray();
                foreach (var node in tmp_nodes)
                {
                    EPG.Data.EpgChannel epgch = null;
                    bool valid = node.Type == ChList.Node.EType.Root || node.Type == ChList.Node.EType.Folder;

                    if (node.Type == ChList.Node.EType.Channel)
                    {
                        epgch = EPG.EpgInstance.MainStorage.FindGlobal(node.Channel.m_ID);
                        valid = epgch != null;
                    }


                    if (valid)
                    {
                        // The focused row gets the index the new row is about to take; e.g. with
                        // two rows already added, it becomes row 2.
                        if (curr == node)
                            focusedIndex = this.Count;

                        var chLocal = new UIC.RightSide.UicEpg.EpgGridChannel(node, epgch, localPositionCounter++);
                        this.Add(chLocal);


                        // update time range
                        if (epgch != null)
                        {
                            var evs = epgch.GetEventsOrArchiveTimeline();
                            // Each channel's span runs from its first event's start to its last
                            // event's end, read while the event list is locked.
                            lock (evs.Events)
                            {
                                if (evs.Events.Count > 0)
                                {
                                    int minPS = evs.Events[0].UtcTimeSec;
                                    int maxPS = evs.Events[evs.Events.Count - 1].UtcEndTimeSec;
                                    if (minPS < min)
                                        min = minPS;
                                    if (maxPS > max)
                                        max = maxPS;
                                }
                            }
                        }

                        // In caption-hiding mode, captions come from sample names keyed on the
                        // already incremented counter (so they start at 1), and logo detection is
                        // skipped.
                        if (TALSALIA.Customization.GlobalCPC.bScreenShortModeHideCaptions)
                        {
                            if (epgch != null)
                                this[this.Count - 1].NodeCaption = UIC.ScreenShotSamples.GetChannelName(localPositionCounter, epgch.OrigenalChannel);
                        }
                        else
                        {
                            if (!isLogoPresent)
                            {
                                if (node.Type == ChList.Node.EType.Channel)
                                {
                                    isLogoPresent = Tools.ChLogos.ChannelLogosManager.IsChannelHaveLinkToLogo(node.Channel);
                                }
                            }
                        }
                    } // if valid
                } // foreach node 

                // The time range must be in _State before record intervals and row coordinates are
                // computed, because both read MinDateTimeSec.
                this.UpdateMinDateTime(min, max);
                this.UpdateRecordInterval();

                for (int i = 0; i < this.Count; i++)
                {
                    this[i].SetupCoordsAndCaption(_State.ScaleMulDip, _State.MinDateTimeSec, EPG.EpgInstance.MainStorage.MainBaseDefaultLanguage);
                }

                // Update canvas Dip
                double canvasWidth = _State.WindowWidth - _State.GridEpgChannelListWidthDip - FtvPlatformDepended.PlatformUI.ScrollBarWidth();
                // Canvas width is at least the visible event area and grows to the full time span;
                // e.g. a span of 7200 s at ScaleMulPix 0.1 gives 720 px, which is then converted
                // to dip. With no events the width is 1.
                if (max != 0)
                {
                    var dip = _State.OwnerAppWindow.DisplayState.PixelsToDip((float)((max - min) * _State.ScaleMulPix));
                    if (dip > canvasWidth)
                        canvasWidth = dip;
                }
                else
                    canvasWidth = 1;
                CanvasWidthDip = (float)canvasWidth;
                CanvasHeightDip = this.Count * _State.RowHeightDip;
                // With no rows, the height falls back to half the window height.
                if (CanvasHeightDip == 0)
                    CanvasHeightDip = (int)(_State.WindowHeight / 2d);
            }
        }

        private void UpdateMinDateTime(int min, int max)
        {
            // A zero max means no events, so both bounds are reset to 0 instead of leaving min at
            // int.MaxValue.
            if (max == 0)
            {
                _State.MinDateTimeSec = 0;
                _State.MaxDateTimeSec = 0;
            }
            else
            {
                _State.MinDateTimeSec = min;
                _State.MaxDateTimeSec = max;
            }

            _State.DoUpdateNow();
        }

        public void UpdateRecordInterval()
        {
            _SchedulerTimeIntervals.UpdateRecordInterval(EPG.Data.EpgEvent.Seconds2DataTime(_State.MinDateTimeSec), _State.ScaleMulPix, this);
        }

        /// <summary>
        /// Stores the language and pushes it to every existing row; rows built later by Update are
        /// set up with the storage's default language.
        /// </summary>
        public void UpdateLanguage(BaseTypes.LanguageID id)
        {
            _LanguageID = id;
            foreach (var ch in this)
                ch.UpdateLanguage(_LanguageID);
        }

    }


}
