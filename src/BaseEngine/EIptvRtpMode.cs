namespace BaseEngine;

/// <summary>
/// How an IPTV provider's streams are unpacked (RTP or plain UDP); Auto lets the engine decide.
/// </summary>
public enum EIptvRtpMode
{
	Auto = 0
}
