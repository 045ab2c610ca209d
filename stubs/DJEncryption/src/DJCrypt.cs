// Stand-in for the vendor's DJEncryption.DJCrypt (not served): keyed text/byte encryption used by
// ZentaVio.DJCrypt (encrypted config values, trust-web headers). An empty key argument means the
// key given to Init.
using System;

namespace DJEncryption
{
    public class DJCrypt
    {
        private string m_key = string.Empty;

        public string Key
        {
            get { return m_key; }
            set { m_key = value ?? string.Empty; }
        }

        public int Init(string key)
        {
            Key = key;
            return 1;
        }

        public void DisposeManaged()
        {
            m_key = string.Empty;
        }

        private string UseKey(string key)
        {
            return string.IsNullOrEmpty(key) ? m_key : key;
        }

        public string EncryptTrustWeb(string value)
        {
            return DJSymmetric.EncryptText(value, m_key);
        }

        public string DecryptTrustWeb(string value)
        {
            return DJSymmetric.DecryptText(value, m_key);
        }

        public string Encrypt(string value, string key)
        {
            return DJSymmetric.EncryptText(value, UseKey(key));
        }

        public string Decrypt(string value, string key)
        {
            return DJSymmetric.DecryptText(value, UseKey(key));
        }

        public byte[] EnCryptData(byte[] data, string key)
        {
            return DJSymmetric.Encrypt(data, UseKey(key));
        }

        public string DecryptData(byte[] data, string key)
        {
            return DJSymmetric.TextEncoding.GetString(DJSymmetric.Decrypt(data, UseKey(key)));
        }

        public string HashMessage(string message)
        {
            return DJSymmetric.Hash(message);
        }

        public string HashStr(string key)
        {
            return DJSymmetric.Hash(key);
        }
    }
}
