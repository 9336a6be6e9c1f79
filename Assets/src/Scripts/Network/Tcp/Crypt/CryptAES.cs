using System;
using System.Security.Cryptography;

namespace Assets.Scripts.Network.Tcp.Crypt
{
    /// <summary>
    /// AES-CBC with PKCS7 padding over packet bodies. Key and IV are settings shared with the
    /// server: set Key/IV before the first packet, or give them base64-encoded in the environment
    /// variables named below (key of 16, 24 or 32 bytes, IV of 16). There is no built-in key.
    /// </summary>
    public class CryptAES
    {
        public const string KeySetting = "POKER_SOCKET_AES_KEY";
        public const string IvSetting = "POKER_SOCKET_AES_IV";

        public static byte[] Key;
        public static byte[] IV;

        public byte[] Encrypt(byte[] input)
        {
            using (var aes = Create())
            {
                return aes.EncryptCbc(input, aes.IV);
            }
        }

        public byte[] Decrypt(byte[] input)
        {
            using (var aes = Create())
            {
                return aes.DecryptCbc(input, aes.IV);
            }
        }

        private static Aes Create()
        {
            var aes = Aes.Create();
            aes.Key = Key ?? (Key = FromSetting(KeySetting));
            aes.IV = IV ?? (IV = FromSetting(IvSetting));
            return aes;
        }

        private static byte[] FromSetting(string name)
        {
            var value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
                throw new InvalidOperationException(name + " is not set (base64 AES setting shared with the server)");
            return Convert.FromBase64String(value);
        }
    }
}
