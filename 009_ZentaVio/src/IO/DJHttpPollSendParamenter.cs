/*
 * Carries the keys, error code and payload for one outgoing polling reply, with Binary as an
 * integer flag and Datas as a list of objects.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.IO.Compression;

namespace ZentaVio.IO
{
    public class DJHttpPollSendParamenter
    {
        public string ContextKey = string.Empty;
        public string CmdKey = string.Empty;
        public string DataKey = string.Empty;
        public string ErrorCode = string.Empty;
        
        public int Binary = 0;
        public byte[] Buffer;

        public List<object> Datas;
    }
}
