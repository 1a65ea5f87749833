/*
 * Scheduler result codes: 0 none, 1 OK, negatives for failures.
 */
namespace TALSALIA.Scheduler
{
	public enum EErrors
	{
		None = 0, 
		OK = 1,

		Error = -2,
		MsScheduler= -3,

		SetChannelError = -100,
		StartRecordError = -101,
		StopRecordError = -102
	}
}
