/*
 * Pipeline stage that decrypts its input array with one CryptAES instance shared by every instance
 * of this filter.
 */
using Assets.Scripts.Network.Tcp.Crypt;

namespace Assets.Scripts.Network.Tcp.PipesAndFilter
{
  public class AesDecryptFilter : IFilterOperation<byte[]>
  {
    #region Private Field
    private static readonly CryptAES AESChiper = new CryptAES();
    #endregion

    byte[] IFilterOperation<byte[]>.Execute(byte[] input)
    {
      return AESChiper.Decrypt(input);
    }
  }
}
