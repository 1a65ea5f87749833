namespace NoPCL;

/// <summary>
/// Handle of a file stream made by INoPCL.FileStream_Create; Tag holds the platform stream.
/// </summary>
public class MyFileStream
{
	public object Tag;
}
