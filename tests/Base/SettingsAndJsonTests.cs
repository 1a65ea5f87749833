using System;
using System.Collections.Generic;
using System.IO;
using NoPCLImp;
using Tools;
using Xunit;

namespace Tests.Base
{
    public class NetIniFileTests
    {
        [Fact]
        public void AutoSavedValuesAreReadBackFromTheFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
            try
            {
                var ini = new NetIniFile(new PclFileImp(path), true, null);
                ini.WriteString("Main", "Name", "a=b");
                ini.WriteInt("Main", "Count", 42);
                ini.BeginTransaction();
                ini.WriteBool("Other", "On", true);
                ini.EndTransaction();
                ini.WriteString("Gone", "x", "1");
                ini.DeleteSection("Gone");

                var back = new NetIniFile(new PclFileImp(path), false, null);
                Assert.Equal("a=b", back.ReadString("main", "name", ""));
                Assert.Equal(42, back.ReadInt("Main", "Count", 0));
                Assert.True(back.ReadBool("Other", "On", false));
                Assert.False(back.IsKeyExists("Gone", "x"));
                Assert.Equal(7, back.ReadInt("Main", "Missing", 7));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TransactionWritesAtItsEndAndReloadSeesEditsFromOutside()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
            try
            {
                // as the channel history stores its list: one write for the whole batch
                var ini = new NetIniFile(new PclFileImp(path), true, null);
                ini.BeginTransaction();
                ini.DeleteSection("History");
                ini.WriteString("History", "0", "ch1");
                ini.WriteString("History", "1", "ch2");
                Assert.False(File.Exists(path));
                ini.EndTransaction();
                Assert.Equal("[History]\r\n0=ch1\r\n1=ch2\r\n\r\n", File.ReadAllText(path));

                // a settings file without autosave is written by Save only (EnginesSettings.Save)
                var os = new NetIniFile(new PclFileImp(path), false, null);
                os.WriteInt("ProgEngine", "Enabled", 4);
                Assert.DoesNotContain("ProgEngine", File.ReadAllText(path));
                os.Save();

                // Options.BeforeReload: the next read takes the file as it is now on disk
                File.AppendAllText(path, "; note\r\n[UI]\r\n Advanced = 1 \r\n");
                Assert.False(ini.ReadBool("UI", "Advanced", false));
                ini.SetNotReadedState();
                Assert.True(ini.ReadBool("UI", "Advanced", false));
                Assert.Equal(4, ini.ReadInt("ProgEngine", "Enabled", 0));
                Assert.Equal("ch2", ini.ReadSection("history")["1"]);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    public class JsonReaderTests
    {
        [Fact]
        public void PropertyNameStaysWithItsValueAndErrorsGiveUndefined()
        {
            var jr = new JsonReader("{\"list\":[{\"id\":5,\"name\":\"x\"}]}");
            var seen = new List<string>();
            while (jr.Read())
                if (jr.Token == JsonReader.EToken.String || jr.Token == JsonReader.EToken.NotString || jr.Token == JsonReader.EToken.StartArray)
                    seen.Add(jr.Token + ":" + jr.PropertyName + "=" + jr.Value);
            Assert.Equal(new[] { "StartArray:list=", "NotString:id=5", "String:name=x" }, seen);

            var bad = new JsonReader("{\"a\":");
            var last = JsonReader.EToken.StartObject;
            while (bad.Read())
                last = bad.Token;
            Assert.Equal(JsonReader.EToken.Undefined, last);
        }

        [Fact]
        public void OttReplyValuesComeWithTheirNamesDecodedAndTimesConvert()
        {
            // a portal's guide page as the OTT parsers walk it: every value with the name of its property
            var jr = new JsonReader("{\"js\":{\"total_items\":\"1\",\"data\":[{\"id\":7,\"name\":\"News \\u00e9\\\"1\\\"\",\"url\":\"http:\\/\\/tv\\/a\","
                + "\"start_timestamp\":1700000000,\"cmd\":[\"a\",\"b\"],\"logo\":null,\"archive\":true,\"info\":{\"x\":1},\"end\":2}]}}");
            var seen = new List<string>();
            while (jr.Read())
                if (jr.Token == JsonReader.EToken.String || jr.Token == JsonReader.EToken.NotString)
                    seen.Add(jr.PropertyName + "=" + jr.Value);
            Assert.Equal(new[] { "total_items=1", "id=7", "name=News \u00e9\"1\"", "url=http://tv/a", "start_timestamp=1700000000",
                "cmd=a", "cmd=b", "logo=", "archive=true", "x=1", "end=2" }, seen);

            DateTime start = UnixTime.ConvertFromUnixTimestamp(1700000000);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), start);
            Assert.Equal("1700000000", UnixTime.ConvertToUnixTimestampS(start));
            Assert.Equal("1700000000", UnixTime.ConvertToUnixTimestampS(start.ToLocalTime()));
        }
    }

    public class TimeFormatTests
    {
        [Fact]
        public void GuideTimesFollowTheClockOptionAndSpansKeepTheirHours()
        {
            bool keep = TimeFormat.b24HTimeMode2;
            try
            {
                // a guide event's start (UTC) is shown in local time, in the clock form of the UI option
                var utc = new DateTime(2024, 5, 6, 13, 5, 9, DateTimeKind.Utc);
                var local = utc.ToLocalTime();
                TimeFormat.b24HTimeMode2 = true;
                Assert.Equal(local.ToString("H:mm", System.Globalization.CultureInfo.InvariantCulture), TimeFormat.ShortTimeStringUtc(utc));
                Assert.Equal(local.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture), TimeFormat.ShortTimeStringUtcFixedSize(utc));
                TimeFormat.b24HTimeMode2 = false;
                Assert.Equal(local.ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture), TimeFormat.ShortTimeStringUtc(utc));
                Assert.Equal(TimeFormat.ShortTimeStringUtc(utc), TimeFormat.ShortTimeStringUtc(local));
                // the time since the event began (OSD) is a span: no clock form in the 12-hour mode
                bool sameDay = true;
                Assert.Contains("[+0:12:30]", UIC.OSD.ChannelInfo.ChannelInfoFunctions.GetEpgText(utc, utc.AddSeconds(-750), "News", ref sameDay));

                // spans (durations, time shift) are not cut at a day and keep their sign
                Assert.Equal("26:03:04", TimeFormat.LongTimeStringLocal(new TimeSpan(26, 3, 4)));
                Assert.Equal("-0:00:05", TimeFormat.LongTimeStringLocal24(TimeSpan.FromSeconds(-5)));
                Assert.Equal("05:07", TimeFormat.FlexTimeStringLocal(new TimeSpan(0, 5, 7)));
                Assert.Equal("1:00:00", TimeFormat.FlexTimeStringLocal(TimeSpan.FromHours(1)));
                Assert.Equal("1:30", TimeFormat.Duration2String(TimeSpan.FromMinutes(90)));
            }
            finally
            {
                TimeFormat.b24HTimeMode2 = keep;
            }
        }
    }
}
