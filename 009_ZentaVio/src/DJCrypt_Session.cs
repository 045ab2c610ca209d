namespace ZentaVio
{
#pragma warning disable 1591


    using System;
    using System.Text;
    using System.Security.Cryptography;

    /// <summary>
    /// 세션 암호화
    /// </summary>
#if DEF_SERIALIZE
    [Serializable]
#endif
    public class DJCrypt_Session
    {
        /// <summary>
        /// 공개키를 통한 RSA탬호화
        /// </summary>
        /// <param name="publicKey">공개키</param>
        /// <param name="text">텍스트</param>
        /// <returns>텍스트</returns>
        public static string RSAEncrypt(string publicKey, string text)
        {
            string ret = string.Empty;
            try
            {
                ret = RSAEncrypt(publicKey,text,false);
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJCrypt_Session::RSAEncrypt() Error");
                FenroDex.LogException(sb,e);
            }
            return ret;
        }

        /// <summary>
        /// 공개키를 통한 RSA탬호화
        /// </summary>
        /// <param name="publicKey">공개키</param>
        /// <param name="text">텍스트</param>
        /// <param name="oaepFlag">패딩비트 추가할지의 여부 true:추가한다.</param>
        /// <returns>텍스트</returns>
        public static string RSAEncrypt(string publicKey, string text,bool oaepFlag)
        {
            string ret = string.Empty;
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(publicKey);
                    var data = ENCODING.GetBytes(text);
                    var enc = Convert.ToBase64String(rsa.Encrypt(data, oaepFlag));
                    ret = enc;
                }
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJCrypt_Session::RSAEncrypt() Error");
                FenroDex.LogException(sb,e);
            }
            return ret;
        }

        /// <summary>
        /// AES Raw 암호화
        /// </summary>
        /// <param name="key">키값</param>
        /// <param name="iv">IV</param>
        /// <param name="data">데이터</param>
        /// <returns>인코딩 데이터</returns>
        public static byte[] AESEncryptRaw(byte[] key, byte[] iv, byte[] data, string aesMode)
        {
            byte[] encryptData = null;
            try
            {
                aesMode = string.IsNullOrEmpty(aesMode) ? "CBC" : aesMode;

                CipherMode cipherMode;
                PaddingMode paddingMode;

                switch (aesMode)
                {
                    case "CBC":
                        cipherMode  = CipherMode.CBC;
                        paddingMode = PaddingMode.PKCS7;
                        break;
                    case "ECB":
                        cipherMode  = CipherMode.ECB;
                        paddingMode = PaddingMode.None;
                        break;
                    case "OFB":
                        cipherMode  = CipherMode.OFB;
                        paddingMode = PaddingMode.None;
                        break;
                    case "CFB":
                        cipherMode  = CipherMode.CFB;
                        paddingMode = PaddingMode.None;
                        break;
                    default:
                        cipherMode  = CipherMode.CBC;
                        paddingMode = PaddingMode.PKCS7;                 
                        break;
                }

                Aes aes = Aes.Create();
                aes.Mode    = cipherMode;
                aes.Padding = paddingMode;

                var enc = aes.CreateEncryptor(key, iv);
                encryptData = enc.TransformFinalBlock(data, 0, data.Length);                
                enc.Dispose();
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJCrypt_Session::AESEncryptRaw() Error");
                FenroDex.LogException(sb,e);
            }

            return encryptData;
        }

        /// <summary>
        /// AES Raw 복호화
        /// </summary>
        /// <param name="key">키값</param>
        /// <param name="iv">IV</param>
        /// <param name="encryptData">데이터</param>
        /// <returns>디코딩 데이터</returns>
        public static byte[] AESDecryptRaw(byte[] key, byte[] iv, byte[] encryptData, string aesMode)
        {
            byte[] decryptData = null;
            try
            {
                aesMode = string.IsNullOrEmpty(aesMode) ? "CBC" : aesMode;

                CipherMode cipherMode;
                PaddingMode paddingMode;

                switch (aesMode)
                {
                    case "CBC":
                        cipherMode = CipherMode.CBC;
                        paddingMode = PaddingMode.PKCS7;
                        break;
                    case "ECB":
                        cipherMode = CipherMode.ECB;
                        paddingMode = PaddingMode.None;
                        break;
                    case "OFB":
                        cipherMode = CipherMode.OFB;
                        paddingMode = PaddingMode.None;
                        break;
                    case "CFB":
                        cipherMode = CipherMode.CFB;
                        paddingMode = PaddingMode.None;
                        break;
                    default:
                        cipherMode = CipherMode.CBC;
                        paddingMode = PaddingMode.PKCS7;
                        break;
                }

                Aes aes = Aes.Create();
                aes.Mode = cipherMode;
                aes.Padding = paddingMode;

                var enc = aes.CreateDecryptor(key, iv);
                encryptData = enc.TransformFinalBlock(encryptData, 0, encryptData.Length);
                enc.Dispose();
                decryptData = encryptData;
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJCrypt_Session::AESDecryptRaw() Error");
                FenroDex.LogException(sb,e);
            }

            return decryptData;             
        }

		private static Encoding ENCODING = Encoding.UTF8;
    }

#pragma warning restore 1591
}
