/*
 * Gzip-compresses and decompresses bytes through System.IO.Compression.GZipStream, copying in
 * 1024-byte chunks into a MemoryStream and returning a new array. The array overloads wrap a slice
 * in a MemoryStream and delegate to the stream versions.
 */
using System.IO;

namespace Assets.Scripts.Network.Tcp.Crypt
{
  public static class GzipCompress
  {
    public static byte[] EnCompress(Stream sourceStream)
    {
      using (var destinationStream = new MemoryStream())
      {
        // Rewinds the source so all of it is compressed whatever its current position; this
        // requires a seekable source.
        sourceStream.Seek(0, SeekOrigin.Begin);
        destinationStream.Seek(0, SeekOrigin.Begin);

        // The gzip stream has to be disposed before ToArray, because disposing writes the final
        // block and trailer; ToArray still works on the closed MemoryStream.
        using (var gzipStream = new System.IO.Compression.GZipStream(destinationStream, System.IO.Compression.CompressionMode.Compress))
        {
          var buffer = new byte[1024];
          int nRead;
          do
          {
            // The final pass reads 0 bytes and writes nothing.
            nRead = sourceStream.Read(buffer, 0, buffer.Length);
            gzipStream.Write(buffer, 0, nRead);
          } while (nRead > 0);
        }

        return destinationStream.ToArray();
      }
    }

    public static byte[] EnCompress(byte[] sourceStream, int index, int count)
    {
      using (var stream = new MemoryStream(sourceStream, index, count))
      {
        return EnCompress(stream);
      }
    }

    public static byte[] DeCompress(Stream sourceStream)
    {
      byte[] decompressedBytes = null;
      using (var destinationStream = new MemoryStream())
      {
        // No leaveOpen flag is passed, so disposing this GZipStream also closes sourceStream;
        // reading starts at the stream's current position.
        var gzipStream = new System.IO.Compression.GZipStream(sourceStream, System.IO.Compression.CompressionMode.Decompress);

        using (gzipStream)
        {
          var buffer = new byte[1024];
          int nRead;
          do
          {
            nRead = gzipStream.Read(buffer, 0, buffer.Length);
            destinationStream.Write(buffer, 0, nRead);
          } while (nRead > 0);
          gzipStream.Close();
        }

        decompressedBytes = destinationStream.ToArray();
      }

      return decompressedBytes;
    }

    public static byte[] DeCompress(byte[] sourceByte, int index, int count)
    {
      // The index and count values select the slice, so index 4 with count 100 decompresses bytes
      // 4 through 103.
      using (var stream = new MemoryStream(sourceByte, index, count))
      {
        return DeCompress(stream);
      }
    }
  }
}
