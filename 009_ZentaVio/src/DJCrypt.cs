/*
 * Thin wrapper that passes each member to a private DJEncryption.DJCrypt created with this object.
 * Results, key handling and exceptions all come from that class. Disposal is done only by
 * overriding DisposeManaged, which forwards to the inner object.
 */
namespace ZentaVio
{
    public class DJCrypt : DJDisposable
    {
        private DJEncryption.DJCrypt m_djcrypt = new DJEncryption.DJCrypt();
        //+
        public string Key
        {
            get
            {
                return m_djcrypt.Key;
            }
            set
            {
                m_djcrypt.Key = value;
            }
        }
        public int Init(string key)
        {
            return m_djcrypt.Init(key);
        }
        //+
        public override void DisposeManaged()
        {
            m_djcrypt.DisposeManaged();
        }
        public string EncryptTrustWeb(string value)
        {
            return m_djcrypt.EncryptTrustWeb(value);
        }
        public string DecryptTrustWeb(string value)
        {
            return m_djcrypt.DecryptTrustWeb(value);
        }
        public string Encrypt(string value, string key)
        {
            return m_djcrypt.Encrypt(value, key);
        }
        public string Decrypt(string value, string key)
        {
            return m_djcrypt.Decrypt(value, key);
        }
        /// <summary>
        /// The types are not symmetric: encryption takes and returns bytes, but decryption of bytes
        /// returns a string.
        /// </summary>
        public byte[] EnCryptData(byte[] data, string key)
        {
            return m_djcrypt.EnCryptData(data, key);
        }
        public string DecryptData(byte[] data, string key)
        {
            return m_djcrypt.DecryptData(data, key);
        }
        public string HashMessage(string message)
        {
            return m_djcrypt.HashMessage(message);
        }

        public string HashStr(string key)
        {
            return m_djcrypt.HashStr(key);
        }
    }
}
