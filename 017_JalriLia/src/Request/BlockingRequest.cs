/*
 * Turns an asynchronous proxy exchange into a blocking call. Request checks the engine status,
 * subscribes to the proxy's data and status events, and sends the frame. It then waits on an
 * AutoResetEvent until a reply with the same Token arrives, the engine reports a connect failure,
 * or Timeout passes. The event handlers talk to the waiting caller through _isReady,
 * _isConnectError, ResponseData and the signal. Both handlers are unsubscribed in finally when
 * Request returns.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Interface;
using JalriLia.XSATFrame.Client;
using static BrideMex.Utilities.Logger.Logger;

namespace JalriLia.Request
{
    public class BlockingRequest
    {
        /// <summary>
        /// Set true by a matching reply or by a connect failure; once true, later data
        /// notifications are ignored.
        /// </summary>
        private bool _isReady = false;

        private bool _isConnectError = false;

        /// <summary>
        /// Token of the frame in flight; replies whose "Token" field differs are dropped.
        /// </summary>
        private string _frameToken = "";

        private IXSTradeDAQEngineProxyClient _proxy;

        private AutoResetEvent _signal = new AutoResetEvent(false);

        public JObject ResponseData { get; private set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
        public BlockingRequest(IXSTradeDAQEngineProxyClient proxy)
        {
            _proxy = proxy;
        }

        public RequestStatus Request(QueryLogFrame frame)
        {
            DAQEngineStatus status = _proxy.GetDAQEngineStatus();

            // Fails fast without subscribing or sending when the engine is already in a failed
            // state.
            if (status == DAQEngineStatus.ConnectFail || status == DAQEngineStatus.ErrorEixt)
            {
                LogManager.Error(nameof(BlockingRequest), "request ConnectError");
                _isConnectError = true;
                return RequestStatus.ConnectError;
            }

            try
            {
                // Subscribing before sending means a reply that comes back quickly is not missed.
                _proxy.DataNotify += new DataEvent(XSTradeProxyDataNotify);
                _proxy.StatusNotify += new StatusEvent(XSTradeProxyStatusNotify);

                if (!SendRequest(frame))
                {
                    return RequestStatus.SendDataError;
                }

                // The WaitOne result is not used; a timeout is detected below because _isReady is
                // still false.
                _signal.WaitOne(Timeout);

                // Checked before _isReady because the status handler sets both flags, so a connect
                // failure would otherwise look like success.
                if (_isConnectError)
                {
                    return RequestStatus.ConnectError;
                }

                if (!_isReady)
                {
                    LogManager.Error(nameof(BlockingRequest), $"{Timeout.TotalSeconds}s timeout");
                    return RequestStatus.Timeout;
                }

                return RequestStatus.OK;
            }
            catch (Exception ex)
            {
                LogManager.Error(nameof(BlockingRequest), "request unknown error");
                LogManager.Error(nameof(BlockingRequest), ex);
                return RequestStatus.Unknown;
            }
            finally
            {
                _proxy.DataNotify -= new DataEvent(XSTradeProxyDataNotify);
                _proxy.StatusNotify -= new StatusEvent(XSTradeProxyStatusNotify);
            }        
        }
        
        private bool SendRequest(QueryLogFrame frame)
        {
            _frameToken = frame.Token;
            // Clears the result from any earlier call so a stale reply or flag cannot satisfy this
            // one.
            _isReady = false;
            _isConnectError = false;
            ResponseData = null;

            string request = frame.Content.ToString();

            LogManager.Info(nameof(BlockingRequest), "send " + _frameToken);
            LogManager.Info(nameof(BlockingRequest), request);

            return _proxy.SendData(request);
        }

        private void XSTradeProxyDataNotify(XSTradeProxyNotifyType notifyType, string data)
        {
            if (_isReady) return;

            JToken jtoken = null;
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                   LogManager.Error(nameof(BlockingRequest), "recv null frame");
                   return;
                }
                jtoken = JToken.Parse(data);
            }
            catch (Exception ex)
            {
                LogManager.Error(nameof(BlockingRequest), "json parsing error");
                LogManager.Error(nameof(BlockingRequest), ex);
                return;
            }
            
            // JSON that parses to an array or a primitive is ignored, and the caller keeps
            // waiting.
            if (jtoken.Type == JTokenType.Object)
            {
                processResponseData(jtoken as JObject);
            }
        }

        private void XSTradeProxyStatusNotify(DAQEngineStatus notifyType)
        {
            if (notifyType == DAQEngineStatus.ConnectFail || notifyType == DAQEngineStatus.ErrorEixt)
            {
                LogManager.Error(nameof(BlockingRequest), "notify ConnectError");
                _isReady = true;
                _isConnectError = true;
                _signal.Set();
            }
        }

        private void processResponseData(JObject response)
        {   
            if (FrameTokenMatch(response))
            {
                LogManager.Info(nameof(BlockingRequest), "recv " + _frameToken);
                // Drops the data handler at once so later frames are not parsed. The status
                // handler stays subscribed until finally.
                _proxy.DataNotify -= new DataEvent(XSTradeProxyDataNotify);

                ResponseData = response;
                _isReady = true;
                _isConnectError = false;
                _signal.Set();
            }
        }

        private bool FrameTokenMatch(JObject jobj)
        {
            if (jobj.TryGetValue("Token", out JToken token1))
            {
                // The Token is compared as a string. A reply without a Token never matches.
                return _frameToken == token1.Value<string>();
            }

            return false;
        }
    }
}
