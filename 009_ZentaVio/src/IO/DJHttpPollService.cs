/*
 * Keeps per-connection state for an HTTP polling channel that uses separate command and data
 * requests. The state is keyed by a plaintext context key, and clients only ever see that key as
 * an encrypted, MAC-tagged token. SetReceive decrypts the token from each request and checks the
 * one-time command or data key against the stored DJHttpPollContextInfo. On a match it rotates
 * that key, and for data requests it drains the object queue that SetSendObject fills. Contexts
 * are registered through SetHttpPollContxetInfo and dropped with SetClose, which also discards
 * their queue. Encryption and MAC keys are random per instance and held only in memory, so tokens
 * from one instance fail verification on another.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Security.Cryptography;

namespace ZentaVio.IO
{
    #region DJHttpPollService
    /****************************************************************************/
    /* DJHttpPollService                                                         */
    /*                                                                          */
    /****************************************************************************/
    public class DJHttpPollService : DJService
    {
        public static string CONNNECT = "0";
        public static string CMD = "1";
        public static string DATA = "2";
        /// <summary>
        /// Text encoding that CreateSendBuffer uses to turn buffers into text and back in
        /// non-binary mode.
        /// </summary>
        public static Encoding ENCODING = Encoding.UTF8;

        /// <summary>
        /// Context state by decrypted context key. SetReceive, IsDataConnect, SetDataConecnt and
        /// GetCommInfo all look entries up here, so a key missing here makes SetReceive answer
        /// H001.
        /// </summary>
        private Dictionary<string, DJHttpPollContextInfo> m_contextInfos = new Dictionary<string, DJHttpPollContextInfo>();
        /// <summary>
        /// Objects waiting for the next DATA poll, one list per decrypted context key.
        /// SetSendObject fills them, SetReceive drains them and SetClose removes them.
        /// </summary>
        private Dictionary<string, List<Object>> m_datas = new Dictionary<string, List<object>>();

        /// <summary>
        /// The AES-256 and HMAC keys are generated separately when the instance is built and are
        /// never stored, so a new instance rejects every token issued by an earlier one.
        /// </summary>
        private byte[] m_encryptKey = CreateEncryptKey();
        private byte[] m_macKey = CreateEncryptKey();
        /// <summary>
        /// Shared generator for one-time keys and per-token IVs.
        /// </summary>
        private RandomNumberGenerator m_randomKey = RandomNumberGenerator.Create();

        public DJEventProcessor Processor { get; set; }
        
        #region InitializeService, StartService, SuspendService, FinishService메소드 구현 
        public override int InitializeService()
        {
            Int32 iRet = 1;

            XmlNode node = Config.ConfNode;

            return iRet;
        }
        public override int StartService()
        {
            return 1;
        }
        public override int SuspendService(Int32 value)
        {
            return 1;
        }
        public override int FinishService()
        {
            return 1;
        }

        /// <summary>
        /// Appends a status snapshot: one Data element per queued context giving only its item
        /// count, then one ContextInfo element per context with its peer ids, keys, binary flag and
        /// data-connect flag. Always returns 1.
        /// </summary>
        public override Int32 GetCommInfo(StringBuilder mesg, Int32 type)
        {
            mesg.AppendFormat("<DJHttpPollService ");
            mesg.AppendFormat(" >");

            mesg.AppendFormat("<Datas count='{0}'>", m_datas.Count);
            foreach (KeyValuePair<string, List<object>> keyPair in m_datas)
            {
                List<object> datas = keyPair.Value;

                mesg.AppendFormat("<Data count='{0}' />", datas.Count);
            }
            mesg.AppendFormat("</Datas>");

            mesg.AppendFormat("<ContextInfos count='{0}'>", m_contextInfos.Count);
            foreach (KeyValuePair<string, DJHttpPollContextInfo> keyPair in m_contextInfos)
            {
                DJHttpPollContextInfo info = keyPair.Value;

                mesg.AppendFormat("<ContextInfo ");
                mesg.AppendFormat(" cmdPeerId='{0}' ", info.CmdPeerId);
                mesg.AppendFormat(" dataPeerId='{0}' ", info.DataPeerId);
                mesg.AppendFormat(" contexttKey='{0}' ", info.ContextKey);
                mesg.AppendFormat(" cmdKey='{0}' ", info.CmdKey);
                mesg.AppendFormat(" dataKey='{0}' ", info.DataKey);
                mesg.AppendFormat(" binary='{0}' ", info.Binary);
                mesg.AppendFormat(" dataConnect='{0}' ", info.DataConnect);
                mesg.AppendFormat(" />");
            }
            mesg.AppendFormat("</ContextInfos>");

            mesg.AppendFormat("</DJHttpPollService>");

            return 1;
        }

        #endregion

        #region  PollService Process
        /// <summary>
        /// Forgets a context entirely, so later requests carrying its token get H001 from
        /// SetReceive and objects still queued for it are discarded unsent. Unknown keys are
        /// ignored but still logged.
        /// </summary>
        public void SetClose(String contextKey)
        {
            if (m_contextInfos.ContainsKey(contextKey))
            {
                m_contextInfos.Remove(contextKey);
            }
            if (m_datas.ContainsKey(contextKey))
            {
                m_datas[contextKey].Clear();
                m_datas.Remove(contextKey);
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("DJHttpPollService::ProcessCLOSE OK (CONTEXTKEY:{0})", contextKey);
            FenroDex.Log(sb, 10);

            return;
        }
        /// <summary>
        /// Handles one incoming CMD or DATA request. It returns a reply with a rotated key on
        /// success, an error reply carrying the request's own keys on failure, or null when a valid
        /// DATA poll finds nothing queued. Keys are one-time: each accepted request replaces the
        /// stored key, so a repeated or stale key gets H002 and an empty key gets H006.
        /// </summary>
        public DJHttpPollSendParamenter SetReceive(DJHttpPollParamenter httpPollParamenter, String peerId)
        {
            DJHttpPollSendParamenter sendParameter = null;

            Byte[] buffer = Convert.FromBase64String(httpPollParamenter.Buffer);

            String errorCode = String.Empty;
            // A missing, malformed or MAC-failing token decrypts to an empty string, which lands
            // in the H007 branch below.
            String contextKey = DecryptContextKey(httpPollParamenter.ContextKey);
            String cmdKey = httpPollParamenter.CmdKey;
            String dataKey = httpPollParamenter.DataKey;

            if (m_contextInfos.ContainsKey(contextKey))
            {
                DJHttpPollContextInfo info = m_contextInfos[contextKey];

                if (httpPollParamenter.Action == "CMD")
                {
                    // The peer id is recorded before the key check, so even a rejected request
                    // updates it.
                    info.CmdPeerId = peerId;

                    if (cmdKey == info.CmdKey)
                    {
                        // The client must send this new key on its next CMD request, because the
                        // old one is no longer accepted.
                        String newCmdKey = CreateKey();

                        info.CmdKey = newCmdKey;

                        DJHttpPollSendParamenter paramenter = CreateSendParamenter(contextKey, newCmdKey, String.Empty, String.Empty, info.Binary);
                        paramenter.Buffer = new Byte[0];

                        sendParameter = paramenter;
                    }
                    else if (String.IsNullOrEmpty(cmdKey))
                    {
                        errorCode = "H006";
                    }
                    else
                    {
                        errorCode = "H002";
                    }
                }
                else if (httpPollParamenter.Action == "DATA")
                {
                    // The flag is cleared on every DATA request, valid or not, and set to 1 only
                    // when a valid poll finds the queue empty.
                    info.DataConnect = 0;

                    info.DataPeerId = peerId;

                    if (dataKey == info.DataKey)
                    {
                        List<object> datas = FenroDex.GetDictionaryValue(m_datas, contextKey);
                        if (datas.Count > 0)
                        {
                            // Copying before Clear hands the current items to the reply while
                            // emptying the shared queue, so objects queued afterwards wait for the
                            // next poll.
                            List<object> sendDats = new List<object>(datas.ToArray());
                            datas.Clear();

                            // The key rotates only when data is actually sent. An empty poll
                            // leaves DataKey unchanged, so the client can retry with the same key.
                            String newDataKey = CreateKey();
                            info.DataKey = newDataKey;

                            DJHttpPollSendParamenter paramenter = CreateSendParamenter(contextKey, String.Empty, newDataKey, String.Empty, info.Binary);
                            paramenter.Datas = sendDats;

                            sendParameter = paramenter;
                        }
                        else
                        {
                            // No reply is built, so the method returns null, and IsDataConnect now
                            // reports true for this context.
                            info.DataConnect = 1;
                        }
                    }
                    else if (String.IsNullOrEmpty(dataKey))
                    {
                        errorCode = "H006";
                    }
                    else
                    {
                        errorCode = "H002";
                    }
                }
                else
                {
                    // Any action other than the exact strings CMD and DATA.
                    errorCode = "H005";
                }
            }
            else
            {
                // Empty here means the token was absent or could not be decrypted. A decrypted key
                // with no registered context gives H001 instead.
                if (String.IsNullOrEmpty(contextKey))
                {
                    errorCode = "H007";
                }
                else
                {
                    errorCode = "H001";
                }

            }

            if (!String.IsNullOrEmpty(errorCode))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJHttpPollService::ProcessRECEIVE Error (ERRCODE:{0})", errorCode);
                FenroDex.Log(sb, 10);

                // Error replies echo the received command and data keys, force binary to 0 and
                // re-encrypt the context key, which stays empty when decryption failed.
                DJHttpPollSendParamenter paramenter = CreateSendParamenter(contextKey, cmdKey, dataKey, errorCode, 0);
                paramenter.Buffer = new Byte[0];

                sendParameter = paramenter;
            }

            return sendParameter;
        }
        /// <summary>
        /// Queues an object for the context's next successful DATA poll, using the list
        /// FenroDex.GetDictionaryValue returns from m_datas.
        /// </summary>
        public DJHttpPollSendParamenter SetSendObject(String contextKey, Object obj)
        {
            DJHttpPollSendParamenter sendParameter = null;

            List<object> datas = FenroDex.GetDictionaryValue(m_datas, contextKey);
            datas.Add(obj);

            return sendParameter;
        }
        /// <summary>
        /// True when the context's last valid DATA poll found nothing to send, and also true for an
        /// unknown context key. It turns false on any later DATA request until that happens again.
        /// </summary>
        public Boolean IsDataConnect(String contextKey)
        {
            Boolean isDataConnect = true;

            if (m_contextInfos.ContainsKey(contextKey))
            {
                DJHttpPollContextInfo info = m_contextInfos[contextKey];

                isDataConnect = info.DataConnect == 1;
            }

            return isDataConnect;
        }
        /// <summary>
        /// Sets the data-connect flag directly; unknown keys are ignored.
        /// </summary>
        public void SetDataConecnt(String contextKey, Int32 connect)
        {
            if (m_contextInfos.ContainsKey(contextKey))
            {
                DJHttpPollContextInfo info = m_contextInfos[contextKey];

                info.DataConnect = connect;
            }
        }

        /// <summary>
        /// Decrypts the request's context token without touching any state, returning empty on any
        /// decryption or MAC failure.
        /// </summary>
        public String GetReceiveContextKey(DJHttpPollParamenter httpPollParamenter)
        {
            String retContextKey = String.Empty;

            String contextKey = DecryptContextKey(httpPollParamenter.ContextKey);
            retContextKey = contextKey;

            return retContextKey;
        }
        #endregion

        #region Static
        /// <summary>
        /// Joins outgoing buffers into one payload, and mode 1 concatenates the raw bytes in order.
        /// Any other mode passes a single buffer through unchanged, and for two or more decodes
        /// each as text and wraps them in an object with an L array. For example, buffers holding
        /// {"a":1} and {"b":2} become {'L':[{"a":1},{"b":2}]}. An empty list in non-binary mode
        /// throws at buffers[0].
        /// </summary>
        public static byte[] CreateSendBuffer(int mode, List<byte[]> buffers)
        {
            byte[] buffer = new byte[] { };
            if (mode == 1)
            {
                MemoryStream stream = new MemoryStream();

                foreach (byte[] buf in buffers)
                {
                    stream.Write(buf, 0, buf.Length);
                }
                buffer = stream.ToArray();
                stream.Dispose();
            }
            else
            {
                if (buffers.Count > 1)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (byte[] buf in buffers)
                    {
                        sb.AppendFormat("{0},", ENCODING.GetString(buf));
                    }
                    // TrimEnd removes the separator after the last item, along with any commas
                    // that the last buffer itself ends with.
                    String message = sb.ToString().TrimEnd(',');

                    // Reuses the builder for the wrapper text.
                    sb.Remove(0, sb.Length);
                    sb.AppendFormat("{{'L':[{0}]}}", message);

                    buffer = ENCODING.GetBytes(sb.ToString());
                }
                else
                {
                    buffer = buffers[0];
                }
            }
            return buffer;
        }
        #endregion

        #region ContextInfo Process
        /// <summary>
        /// Adds or replaces the context under its plaintext key, and SetReceive accepts requests
        /// for it only after this.
        /// </summary>
        public void SetHttpPollContxetInfo(String contextKey, DJHttpPollContextInfo contextInfo)
        {
            m_contextInfos[contextKey] = contextInfo;

            return;
        }
        /// <summary>
        /// Returns null for an unknown key.
        /// </summary>
        public DJHttpPollContextInfo GetHttpPollContxetInfo(String contextKey)
        {
            DJHttpPollContextInfo info = null;
            if (m_contextInfos.ContainsKey(contextKey))
            {
                info = m_contextInfos[contextKey];
            }

            return info;
        }

        /// <summary>
        /// Builds a reply with a freshly encrypted context token, so each reply's token differs
        /// even for the same context.
        /// </summary>
        private DJHttpPollSendParamenter CreateSendParamenter(string contextKey, string cmdKey, string dataKey, string errorCode, int binary)
        {
            DJHttpPollSendParamenter sendParameter = new DJHttpPollSendParamenter();

            String messageContextKey = EncryptContextKey(contextKey);

            DJHttpPollSendParamenter paramemter = new DJHttpPollSendParamenter();
            paramemter.ContextKey = messageContextKey;
            paramemter.CmdKey = cmdKey;
            paramemter.DataKey = dataKey;
            paramemter.ErrorCode = errorCode;
            paramemter.Binary = binary;

            sendParameter = paramemter;

            return sendParameter;
        }

        #endregion

        #region CreateKey, En/Decrypt
        /// <summary>
        /// Takes six bytes from the shared generator and Base32-encodes them through FenroDex,
        /// producing the one-time command and data keys.
        /// </summary>
        public String CreateKey()
        {
            String retValue = String.Empty;

            Byte[] key = new Byte[6];
            m_randomKey.GetBytes(key);

            retValue = FenroDex.ToBase32String(key);

            return retValue;
        }

        /// <summary>
        /// Token layout is ciphertext followed by the 16-byte IV and a 32-byte HMAC-SHA256 tag over
        /// both, Base32-encoded. A new random IV
        /// is used on every call, so the same key gives a different token each time. Empty input
        /// gives an empty string.
        /// </summary>
        public string EncryptContextKey(String contextKey)
        {
            String retValue = String.Empty;

            if (!String.IsNullOrEmpty(contextKey))
            {
                byte[] iv = new byte[16];
                m_randomKey.GetBytes(iv);

                // Rijndael.Create defaults to CBC with PKCS7 padding, and the 32-byte key selects
                // AES-256. So a context key of up to 15 UTF-8 bytes gives 16 bytes of ciphertext,
                // and one of exactly 16 bytes gives 32.
                byte[] data = AESEncrypt(m_encryptKey, iv, Encoding.UTF8.GetBytes(contextKey));

                byte[] encryData = new Byte[data.Length + iv.Length];

                Array.Copy(data, 0, encryData, 0, data.Length);
                Array.Copy(iv, 0, encryData, data.Length, iv.Length);

                byte[] mac;
                // The MAC covers ciphertext and IV together, so VerifyContextMac catches a change
                // to either before decryption.
                using (HMACSHA256 hmac = new HMACSHA256(m_macKey))
                {
                    mac = hmac.ComputeHash(encryData);
                }

                byte[] token = new Byte[encryData.Length + mac.Length];
                Array.Copy(encryData, 0, token, 0, encryData.Length);
                Array.Copy(mac, 0, token, encryData.Length, mac.Length);

                // For a 16-byte ciphertext the token is 16 + 16 + 32 = 64 bytes before Base32
                // encoding.
                retValue = FenroDex.ToBase32String(token);
            }

            return retValue;
        }
        /// <summary>
        /// Reverses EncryptContextKey: it verifies the trailing tag, splits off the last 16 bytes
        /// of the body as the IV and decrypts the rest. Every failure, including bad Base32, a
        /// wrong tag or a token too short to hold a tag, is swallowed and yields an empty string.
        /// For example, a 64-byte token leaves a 32-byte body, which splits into 16 bytes of
        /// ciphertext and a 16-byte IV.
        /// </summary>
        public string DecryptContextKey(String data)
        {
            String retValue = String.Empty;

            try
            {
                if (!String.IsNullOrEmpty(data))
                {
                    Byte[] encryData = VerifyContextMac(FenroDex.FromBase32String(data));

                    Byte[] iv = new Byte[16];
                    Byte[] buffer = new Byte[encryData.Length - iv.Length];

                    Array.Copy(encryData, 0, buffer, 0, buffer.Length);
                    Array.Copy(encryData, buffer.Length, iv, 0, iv.Length);

                    // AESDecrypt returns an empty array on bad padding, which decodes to an empty
                    // string here.
                    buffer = AESDecrypt(m_encryptKey, iv, buffer);

                    retValue = Encoding.UTF8.GetString(buffer);
                }
            }
            catch
            {
            }

            return retValue;
        }


        /// <summary>
        /// Checks the token's last 32 bytes against an HMAC-SHA256 of the rest, then returns the
        /// token without them. A mismatch throws CryptographicException, and a token under 32 bytes
        /// fails when the body array is created.
        /// </summary>
        private byte[] VerifyContextMac(byte[] token)
        {
            int bodyLength = token.Length - 32;
            byte[] body = new byte[bodyLength];
            Array.Copy(token, 0, body, 0, bodyLength);

            byte[] mac;
            using (HMACSHA256 hmac = new HMACSHA256(m_macKey))
            {
                mac = hmac.ComputeHash(body);
            }

            // All 32 bytes are compared and the differences ORed together, so the loop's run time
            // does not depend on where the first mismatch is.
            int diff = 0;
            for (int i = 0; i < 32; i++)
            {
                diff |= mac[i] ^ token[bodyLength + i];
            }
            if (diff != 0)
            {
                throw new CryptographicException();
            }

            return body;
        }

        /// <summary>
        /// Fills 32 random bytes from a throwaway generator, and is static so it can run in field
        /// initializers.
        /// </summary>
        private static byte[] CreateEncryptKey()
        {
            byte[] key = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(key);
            }
            return key;
        }

        /// <summary>
        /// Encrypts with the given key and IV. Any exception, such as a wrong key or IV length,
        /// yields an empty array instead.
        /// </summary>
        public byte[] AESEncrypt(byte[] key, byte[] iv, byte[] data)
        {
            byte[] buffer = new byte[] { };

            Rijndael alg = Rijndael.Create();

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                    {
                        cs.Write(data, 0, data.Length);
                        // FlushFinalBlock writes the padded last block, so reading the stream
                        // before it would lose the tail.
                        cs.FlushFinalBlock();

                        buffer = ms.ToArray();
                    }
                }
            }
            catch
            {
            }

            // Clear releases the algorithm's key material whether or not encryption succeeded.
            alg.Clear();

            return buffer;
        }
        /// <summary>
        /// Works like AESEncrypt in reverse. A wrong key, IV or padding makes FlushFinalBlock
        /// throw, and that is swallowed into an empty array.
        /// </summary>
        public byte[] AESDecrypt(byte[] key, byte[] iv, byte[] data)
        {
            byte[] buffer = new byte[] { };

            Rijndael alg = Rijndael.Create();

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(key, iv), CryptoStreamMode.Write))
                    {
                        cs.Write(data, 0, data.Length);
                        cs.FlushFinalBlock();

                        buffer = ms.ToArray();
                    }
                }
            }
            catch
            {
            }

            alg.Clear();

            return buffer;
        }
        #endregion
    }
    #endregion
}
