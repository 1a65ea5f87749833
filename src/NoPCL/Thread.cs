namespace NoPCL;

/// <summary>
/// Handle of a thread made by INoPCL.Thread_Create; Tag holds the platform thread.
/// </summary>
public class Thread
{
	public object Tag;
}
