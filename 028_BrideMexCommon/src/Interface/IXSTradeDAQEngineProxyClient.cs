using BrideMex.Common.Enums;

namespace BrideMex.Interface
{
    public delegate void DataEvent(XSTradeProxyNotifyType notifyType, string data);

    public delegate void StatusEvent(DAQEngineStatus status);

    public delegate void BinaryDataEvent(byte[] data);

    /// <summary>
    /// The host's client of the trading engine: JSON commands go out through SendData; strategy
    /// state and execution records come back as text (DataNotify) and binary records
    /// (BinaryDataNotify).
    /// </summary>
    public interface IXSTradeDAQEngineProxyClient
    {
        event DataEvent DataNotify;

        event StatusEvent StatusNotify;

        event BinaryDataEvent BinaryDataNotify;

        DAQEngineStatus GetDAQEngineStatus();

        bool SendData(string data);
    }
}
