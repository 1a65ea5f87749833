using BaseTypes;
using Providers.OTTBase;

namespace Providers
{
	/// <summary>
	/// A list of an Xtream Codes panel: the live TV channels, the films (VOD) or the series.
	/// </summary>
	public class XtreamCodesProvider : OTTBaseProvider
	{
		public enum EListType
		{
			Live,
			VOD,
			Series
		}

		public readonly EListType ListType;

		public XtreamCodesProvider(DeviceIDWT dev, ProviderType pt, EListType type)
			: base(dev, pt)
		{
			ListType = type;
		}

		public override AvailableFunctions GetAvailableFunctions()
		{
			AvailableFunctions f = AvailableFunctions.DynamicUrl | AvailableFunctions.Guide | AvailableFunctions.NetworkTSFucnions;
			if (ListType != EListType.Live)
				f |= AvailableFunctions.VOD;
			return f;
		}

		/// <summary>
		/// The stream of a channel: its list URL (live, film or episode) with the account in it.
		/// </summary>
		public override bool UpdateDynamicUrlBeforeOpenChannel(GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi, bool forceNewSession)
		{
			var pt = (XtreamCodesProviderType)GetProviderType();
			string url = prms.OriginalChannel.m_Url ?? "";
			if (prms.UtcStartTime != System.DateTime.MinValue && ListType == EListType.Live)
				url = IPTV.CatchupUrlGenerator.Gen(url, prms.OriginalChannel, ECatchupType.XtreamCodes, prms.UtcStartTime, null);
			prms.CopyOfChannel.m_Url = url.Replace("@login@", pt.m_Login).Replace("@password@", pt.m_Password);
			if (resultApi != null)
				resultApi.IGetUrlBaseCommandResult_OnFinish(this, prms, prms.CopyOfChannel.m_Url, EGetUrlBaseCommandResultUpdateFields.Url);
			return true;
		}
	}
}
