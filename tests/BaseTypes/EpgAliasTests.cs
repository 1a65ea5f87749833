using BaseTypes;
using Xunit;

namespace Tests.BaseTypes
{
    public class EpgAliasTests
    {
        [Fact]
        public void PackedAliasUnpacksToTheSameChannel()
        {
            var a = new EpgAlias(new EpgAliasFileID("xmltv1"), "BBC_One", "bbc1.uk");
            string packed = a.PackToString();
            Assert.Equal("xmltv1::bbc1.uk::BBC_One", packed);
            var b = EpgAlias.UnpackFromString(packed);
            Assert.True(a.IsSameW(b));
            Assert.Equal("xmltv1", EpgAlias.QuickTakeFileIDFromPacketString(packed).ID);
        }

        [Fact]
        public void NamesCompareLooselyOnlyWithinOneGuideSource()
        {
            var a = new EpgAlias(new EpgAliasFileID("f1"), "BBC_One", "");
            Assert.True(a.IsSameW(new EpgAlias(new EpgAliasFileID("f1"), "bbc one", null)));
            Assert.False(a.IsSameW(new EpgAlias(new EpgAliasFileID("f2"), "bbc one", null)));
            Assert.True(a.IsSameWithoutFileID(new EpgAlias(new EpgAliasFileID("f2"), "bbc one", null)));
        }
    }
}
