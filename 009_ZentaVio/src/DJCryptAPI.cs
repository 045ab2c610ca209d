/*
 * Thin wrapper that passes each member to a private DJEncryption.DJCryptAPI. Disposal overrides
 * DisposeUnManaged, not DisposeManaged as DJCrypt does. A seed string, such as one from GenSeed,
 * is passed as the first argument to the message and data methods.
 */
namespace ZentaVio
{
    public class DJCryptAPI : DJDisposable
    {
        private DJEncryption.DJCryptAPI m_djcryptAPI = new DJEncryption.DJCryptAPI();

        public int Init()
        {
            return m_djcryptAPI.Init();
        }
        public override void DisposeUnManaged()
        {
            m_djcryptAPI.DisposeUnManaged();
        }
        public string GenSeed(string password)
        {
            return m_djcryptAPI.GenSeed(password);
        }
        public string EncryptMessage(string seed, string password)
        {
            return m_djcryptAPI.EncryptMessage(seed, password);
        }
        public string DecryptMessage(string seed, string password)
        {
            return m_djcryptAPI.DecryptMessage(seed, password);
        }
        public byte[] EncryptData(string seed, byte[] data)
        {
            return m_djcryptAPI.EncryptData(seed, data);
        }
        /// <summary>
        /// Data is encrypted to bytes but decrypted to a string.
        /// </summary>
        public string DecryptData(string seed, byte[] data)
        {
            return m_djcryptAPI.DecryptData(seed, data);
        }

        /// Changes the order of the characters to produce the reverse string(L=>R)
        public string ReverseString(string s)
        {
            return m_djcryptAPI.ReverseString(s);
        }

        public string HashMessage(string message)
        {
            return m_djcryptAPI.HashMessage(message);
        }
    }
}
