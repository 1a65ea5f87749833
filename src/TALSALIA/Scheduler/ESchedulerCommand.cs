/*
 * Scheduler commands 0 to 8; DoNothing aliases None and Exit aliases Exit2.
 */
namespace TALSALIA.Scheduler
{
	public enum ESchedulerCommand
	{
		None,
		ChangeChannel,
		StartRecord2,
		StopRecord,
		PowerOff,
		StandBy,
		Hibernate,
		Exit2,
		StopChannel,
		DoNothing = None,
		Exit = Exit2,
	}
}
