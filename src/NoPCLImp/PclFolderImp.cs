/*
 * Implements PclFolder over a plain path string, combining it with child names through
 * Path.Combine and calling System.IO directly. Queries and deletes swallow errors and answer with
 * null, false, an empty array or nothing. CreateDirectory, MoveTo and RenameFolder let their
 * exceptions through. An empty path makes combined names relative to the process's current
 * directory.
 */
using System.IO;
using NoPCL;

namespace NoPCLImp
{
  public class PclFolderImp : PclFolder
  {
    private string FolderName;

    public PclFolderImp(string folder)
    {
      this.FolderName = folder;
    }

    public string GetPath() { return FolderName; }

    public static PclFolder Empty()
    {
      return new PclFolderImp("");
    }

    public bool IsEmpty()
    {
      return (string.IsNullOrEmpty(FolderName));
    }

    public PclFolder OpenOrCreateFolder(string folder)
    {
      // A rooted folder argument replaces FolderName entirely in Path.Combine.
      var path = System.IO.Path.Combine(FolderName, folder);
      if (!Directory.Exists(path))
      {
        try
        {
          Directory.CreateDirectory(path);
        }
        catch
        {
          // Null tells the caller that the folder could not be created.
          return null;
        }
      }

      return new PclFolderImp(path);
    }

    public PclFile OpenFileInfo(string f)
    {
      return new PclFileImp(System.IO.Path.Combine(FolderName, f));
    }

    public PclFolder OpenDirInfo(string f)
    {
      return new PclFolderImp(System.IO.Path.Combine(FolderName, f));
    }

    public bool FileExists(string fn)
    {
      return System.IO.File.Exists(System.IO.Path.Combine(FolderName, fn));
    }

    public bool DirectoryExists()
    {
      return System.IO.Directory.Exists(FolderName);
    }

    public string[] GetShortFileNames(string mask)
    {
      try
      {
        if (System.IO.Directory.Exists(FolderName))
        {
          // Directory.GetFiles returns full paths and only the name part is kept, so "C:\d\a.txt"
          // becomes "a.txt".
          var rez = Directory.GetFiles(FolderName, mask);
          for (int i=0;i<rez.Length;i++)
            rez[i] = Path.GetFileName(rez[i]);

          return rez;
        }
      }
      catch
      {
      }
      return new string[] { };
    }

    public string[] GetDirectoriesShortNames()
    {
      try
      {
        // There is no existence check here; a missing folder throws and falls through to the empty
        // array.
        var rez = Directory.GetDirectories(FolderName);
        for (int i = 0; i < rez.Length; i++)
          rez[i] = Path.GetFileName(rez[i]);

        return rez;
      }
      catch
      {
      }
      return new string[] { };
    }

    public void DeleteFile(string fn)
    {
      try
      {
        if (FileExists(fn))
        {
          File.Delete(Path.Combine(FolderName, fn));
        }
      }
      catch
      {
      }
    }

    public void DeleteDirectory()
    {

      try
      {
        if (DirectoryExists())
        {
          // The delete is not recursive, so a folder that still holds entries throws, the error is
          // swallowed, and the folder stays.
          System.IO.Directory.Delete(FolderName);
        }
      }
      catch
      {
      }
    }

    public void CreateDirectory()
    {
      System.IO.Directory.CreateDirectory(FolderName);
    }

    public void MoveTo(PclFolder dest)
    {
      // This instance keeps its old path after the move.
      System.IO.Directory.Move(this.FolderName, dest.GetPath());
    }

    public void RenameFolder(string newName)
    {
      // Renames within the same parent: "C:\a\b" with newName "c" becomes "C:\a\c".
      System.IO.Directory.Move(this.FolderName, Path.Combine(Path.GetDirectoryName(this.FolderName), newName));
    }
  }
}
