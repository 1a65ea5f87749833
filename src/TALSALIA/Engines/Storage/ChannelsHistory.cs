/*
 * Records the channels the user switches to as back and forward history lists of channel ID, list
 * file name and last playback time, and keeps viewing statistics. Each Normal or Child switch
 * reported by Main.OnSetChannelOrFile counts toward the statistics, saves the playback time of the
 * channel being left and appends the new channel to the back list. The last entry of that list is
 * the channel now playing. Back and Forward move entries between the two lists and then switch to
 * the chosen entry through HistoryItem.SetChannel, which can start from the archive at the saved
 * time. Statistics go to the ini's History section and the lists to history.dat, read in OnStart
 * and written in OnExit.
 */
using ChList.File;
using TALSALIA.Customization;
using EPG;
using EPG.Data;
using TALSALIA.Engines.MultiChannel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Tools;

namespace TALSALIA.Engines.Storage
{
    /// <summary>
    /// Заполняется в процессе работы и сохраняется при завершении
    /// </summary>
    public class ChannelsHistory
    {
        /// <summary>
        /// One history entry; GetLine and Load turn it into a DIV-separated text line and back.
        /// </summary>
        public class HistoryItem
        {
            public BaseTypes.ChannelID m_ChannelID = new BaseTypes.ChannelID();
            public string m_ListID;
            public DateTime m_UtcLastPlaybackTime = DateTime.MinValue;

            private const int MAX_FILE_NAME_SIZE = 20;
            /// <summary>
            /// Whole seconds since DateTime.MinValue; setting 0 puts the time back to MinValue,
            /// which GetLine and GetChannelDescription treat as no saved time.
            /// </summary>
            public int SecondFromStart
            {
                get { return (int)(m_UtcLastPlaybackTime - DateTime.MinValue).TotalSeconds; }
                set { m_UtcLastPlaybackTime = DateTime.MinValue + TimeSpan.FromSeconds(value); }
            }

            public HistoryItem()
            {
                m_ListID = "";
            }

            /// <summary>
            /// With no list given, the current tree's file name is used, so the entry reopens the
            /// list that was active when it was made.
            /// </summary>
            public HistoryItem(BaseTypes.ChannelID chID, string listID)
            {
                m_ChannelID = chID;
                if (string.IsNullOrEmpty(listID))
                {
                    ChList.ChannelTree ctree = ChList.ChannelList._m.GetCurrentTree();
                    if (ctree != null)
                        listID = ctree.Parameters.m_FileName;
                }
                m_ListID = listID;
            }

            /// <summary>
            /// Entries match by channel ID only; list and time are ignored.
            /// </summary>
            internal bool Same(HistoryItem i)
            {
                return m_ChannelID.CompareIDes(i.m_ChannelID) == 0;
            }

            /// <summary>
            /// Returns OK or a message text; Back and Forward count only a text containing '!' as a
            /// failure.
            /// </summary>
            public string SetChannel(bool useArchiveIfPossible)
            {
                // Selecting the saved list first makes it the current tree that the node is
                // searched in.
                if (!string.IsNullOrEmpty(m_ListID))
                    ChList.ChannelList._m.SelectList(m_ListID, false);

                BaseTypes.Channel ch = ChList.ChannelList._m.FindChannel(m_ChannelID);
                if (ch == null)
                    return "channel not founded";

                //вытащить номер канала
                ChList.ChannelTree ctree = ChList.ChannelList._m.GetCurrentTree();
                if (ctree == null)
                    return "no current tree";

                ChList.Node node = ctree.FindChannel(ch);

                if (node != null)
                {
                    SetChannelParams p = new SetChannelParams(node, false);
                    // The archive is used only for a saved time more than 15 minutes in the past;
                    // a more recent time plays live.
                    if ((useArchiveIfPossible) && DateTime.UtcNow - m_UtcLastPlaybackTime > TimeSpan.FromMinutes(15))
                        p.utcTime = m_UtcLastPlaybackTime;

                    var res = TALSALIA.Engines.Main.SetCurrentChannel(p);
                    if (!res.IsGood)
                        return "HistoryOwner SetChannel Error ! by node.";
                    return "OK";
                }
                return "Error";
            }

