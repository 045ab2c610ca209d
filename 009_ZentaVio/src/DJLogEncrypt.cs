using System;
using System.Security.Cryptography;
using System.Text;

namespace ZentaVio
{
    /// <summary>
    /// In-place encryption of a log record before DJLogStreamProcessor writes it: the bytes are
    /// XORed with a SHA-256 keystream of the encrypt setting (the record keeps its length, so the
    /// same call decrypts it).
    /// </summary>
    public static class DJLogEncrypt
    {
        public static void Encrypt(byte[] buffer, int offset, int count, string encryptType)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] block = sha.ComputeHash(Encoding.UTF8.GetBytes(encryptType ?? string.Empty));
                for (int i = 0; i < count; i++)
                {
                    if (i > 0 && i % block.Length == 0)
                    {
                        block = sha.ComputeHash(block);
                    }
                    buffer[offset + i] ^= block[i % block.Length];
                }
            }
        }
    }
}
