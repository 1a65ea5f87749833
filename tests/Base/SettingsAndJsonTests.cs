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
    }
}
