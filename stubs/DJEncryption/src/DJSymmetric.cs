// Stand-in for the vendor's DJEncryption assembly (not served): shared AES-256-CBC helper of the
// DJCrypt and DJCryptAPI stand-ins. The key is SHA-256 of the key text; a random IV leads the
// cipher bytes.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DJEncryption
{
    internal static class DJSymmetric
    {
        public static readonly Encoding TextEncoding = Encoding.UTF8;

        public static byte[] DeriveKey(string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(TextEncoding.GetBytes(key ?? string.Empty));
            }
        }

        public static byte[] Encrypt(byte[] data, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(key);
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(data, 0, data.Length);
                    }
                    return ms.ToArray();
                }
            }
        }

        public static byte[] Decrypt(byte[] data, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(key);
                byte[] iv = new byte[aes.BlockSize / 8];
                if (data.Length < iv.Length)
                {
                    throw new CryptographicException("cipher text too short");
                }
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }

        public static string EncryptText(string value, string key)
        {
            return Convert.ToBase64String(Encrypt(TextEncoding.GetBytes(value ?? string.Empty), key));
        }

        public static string DecryptText(string value, string key)
        {
            return TextEncoding.GetString(Decrypt(Convert.FromBase64String(value), key));
        }

        public static string Hash(string value)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(TextEncoding.GetBytes(value ?? string.Empty));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
