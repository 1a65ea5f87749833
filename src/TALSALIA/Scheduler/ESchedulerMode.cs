/*
 * Where scheduling runs: simple, MsScheduler, or service client or server.
 */
namespace TALSALIA.Scheduler
{
	public enum ESchedulerMode
	{
		Simple = 0,
		MsScheduler = 1,
		Service_Client = 2,
		Service_Server = 3
	}
}
