using System;
using System.Net.Http;
using System.Text;
using Providers.OTTBase;

namespace Providers.Tricolor
{
	/// <summary>
	/// Switches the receiver to a channel (PUT {"id": ...} to its channels/current) and then gives
	/// its live stream URL; the last error is kept for the status line.
	/// </summary>
	public class TricolorPutCommand
	{
		public string LastErrorText = "";

		public void PostSwitchChannel(string url, GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi, TricolorTVProvider prov)
		{
			string src = prms.OriginalChannel != null ? prms.OriginalChannel.m_Url ?? "" : "";
			string id = src.Substring(src.LastIndexOf('/') + 1);
			System.Threading.Tasks.Task.Run(async () =>
			{
				string result = null;
				try
				{
					using (var req = new HttpRequestMessage(HttpMethod.Put, url))
					{
						req.Content = new StringContent("{\"id\":\"" + id.Replace("\"", "") + "\"}", Encoding.UTF8, "application/json");
						using (var http = new HttpClient(new HttpClientHandler() { Proxy = NoPCLImp.ProxySettings.Get() }) { Timeout = TimeSpan.FromSeconds(15) })
						using (var resp = await http.SendAsync(req))
						{
							if (resp.IsSuccessStatusCode)
							{
								LastErrorText = "";
								result = prov.GetLiveUrl();
							}
							else
							{
								LastErrorText = "HTTP " + (int)resp.StatusCode;
							}
						}
					}
				}
				catch (Exception ex)
				{
					LastErrorText = ex.Message;
				}
				TricolorTVProvider.g_Log.WriteLine("Switch " + id + ": " + (result ?? LastErrorText));
				if (resultApi != null)
					resultApi.IGetUrlBaseCommandResult_OnFinish(prov, prms, result, EGetUrlBaseCommandResultUpdateFields.Url);
			});
		}
	}
}
