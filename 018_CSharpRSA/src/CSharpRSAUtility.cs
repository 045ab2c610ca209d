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
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            string publicKey = rsa.ToXmlString(false);  // 公钥
            string privateKey = rsa.ToXmlString(true);  // 私钥

            return Tuple.Create(publicKey, privateKey);
        }

        // 使用RSA公钥加密
        public string CSharpRSA_Encrypt(string publicKey, string content)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(publicKey);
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
                var encryptedData = rsa.Encrypt(data, false);
                output.Write(encryptedData, 0, encryptedData.Length);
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
                var decryptedData = rsa.Decrypt(data, false);
                output.Write(decryptedData, 0, decryptedData.Length);
            }
        }
    }
}
