namespace NoPCL;

/// <summary>
/// Handle of a timer made by INoPCL.Timer_Create; Tag holds the platform timer.
/// </summary>
public class Timer
{
	public object Tag;
}
