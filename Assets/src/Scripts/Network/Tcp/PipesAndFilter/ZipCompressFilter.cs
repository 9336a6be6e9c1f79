/*
 * Pipeline stage that gzip-compresses the whole input array through GzipCompress.
 */
using Assets.Scripts.Network.Tcp.Crypt;

namespace Assets.Scripts.Network.Tcp.PipesAndFilter
{
  public class ZipCompressFilter : IFilterOperation<byte[]>
  {
    byte[] IFilterOperation<byte[]>.Execute(byte[] input)
    {
      return GzipCompress.EnCompress(input, 0, input.Length);
    }
  }
}
