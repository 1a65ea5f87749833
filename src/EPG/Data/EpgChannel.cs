/*
 * Keeps the programme-guide events of one channel and serves time-based lookups over them. Events
 * come in one of two ways. With an index stream, Load2 records only the channel's offset in the
 * owner's data file, and the first read of Events seeks there through LoadIfNeed2. Without an
 * index, Load2 reads the events straight from the data stream. SaveChannel writes the matching
 * index entry and data record. An owner-wide error flag stops further lazy loads after one fails,
 * and the owner object serves as the lock around the shared data reader.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BaseTypes;
using System.IO;
using ChList;
using ChList.Storage;

namespace EPG.Data
{
    public class EpgChannel : IDisposable
    {
        /// <summary>
        /// Group that supplies the data-file reader, the load start time and the shared error flag;
        /// when it is null, lazy loading fails with an empty list.
        /// </summary>
        private EpgMagazineDevGroup _Owner;
        public BaseTypes.Channel OrigenalChannel;
        private EpgEventList _EpgEvents;
        /// <summary>
        /// Position of this channel's record in the owner's data file, taken from the index; zero
        /// means there is nothing to load lazily.
        /// </summary>
        private UInt32 _DatFileOffset;
        /// <summary>
        /// Fake archive timeline cached by GetEventsOrArchiveTimeline; once built, it is returned
        /// unchanged while the real list stays empty.
        /// </summary>
        private EpgEventList _LastArchiveList = null;

        /// <summary>
        /// Loads on first access; a failed load sets the owner's error flag, so later channels in
        /// the group skip their reads, and still returns the empty list LoadIfNeed2 created.
        /// </summary>
        public EpgEventList Events
        {
            get
            {
                lock (this)
                {
                    if (_EpgEvents == null)
                    {
                        if (LoadIfNeed2(false) == false)
                        {
                            if (_Owner != null)
                                _Owner.m_bLastLoadInErrorResult = true;
                        }
                    }
                    return _EpgEvents;
                }
            }
        }
        public void Dispose()
        {
            if (_EpgEvents != null)
                _EpgEvents.Dispose();
        }

        public EpgChannel(BaseTypes.Channel ch, EpgMagazineDevGroup owner)
        {
            this.OrigenalChannel = ch;
            _Owner = owner;
        }

        /// <summary>
        /// Copies event references under the source list's lock; _DatFileOffset stays zero, so no
        /// lazy load from the file follows.
        /// </summary>
        internal EpgChannel(BaseTypes.Channel ch, EpgEventList shiftedEventsList, EpgMagazineDevGroup owner)
        {
            _Owner = owner;
            this.OrigenalChannel = ch;
            _EpgEvents = new EpgEventList();
            lock (shiftedEventsList.csEvents)
            {
                _EpgEvents.Events.AddRange(shiftedEventsList.Events);
            }
        }

        /// <summary>
        /// Returns the last element's end time, which is the latest only while the list is in time
        /// order as AddAndSortList keeps it; an empty list gives DateTime.MinValue.
        /// </summary>
        public DateTime GetLastTime()
        {
            lock (Events.csEvents)
            {
                List<EpgEvent> events = Events.Events;
                if (events.Count > 0)
                    return events[events.Count - 1].UtcEndTimeAsDT;
                else
                    return DateTime.MinValue;
            }
        }



        /// <summary>
        /// Index of the last event starting at or before time, found by scanning for the first
        /// start after it and stepping back. Starts 100, 200, 300 s with time 250 give index 1;
        /// time 50 gives 0; time 400 gives the last index; an empty list gives -1. No lock is
        /// taken.
        /// </summary>
        public int unsafeFindFirstGoodEvent2(DateTime time)
        {
            EpgEventList csReadEvents = Events;
            int iTime = EpgEvent.DataTime2Seconds(time);
            int iFirstIndex = -1;
            if (csReadEvents.Events.Count > 0)
                iFirstIndex = csReadEvents.Events.Count - 1;

            for (int i = csReadEvents.Events.Count, j = 0; j < i; j++)
            {
                if (csReadEvents.Events[j].UtcTimeSec > iTime)
                {
                    iFirstIndex = (j == 0) ? 0 : j - 1;
                    break;
                }
            }
            return iFirstIndex;
        }

        public EpgEvent unsafeGetCurrentEventByPCTime()
        {
            EpgEventList csReadEvents = Events;
            LoadIfNeed2(false);
            lock (csReadEvents.csEvents)
            {
                int iIndex = csReadEvents.unsafeFindNearEvent(DateTime.UtcNow);
                if (iIndex < 0)
                    return null;
                return csReadEvents.Events[iIndex];
            }
        }

        public int unsafeGetCurrentEventByChannelTimeIndex(DateTime utcTime)
        {
            EpgEventList csReadEvents = Events;
            lock (csReadEvents.csEvents)
            {
                return csReadEvents.unsafeFindEventForTime(utcTime);
            }
        }

        public EpgEvent unsafeGetCurrentEventByChannelTime(DateTime utcTime)
        {
            EpgEventList csReadEvents = Events;
            lock (csReadEvents.csEvents)
            {
                int iIndex = csReadEvents.unsafeFindEventForTime(utcTime);
                if (iIndex < 0)
                    return null;
                return csReadEvents.Events[iIndex];
            }
        }

        /// <summary>
        /// Finds the event covering utcTime, then moves one or two places ahead for Next or
        /// NextAfterNext, returning null past the end.
        /// </summary>
        public EpgEvent unsafeGetEventByOrder(EEventOrder order, DateTime utcTime)
        {
            EpgEventList csReadEvents = Events;
            lock (csReadEvents.csEvents)
            {
                int index = csReadEvents.unsafeFindEventForTime(utcTime);
                if (index < 0)
                    return null;

                switch (order)
                {
                    case EEventOrder.Next: index++; break;
                    case EEventOrder.NextAfterNext: index += 2; break;
                }
                if (index >= csReadEvents.Events.Count)
                    return null;
                // Проверка на разрыв в телепрограмме
                if (order != EEventOrder.Current && (csReadEvents.Events[index].UtcTimeSec - csReadEvents.Events[index - 1].UtcEndTimeSec >= 2 * 60 * 60))
                    return null;
                return csReadEvents.Events[index];
            }
        }


        /// <summary>
        /// With no real events, builds placeholder events from now minus ArchiveRecordTime up to
        /// now, one per g_ArchiveListStep, so an archive channel still has a timeline.
        /// </summary>
        public EpgEventList GetEventsOrArchiveTimeline()
        {
            EpgEventList shiftedList = Events;
            if (shiftedList != null && shiftedList.Events.Count > 0)
                return shiftedList;

            if (_LastArchiveList != null)
                return _LastArchiveList;

            DateTime utcNow = DateTime.UtcNow;
            DateTime utcStartFrom = utcNow;
            // If the subtraction throws, the start stays equal to now, no list is built and the
            // empty or null Events list is returned.
            try
            {
                utcStartFrom = utcNow - OrigenalChannel.ArchiveRecordTime;
            }
            catch { }
            if (utcNow > utcStartFrom)
            {
                shiftedList = new EpgEventList();
                DateTime cur = utcStartFrom;
                while (cur < utcNow)
                {
                    EpgEvent evt = EpgEvent.GenerationForFakeArchive(cur);
                    shiftedList.Events.Add(evt);
                    cur += EpgEvent.g_ArchiveListStep;
                }
                _LastArchiveList = shiftedList;
            }
            return shiftedList;
        }

        public static bool IsGoodForArchiveTimeLine(BaseTypes.Channel ch)
        {
            return (ch.ArchiveRecordTime.Ticks > 0);
        }

        //Методы Save/Load
        internal EpgChannel CloneForSave()
        {
            EpgChannel epgChannel2 = new EpgChannel(OrigenalChannel, _Owner);
            epgChannel2._EpgEvents = new EpgEventList();
            lock (this.Events.csEvents)
                epgChannel2._EpgEvents.Events.AddRange(this.Events.Events);
            return epgChannel2;
        }

        /// <summary>
        /// Index entry: transponder, SID, UInt32 offset of this record in bw. Data record:
        /// transponder, SID, Int32 count, events. It uses _EpgEvents directly, without a load; a
        /// null list throws, which is caught and gives false. Any event failing Save2 aborts with
        /// false.
        /// </summary>
        internal bool SaveChannel(BinaryWriter bw, BinaryWriter indexBw)
        {//Bool is Ok.
            try
            {
                ChannelID chID = OrigenalChannel.m_ID;

                if (indexBw != null)
                {
                    indexBw.Write(chID.m_TransponderID);
                    indexBw.Write(chID.m_SID);
                    indexBw.Write((UInt32)bw.BaseStream.Position);
                }

                bw.Write(chID.m_TransponderID);
                bw.Write(chID.m_SID);


                lock (_EpgEvents.csEvents)
                {
                    int cntEvents = _EpgEvents.Events.Count;
                    bw.Write(cntEvents);
                    for (int i = 0; i < cntEvents; i++)
                    {
                        if (_EpgEvents.Events[i].Save2(bw) == false)
                            return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns true when the list already exists, including an empty list left by an earlier
        /// failure, because the list is assigned before any checks.
        /// </summary>
        internal bool LoadIfNeed2(bool fromForceAll)
        {
            if (_EpgEvents != null)
                return true;

            _EpgEvents = new EpgEventList();
            if (_Owner == null)
                return false;
            if (_DatFileOffset <= 0)
                return true;
            if (_Owner.m_bLastLoadInErrorResult)
                return false;
            try
            {
                var br = _Owner.GetDatBinaryReader();
                if (br == null)
                    return false;

                lock (_Owner)
                {
                    // The 10 skipped bytes are the UInt64 transponder and UInt16 SID at the record
                    // start, as Load2 reads them.
                    br.BaseStream.Seek(_DatFileOffset + 10, SeekOrigin.Begin);
                    TimeSpan archSpan = OrigenalChannel.ArchiveRecordTime;
                    // The archive span is clamped between 4 hours and BaseArchiveStorePeriod. For
                    // example, a 1-hour archive becomes 4 hours, and the cutoff is then the later
                    // of the owner's load time and now minus 4 hours.
                    if (archSpan < TimeSpan.FromHours(4))
                        archSpan = TimeSpan.FromHours(4);
                    if (archSpan > EpgDataStorage.BaseArchiveStorePeriod)
                        archSpan = EpgDataStorage.BaseArchiveStorePeriod;
                    DateTime utcNow = DateTime.UtcNow;
                    DateTime utcFromTime = _Owner._utcLoadFromTime;
                    if (utcFromTime < (utcNow - archSpan))
                        utcFromTime = utcNow - archSpan;
                    int cuttingTime = EpgEvent.DataTime2Seconds(utcFromTime);
                    if (_Owner._bOldUnicodeMode)
                        return false;

                    int cntEvents = br.ReadInt32();
                    for (int i = 0; i < cntEvents; i++)
                    {
                        EpgEvent ev = new EpgEvent();
                        try
                        {
                            if (ev.Load2(br) == false)
                                return false;
                        }
                        catch (Exception ex)
                        {
                            ChannelList.g_Log.WriteLine("Load2 1 ext " + ex.ToString());
                            return false;
                        }
                        // Keeps events still running after the cutoff; an event ending exactly at
                        // it is dropped.
                        if (ev.UtcEndTimeSec > cuttingTime)
                            _EpgEvents.Events.Add(ev);
                    }

                    // Adds only the kept events to the owner's running total.
                    _Owner.TotalEventsCount += _EpgEvents.Events.Count;
                }
            }
            catch (Exception ex)
            {
                ChannelList.g_Log.WriteLine("Load2 2 ext " + ex.ToString());
                return false;
            }
            return true;
        }

        static System.Text.UnicodeEncoding g_enc = new System.Text.UnicodeEncoding();

        /// <summary>
        /// Returns false on a read error; events already added stay in the list. SkipThisChannel
        /// reports a channel absent from chlist, whose bytes are still consumed.
        /// </summary>
        internal bool Load2(BinaryReader br, BinaryReader br_index, DateTime utcFromTime, DateTime utcNow, UInt32 devID, DevChannelsGroup chlist, out bool SkipThisChannel)
        {//Load is Ok.
            bool bOk = true;
            SkipThisChannel = false;
            ChannelID chID = new ChannelID();
            ChannelID chID2 = new ChannelID();
            try
            {
                if (br_index != null)
                {
                    chID.m_DevID.All = devID;
                    chID.m_TransponderID = br_index.ReadUInt64();
                    chID.m_SID = br_index.ReadUInt16();
                    OrigenalChannel = chlist.FindChannel(chID);
                    if (OrigenalChannel == null)
                    {
                        SkipThisChannel = true;
                        // Consumes the unread offset so the index reader stays aligned on the next
                        // entry.
                        br_index.ReadUInt32();
                        return true;
                    }
                    _DatFileOffset = br_index.ReadUInt32();
                }
                else
                {
                    // Eager mode: the list is created here, so Events never triggers a lazy load
                    // for this channel.
                    _EpgEvents = new EpgEventList();
                    chID2.m_DevID.All = devID;
                    chID2.m_TransponderID = br.ReadUInt64();
                    chID2.m_SID = br.ReadUInt16();
                    OrigenalChannel = chlist.FindChannel(chID2);
                    if (OrigenalChannel == null)
                    {
                        SkipThisChannel = true;
                        // The unknown channel's events are parsed and discarded only to advance br
                        // to the next record.
                        int cntSkip = br.ReadInt32();
                        for (int i = 0; i < cntSkip; i++)
                        {
                            if (new EpgEvent().Load2(br) == false)
                                return false;
                        }
                        return true;
                    }
                    TimeSpan archSpan = OrigenalChannel.ArchiveRecordTime;
                    if (archSpan > EpgDataStorage.BaseArchiveStorePeriod)
                        archSpan = EpgDataStorage.BaseArchiveStorePeriod;
                    // Moves the start back to now minus the capped span when it is later. For
                    // example, at 12:00 with a 2-hour archive, a start of 11:00 becomes 10:00.
                    // Unlike LoadIfNeed2, there is no 4-hour minimum here.
                    if (utcFromTime > (utcNow - archSpan))
                        utcFromTime = utcNow - archSpan;
                    
                    int cuttingTime = EpgEvent.DataTime2Seconds(utcFromTime);

                    int cntEvents = br.ReadInt32();                
                    for (int i = 0; i < cntEvents; i++)
                    {
                        EpgEvent ev = new EpgEvent();
                        try
                        {
                            if (ev.Load2(br) == false)
                            {
                                bOk = false;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            bOk = false;
                            ChannelList.g_Log.WriteLine("Load2 2 ext " + ex.ToString());
                            break;
                        }

                        // Filters on start time, not end time, so an event that began before the
                        // cutoff is dropped even if still running.
                        if (ev.UtcTimeSec > cuttingTime)
                            _EpgEvents.Events.Add(ev);
                    }
                }
            }
            catch (Exception)
            {
                bOk = false;
            }
            return bOk;
        }

        /// <summary>
        /// Reading Events first loads any stored events, so the new ones are merged with them; the
        /// list then sorts with the EpgEventList itself as comparer.
        /// </summary>
        internal void AddAndSortList(List<EpgEvent> list)
        {
            EpgEvent[] arrHTTPShiftedEvents = list.ToArray();
            lock (this.Events.csEvents)
            {
                this.Events.Events.AddRange(arrHTTPShiftedEvents);
                arrHTTPShiftedEvents = null;
                _EpgEvents.Events.Sort(_EpgEvents);
            }
        }
    }
}
