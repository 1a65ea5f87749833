namespace NoPCL;

/// <summary>
/// The platform services the start installs (NoPCLImplementation.Init).
/// </summary>
public static class API
{
	public static INoPCL Owner;
	public static char DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
}
