namespace Providers.OTTBase
{
	/// <summary>
	/// Default receiver of a stream URL request: the URL goes into the channel copy that is then
	/// played (a null URL leaves the channel as it was).
	/// </summary>
	public class GetUrlBaseCommandResultImpl : IGetUrlBaseCommandResult
	{
		public string Url;

		public void IGetUrlBaseCommandResult_OnFinish(Provider prov, GetUrlBaseParams prms, string url, EGetUrlBaseCommandResultUpdateFields updateFields = EGetUrlBaseCommandResultUpdateFields.Url)
		{
			Url = url;
			if (url != null && prms != null && prms.CopyOfChannel != null)
				prms.CopyOfChannel.m_Url = url;
		}
	}
}
