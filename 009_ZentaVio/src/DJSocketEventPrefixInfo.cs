namespace ZentaVio
{
    /// <summary>
    /// The comma-separated prefix of a socket log message: Token, Ip, Cookie, Mode, EventName,
    /// Cate, Log, Type, then Data (FenroDex.ParseSocketEventPrefixInfo / GetSocketEventMessage).
    /// Mesg keeps the whole message.
    /// </summary>
    public class DJSocketEventPrefixInfo
    {
        public string Token;
        public string Ip;
        public string Cookie;
        public string Mode;
        public string EventName;
        public string Cate;
        public string Log;
        public string Type;
        public string Data;
        public string Mesg;
    }
}
