/*
 * Plain record of the keys and peer ids for a polling context, with Binary and DataConnect as
 * integer flags; Clone copies all seven fields into a new instance, and since strings are
 * immutable the copy is independent of the original.
 */
using System.Security.Cryptography;
using System.IO.Compression;

namespace ZentaVio.IO
{
    public class DJHttpPollContextInfo
    {
        public string CmdPeerId = string.Empty;
        public string DataPeerId = string.Empty;
        public string ContextKey = string.Empty;
        public string CmdKey = string.Empty;
        public string DataKey = string.Empty;
        public int Binary = 0;
        public int DataConnect = 0;
        public DJHttpPollContextInfo Clone()
        {
            DJHttpPollContextInfo contextInfo = new DJHttpPollContextInfo();
            contextInfo.CmdPeerId = this.CmdPeerId;
            contextInfo.DataPeerId = this.DataPeerId;
            contextInfo.ContextKey = this.ContextKey;
            contextInfo.CmdKey = this.CmdKey;
            contextInfo.DataKey = this.DataKey;
            contextInfo.Binary = this.Binary;
            contextInfo.DataConnect = this.DataConnect;
            return contextInfo;
        }
    }
}
