using System;
using System.Collections.Generic;

namespace DAQEngineComm.RT
{
    /// <summary>
    /// One tick record of a tick box: time-sequenced ticks carry their index in the box.
    /// </summary>
    public interface IRTTick
    {
        bool IsTimeSeq();
        int GetTickIdx();
        void SetTickIdx(int nTickIdx);
        int GetTickType();
        void SetTickType(int nTickType);
    }

    /// <summary>
    /// The tick store of one symbol for one tick ID (implemented by TickBox).
    /// </summary>
    public interface ITickBox
    {
        int TickBoxIdx { get; set; }
        int GetTickID();
        int GetTickType();
        bool IsTimeSeq();
        bool HasRTField(RTField field);
        int GetTickCount();
        List<RTField> GetFields();
        IRTTick CreateRTTick();
        IRTTick GetOrCreateRTTick(int nTickIdx);
    }
}

namespace DAQEngineComm
{
    using DAQEngineComm.RT;

    /// <summary>
    /// Receiver of one symbol's real-time data, registered through CallbackMgr.RefQuote/RefTick.
    /// </summary>
    public interface IRTDataCallback
    {
        void OnRTSymbolSunrise(string sFullID, Dictionary<RTField, object> mapHeader);
        void OnRTQuoteUpdate(string sFullID, int nDP, Dictionary<RTField, object> mapHeader);
        void OnRTTickUpdate(string sFullID, int nDP, IRTTick tick, int nTickID, bool bIsRecover);
        void OnRTTickListUpdate(string sFullID, int nDP, List<IRTTick> tickList, int nTickID, bool bIsRecover);
        /// <summary>ID of the UI thread the receiver updates from, or 0 when it has none.</summary>
        int GetUIThreadID();
    }

    public delegate void DataReadyNotifyDelegate(ResultWaiter waiter);
    public delegate void ConnectStatusDelegate(bool bIsConnected);
    public delegate void SymbolCacheInitFinishDelegate();
    public delegate void StatusLabelUpdateDelegate(string sData);
    public delegate void RTSystemStatusDelegate(int nStatus);
}
