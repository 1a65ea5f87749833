namespace TALSALIA.Scheduler
{
	public enum EType
	{
		Command = 1,    // stop record, stop channel, power off, hibernate
		Record = 2,     // set channel + start record
		Reminder = 3
	}
}
