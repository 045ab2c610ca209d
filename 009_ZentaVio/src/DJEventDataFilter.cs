using System;
using System.Collections;
using System.IO;
using System.IO.Compression;

namespace ZentaVio
{
    /// <summary>
    /// Socket event body filter and subscription checks. The head's Filter byte is a set of the
    /// DJConstant.EVENT_TYPE_* flag bits: COMPRESS (deflate), GZIP and BASE64 transform the body on
    /// the way out (ProcessOutData) and are undone in reverse order on the way in
    /// (ProcessInputData); 0 leaves the body as it is. A subscribe event (head ID 4) sets a
    /// DJSocketEventHeadSubscribe; CheckEventPublish passes an event when no subscription is set or
    /// its name is among the subscribed names.
    /// </summary>
    public class DJEventDataFilter
    {
        public byte[] ProcessOutData(byte[] data, byte filter)
        {
            if ((filter & DJConstant.EVENT_TYPE_COMPRESS) != 0)
            {
                data = Compress(data, false);
            }
            if ((filter & DJConstant.EVENT_TYPE_GZIP) != 0)
            {
                data = Compress(data, true);
            }
            if ((filter & DJConstant.EVENT_TYPE_BASE64) != 0)
            {
                data = DJConstant.ENCODING.GetBytes(Convert.ToBase64String(data));
            }
            return data;
        }

        public byte[] ProcessInputData(byte[] data, byte filter)
        {
            if ((filter & DJConstant.EVENT_TYPE_BASE64) != 0)
            {
                data = Convert.FromBase64String(DJConstant.ENCODING.GetString(data));
            }
            if ((filter & DJConstant.EVENT_TYPE_GZIP) != 0)
            {
                data = Decompress(data, true);
            }
            if ((filter & DJConstant.EVENT_TYPE_COMPRESS) != 0)
            {
                data = Decompress(data, false);
            }
            return data;
        }

        private static byte[] Compress(byte[] data, bool gzip)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Stream zip = gzip ? (Stream)new GZipStream(ms, CompressionMode.Compress, true) : new DeflateStream(ms, CompressionMode.Compress, true))
                {
                    zip.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }

        private static byte[] Decompress(byte[] data, bool gzip)
        {
            using (MemoryStream input = new MemoryStream(data))
            using (Stream zip = gzip ? (Stream)new GZipStream(input, CompressionMode.Decompress) : new DeflateStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }

        /// <summary>
        /// The frame a consumer sends to subscribe: head ID 4 with the cookie, the event names
        /// (Mesg) and the keys.
        /// </summary>
        public static byte[] GetSendSubscribe(string cookie, string message, string key)
        {
            DJEventHead head = FenroDex.CreateEventHead(DJConstant.EVENT_HEAD_ID_SUBSCRIBE, 0);
            byte cookieByte;
            head.Cookie = byte.TryParse(cookie, out cookieByte) ? cookieByte : (byte)0;
            head.Mesg = message;
            head.Key = key;
            byte[] buffer;
            FenroDex.ProcessorSocketEventSend(head, new Hashtable(), 0, out buffer);
            return buffer;
        }
        /// <summary>
        /// Replaces the subscription with the one given; returns the subscribed keys (empty when none).
        /// </summary>
        public static string GetHeadSubscribe(string cookie, string message, string key, ref DJSocketEventHeadSubscribe subscribe)
        {
            DJSocketEventHeadSubscribe headSubscribe = new DJSocketEventHeadSubscribe();
            headSubscribe.Cookie = FenroDex.GetDataValue(cookie, string.Empty, 0);
            headSubscribe.Message = FenroDex.GetDataValue(message, string.Empty, 0);
            headSubscribe.Key = FenroDex.GetDataValue(key, string.Empty, 0);
            foreach (string name in headSubscribe.Message.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string eventName = name.Trim();
                if (!headSubscribe.EventNames.Contains(eventName))
                {
                    headSubscribe.EventNames.Add(eventName);
                }
            }
            subscribe = headSubscribe;
            return headSubscribe.Key;
        }

        public static string GetHeadSubscribe(DJEventContent content, ref DJSocketEventHeadSubscribe subscribe)
        {
            return GetHeadSubscribe(content.Head.Cookie.ToString(), content.Head.Mesg, content.Head.Key, ref subscribe);
        }

        /// <summary>
        /// 1 to deliver the event, 0 to drop it.
        /// </summary>
        public static int CheckEventPublish(DJEventHead head, Hashtable itemMap, DJSocketEventHeadSubscribe subscribe)
        {
            if (subscribe == null || subscribe.EventNames.Count == 0)
            {
                return 1;
            }
            string eventName = FenroDex.GetDataValue(head.EventName, string.Empty, 0);
            return subscribe.EventNames.Contains(eventName) ? 1 : 0;
        }
    }
}
