// Stand-in for the vendor's DJEncryption.DJCryptAPI (not served): seed based encryption that
// ZentaVio.DJCryptAPI forwards to. A seed is derived from a password; messages and data are
// encrypted under the seed.
using System;

namespace DJEncryption
{
    public class DJCryptAPI
    {
        public int Init()
        {
            return 1;
        }

        public void DisposeUnManaged()
        {
        }

        public string GenSeed(string password)
        {
            return DJSymmetric.Hash(password);
        }

        public string EncryptMessage(string seed, string message)
        {
            return DJSymmetric.EncryptText(message, seed);
        }

        public string DecryptMessage(string seed, string message)
        {
            return DJSymmetric.DecryptText(message, seed);
        }

        public byte[] EncryptData(string seed, byte[] data)
        {
            return DJSymmetric.Encrypt(data, seed);
        }

        public string DecryptData(string seed, byte[] data)
        {
            return DJSymmetric.TextEncoding.GetString(DJSymmetric.Decrypt(data, seed));
        }

        public string ReverseString(string s)
        {
            char[] chars = (s ?? string.Empty).ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        public string HashMessage(string message)
        {
            return DJSymmetric.Hash(message);
        }
    }
}
