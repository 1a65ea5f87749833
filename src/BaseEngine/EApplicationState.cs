namespace BaseEngine;

/// <summary>Application life-cycle state passed to the engine.</summary>
public enum EApplicationState
{
	Resume = 0,
	Suspend = 1
}
