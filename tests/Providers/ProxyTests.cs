using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BaseTypes;
using Providers;
using Providers.Devices;
using Xunit;

namespace Tests.Providers
{
	public class ProxyTests
	{
		/// <summary>The VOD screen as the processor sees it: keeps the lists that arrive.</summary>
		sealed class VodUi : VOD.VodProcessor.IVodProcessorUIOwner
		{
			public readonly List<VOD.FilmsReceiverParams> Received = new List<VOD.FilmsReceiverParams>();
			public readonly SemaphoreSlim Got = new SemaphoreSlim(0);
			public void IVodProcessorOwner_AfterStarted(string err) { }
			public void IVodProcessorOwner_BeforeNewRequest(bool beforeNewChannels) { }
			public void IVodProcessorOwner_FilesReceived(VOD.FilmsReceiverParams p, bool IsFirst) { lock (Received) Received.Add(p); Got.Release(); }
			public void IVodProcessorOwner_Progress(string progress) { }
			public void IVodProcessorOwner_FileDetailsReceived(VOD.VodNode vn, ExchangeHub.ApiCommandErrorArgs args, VOD.ERequestDetailsTag tag) { }
		}

		[Fact]
		public void AFilmListAtAnAddressIsFetchedThroughTheProxyOfTheNetworkOptions()
		{
			// The proxy: the stand-in servers, which hold the film list
			using var proxy = new ServedFolder("list.m3u", "#EXTM3U\n#EXTINF:-1,Film A\nhttp://127.0.0.1/a.mp4\n");
			using (var env = new ProvidersEnv())
			{
				var setup = TALSALIA.Engines.Settings.EnginesSettings.Other.m_Proxy;
				var cache = VOD.VodCache._m;
				VOD.VodProcessor vp = null;
				try
				{
					// as the network options page sets it
					setup.m_bEnabled = true;
					setup.m_Host = "127.0.0.1";
					setup.m_Port = new Uri(proxy.Root).Port;
					// as after a start: no film list of an earlier source with the same ID in the cache
					VOD.VodCache._m = new VOD.VodCache();
					DeviceIDWT dev = VirtualDevID.GetUniqDeviceID(NetProviders.g_VodList.m_BaseDeviceID);
					ProviderType pt = NetProviders.CreateProviderTypeDeviceID(dev);
					pt.DeviceInfo = new DeviceInfoWrapper(NetProviders.g_VodList, true) { m_ID = dev, Enabled = true };
					var prov = (VOD.VodSources.VODList.VodListProvider)pt.GetProvidersOfTuner(EGetProvidersType.All)[0];
					// a host no name server knows: only the proxy can fetch it
					prov.SetUrl("http://films.invalid/list.m3u");
					TvSourcesManager._m.AddNewNetProviderTuner(pt);
					vp = new VOD.VodProcessor();
					var ui = new VodUi();
					vp.ConnectUI(ui, prov.ProviderExtApi_GetVodSource());
					Assert.True(ui.Got.Wait(20000), "no list");
					lock (ui.Received)
						Assert.Equal(new[] { "Film A" }, ui.Received[0].SubList.Select(n => n.GetCaption()));
					lock (proxy.Requests)
						Assert.Equal("GET http://films.invalid/list.m3u", Assert.Single(proxy.Requests));
				}
				finally
				{
					vp?.Stop();
					setup.m_bEnabled = false;
					VOD.VodCache._m = cache;
				}
			}
		}
	}
}
