namespace ZentaVio
{
#pragma warning disable 1591


    using System;
    using System.Text;

    /// <summary>
    /// C# DJAsyncRequestDummy 클래스 
    /// </summary>
#if DEF_SERIALIZE
    [Serializable]
#endif
    public class DJAsyncRequestDummy : DJAsyncRequest
    {
        public DJAsyncRequestDummyCallback DummyCallback { get; set; }

        public override int Init()
        {
            int ret = 1;

            Kind = "DUMMY";
            ClientId = "DUMMY";

            return ret;
        }

        /// <summary>
        /// CreateMessage
        /// </summary>
        /// <returns></returns>
        public override string CreateMessage()
        {
            string ret = string.Empty;

            ret = this.SendData;

            return ret;
        }

        /// <summary>
        /// SendAsync
        /// </summary>
        /// <returns></returns>
        public override int SendAsync(StringBuilder sb, DJAsyncRequestPerfInfo perfInfo, DJAsyncRequestClient client)
        {
            int ret = 0;

            this.SendData = this.CreateMessage();

            CreateSendLog("\r\n",sb, string.Empty);

            string responseId      = this.Id;
            string providerId      = string.Empty;
            string headerMesg      = string.Empty;
            object headerMesgObj   = new object();

            string result = string.Empty;

            if (this.DummyCallback != null)
            {
                result = this.DummyCallback(this);
            }

            this.Processor.Processors.AddTask(this.Processor, headerMesgObj, result, responseId, "DUMMY", providerId, headerMesg);
            ret = 1;
            
            return ret;
        }

        /// <summary>
        /// 결과처리
        /// </summary>
        /// <returns></returns>
        public override void ParseResponse()
        {
            this.ReceiveData = this.ReceiveObj as string;
        }
    }

#pragma warning restore 1591
}
