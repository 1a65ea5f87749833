using System.IO;
using System.IO.Compression;

namespace ExchangeHub
{
  /// <summary>
  /// File helpers of the import tasks.
  /// </summary>
  public static class FileFunctions
  {
    /// <summary>
    /// Copies the unpacked content of a zip entry into the stream.
    /// </summary>
    public static void ZipArchiveEntryToStream(ZipArchiveEntry entry, Stream stream)
    {
      using (Stream s = entry.Open())
        s.CopyTo(stream);
    }
  }
}
