using System.Collections.Generic;

namespace ZentaVio
{
    /// <summary>
    /// What a socket consumer subscribed to with a subscribe event (head ID 4): the cookie, the
    /// event names (head Mesg, comma separated; empty means every event) and the keys (head Key,
    /// comma separated; the supplier keeps them in its watch list).
    /// </summary>
    public class DJSocketEventHeadSubscribe
    {
        public string Cookie = string.Empty;
        public string Message = string.Empty;
        public string Key = string.Empty;
        public List<string> EventNames = new List<string>();
    }
}
