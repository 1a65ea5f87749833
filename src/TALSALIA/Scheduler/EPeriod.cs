/*
 * Repeat period for scheduled items: once, daily or weekly.
 */
namespace TALSALIA.Scheduler;

public enum EPeriod
{
	Once,
	EveryDay,
	EveryWeek
}
