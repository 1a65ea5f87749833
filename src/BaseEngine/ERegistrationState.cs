namespace BaseEngine;

/// <summary>Registration state the engine reports.</summary>
public enum ERegistrationState
{
	Unregistered = 0,
	Trial = 1,
	Registered = 2,
	InvalidKey = 3
}
