// Stand-in for the host's XQAppWrapper assembly (its managed half; 029_part is the native half): the
// wrapper classes 029 reaches through GCHandles, with the members it calls. The host is not here, so
// they do nothing.

namespace XQAppWrapper
{
    public class XQTradeHelperWrapper
    {
        public unsafe void LoginResult(ATL.CString* strTSID, ATL.CString* strUID, ATL.CString* strInsID, int bLogin, ATL.CString* strLoginMsg) { }
        public unsafe void MsgInfo(ATL.CString* strTSID, DasAccType eType, ATL.CString* strAID, int nOrderType, ATL.CString* strSymbolID) { }
        public unsafe void QueryResult(int nType, ATL.CString* strCookie, ATL.CString* strData, IXQTradeQueryDataTable* pDataTable) { }
    }

    public class XSTradeProxyClientWrapper
    {
        public void raise_StatusNotify(DAQEngineMsg.Status nStatus) { }
        public unsafe void OnData(XSTradeProxyClientDef.NotifyType nType, byte* pBuf, uint lSize) { }
        public unsafe void OnBinaryData(byte* pBuf, uint lSize) { }
    }

    public class XQSymbolUtilWrapper
    {
        public void OnCloudFilterStockResult(string strStrategyID) { }
    }

    public class XQStockkeyWrapper { }

    public class TradePositionHelper { }
}