            /// <summary>
            /// Fewer than two fields or an unreadable channel ID gives null. The optional third
            /// field is the DateTime.ToBinary value in hex and is ignored if it does not parse.
            /// </summary>
            internal static HistoryItem Load(string s)
            {
                HistoryItem itm = null;
                string[] m = s.Split(DIV);
                if (m.Length >= 2)
                {
                    itm = new HistoryItem();
                    if (BaseTypes.ChannelID.IsChannelID(m[0]))
                    {
                        if (!itm.m_ChannelID.PutFromString(m[0]))
                            return null;
                    }
                    else
                        return null;
                    itm.m_ListID = m[1];
                    long timeTick;
                    if (m.Length > 2 && long.TryParse(m[2], NumberStyles.HexNumber, null, out timeTick))
                    {
                        itm.m_UtcLastPlaybackTime = DateTime.FromBinary(timeTick);
                    }
                }
                return itm;
            }

            public string GetLine()
            {
                StringBuilder val = new StringBuilder();
                val.Append(m_ChannelID.GetAsString());
                val.Append(DIV);
                val.Append(m_ListID);
                // A MinValue time is left out, giving a two-field line that Load reads back with
                // MinValue.
                if (m_UtcLastPlaybackTime != DateTime.MinValue)
                {
                    val.Append(DIV);
                    val.Append(m_UtcLastPlaybackTime.ToBinary().ToString("X"));
                }
                return val.ToString();
            }

            #region Получение описания канала

            /// <summary>
            /// Describes the saved time only when it lies inside the channel's archive bounds,
            /// otherwise returns an empty string. With EPG data it gives the event start (with the
            /// date when not today), the offset into the event and its caption. An EPG channel with
            /// no event at that time also yields an empty string, and a channel without EPG gets
            /// just the local time.
            /// </summary>
            public string GetChannelDescription(BaseTypes.Channel channel, DateTime today)
            {
                if (m_UtcLastPlaybackTime != DateTime.MinValue)
                {
                    DateTime beginTime = DateTime.MinValue, currentTime = DateTime.MinValue;
                    if(HybridTimeShift.GetArchiveBounds(channel, ref beginTime, ref currentTime) && m_UtcLastPlaybackTime >= beginTime && m_UtcLastPlaybackTime <= currentTime)
                    {
                        //Для каналов с EPG пытаемся найти название передачи,
                        //которая шла в этот момент. Для каналов без EPG выводим просто
                        // время.
                        EpgChannel ech = EpgInstance.MainStorage.FindGlobal(channel.m_ID);
                        if (ech != null)
                        {
                            DateTime pt = m_UtcLastPlaybackTime;
                            EpgEvent evt = ech.Events.FindEventForTime(pt);
                            if (evt != null)
                            {
                                DateTime evtLocalTime = evt.UtcTimeAsDT.ToLocalTime();
                                // today is compared with local dates, so it must be a local date
                                // such as DateTime.Today.
                                string time = evtLocalTime.Date == today ? Tools.TimeFormat.ShortTimeStringUtc(evt.UtcTimeAsDT)
                                    :  evtLocalTime.Date.ToShortDateString() + ", " + Tools.TimeFormat.ShortTimeStringUtc(evt.UtcTimeAsDT);
                                TimeSpan diff = pt - evt.UtcTimeAsDT;
                                return String.Format("{0} [ +{1} ] {2}",
                                    time,
                                    Tools.TimeFormat.LongTimeStringLocal24(diff),
                                    evt.GetDefaultCaption(EpgInstance.MainStorage.MainBaseDefaultLanguage) );
                            }
                        }
                        else
                        {
                            //Не смогли получить информацию из EPG. Просто выводим время.
                            DateTime lt = m_UtcLastPlaybackTime.ToLocalTime();
                            if(lt.Date == today)
                                return Tools.TimeFormat.LongTimeStringLocal(lt.TimeOfDay);
                            return lt.Date.ToShortDateString() + ", " + Tools.TimeFormat.LongTimeStringLocal(lt.TimeOfDay);
                        }
                    }
                }
                return "";
            }

