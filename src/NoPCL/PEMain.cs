namespace NoPCL;

/// <summary>
/// State of the providers engine: its start parameters, the platform dialogs and its own settings
/// file. ProvidersEngine.ProvidersEngineInterface.Init creates it.
/// </summary>
public class PEMain
{
	public static PEMain st;

	public ProvidersEngine.InitParameters InitParameters;
	public ProvidersEngine.IDialogsInterface Dialogs;
	public Tools.NetIniFile peConfig;
	/// <summary>
	/// When set, the providers engine writes none of its data files.
	/// </summary>
	public bool g_bSkipAnyDataSaving;
}
