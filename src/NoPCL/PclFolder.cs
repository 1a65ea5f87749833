/*
 * Folder abstraction: path, child file and folder lookup, creation, listing by mask, deletion,
 * move and rename.
 */
namespace NoPCL;

public interface PclFolder
{
	string GetPath();
	bool IsEmpty();
	PclFolder OpenOrCreateFolder(string folder);
	PclFile OpenFileInfo(string f);
	PclFolder OpenDirInfo(string f);
	bool FileExists(string fn);
	bool DirectoryExists();
	/// <summary>
	/// Returns short names that match mask, not full paths.
	/// </summary>
	string[] GetShortFileNames(string mask);
	string[] GetDirectoriesShortNames();
	void DeleteFile(string fn);
	void DeleteDirectory();
	void CreateDirectory();
	void MoveTo(PclFolder dest);
	void RenameFolder(string newName);
}
