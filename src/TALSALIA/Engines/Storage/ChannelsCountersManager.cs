/*
 * Keeps per-channel usage counters in step with playback. Each counted channel switch raises the
 * channel's switch counter and moves the current-playback flag within its folder, and leaving a
 * channel records where playback stopped and adjusts its skip counter. A channel whose skip
 * counter reaches the limit and that has no favorites counts as disliked. Changes are written back
 * through TrySaveSingleChannelFromBase, using BaseTag or FilePlaybackAndCounters when the playback
 * flag or stored position changed, and OnlyCounters when only counters changed.
 */
using System;
using System.Collections.Generic;
using Tools;

namespace TALSALIA.Engines.Storage
{
    /// <summary>
    /// Обработка счетчиков переключния каналов и возобновления просмотра
    /// </summary>
    public class ChannelsCountersManager
    {
        #region OnSetChannel/OnExit

        /// <summary>
        /// Set from outside; returns the channel nodes of the current folder other than the given
        /// channel. While it is null the current-playback flag is left alone.
        /// </summary>
        public delegate List<ChList.Node> GetNodesInCurrentFolderHandler(BaseTypes.Channel channel);
        public static GetNodesInCurrentFolderHandler GetChannelNodesInCurrentFolderExcludeChannel;

        /// <summary>
        /// Only Normal, Background2, BackgroundRecord and Child switches are counted. Only a Normal
        /// switch to a different channel closes the previous one, which is read from the current
        /// channel store, so that step has an effect only if the store still holds the old channel.
        /// </summary>
        public static void OnSetChannel(BaseTypes.Channel ch, BaseEngine.ESetChildChannelMode mode)
        {
            if (ch == null)
                return;

            switch (mode)
            {
                case BaseEngine.ESetChildChannelMode.Normal:
                case BaseEngine.ESetChildChannelMode.Background2:
                case BaseEngine.ESetChildChannelMode.BackgroundRecord:
                case BaseEngine.ESetChildChannelMode.Child:
                    break;

                default:
                    return;
            }
            IncreaseChannelCounterAndSetCurrentPlaybackFlag(ch);

            if (mode == BaseEngine.ESetChildChannelMode.Normal)
            {
                //Запоминаем время последнего просмотра канала
                BaseTypes.Channel oldCh = CurrentChannelStore.UI_GetCurrent_Channel();
                if (oldCh != null && oldCh.m_ID.CompareIDes(ch.m_ID) != 0)
                {
                    UpdateOldChannel(oldCh, false);
                }
            }
        }

        private static void IncreaseChannelCounterAndSetCurrentPlaybackFlag(BaseTypes.Channel ch)
        {
            // Works on the instance held by the channel list so changes land on the stored object;
            // a channel missing from the list is ignored.
            ch = ChList.ChannelList._m.FindChannel(ch.m_ID);
            if (ch == null)
                return;
            bool needSaveIsCurrentPlaybackFile = false;
            bool bNeedSave = false;
            // For device types that need the flag, and only when the folder has other channels,
            // the flag is cleared and saved on every other flagged channel there and set on this
            // one.
            if(Providers.Devices.NetProviders.IsNeedCurrentPlaybackFlag(ch.m_ID.m_DevID) && GetChannelNodesInCurrentFolderExcludeChannel != null)
            {
                List<ChList.Node> nodes = GetChannelNodesInCurrentFolderExcludeChannel(ch);
                if (nodes != null && nodes.Count > 0)
                {
                    foreach (ChList.Node n in nodes)
                    {
                        if (n.Channel.IsFlag(BaseTypes.EChFlags.IsCurrentPlaybackFile))
                        {
                            BaseTypes.Channel ch2 = n.Channel;
                            ch2.SetFlag(BaseTypes.EChFlags.IsCurrentPlaybackFile, false);
                            ChList.ChannelList._m.TrySaveSingleChannelFromBase(ch2, ch2.m_ID, ChList.Storage.ChannelsStorage.EQickSaveFields.BaseTag);
                        }
                    }
                    if (!ch.IsFlag(BaseTypes.EChFlags.IsCurrentPlaybackFile))
                    {
                        ch.SetFlag(BaseTypes.EChFlags.IsCurrentPlaybackFile, true);
                        needSaveIsCurrentPlaybackFile = true;
                    }
                }
            }
            // The counter stops below 65535: at 65533 it becomes 65534, and from 65534 on it no
            // longer grows, the popular list is not told and nothing is saved for it.
            if (ch.m_ChCounter + 1 < 65535)
            {
                ch.m_ChCounter += 1;
                bNeedSave = true;
                ChList.MostPopularTree.stAfterChannelClick(ch);
            }
            if(needSaveIsCurrentPlaybackFile || bNeedSave)
                ChList.ChannelList._m.TrySaveSingleChannelFromBase(ch, ch.m_ID, needSaveIsCurrentPlaybackFile ? ChList.Storage.ChannelsStorage.EQickSaveFields.BaseTag: ChList.Storage.ChannelsStorage.EQickSaveFields.OnlyCounters);
        }

        /// <summary>
        /// При закрытии программы
        /// </summary>
        public static void OnExit()
        {
            //Запоминаем время последнего просмотра канала
            BaseTypes.Channel oldCh = CurrentChannelStore.UI_GetCurrent_Channel();
            // Nothing is recorded for channels with IsOriginalNumberPossible set; UpdateOldChannel
            // makes the same check.
            if(oldCh == null || oldCh.IsOriginalNumberPossible)
                return;
            UpdateOldChannel(oldCh, true);
        }

