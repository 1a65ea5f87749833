/*
 * Builds a small in-memory EpgDataStorage from generated channels and events, and estimates how
 * much memory one such storage takes. MakeDemo fills ImportEpgChannel records under one device id.
 * It derives a channel list from them with the storage's CreateFakeChListForEpgList and passes
 * both to ImportList. GetDemoSize builds several storages and averages the growth of the managed
 * heap.
 */
using BaseTypes;
using ChList;
using System;
using System.Collections.Generic;

namespace EPG.Data
{
    public class EpgDataStorageDemo
    {
        class Test1 { public byte add; public DateTime St = DateTime.MinValue; public TimeSpan dur = TimeSpan.Zero; }
        class Test2 { public byte add; EpgEventText Test = new EpgEventText("test"); }
        class Test3 { public byte add; Dictionary<uint, EpgEventText> _Strings2 = new Dictionary<uint, EpgEventText>(); public Test3() { _Strings2.Add(0, new EpgEventText("test")); } }

        public static EpgDataStorage MakeDemo()
        {
            EpgDataStorage es = new EpgDataStorage();

            List<ImportEpgChannel> lst = new List<ImportEpgChannel>();

            DeviceID devID = new DeviceID(1235);

            // Three channels with SIDs 1 to 3 and numbers 1 to 3, all under the same device id
            // that ImportList later receives.
            for (int i = 0; i < 3; i++)
            {
                var chEpg = new ImportEpgChannel();
                chEpg.ChannelsCaptions.Add(string.Format("channel #{0}", i + 1));

                chEpg.ChannelID.m_SID = (ushort)(1 + i);
                chEpg.ChannelID.m_DevID = devID;
                chEpg.ChannelNumber = i + 1;


                // Channel i gets 8 - i events (8, 7, 6). Event k starts k - 1 hours from now, so
                // the first began an hour ago, and the 3600-second events follow back to back.
                for (int k = 0; k < 8 - i; k++)
                {
                    var ev = new EpgEvent();
                    ev.DurationSec = 3600;
                    ev.UtcTimeAsDT = DateTime.UtcNow + TimeSpan.FromHours(k - 1);
                    ev.m_ContentFlags32 = 0x50;
                    ev.ParentControl = k;

                    var evt = new EpgEventText(string.Format("event #{0}", k + 1), string.Format("Description #{1} for channels #{0}", i + 1, k + 1));

                    ev.AddText(evt);
                    chEpg.NotShiftedEpgEvents.Events.Add(ev);
                }

                lst.Add(chEpg);
            }


            var dummyList = new ChannelList(null);
            var ch = es.CreateFakeChListForEpgList(lst, dummyList);

            es.ImportList(lst, devID, ch);

            return es;
        }



        public static int GetDemoSize()
        {
            long StartTime = GC.GetTotalMemory(true);
            Test1 t1 = new Test1();
            long Test1Time = GC.GetTotalMemory(true);
            Test2 t2 = new Test2();
            long Test2Time = GC.GetTotalMemory(true);
            Test3 t3 = new Test3();
            long Test3Time = GC.GetTotalMemory(true);
            System.Console.WriteLine(t1);
            System.Console.WriteLine(t2);
            System.Console.WriteLine(t3);

            long StartPoint = GC.GetTotalMemory(true);
            byte add = 5;
            List<EpgDataStorage> demos = new List<EpgDataStorage>(add);
            for (int i = 0; i < add; i++)
            {
                demos.Add(MakeDemo());
            }

            // GetTotalMemory(true) collects before reading, so only live data counts; e.g. 600000
            // bytes of growth over 5 storages gives 120000 per storage.
            long size = (GC.GetTotalMemory(true) - StartPoint) / add;
            // Keeps the list reachable until after the last memory reading, so the storages cannot
            // be collected before they are counted.
            GC.KeepAlive(demos);


            DateTime dt = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            var qqq1 = dt.Ticks;
            var qqq2 = dt.ToFileTimeUtc();



            return (int)size;
        }
    }
}
