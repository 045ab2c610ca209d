/*
 * Creates an RSA key pair as XML strings and uses it to encrypt and decrypt text or whole files.
 * Text becomes UTF-8 bytes, is encrypted with the public key and is returned as Base64, and
 * decryption reverses this with the private key. Files are read whole into memory and encrypted in
 * chunks, and the decryptor splits the fixed-size cipher blocks back apart.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace CSharpRSA
{
    public class CSharpRSAUtility
    {
        // 生成RSA公钥和私钥对
        public Tuple<string, string> CSharpRSA_GenerateRSAKeys()
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);
            string publicKey = rsa.ToXmlString(false);  // 公钥
            // The true argument adds the private parameters, so this string must be kept apart
            // from the public one.
            string privateKey = rsa.ToXmlString(true);  // 私钥

            return Tuple.Create(publicKey, privateKey);
        }

        // 使用RSA公钥加密
        public string CSharpRSA_Encrypt(string publicKey, string content)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(publicKey);
            // Passing false selects PKCS#1 v1.5 padding, which limits input to the key's byte
            // length minus 11, so long text needs the chunked file path.
            byte[] encryptedData = rsa.Encrypt(Encoding.UTF8.GetBytes(content), false);
            return Convert.ToBase64String(encryptedData);
        }

        // 使用RSA私钥解密
        public string CSharpRSA_Decrypt(string privateKey, string encryptedContent)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(privateKey);
            byte[] decryptedData = rsa.Decrypt(Convert.FromBase64String(encryptedContent), false);
            return Encoding.UTF8.GetString(decryptedData);
        }

        // 使用RSA公钥加密文件
        public void CSharpRSA_EncryptFile(string publicKey, string rawFilePath, string encryptedFilePath)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(publicKey);

            using (var input = File.OpenRead(rawFilePath))
            using (var output = File.Create(encryptedFilePath))
            {
                var data = new byte[input.Length];
                input.Read(data, 0, data.Length);
                // For a 2048-bit key this is 256 - 11 = 245 bytes per block, so a 600-byte file
                // becomes blocks of 245, 245 and 110.
                int blockSize = rsa.KeySize / 8 - 11;
                int offset = 0;
                // Because this is a do-while loop, an empty file still yields one encrypted empty
                // block.
                do
                {
                    var block = new byte[Math.Min(blockSize, data.Length - offset)];
                    Array.Copy(data, offset, block, 0, block.Length);
                    var encryptedData = rsa.Encrypt(block, false);
                    output.Write(encryptedData, 0, encryptedData.Length);
                    offset += blockSize;
                } while (offset < data.Length);
            }
        }

        // 使用RSA私钥解密文件
        public void CSharpRSA_DecryptFile(string privateKey, string encryptedFilePath, string decryptedFilePath)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(privateKey);

            using (var input = File.OpenRead(encryptedFilePath))
            using (var output = File.Create(decryptedFilePath))
            {
                var data = new byte[input.Length];
                input.Read(data, 0, data.Length);
                // Each encrypted block is a full KeySize/8 bytes (256 for a 2048-bit key), so
                // slicing at this size recovers the blocks the encryptor wrote with the matching
                // key.
                int blockSize = rsa.KeySize / 8;
                for (int offset = 0; offset < data.Length; offset += blockSize)
                {
                    var block = new byte[Math.Min(blockSize, data.Length - offset)];
                    Array.Copy(data, offset, block, 0, block.Length);
                    var decryptedData = rsa.Decrypt(block, false);
                    output.Write(decryptedData, 0, decryptedData.Length);
                }
            }
        }
    }
}
