// Stand-in for the native host's XQAppWrapper assembly: each wrapper is the host service of
// stubs/XQHost with the session (login/logout) and the notifications the host forwards.
using System;
using System.Collections.Generic;
using BrideMex.Common.Events;
using BrideMex.Interface.Manager;

namespace XQAppWrapper
{
    /// <summary>
    /// The application services; UI-idle callbacks registered by the engine are called when the
    /// host reports an idle UI.
    /// </summary>
    public class XQAppV2Wrapper : XQHost.XQAppInfoManager, IXQAppInfoManager
    {
        private readonly Dictionary<int, XQMessageNotifyEvent> _idleCallbacks = new Dictionary<int, XQMessageNotifyEvent>();

        public XQAppV2Wrapper(string userID, string userFolder, string systemFolder)
            : base(userID, userFolder, systemFolder)
        {
        }

        public bool IsLogin { get; private set; }

        public MsgDataNotify MsgData { get; } = new MsgDataNotify();

        public void Login() => IsLogin = true;

        public void Logout() => IsLogin = false;

        public new bool RefUIIdleCallback(int id, XQMessageNotifyEvent callback)
        {
            _idleCallbacks[id] = callback;
            return true;
        }

        public new void UnRefUIIdleCallback(int id) => _idleCallbacks.Remove(id);

        public void OnUIIdleNotify(int id)
        {
            foreach (var callback in new List<XQMessageNotifyEvent>(_idleCallbacks.Values))
            {
                callback?.Invoke(id);
            }
        }
    }

    /// <summary>
    /// Symbol groups and screens; the host's change notices are passed on as the service's events.
    /// </summary>
    public partial class XQSymbolUtilWrapper : XQHost.XQSymbolGroupUtil
    {
        public List<Tuple<string, int, string>> Notices { get; } = new List<Tuple<string, int, string>>();

        public void OnSymbolGroupContentChange(int groupType, string groupID) => Notices.Add(Tuple.Create("SymbolGroup", groupType, groupID));

        public void OnFilterStockChange(int action, string id) => Notices.Add(Tuple.Create("FilterStock", action, id));
    }

    /// <summary>
    /// The script manager with the session and the script change notices of the host.
    /// </summary>
    public class XQScriptWrapper : XQHost.XQScriptManager
    {
        public bool IsLogin { get; private set; }

        public List<Tuple<int, string, string>> Changes { get; } = new List<Tuple<int, string, string>>();

        public void Login() => IsLogin = true;

        public void Logout() => IsLogin = false;

        public void OnScriptChange(int kind, string id, string name) => Changes.Add(Tuple.Create(kind, id, name));
    }

    /// <summary>
    /// The trade helper (accounts, holdings) with the session.
    /// </summary>
    public partial class XQTradeHelperWrapper : XQHost.XQTradeHelperWrapper
    {
        public bool IsLogin { get; private set; }

        public void Login() => IsLogin = true;

        public void Logout() => IsLogin = false;
    }

    public partial class XQStockkeyWrapper : XQHost.XQStockkeyWrapper
    {
    }

    /// <summary>
    /// The link to the trading engine process: the engine stand-in of stubs/XSTradeEngine.
    /// </summary>
    public partial class XSTradeProxyClientWrapper : XSTradeEngine.XSTradeDAQEngineProxyClient
    {
    }
}
