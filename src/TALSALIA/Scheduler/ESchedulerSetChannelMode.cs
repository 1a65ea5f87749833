/*
 * Channel-set modes with explicit gaps: 0, 2, 3, 6 and 100.
 */
namespace TALSALIA.Scheduler
{
	public enum ESchedulerSetChannelMode
	{
		Normal = 0,

		Child = 2,

		BackgroundRecord = 3,   // PVR Mode
		Background2 = 6,

		NormalAndMute = 100,
	}
}
