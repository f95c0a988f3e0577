/*
 * Writes one file as the only entry of a new zip archive, with the entry named by the file name
 * without its directory.
 */
using System.IO;
using System.IO.Compression;

namespace NLog.Targets
{
  /// <summary>
  /// Compress file using System.IO.Compression Zip file
  /// </summary>
  internal class ZipArchiveFileCompressor : IFileCompressor
  {
    /// <inheritdoc/>
    public void CompressFile(string fileName, string archiveFileName)
    {
      // FileMode.Create replaces any existing archive, and the source opens with ReadWrite
      // sharing, so a file that another writer holds open can still be read.
      using (var archiveStream = new FileStream(archiveFileName, FileMode.Create))
      using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Create))
      using (var sourceStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        var archiveEntry = archive.CreateEntry(Path.GetFileName(fileName));
        using (var stream = archiveEntry.Open())
        {
            sourceStream.CopyTo(stream);
        }
      }
    }
  }
}
