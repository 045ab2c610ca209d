using BrideMex;
using BrideMex.Utilities.Logger;
using XQAppWrapper;

namespace BrideMexHelper
{
    public partial class BrideMexHelper
    {
        /// <summary>
        /// The host creates the helper once with its wrapper objects; the strategy manager gets
        /// them as its host services at once, before any login.
        /// </summary>
        public BrideMexHelper(XQAppV2Wrapper app, XQSymbolUtilWrapper symbolUtil, XQScriptWrapper script, XSTradeProxyClientWrapper tradeProxyClient, XQTradeHelperWrapper tradeHelper, XQStockkeyWrapper stockkey)
        {
            m_app = app;
            m_symbolUtil = symbolUtil;
            m_script = script;
            m_tradeProxyClient = tradeProxyClient;
            m_tradeHelper = tradeHelper;
            m_stockkey = stockkey;
            m_strategyCenterMgr = BrideMexMgr.Instance;
            m_strategyCenterMgr.Init(m_app, m_symbolUtil, m_script, m_tradeProxyClient, m_tradeHelper, m_stockkey);
        }

        private CJDMsgDataNotifyListener m_notifyListener;

        /// <summary>
        /// Listens to the host's notifications (only the UI-idle one is passed on); done at each
        /// login, once.
        /// </summary>
        private void InitProxyEvent()
        {
            if (m_app == null || m_notifyListener != null)
            {
                return;
            }

            Logger.LogManager.Info("BrideMexHelper InitProxyEvent");
            m_notifyListener = new CJDMsgDataNotifyListener(this);
            m_app.MsgData.Notify += m_notifyListener.OnNotify;
        }
    }
}
