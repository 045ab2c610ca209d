/*
 * Acts as a client of another RTD server: it creates that server by ProgID and passes itself as
 * the callback. It forwards topic subscriptions to that server, and on each UpdateNotify it pulls
 * the refreshed data and hands it to a delegate. ServerStart must run first, because every other
 * server call goes through the object it stores. Subscribed topic IDs are tracked so Disconnect
 * can release any that are still connected. HeartbeatInterval is only held locally.
 */
namespace XQRTDExcelX64
{
    using Microsoft.Office.Interop.Excel;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public class RTDUpdateEvent : IRTDUpdateEvent
    {
        /// <summary>
        /// Receives the topic count and the array returned by the inner server's RefreshData.
        /// </summary>
        public RTDUpdateEventHandler OnRTDUpdateEventHandler;
        private IRtdServer _server;
        private string _rtdServerName;
        /// <summary>
        /// Topic IDs passed to Subscribe; a duplicate ID is stored twice, and UnSubscribe removes
        /// only its first occurrence.
        /// </summary>
        private List<int> _myTopicIds = new List<int>();
        private int _HeartbeatInterval = 1;

        public RTDUpdateEvent(RTDUpdateEventHandler rTDUpdateEventHandler,
                              string rtdServerName)
        {
            this.OnRTDUpdateEventHandler = rTDUpdateEventHandler;
            this._rtdServerName = rtdServerName;
        }

        public int ServerStart()
        {
            object instance = null;

            // If the ProgID is not registered, this returns null and CreateInstance throws.
            Type type = Type.GetTypeFromProgID(_rtdServerName);
            instance = Activator.CreateInstance(type);
            this._server = instance as IRtdServer;

            return _server.ServerStart(this);
        }

        /// <summary>
        /// Ends the inner server that ServerStart created and releases its COM object.
        /// </summary>
        public void ServerTerminate()
        {
            _server.ServerTerminate();
            Marshal.ReleaseComObject(_server);
        }

        public void UpdateNotify()
        {
            int topicCount = 0;
            object[,] o = new object[1, 1];
            o = (object[,])_server.RefreshData(ref topicCount);
            OnRTDUpdateEventHandler(topicCount, o);
        }

        public void Disconnect()
        {
            // The list is cleared only after the loop, because modifying a List inside foreach
            // throws.
            foreach (int id in _myTopicIds)
            {
                _server.DisconnectData(id);
            }
            _myTopicIds.Clear();
        }

        public object Subscribe(int topicID, string args)
        {
            // The argument string becomes the single element of the topic's string array.
            object[] o = new object[] { args };
            _myTopicIds.Add(topicID);
            Array strings = o;
            // The flag is passed by reference and any change the inner server makes to it is
            // discarded.
            bool newDataFlag = true;
            return _server.ConnectData(topicID, ref strings, ref newDataFlag);
        }

        public void UnSubscribe(int topicID)
        {
            _server.DisconnectData(topicID);
            _myTopicIds.Remove(topicID);
        }

        public int HeartbeatInterval
        {
            get => _HeartbeatInterval;
            set => _HeartbeatInterval = value;
        }

        public delegate void RTDUpdateEventHandler(int count, object[,] r);
    }
}