            #endregion

        }

        /// <summary>
        /// Shared instance; its constructor subscribes to channel switches when the class is first
        /// used.
        /// </summary>
        public static ChannelsHistory _m = new ChannelsHistory();
        
        /// <summary>
        /// Removes earlier entries for the same channel so each channel appears once, except on the
        /// Windows_ProgDVB platform, where repeats are kept.
        /// </summary>
        private void CheckUniq(List<HistoryItem> list, HistoryItem new_id)
        {
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
            return;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].Same(new_id))
                    list.RemoveAt(i);
            }
        }
        /// <summary>
        /// История
        /// </summary>
        private List<HistoryItem> _HistoryBack = new List<HistoryItem>();
        /// <summary>
        /// After a switch, Back or Forward, the back list ends with the current entry, and after
        /// Back the forward list ends with it too. This is why IsPossibleBack and IsPossibleForward
        /// need more than one entry and the list getters skip the last one.
        /// </summary>
        private List<HistoryItem> _HistoryForward = new List<HistoryItem>();
        
        /// <summary>
        /// Время начала работы программы
        /// </summary>
        private DateTime m_StartTime = DateTime.Now;
        
        /// <summary>
        /// Первое открытие канала
        /// </summary>
        private DateTime m_FirstChannelSetTime = DateTime.MinValue;
        
        public ChannelsHistory()
        {
            TALSALIA.Engines.Main.OnSetChannelOrFile += Main_OnSetChannelOrFile;
        }

        public void Clear()
        {
            _HistoryBack.Clear();
            _HistoryForward.Clear();
        }

        private HistoryItem FindByChannelID(BaseTypes.ChannelID id)
        {
            foreach (HistoryItem i in _HistoryBack)
                if (i.m_ChannelID.CompareIDes(id) == 0)
                    return i;
            return null;
        }

        /// <summary>
        /// Counts entries before the current one; an empty list gives -1.
        /// </summary>
        public int GetHistorySize()
        {
            return _HistoryBack.Count - 1;
        }

        /// <summary>
        /// Newest first, leaving out the current last entry unless all is set.
        /// </summary>
        public List<HistoryItem> GetBackList(bool all = false)
        {
            List<HistoryItem> h = new List<HistoryItem>();
            for (int i = _HistoryBack.Count - (all?1:2); i >= 0; i--)
                h.Add(_HistoryBack[i]);
            return h;
        }
        /// <summary>
        /// Newest first, leaving out the last entry, which after Back is the current channel.
        /// </summary>
        public List<HistoryItem> GetForwardList()
        {
            List<HistoryItem> h = new List<HistoryItem>();
            for (int i = _HistoryForward.Count - 2; i >= 0; i--)
                h.Add(_HistoryForward[i]);
            return h;
        }

        private const int MaxHistorySize = 30;

        /// <summary>
        /// Does nothing when history is off. Pushing the channel that is already last only makes
        /// that entry current again. Otherwise repeats are removed, and a list of 29 drops its
        /// oldest entry before the append, so pushing keeps it at 29.
        /// </summary>
        private void PushToBack(HistoryItem id)
        {
            if(ChList.ChListOptions.bChannelsHistory)
            {
                if (_HistoryBack.Count > 0 && _HistoryBack[_HistoryBack.Count - 1].Same(id))
                {
                    // The entry already in the list becomes current, so later time updates land on
                    // the object the list holds.
                    m_CurrentChannelID = _HistoryBack[_HistoryBack.Count - 1];
                    return;
                }
                CheckUniq(_HistoryBack, id);
                if (_HistoryBack.Count + 1 >= MaxHistorySize)
                    _HistoryBack.RemoveAt(0);
                _HistoryBack.Add(id);
            }
        }
        /// <summary>
        /// Same rules as PushToBack without the history-option check; a repeat of the last entry
        /// becomes m_LastChannelID instead.
        /// </summary>
        private void PushToForward(HistoryItem id)
        {
            if (_HistoryForward.Count > 0 && _HistoryForward[_HistoryForward.Count - 1].Same(id))
            {
                m_LastChannelID = _HistoryForward[_HistoryForward.Count - 1];
                return;
            }
            CheckUniq(_HistoryForward, id);
            if (_HistoryForward.Count + 1 >= MaxHistorySize)
                _HistoryForward.RemoveAt(0);
            _HistoryForward.Add(id);
        }

        /// <summary>
        /// Field separator in history lines and in the history.dat header.
        /// </summary>
        private const char DIV = '¦';
        private const int END_ACCURACY_FILE_SEC = 120;
        private const int END_ACCURACY_CHANNEL_SEC = 180;
        private const int MIN_ARCHIVE_AND_LIVE_DELTA_SEC = 15 * 60;
        private const int BEGIN_ACCURACY_SEC = 60;

        /// <summary>
        /// последний канал с не последним временем
        /// </summary>
        HistoryItem m_LastChannelID = null;
        /// <summary>
        /// текущий канал когда он == последнему не равно
        /// </summary>
        HistoryItem m_CurrentChannelID = null;
        /// <summary>
        /// Stores the current view time on the entry being left unless it is within 60 s of the
        /// start or 120 s of the end; in that case the time is reset to none. Example: begin 0,
        /// view 300 s, end 1000 s stores the time; view 950 s leaves 50 s to the end and resets it.
        /// </summary>
        private void UpdateLastTimeForCurrentItem()
        {
            if (m_CurrentChannelID != null && HybridTimeShift._m.UtcViewTime != DateTime.MinValue)
            {
                int secondToEnd = (int)(HybridTimeShift._m.UtcEndTime - HybridTimeShift._m.UtcViewTime).TotalSeconds;
                int secondFromStart = (int)(HybridTimeShift._m.UtcViewTime - HybridTimeShift._m.UtcBeginTime).TotalSeconds;
                if (secondToEnd > END_ACCURACY_FILE_SEC && secondFromStart > BEGIN_ACCURACY_SEC)
                {
                    m_CurrentChannelID.m_UtcLastPlaybackTime = HybridTimeShift._m.UtcViewTime;
                }
                else
                {
                    m_CurrentChannelID.SecondFromStart = 0;
                }
            }
        }
        /// <summary>
        /// Must run before the new channel becomes current, because the time is written to the
        /// entry being left. A switch to a different channel makes the previous entry the target of
        /// DoLastChannel; reselecting the same channel changes nothing.
        /// </summary>
        private void UpdateLastChannel(HistoryItem id)
        {
            UpdateLastTimeForCurrentItem();

            if (m_CurrentChannelID == null || id.m_ChannelID.CompareIDes(m_CurrentChannelID.m_ChannelID) != 0)
            {
                if (m_CurrentChannelID != null)
                    m_LastChannelID = m_CurrentChannelID;
                m_CurrentChannelID = id;
            }
        }

        private TimeSpan m__TotalUptime2 = TimeSpan.Zero;
        /// <summary>
        /// Счетчик переключения каналов
        /// </summary>
        private int m_SetChannelCounter = 0;
        /// <summary>
        /// Счетчик запуска программы
        /// </summary>
        private int m_StartCounter = 1;

        #region Имя секции в файле настроек программы

        private const string INI_KEY = "History";

        #endregion

        /// <summary>
        /// Refreshes the time-shift state when media properties change, only for the current graph
        /// and not while closing or during a file speed test.
        /// </summary>
        private void OnMediaProperties(BaseEngine.GraphID graphID, BaseEngine.MediaProperties mp)
        {
            if (GraphDescriptionListStorage._m == null)
                return;

            if (Main.IsClosing)
                return;

            if (!GraphDescriptionListStorage._m.CurrentGraphID.Equals(graphID))
                return;

            SetChannelParams p = CurrentChannelStore.CurrentPlaybackChannelParams;
            if(p == null || p.Operation == SetChannelParams.EOperation.FileSpeedTest)
                return;

            HybridTimeShift._m.Refresh();
        }

        void ShowDialog(string time)
        {

        }

        /// <summary>
        /// InitEvents and DoneEvents must be paired so the handler is neither added twice nor left
        /// attached.
        /// </summary>
        public void InitEvents()
        {
            StaticEngineEvents.MediaPropertiesChanged += OnMediaProperties;
        }

        public void DoneEvents()
        {
            StaticEngineEvents.MediaPropertiesChanged -= OnMediaProperties;
        }

        #region Общее время просмотра и кол-во запусков

        /// <summary>
        /// Суммарное время просмотра программы
        /// </summary>
        private TimeSpan TotalUptime
        {
            // Stored total plus the time since the first channel switch of this run; before any
            // switch only the stored total counts.
            get
            {
                TimeSpan ret = m__TotalUptime2;
                if (m_FirstChannelSetTime != DateTime.MinValue)
                    ret += DateTime.Now - m_FirstChannelSetTime;
                return ret;
            }
            set
            {
                m__TotalUptime2 = value;
            }
        }

        #region StatisticForm OwnerHistory

        public void GetStatistic(out TimeSpan uptime, out TimeSpan totalUpTime, out int startCount, out int setchannels)
        {
            setchannels = m_SetChannelCounter;
            startCount = m_StartCounter;
            uptime = DateTime.Now - m_StartTime;
            totalUpTime = TotalUptime;
        }
        /// <summary>
        /// m_FirstChannelSetTime is kept, so the total restarts from the first switch of this run,
        /// not from zero now.
        /// </summary>
        public void ResetStatistic()
        {
            m_SetChannelCounter = 0;
            m_StartCounter = 0;
            m_StartTime = DateTime.Now;
            TotalUptime = TimeSpan.Zero;
        }
        #endregion

        #endregion

        private NoPCL.PclFile GetFile()
        {
            return ChList.ChannelList.GetDefaultChannelsPath().OpenFileInfo("history.dat");
        }
        /// <summary>
        /// Header tag of history.dat; the header line is the marker, DIV and the number of back
        /// entries.
        /// </summary>
        private const string FileMARKER = "histroyA";

        /// <summary>
        /// A file with only a header is ignored. At most MaxHistorySize lines after the header are
        /// read. One bad line clears both lists and returns at once, skipping
        /// RefreshHistoryListState.
        /// </summary>
        public void OnStart(NetIniFile ini)
        {
            try
            {
                TotalUptime = TimeSpan.FromSeconds(ini.ReadInt(INI_KEY, "TotalUptime", 0));
                m_SetChannelCounter = ini.ReadInt(INI_KEY, "SetChannelCounter", 0);
                // Counts this start by adding one to the stored start counter.
                m_StartCounter = ini.ReadInt(INI_KEY, "StartCounter", 0) + 1;
                if (ChList.ChListOptions.bChannelsHistory)
                {
                    try
                    {
                        var a = GetFile().ReadAllLines();
                        if ((a != null) && (a.Length > 1))
                        {
                            String[] b = a[0].Split(DIV);
                            if ((b.Length == 2) && (b[0] == FileMARKER))
                            {
                                int x = b[1].SafeToInt();
                                for (int i = 1; i < a.Length; i++)
                                {
                                    if (i > MaxHistorySize)
                                        break;
                                    var line = a[i];
                                    if (!string.IsNullOrEmpty(line))
                                    {
                                        List<HistoryItem> lst = (i > x) ? _HistoryForward : _HistoryBack;
                                        var n = HistoryItem.Load(line);
                                        if (n != null)
                                        {
                                            lst.Add(n);
                                        }
                                        else
                                        {
                                            _HistoryForward.Clear();
                                            _HistoryBack.Clear();
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    { }
                    ChList.ChListHistoryTree.RefreshHistoryListState();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Saves the ini first, then the history file. UpdateLastTimeForCurrentItem runs before
        /// writing so the current entry carries its latest view time. Failures are swallowed so
        /// exit goes on.
        /// </summary>
        public void OnExit(NetIniFile ini)
        {
            try
            {
                ini.BeginTransaction();
                ini.WriteInt(INI_KEY, "TotalUptime", (int)(TotalUptime.TotalSeconds));
                ini.WriteInt(INI_KEY, "SetChannelCounter", m_SetChannelCounter);
                ini.WriteInt(INI_KEY, "StartCounter", m_StartCounter);
                ini.EndTransaction();
                ini.Save();
                ChList.ChListHistoryTree histTree = new ChList.ChListHistoryTree();
                if (histTree != null)
                {
                    histTree.Save(null);
                }

                UpdateLastTimeForCurrentItem();
                try
                {
                    List<String> s = new List<string>(_HistoryForward.Count + _HistoryBack.Count + 1);
                    // Back entries are written oldest to newest, then forward entries, matching
                    // how OnStart splits them by the header count.
                    s.Add(FileMARKER + DIV + _HistoryBack.Count);
                    for (int i = 0; i < _HistoryBack.Count; i++)
                        s.Add(_HistoryBack[i].GetLine());
                    for (int i = 0; i < _HistoryForward.Count; i++)
                        s.Add(_HistoryForward[i].GetLine());

                    GetFile().WriteAllLinesDefUtf8(s.ToArray());
                }
                catch
                { }
            }
            catch
            { }
        }

        /// <summary>
        /// Only Normal and Child switches with a channel touch history and statistics.
        /// UpdateLastChannel runs before PushToBack so the time is saved on the channel being left.
        /// </summary>
        void Main_OnSetChannelOrFile(BaseTypes.Channel channel, String fname, BaseEngine.ESetChildChannelMode mode)
        {
            switch (mode)
            {
                case BaseEngine.ESetChildChannelMode.Normal:
                case BaseEngine.ESetChildChannelMode.Child:
                    if (channel != null)
                    {
                        if (m_FirstChannelSetTime == DateTime.MinValue)
                        {
                            m_FirstChannelSetTime = DateTime.Now;
                        }
                        ++m_SetChannelCounter;

                        HistoryItem itm = new HistoryItem(channel.m_ID, null);
                        UpdateLastChannel(itm);

                        PushToBack(itm);
                        // the list of history follows playback (and comes back after Clear)
                        ChList.ChListHistoryTree.CreateHistoryIfNeed();
                    }
                    break;
            }
        }

        public bool IsPossibleBack()
        {
            return _HistoryBack.Count > 1;
        }

        public bool IsPossibleForward()
        {
            return _HistoryForward.Count > 1;
        }
        /// <summary>
        /// idx counts back from the newest forward entry, and values past the end clamp to the
        /// oldest. Entries from the newest down to the target are pushed to the back list, forward
        /// entries after the target are dropped, and the target stays last in both lists.
        /// </summary>
        public bool Forward(int idx, bool useArchiveIfPossible)
        {
            if (!IsPossibleForward())
                return false;
            idx = _HistoryForward.Count - idx - 1;
            if (idx <= 0) idx = 0;
            for (int i = _HistoryForward.Count - 1; i >= idx; --i)
                PushToBack(_HistoryForward[i]);
            _HistoryForward.RemoveRange(idx + 1, _HistoryForward.Count - idx - 1);
            return _HistoryForward[idx].SetChannel(useArchiveIfPossible).IndexOf("!") < 0;
        }
        /// <summary>
        /// Example: with back [A,B,C], Back(1) gives idx 1, pushes C and B so forward is [C,B],
        /// trims back to [A,B] and plays B.
        /// </summary>
        public bool Back(int idx, bool useArchiveIfPossible)
        {
            if (!IsPossibleBack())
                return false;
            idx = _HistoryBack.Count - idx - 1;
            if (idx <= 0) idx = 0;
            for (int i = _HistoryBack.Count - 1; i >= idx; --i)
                PushToForward(_HistoryBack[i]);
            _HistoryBack.RemoveRange(idx + 1, _HistoryBack.Count - idx - 1);
            return _HistoryBack[idx].SetChannel(useArchiveIfPossible).IndexOf("!") < 0;
        }
        /// <summary>
        /// Switches, without the archive, to the channel that was current before the latest switch
        /// to a different channel.
        /// </summary>
        public string DoLastChannel()
        {
            if (m_LastChannelID == null)
                return "No LastChannelID!";
            return m_LastChannelID.SetChannel(false);
        }
    }
}
