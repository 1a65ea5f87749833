using System.Collections.Generic;
using System.IO;
using System.Linq;
using NoPCLImp;
using Providers;
using Providers.Devices;
using Xunit;

namespace Tests.Providers
{
	public class IptvOrgJsonTests
	{
		/// <summary>
		/// A downloaded iptv-org file, applied the way the auto-update does: a channel entry gives
		/// name, first category and logo, a stream entry naming it gives its URL.
		/// </summary>
		[Fact]
		public void AnIptvOrgJsonFileGivesChannelsWithTheirFirstCategoryAndTheStreamNamingThem()
		{
			using (var env = new ProvidersEnv())
			{
				var offer = ProvidersEnv.Offer(ENetProvID.IptvOrgJson);
				ProvidersManager.ShowDialogForAddNewProvider(null, offer, null, null);
				var p = ProvidersManager._m.GetProviders().OfType<IptvOrgJsonProvider>().Single();
				var file = Path.Combine(env.Dir, "channels.json");
				File.WriteAllText(file, "[{\"id\":\"One.us\",\"name\":\"One\",\"categories\":[\"news\",\"general\"],\"logo\":\"http://127.0.0.1:9/1.png\",\"is_nsfw\":false,\"owners\":[{\"name\":\"X\"}]},\n" +
					"{\"channel\":\"One.us\",\"url\":\"http://127.0.0.1:9/1.m3u8\"}]");
				string err = null;
				Assert.True(p.IAutoUpdateInterface_ApplyChannelListFile(new PclFileImp(file), new List<ExchangeHub.Task>(), default, false, ref err, null));
				var ch = ChList.ChannelList._m.FindTreeForProvider(p).Enums_GetUniqueAllChannels().Single();
				Assert.Equal("One|news|http://127.0.0.1:9/1.m3u8", ch.m_Caption + "|" + ch.m_FolderName + "|" + ch.m_Url);
			}
		}
	}
}
