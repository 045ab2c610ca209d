/*
 * Sends one query frame through the proxy and waits, without blocking the caller, for a reply
 * whose Token matches the frame's Token. RequestAsync first checks the engine status, then
 * subscribes to the data and status events, sends through SendRequest and awaits WaitResponse.
 * WaitResponse holds a pool thread on _signal until a handler sets it or Timeout passes. The
 * handlers and the awaiting code share _isReady, _isConnectError, _frameToken and ResponseData,
 * and the returned status is read from those flags after the wait.
 */
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Interface;
using BrideMex.Utilities.Logger;
using JalriLia.XSATFrame.Client;

namespace JalriLia.Request
{
    /// <summary>
    /// 以非阻塞的方式向 DAQEngine 发送请求，并监控 DAQEngine 的返回值
    /// </summary>
    public class NonBlockingRequest
    {
        /// <summary>
        /// Set by a matching reply or by a disconnect status, and reset before each send; once
        /// true, further data frames are ignored.
        /// </summary>
        bool _isReady;
        bool _isConnectError;
        string _frameToken = "";
        /// <summary>
        /// AutoResetEvent releases a single waiter per Set and then resets itself.
        /// </summary>
        AutoResetEvent _signal = new AutoResetEvent(false);
        IXSTradeDAQEngineProxyClient _proxy;

        /// <summary>
        /// DAQEngine 的返回值
        /// </summary>
        public JObject ResponseData { get; private set; }

        /// <summary>
        /// DAQEngine 请求超时时间，默认30秒
        /// </summary>
        public System.TimeSpan Timeout { get; set; } = System.TimeSpan.FromSeconds(30);

        public NonBlockingRequest(IXSTradeDAQEngineProxyClient proxy)
        {
            _proxy = proxy;
        }

        /// <summary>
        /// 异步发送请求。
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public async Task<RequestStatus> RequestAsync(QueryLogFrame frame)
        {
            // 确保 DAQEngine 处于可工作的状态，避免长时间等待
            DAQEngineStatus status = _proxy.GetDAQEngineStatus();
            // Returns before any handler is attached, so no wait is spent on an engine already
            // reported as down.
            if (status == DAQEngineStatus.StrategyNotConnect || status == DAQEngineStatus.Error)
            {
                Logger.LogManager.Error("BlockingRequest", "request ConnectError");
                _isConnectError = true;
                return RequestStatus.ConnectError;
            }

            try
            {
                // 监控 DAQEngine 的返回值
                _proxy.DataNotify += XSTradeProxyDataNotify;
                _proxy.StatusNotify += XSTradeProxyStatusNotify;

                // 向 DAQEngine 发送请求
                if (!SendRequest(frame))
                {
                    // The finally block still detaches both handlers on this early return.
                    return RequestStatus.SendDataError;
                }

                // 等待 DAQEngine 返回请求
                await WaitResponse();

                // 检测 DAQEngine 的连接状态
                if (_isConnectError)
                {
                    // Checked before _isReady because a disconnect sets both flags, and it must
                    // report ConnectError rather than OK.
                    return RequestStatus.ConnectError;
                }
                else if (!_isReady)
                {
                    // Neither handler fired within Timeout, so the flags still hold the values
                    // SendRequest reset.
                    return RequestStatus.Timeout;
                }

                return RequestStatus.OK;
            }
            catch (System.Exception ex)
            {
                Logger.LogManager.Error("NonBlockingRequest", "request unknown error");
                Logger.LogManager.Error("NonBlockingRequest", ex);
                return RequestStatus.Unknown;
            }
            finally 
            {
                _proxy.DataNotify -= XSTradeProxyDataNotify;
                _proxy.StatusNotify -= XSTradeProxyStatusNotify;
            }
        }

        bool SendRequest(QueryLogFrame frame)
        {
            // Clears state left by an earlier call on the same instance, so stale flags or data
            // cannot decide this request's result.
            _frameToken = frame.Token;
            _isReady = false;
            _isConnectError = false;
            ResponseData = null;
            string json = frame.Content.ToString();

            Logger.LogManager.Info("NonBlockingRequest", $"send {_frameToken}");
            return _proxy.SendData(json);
        }

        async Task WaitResponse()
        {
            // 等待 DAQEngine 返回请求数据，或者超时
            await Task.Run(() => {
                // The bool from WaitOne is ignored; the caller decides timeout from _isReady
                // instead.
                _signal.WaitOne(Timeout);
            });

            if (!_isReady)
            {
                Logger.LogManager.Error("NonBlockingRequest", "ATService request timeout");
            }
        }

        private void XSTradeProxyDataNotify(XSTradeProxyNotifyType notifyType, string data)
        {
            // Drops frames that arrive after a match or a disconnect, until the handler is
            // removed.
            if (_isReady)
            {
                return;
            }

            // 检测接收到的数据是否符合当前端口发送的 FrameToken
            JToken JsonData = null;
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    Logger.LogManager.Error("NonBlockingRequest", "recv null frame");
                    return;
                }
                JsonData = JToken.Parse(data);
            }
            catch (System.Exception ex)
            {
                Logger.LogManager.Error("NonBlockingRequest", "json parsing error");
                Logger.LogManager.Error("NonBlockingRequest", ex);
                return;
            }

            // Arrays and plain values are skipped, because only a JSON object can carry a Token
            // field.
            if (JsonData.Type == JTokenType.Object)
            {
                processResponseData(JsonData as JObject);
            }
        }

        private void XSTradeProxyStatusNotify(DAQEngineStatus notifyType)
        {
            // 如果接收到的是与 DAQEngine 断开连接的数据，则直接令 Ready 为 true，唤醒等待的请求
            if (notifyType == DAQEngineStatus.StrategyNotConnect || notifyType == DAQEngineStatus.Error)
            {
                Logger.LogManager.Error("NonBlockingRequest", "notify ConnectError");
                // Setting _isReady stops WaitResponse from logging a timeout, and _isConnectError
                // makes RequestAsync return ConnectError.
                _isReady = true;
                _isConnectError = true;
                _signal.Set();
            }
        }

        private void processResponseData(JObject response)
        {
            if (FrameTokenMatch(response))
            {
                Logger.LogManager.Info("NonBlockingRequest", $"recv {_frameToken}");

                // Detaches the data handler as soon as a match is found, so no later frame can
                // overwrite ResponseData.
                _proxy.DataNotify -= XSTradeProxyDataNotify;
                ResponseData = response;
                _isReady = true;
                _isConnectError = false;
                _signal.Set();
            }
        }

        bool FrameTokenMatch(JObject jobj)
        {
            // With _frameToken "A1", the object {"Token":"A1"} matches; a different Token, or no
            // Token at all, returns false and the frame is ignored.
            return jobj.TryGetValue("Token", out JToken value) && _frameToken == value.Value<string>();
        }
    }
}
