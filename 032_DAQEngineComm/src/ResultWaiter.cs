/*
 * ResultWaiter holds one pending request's type, number, parameter and creation time. It also
 * carries a ManualResetEvent that a requesting thread blocks on until another thread calls
 * SetComplete. The public result fields are left for the completing side to fill. GlobalData
 * groups static helpers: pipe name formatting, embedded resource reading, and a lazily created
 * shared log file used by the Log methods.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using DAQEngineComm.Util;

namespace DAQEngineComm
{
    public class ResultWaiter
    {
        private DAQEngineCommMgr.ReqType m_eReqType = DAQEngineCommMgr.ReqType.Unknown;
        public bool IsOK = false;
        public bool IsTimeout = false;
        private System.DateTime m_dtCreate = DateTime.Now;
        public ManualResetEvent m_Event = new ManualResetEvent(false);

        private int m_nReqNumber = 0;

        public object ResultObj;

        public string ResultData = "";
        private string m_sParam = "";

        public int TimeoutSec = 30;

        public DateTime CreateTime { get { return m_dtCreate; } }

        public int RequestNumber { get { return m_nReqNumber; } }

        public DAQEngineCommMgr.ReqType reqType { get { return m_eReqType; } }

        public string RequestParam { get { return m_sParam; } }

        public ResultWaiter(DAQEngineCommMgr.ReqType eReqType, int nReqNumber, string sParam)
        {
            this.m_eReqType = eReqType;
            this.m_sParam = sParam;
            this.m_nReqNumber = nReqNumber;
        }

        public void WaitResult(int nTimeout = 30)
        {
            TimeoutSec = nTimeout;
            // Blocks until SetComplete with no time limit; nTimeout is only recorded in TimeoutSec
            // for other code to read.
            m_Event.WaitOne();
            
        }

        public void SetComplete()
        {
            // A ManualResetEvent stays signalled, so every current and later WaitResult call on
            // this object returns at once.
            m_Event.Set();
        }
    }

    public static class GlobalData
    {
        static string _sDllName = "DAQEngineComm";
        public static string _sPipeAppName = "CommPipeName";

        // 管道名稱 GetPipelineName()
        public const string _sPipeNamePort = "\\DAQEngine\\{0}{1}\\Port";

        // Named Pipe Time Out
        public const int _nPipeTimeout = 3000;

        static object _BKLogLock = new object();
        static BkLogFile _BKLog = null;

        public static string GetPipelineName(string sAppID)
        {
            // For example, sAppID "A1" with the default _sPipeAppName gives
            // \DAQEngine\A1CommPipeName\Port. _sPipeAppName is a public mutable field, so changing
            // it affects every name built afterwards.
            return string.Format(_sPipeNamePort, sAppID, _sPipeAppName);
        }

        public static string GetResourceTextFile(string sFilename)
        {
            string result = string.Empty;

            using (Stream stream = Assembly.GetExecutingAssembly().
                       GetManifestResourceStream("DAQEngineComm.ResourcesFile." + sFilename))
            {
                // A resource name not found in the assembly yields an empty string rather than an
                // exception.
                if (stream == null) return result;

                using (StreamReader sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                }
            }

            return result;
        }

        /// <summary>
        /// 開啟資源檔用數據流的方式
        /// </summary>
        /// <param name="sFilename"></param>
        /// <returns></returns>
        public static Stream GetResourceStream(string sFilename)
        {
            // Returns null when the resource does not exist; otherwise the caller owns the stream
            // and must dispose it.
            return Assembly.GetExecutingAssembly().
                       GetManifestResourceStream(
                           "DAQEngineComm.ResourcesFile." + sFilename);
        }

        public static bool IsBIG5 = true;

        public static System.Resources.ResourceManager RCMgr = null;

        public static int _nServerPort = -1;

        #region //10.內外部記錄檔方法(Public Method)
        /// <summary>使用者自定義記LOG檔物件連線方法
        /// </summary>
        /// <returns>log檔物件</returns>
        static BkLogFile GetLog()
        {
            // The lock ensures the directory and the log object are created once even when several
            // threads log first at the same time.
            lock (_BKLogLock)
            {
                if (_BKLog == null)
                {
                    var logDir = $@"{Environment.CurrentDirectory}\Log";
                    if (!Directory.Exists(logDir))
                        Directory.CreateDirectory(logDir);

                    // The doubled braces in the interpolated string produce a literal ${DATE}
                    // token in the path handed to BkLogFile.
                    _BKLog = new BkLogFile($@"{logDir}\{_sDllName}${{DATE}}.log", 2);
                    _BKLog.WriteWithTime("Init", "");
                }

            }

            return _BKLog;
        }

        /// <summary>使用者自定義記LOG檔方法(Info)
        /// </summary>
        /// <param name="args">記錄字串</param>
        public static void LogInfo(string message, params object[] args)
        {
            GetLog().WriteWithTime($"[INFO] {message}", args);
        }

        /// <summary>使用者自定義記LOG檔方法(Error)
        /// </summary>
        /// <param name="args">記錄字串</param>
        public static void LogError(string message, params object[] args)
        {
            GetLog().WriteWithTime($"[Error] {message}", args);
        }

        /// <summary>使用者自定義記LOG檔方法(Exception)
        /// </summary>
        /// <param name="sExtra">記錄字串</param>
        public static void LogException(Exception ex, string sExtra = "")
        {
            // An empty or null sExtra selects the shorter format; otherwise sExtra is appended
            // after the message and stack trace.
            if (string.IsNullOrEmpty(sExtra))
                GetLog().WriteWithTime("[Exception] Ex={0} {1}", ex.Message, ex.StackTrace);
            else
                GetLog().WriteWithTime("[Exception] Ex={0} {1} Extra={2}", ex.Message, ex.StackTrace, sExtra);
        }
        #endregion
    }
}
