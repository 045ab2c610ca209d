/*
 * Holds one process-wide set of three service wrappers and a client ID, which other code reaches
 * through the shared Instance. Init stores them, and the read-only properties hand back the stored
 * values, which are null and zero until Init has run.
 */
using System;
using XQSensorExecLog.Common.Interfaces;


namespace XQSensorExecLogMgr
{
    public class XQSensorExecLogMgr
    {
        // 싱글턴으로 처리
        private static readonly
                    Lazy<XQSensorExecLogMgr> _instance =
                        new Lazy<XQSensorExecLogMgr>(() => new XQSensorExecLogMgr());

        public static XQSensorExecLogMgr Instance
        {
            // Lazy builds the instance on first access, and its default thread-safe mode ensures
            // only one instance is created.
            get { return _instance.Value; }
        }

        private IXQSensorSvcWrapper _xqSensorSvcWrapper;
        private IXSSensorLogSvcWrapper _xsSensorLogSvcWrapper;
        private IJDMsgNotifyWrapper _jdMsgNotifyWrapper;
        bool _bInit=false;
        int _clientID;
        /// <summary>
        /// Arguments are stored exactly as passed, so a null wrapper is kept and later returned by
        /// its property.
        /// </summary>
        public void Init(IXQSensorSvcWrapper xqSensorSvcWrapper, IXSSensorLogSvcWrapper xsSensorLogSvcWrapper, IJDMsgNotifyWrapper jdMsgNotifyWrapper, int clientID)
        {
            if (_bInit)
                return;

            _xqSensorSvcWrapper = xqSensorSvcWrapper;
            _xsSensorLogSvcWrapper = xsSensorLogSvcWrapper;
            _jdMsgNotifyWrapper = jdMsgNotifyWrapper;
            _clientID = clientID;
        }

        public int ClientID
        {
            get{ return _clientID;}
        }

        public IXQSensorSvcWrapper XQSensorSvcWrapper
        {   get { return _xqSensorSvcWrapper; } }

        public IXSSensorLogSvcWrapper XSSensorLogSvcWrapper
        {   get { return _xsSensorLogSvcWrapper; } }

        public IJDMsgNotifyWrapper JDMsgNotifyWrapper
        {
            get { return _jdMsgNotifyWrapper; }
        }
    }
}
