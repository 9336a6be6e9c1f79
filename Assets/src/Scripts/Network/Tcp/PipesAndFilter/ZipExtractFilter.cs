/*
 * Pipeline stage that gzip-decompresses the whole input array through GzipCompress.
 */
using Assets.Scripts.Network.Tcp.Crypt;

namespace Assets.Scripts.Network.Tcp.PipesAndFilter
{
  public class ZipExtractFilter : IFilterOperation<byte[]>
  {
    byte[] IFilterOperation<byte[]>.Execute(byte[] input)
    {
      return GzipCompress.DeCompress(input, 0, input.Length);
    }
  }
}
