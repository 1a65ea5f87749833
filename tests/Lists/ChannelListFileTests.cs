using System.Collections.Generic;
using System.Linq;
using BaseTypes;
using ChList;
using NoPCLImp;
using Xunit;

namespace Tests.Lists
{
	public class ChannelListFileTests
	{
		const string M3U = "#EXTM3U url-tvg=\"http://127.0.0.1/g.xml\"\n" +
			"#EXTINF:-1 tvg-id=\"one\" tvg-chno=\"5\" tvg-logo=\"http://127.0.0.1/1.png\" group-title=\"News\",One News\nhttp://127.0.0.1/1.ts\n" +
			"#EXTINF:-1 group-title=\"Sport\",Two Sport\nhttp://127.0.0.1/2.ts\n" +
			"#EXTINF:-1,Three\n#EXTGRP:Kids\nhttp://127.0.0.1/3.ts\n";

		[Fact]
		public void ImportedPlaylistIsSavedAndLoadedBack()
		{
			using var env = new ListsEnv();
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/list.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("list.m3u", M3U)), ref err));
			Assert.Equal(3, env.List.GetChannelsCount());
			var tree = env.List.FindTreeForProvider(prov);
			Assert.NotNull(tree);
			env.List.Save(new SaveParameters());

			var back = new ChannelList(env.ChannelsFolder);
			Assert.True(back.Load(null, true, null));
			Assert.Equal(3, back.GetChannelsCount());
			var t2 = back.GetTreesList().Single(t => t.GetType() == typeof(ChannelTree));
			Assert.Equal(tree.GetTreeCaption(), t2.GetTreeCaption());
			var one = t2.Enums_GetUniqueAllChannels().Single(c => c.m_Caption == "One News");
			Assert.Equal("http://127.0.0.1/1.ts", one.m_Url);
			Assert.Equal("News", one.m_FolderName);
			Assert.Equal(5, one.m_ChannelNumber);
			Assert.Equal("http://127.0.0.1/1.png", one.m__LogoUrl);
			Assert.Equal(new[] { "Kids", "News", "Sport" }, t2.RootNode.Nodes.Select(n => n.Text).OrderBy(s => s));
		}
	}
}
