/*
 * Holds what one HTTP polling request carried once parsed: method, URI, headers and the routing
 * values taken from the path and query. The payload is stored as Base64 text in Buffer.
 * GetCommInfo renders the fields as "Name=value" lines joined by CRLF for diagnostics, giving only
 * the header count rather than the headers.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Collections.Generic;

namespace ZentaVio.IO
{
    public class DJHttpPollParamenter
    {
        public string Method = string.Empty;
        public string Uri = string.Empty;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public string Action = string.Empty;
        public string Folder = string.Empty;
        public string ContextKey = string.Empty;
        public string CmdKey = string.Empty;
        public string DataKey = string.Empty;
        public string Padding = string.Empty;
        public string Buffer = string.Empty;
        /// <summary>
        /// 1 when the request folder ends in "hpb"; chooses raw body handling and a binary content
        /// type.
        /// </summary>
        public int Binary = 0;
        /// <summary>
        /// 1 means the client asked not to get a compressed reply; it is the inverse of the "_zip"
        /// query value.
        /// </summary>
        public int Unzip = 0;

        public string GetCommInfo()
        {
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("Method={0}\r\n", Method);
            mesg.AppendFormat("Uri={0}\r\n", Uri);
            mesg.AppendFormat("Headers Count={0}\r\n", Headers.Count);
            mesg.AppendFormat("Binary={0}\r\n", Binary);
            mesg.AppendFormat("Action={0}\r\n", Action);
            mesg.AppendFormat("Folder={0}\r\n", Folder); 
            mesg.AppendFormat("ContextKey={0}\r\n", ContextKey);
            mesg.AppendFormat("CmdKey={0}\r\n", CmdKey);
            mesg.AppendFormat("DataKey={0}\r\n", DataKey);
            mesg.AppendFormat("Padding={0}\r\n", Padding);
            mesg.AppendFormat("Buffer={0}\r\n", Buffer);
            mesg.AppendFormat("Unzip={0}\r\n", Unzip);
            return mesg.ToString();
        }
    }
}
