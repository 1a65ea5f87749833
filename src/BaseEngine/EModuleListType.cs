namespace BaseEngine;

/// <summary>Which list of engine modules or devices is asked for.</summary>
public enum EModuleListType
{
	Allmodules = 0,
	Started = 1,
	Plugins = 2,
	RemoteControl = 3,
	Visualization = 4,
	ProgDvbModule_All = 5,
	ProgDvbModule_OfCurrentChannel = 6
}
