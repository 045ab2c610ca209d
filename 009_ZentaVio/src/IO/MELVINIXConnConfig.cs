
/*
 * Carries the connection settings that the pull and push services fill from configuration and hand
 * to a channel or listener server. It only stores the values and checks none of them.
 */
namespace ZentaVio.IO
{
    public class MELVINIXConnConfig
    {
        public string HttpChunked { get; set;  }

        public string RemoteIP { get; set; }
        public int RemotePort { get; set; }

        public string LocalIP { get; set; }
        public int LocalPort { get; set; }

        public int ReceiveBufferSize { get; set; }
        public int SendBufferSize { get; set; }

        public int ReceiveTimeout { get; set; }
        public int SendTimeout { get; set; }

        public int MaxConnection { get; set; }
        public object Token { get; set; }
    }

}
