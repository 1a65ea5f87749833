using System.Collections.Generic;
using BaseTypes;
using EPG;
using Xunit;

namespace Tests.Lists
{
	/// <summary>The automatic matching of the relations page: channels of a playlist to the channels of a guide by name.</summary>
	public class GuideRelationsTests
	{
		static Channel Ch(string caption) => new Channel(new ChannelID()) { m_Caption = caption };

		[Fact]
		public void StrictAutoSetTakesTheSameWordsLooseAlsoAContainedNameAndAHandSetRelationStays()
		{
			var rel = new EpgChannelsRelations();
			var fid = new EpgAliasFileID("guide");
			foreach (var (id, name) in new[] { ("sport.one", "Sport 1"), ("music.box", "Music Box"), ("kids", "Kids"), ("kids.extra", "Kids TV Extra Plus") })
				rel.Add(new EpgAlias(fid, name, id));
			Channel sport = Ch("Sport 1 HD"), music = Ch("Music-Box"), kids = Ch("Kids TV"), news = Ch("World News"), manual = Ch("MUSIC_BOX");
			manual.SetEpgAlias(EChangesSourceType.Manual, new EpgAlias(fid, "Kids", "kids"));
			var all = new List<Channel> { sport, music, kids, news, manual };

			// strict: the same words, case and signs aside
			Assert.Equal(1, rel.AutoSet(all, true));
			Assert.Equal("guide::music.box::Music Box", rel.GetShortAlias(music.m_EpgAlias));
			Assert.Null(sport.m_EpgAlias);
			Assert.Equal("guide::kids::Kids", rel.GetShortAlias(manual.m_EpgAlias));

			// loose: one name's words stand in the other; the closest in word count wins ("Kids TV": "Kids", not "Kids TV Extra Plus")
			Assert.Equal(2, rel.AutoSet(all, false));
			Assert.Equal("guide::sport.one::Sport 1", rel.GetShortAlias(sport.m_EpgAlias));
			Assert.Equal("guide::kids::Kids", rel.GetShortAlias(kids.m_EpgAlias));
			Assert.Null(news.m_EpgAlias);
			Assert.Equal(EChangesSourceType.Automatic, sport.EpgAliasSourceType);

			// strict again resets the automatic relations that have no guide channel of the same words
			Assert.Equal(2, rel.AutoSet(all, true));
			Assert.Null(sport.m_EpgAlias);
			Assert.Equal("guide::music.box::Music Box", rel.GetShortAlias(music.m_EpgAlias));

			// reset removes every relation, the hand-set one too
			rel.Reset(all);
			Assert.Null(manual.m_EpgAlias);
			Assert.Equal(EChangesSourceType.None, manual.EpgAliasSourceType);
		}
	}
}
