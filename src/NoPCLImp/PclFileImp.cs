using System;
using System.IO;
using System.Text;
using NoPCL;

namespace NoPCLImp
{
  /// <summary>
  /// A file given by its full path. Text writes go through SaveTextProc when a platform installs
  /// one; temporary files live in a folder of this process's own, which ClearTempIfPossibleForSomeOSs
  /// empties, so that one copy of the program never deletes another copy's files.
  /// </summary>
  public class PclFileImp : PclFile
  {
    /// <summary>
    /// (file name, text, true to append or false to replace).
    /// </summary>
    public static Action<string, string, bool> SaveTextProc;

    private readonly string FileName;

    public PclFileImp(string fileName)
    {
      FileName = fileName;
    }

    private static string TempFolder => Path.Combine(Path.GetTempPath(), "PclTemp", Environment.ProcessId.ToString());

    public static PclFile GetTempFileName()
    {
      Directory.CreateDirectory(TempFolder);
      return new PclFileImp(Path.Combine(TempFolder, Guid.NewGuid().ToString("N") + ".tmp"));
    }

    public static long GetTempSizeIfPossileForSomeOSs()
    {
      long size = 0;
      try
      {
        if (Directory.Exists(TempFolder))
          foreach (string f in Directory.GetFiles(TempFolder))
            size += new FileInfo(f).Length;
      }
      catch
      {
      }
      return size;
    }

    public static void ClearTempIfPossibleForSomeOSs()
    {
      try
      {
        if (Directory.Exists(TempFolder))
          foreach (string f in Directory.GetFiles(TempFolder))
            try { File.Delete(f); } catch { }
        Directory.Delete(TempFolder);
      }
      catch
      {
      }
    }

    public string GetLongFileName() { return FileName; }
    public string onlyWin32GetFileName() { return FileName; }
    public string GetShortFileName2() { return Path.GetFileName(FileName); }

    public string[] ReadAllLines(Encoding encoding = null)
    {
      return File.ReadAllLines(FileName, encoding ?? Encoding.UTF8);
    }

    public string ReadAllText(Encoding encoding = null)
    {
      return File.ReadAllText(FileName, encoding ?? Encoding.UTF8);
    }

    private void SaveText(string text, Encoding encoding, bool append)
    {
      if (SaveTextProc != null && (encoding == null || encoding is UTF8Encoding))
      {
        SaveTextProc(FileName, text, append);
        return;
      }
      encoding = encoding ?? new UTF8Encoding(false);
      if (append)
        File.AppendAllText(FileName, text, encoding);
      else
        File.WriteAllText(FileName, text, encoding);
    }

    public void WriteAllTextUtf8(string text) { SaveText(text, null, false); }
    public void WriteAllLinesDefUtf8(string[] lines) { WriteAllLinesEnc(lines, null); }
    public void WriteAllLinesEnc(string[] lines, Encoding encoding = null)
    {
      SaveText(lines == null || lines.Length == 0 ? "" : string.Join(Environment.NewLine, lines) + Environment.NewLine, encoding, false);
    }
    public void WriteAllTextEnc(string lines, Encoding encoding = null) { SaveText(lines ?? "", encoding, false); }
    public void AppendUtfText(string text) { SaveText(text, null, true); }

    public void WriteAllBytes(byte[] data) { File.WriteAllBytes(FileName, data); }
    public byte[] ReadAllBytes() { return File.ReadAllBytes(FileName); }
    public bool IsExists() { return !string.IsNullOrEmpty(FileName) && File.Exists(FileName); }

    public void DeleteFile()
    {
      if (IsExists())
        File.Delete(FileName);
    }

    public Stream OpenExistsStreamForRead() { return new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite); }
    public Stream OpenOrCreateStreamForWrite() { return new FileStream(FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read); }
    public Stream CreateStreamForWrite() { return new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.Read); }

    /// <summary>
    /// Plain files need nothing once their streams are closed.
    /// </summary>
    public void AfterCloseLastStream() { }

    public void CopyTo(PclFile dest) { File.Copy(FileName, dest.GetLongFileName(), true); }

    public void MoveTo(PclFile dest)
    {
      string d = dest.GetLongFileName();
      if (File.Exists(d))
        File.Delete(d);
      File.Move(FileName, d);
    }

    public long GetFileSize() { return new FileInfo(FileName).Length; }
    public DateTime GetWriteDateTime() { return File.GetLastWriteTime(FileName); }

    public PclFile OpenOtherFileInSameFodler(string name)
    {
      return new PclFileImp(Path.Combine(Path.GetDirectoryName(FileName) ?? "", name));
    }

    public void ClearReadOnlyAttributes()
    {
      if (IsExists())
        File.SetAttributes(FileName, File.GetAttributes(FileName) & ~FileAttributes.ReadOnly);
    }
  }
}
