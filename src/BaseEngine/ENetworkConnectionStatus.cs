namespace BaseEngine;

/// <summary>Connection state of a network or file playback, as the engines report it (numbers come from the engine).</summary>
public enum ENetworkConnectionStatus
{
	Offline = 0,
	Connecting = 1,
	Locating2 = 2,
	Preparing = 3,
	PreparingTooLong = 4,
	Buffering = 5,
	Playing = 6,
	LinkUpdating = 7,
	Error = 8,
	NetError_ConnectionFailed = 100,
	NetError_HostNotFounded = 101,
	NetError_DnsError = 102,
	NetError_BadAddress = 103,
	NetError_InvalidURL = 104,
	NetError_TimeOut = 105,
	NetError_SendDataFailed = 106,
	NetError_AbordConnection = 107,
	NetError_AnswerNotRecognized = 108,
	NetError_HtmlAnswer = 109,
	NetError_401InvalidLoginPass = 110,
	NetError_ResourceNotFounded404 = 111,
	NetError_NotSupported = 112,
	NetError_File_OpenError = 113,
	NetError_File_NotSupported = 114,
	NetError_CannotFindActivePeers = 115,
	NetError_AceNotInstalled = 116,
	NetError_WindowsMediaNotInstalled = 117,
	NetError_NoAdsOnly = 118
}
