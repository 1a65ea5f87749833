/*
 * Indexes boolean customization options; members take implicit values 0 to 16 in declaration
 * order, so inserting one shifts every later value.
 */
namespace TALSALIA.Customization
{
	public enum ECpcBool
	{
		SavePictureFromPrev, // INSTEAD OF BLACK SCREEN

		ForceAllChannelsForFirstChannelOnStart,
		DefaultMediaPlayerForTsPlayback,
		SelectNotAc3AudioIfPossible,
		SkipTVSTFiles,
		UseGlobalVolume,
		OpenGLRenderer,
		Renderer32Bit,
		HideHistoryList,
		Vostok_RequestSatelitteForLNB,
		Vostok_SpecialChannelProperties,
		ChList_Default_LastImported,
		ChList_Default_Recorded,
		GroupMyMusic,
		BrariRoNoGroup,
		BrariRoNotSaveVODPosition,
		PerChannelGuideRequests
	}
}
