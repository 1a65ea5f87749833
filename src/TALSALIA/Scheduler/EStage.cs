/*
 * Progress stages of a scheduled item; value 3 is unassigned.
 */
namespace TALSALIA.Scheduler
{
	public enum EStage
	{
		NotYetStarted = 0,
		EngineStarted = 1,
		ChannelChanged = 2,

		Recording = 4,

		Completed = 5,
		AfterError = 6
	}
}
