/*
 * Sends a prepared Body as a request over a web service socket connection and turns the reply
 * bytes back into text. SendAsync frames the request Id and body into one buffer, sends it through
 * the connect manager's server to its PeerKey, and stamps the API begin and end ticks around the
 * send. ParseResponse needs SetResponseTask to have been called first, decodes ReceiveObj with the
 * manager's Encode, and records an error code when no bytes arrived.
 */
using System;
using System.Text;
using static ZentaVio.DJDefine;

namespace ZentaVio
{
    //webservice异步请求
    public class DJAsyncRequestClientWebService : DJAsyncRequest
    {
        public ZentaVio.WebService.DJWebServiceClientConnectManager ConnectManager { get; set; }

        public String Body = null;

        public override string CreateMessage()
        {
            return Body;
        }

        public override Int32 SendAsync(StringBuilder sb, DJAsyncRequestPerfInfo perfInfo, DJAsyncRequestClient client)
        {
            SendData = CreateMessage();
            CreateSendLog("\r\n", sb, string.Empty);
            string peerKey = ConnectManager.PeerKey;
            // The Id and body are encoded with DJConstant.ENCODING, while replies are decoded with
            // ConnectManager.Encode.
            byte[] idBytes = DJConstant.ENCODING.GetBytes(Id);
            byte[] dataBytes = DJConstant.ENCODING.GetBytes(SendData);
            byte[] obj = ZentaVio.WebService.DJWebServiceSocketListener.CreateMessageBuffer(idBytes, dataBytes);
            SendObj = obj;
            DJEventContent content = new DJEventContent();
            content.Obj = obj;
            perfInfo.APIBegin1 = DateTime.Now.Ticks;
            ConnectManager.ConnectServer.SendMessageByKey(peerKey, content);
            perfInfo.APIEnd1 = DateTime.Now.Ticks;
            return Const_one;
        }

        public object ResponseTask = null;
        public override void SetResponseTask(object obj)
        {
            ResponseTask = obj;
        }

        public override void ParseResponse()
        {
            string token = ResponseTask.ToString();
            string code = string.Empty;
            string mesg = string.Empty;
            string id = Id;
            byte[] obj = ReceiveObj as byte[];
            if (obj == null)
            {
                code = DJConstant.ERROR_ASYNC_RECEIVE_DATA_NOTEXIST_CODE;
                mesg = DJConstant.ERROR_ASYNC_RECEIVE_DATA_NOTEXIST_CODE;
            }
            else
            {
                ReceiveData = ConnectManager.Encode.GetString(obj);
            }
            // A Code or ErrMesg already set elsewhere wins over the values found here.
            Code = string.IsNullOrEmpty(Code) ? code : Code;
            ErrMesg = string.IsNullOrEmpty(ErrMesg) ? mesg : ErrMesg;
        }
    }
}