        private static void UpdateOldChannel(BaseTypes.Channel oldCh, bool onlyPlaybackPosition)
        {
            if(oldCh == null)
                return;
            try
            {
                if (oldCh != null && !oldCh.IsOriginalNumberPossible)
                {
                    // Both times are measured in milliseconds from the start of what the
                    // time-shift state currently describes.
                    int viewTime = (int)(HybridTimeShift._m.UtcViewTime - HybridTimeShift._m.UtcBeginTime).TotalMilliseconds;
                    int totalTime = (int)(HybridTimeShift._m.UtcEndTime - HybridTimeShift._m.UtcBeginTime).TotalMilliseconds;
                    // Position in whole seconds, capped at 65535, kept only when more than 15 s
                    // remain. With view 600000 ms and total 1200000 ms it stores 600; with view
                    // 1190000 ms, 1205000 is not below 1200000, so it stores 0.
                    ushort toOriginalChannelNumberOrFilePositionInSeconds = (ushort)(viewTime + 15000 < totalTime ? Math.Min(ushort.MaxValue, viewTime / 1000) : 0);
                    bool bNeedSave = oldCh.m_OriginalChannelNumberOrFilePositionInSeconds != toOriginalChannelNumberOrFilePositionInSeconds;
                    oldCh.m_OriginalChannelNumberOrFilePositionInSeconds = toOriginalChannelNumberOrFilePositionInSeconds;

                    ChList.File.QuickFilePositionStore.Delete();

                    //Запоминаем только счетчик пропусков
                    bool qSavePropris = false;

                    //Изменяем скипы только для типов каналов у которых они есть

                    bool needSaveSkipChannel = false;
                    // Skips change only on a channel switch, not at exit, for device types that
                    // use them and when playback was not last paused. A non-favorite channel
                    // watched from 2.5 s up to half its length gains a skip. One watched past 90%
                    // loses a skip, never going below zero.
                    if (!onlyPlaybackPosition && Providers.Devices.NetProviders.IsNeedSkipCounter(oldCh.m_ID.m_DevID) && !HybridTimeShift._m.IsLastPausedState)
                    {
                        if (oldCh.Favorites == 0 && viewTime >= 2500 && viewTime < totalTime/2)
                        {
                            needSaveSkipChannel = true;

                            oldCh.m_SkipCounter += 1;
                            qSavePropris = true;
                        }
                        else if (viewTime > totalTime * 0.9 && oldCh.m_SkipCounter > 0)
                        {
                            oldCh.m_SkipCounter -= 1;
                            qSavePropris = true;
                        }
                    }

                    if (qSavePropris || bNeedSave)
                    {
                        ChList.ChannelList._m.TrySaveSingleChannelFromBase(oldCh, oldCh.m_ID, bNeedSave ? ChList.Storage.ChannelsStorage.EQickSaveFields.FilePlaybackAndCounters : ChList.Storage.ChannelsStorage.EQickSaveFields.OnlyCounters);
                    }

                    // Each skip change appends a line to a .nextlog file named after the device
                    // group's file: transponder ID in hex, URL, viewed/total milliseconds, and 1
                    // for an added skip or 0 for a removed one.
                    if (qSavePropris) // запись логов по скипам
                    {
                        var devGroup = ChList.ChannelList._m.GetDevGroup(oldCh.m_ID.m_DevID.All);
                        if (null != devGroup)
                        {
                            var logFileName = devGroup.CurrentPath.OpenFileInfo(devGroup.GetShortFileName()).GetLongFileName();
                            if (!string.IsNullOrEmpty(logFileName))
                            {
                                var ext = System.IO.Path.GetExtension(logFileName);
                                logFileName = logFileName.Remove(logFileName.Length - ext.Length) + ".nextlog";

                                var data = string.Format("{0}|{1}|{2}/{3}|{4}\r\n", oldCh.m_ID.m_TransponderID.ToString("X"), oldCh.m_Url, viewTime, totalTime, needSaveSkipChannel ? "1" : "0");
                                System.IO.File.AppendAllText(logFileName, data);
                            }
                        }
                    }
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Five or more skips and no favorites make a channel disliked.
        /// </summary>
        public static bool IsDislikeChannel(BaseTypes.Channel ch)
        {
            return ch.m_SkipCounter >= SKIP_LIMIT_FOR_DISLINE && ch.Favorites == 0;
        }

        /// <summary>
        /// Toggles the disliked state by setting the skip counter to 0 or to the limit, saves only
        /// the counters and always returns true.
        /// </summary>
        public static bool SwitchDislikeChannel(BaseTypes.Channel ch)
        {
            if (IsDislikeChannel(ch))
            {
                ch.m_SkipCounter = 0;
            }
            else
            {
                ch.m_SkipCounter = SKIP_LIMIT_FOR_DISLINE;
            }
            ChList.ChannelList._m.TrySaveSingleChannelFromBase(ch, ch.m_ID, ChList.Storage.ChannelsStorage.EQickSaveFields.OnlyCounters);
            return true;
        }

        private const int SKIP_LIMIT_FOR_DISLINE = 5;

        #endregion
    }
}
