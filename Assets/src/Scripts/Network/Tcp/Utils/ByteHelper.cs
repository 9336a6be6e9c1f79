/*
 * Concatenates two byte arrays into a new array, first then second; for example, lengths 3 and 5
 * give an 8-byte result with the second array starting at index 3.
 */
using System;

namespace Assets.Scripts.Network.Tcp.Utils
{
    class ByteHelper
    {

        public ByteHelper()
        {
        }

        public static byte[] MergeBytes(byte[] firstBytes, byte[] secondBytes)
        {
            var totalLength = firstBytes.Length + secondBytes.Length;
            var resultArray = new byte[totalLength];
            Buffer.BlockCopy(firstBytes, 0, resultArray, 0, firstBytes.Length);
            Buffer.BlockCopy(secondBytes, 0, resultArray, firstBytes.Length, secondBytes.Length);
            return resultArray;
        }
    }
}
