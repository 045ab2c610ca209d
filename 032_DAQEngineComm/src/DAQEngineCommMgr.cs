/*
 * Manages a local TCP link to a separate engine process. It checks for or starts the needed
 * processes, learns the server port over a named pipe, and exchanges length-prefixed binary
 * frames. Each request is a byte list that begins with a four-byte request type and a format
 * field; MakeFrame wraps it and ClientSocket sends it, and requests that expect an answer carry a
 * request number tied to a ResultWaiter that callers wait on. A per-connection ProcThread cuts
 * complete frames out of the socket's ring buffer and queues them, and the single ParseFrame
 * thread dispatches each one by response type to the RT, history or symbol-cache handlers, which
 * complete waiters, fill RT data and the exchange and group caches, or hand frames to ParserMgr. A
 * one-second timer expires waiters that outlive their timeout, and Init must run first because it
 * creates the parser, callback manager, parse thread, timer and socket.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.IO.Pipes;
using System.Threading;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using DAQEngineComm;
using DAQEngineComm.Network;
using DAQEngineComm.Data;
using DAQEngineComm.RT;
using DAQEngineComm.Util;

namespace DAQEngineComm
{
    /// <summary>
    /// Holds the whole client side of the engine link; callers go through the shared instance, call
    /// Init, and then use the public Query, RT and ID conversion methods.
    /// </summary>
    public class DAQEngineCommMgr
    {
        #region Enum

        public enum DBReqType
        {
            GetJDKEY,
            GetSymbolList
        }

        public enum DBResType
        {
            GetJDKEY,
            GetSymbolList,
        }
   
        enum FmtType
        {
            Binary,
            JSON,
        }
  
        /// <summary>
        /// Request codes written as the first four bytes of every outgoing payload; Unknown also
        /// marks the dummy waiter FinishRequestNumber returns for a number that is no longer
        /// pending.
        /// </summary>
        public enum ReqType
        {
            Login = 0,      //Client 登入
            Logout = 1,     //Client 登出
            SetXQDataSvcHost = 2,       //設定Hist API Host
            Alive = 3,                  //Ping or pong
            CloseDAQEngine = 4,         //設定是否允許Close DAQEngine
            SetAuth = 5,                //設定授權交易所或商品類別
            SetShowTSEKData = 6,        //設定是否顯示台股盤下資料
            GetXQDataSvcHost = 7,       //取得目前Hist API Host
            GetSettingUserInfo = 8,         //取得登入JDKey資訊
            SetXQDataSvcHostJDS = 9,
            
            #region Hist API (200-399)

            #region 歷史日資料(200-202)

            KData_SD = 200,               //取得日資料歷史行情-起迄
                             
            KData_Count = 201,            //取得日資料歷史行情-指定最新幾筆
            KData_DayCount = 202,         //取得日資料歷史行情-指定往回幾天

            #endregion

            TAData = 203,                 //日資料技術指標
            PVHData = 204,               //最高價和成交量

            #region 分時歷史資料(205-207)

            TAData_Min_SD = 205,          //取得分時歷史行情-起迄

            TAData_Min_Count = 206,       //取得分時歷史行情-指定最新幾筆
            TAData_Min_DayCount = 207,    //取得分時歷史行情-指定往回幾天

            #endregion  

            DBProxy_Max = 399,    //DBProxy Request ID最大值

            #endregion

            #region STKAP RT API (400-600)

            RT_Init = 400,        //初始化即時行情API
            RT_Connect = 401,     //連線即時行情API
            RT_DisConnect = 402,  //離線即時行情API
            RT_SetExch = 403,     //設定即時行情抓取哪些市場資料(預設抓全市場資料)
            RT_SetPullFreq = 404, //設定抓取即時行情時間週期(預設一秒Ping一次)
            RT_RefNews = 405,     //設定訂閱新聞主旨
            RT_SubStragegys = 406,    //新增訂閱策略
            RT_UnSubStragegys = 407,  //取消訂閱策略
            RT_SetEcho = 408,         //設定心跳間隔時間門E
            RT_SetEchoPeriod = 409,   //設定心跳時間間隔
            RT_SetNoDelay = 410,      //設定關閉 nagle 演算法巕E
            RT_SetMonitorSymbol = 411, //設定回補期貨最近月
            RT_SetExtraData = 412,    //設定回補額外資料
            RT_RefQuote = 413,        //設定訂閱商品巕E      
            RT_UnRefQuote = 414,      //設定取消訂閱商品巕E
            RT_AddTick = 415,         //加底速欄位
            RT_RemoveTick = 416,      //移除速欄位
            RT_AddFixPage = 417,      //加入分頁資訊
            RT_RemoveFixPage = 418,   //移除分頁資訊
            RT_ClearBuffer = 419,     //清除 buffer 及所有 RefCount
            RT_ClearBuffer_Symbol = 420, //清除指定商品所有的資訊
            RT_UpdateData = 421,      //All Symbol current dwTick + nDataPage to buffer_filltime_now
            RT_UpdateData_Symbol = 422, //Specific Symbol current dwTick + nDataPage to buffer_filltime_now

            RT_SetExchBackup = 423,   //設定交易所overnight備援時間
            RT_ExchangeClear = 424,   //交易所使用結束，發動計算清空數值
            RT_AskPageupTickData = 425,  //回補PageUp區間的未歸戶資料， 僅支援歸戶資料

            RT_AddMinData = 426,      //Add Min data to Buffer
            RT_RemoveMinData = 427,   //Remove Min Data

            RT_SendMsgToMobile = 428, //Send Msg To Mobile Devices

            RT_RefQuote2 = 429,       //設定訂閱商品巕E      
            RT_UnRefQuote2 = 430,     //設定取消訂閱商品巕E
            RT_AddTick2 = 431,        //加底速欄位
            RT_RemoveTick2 = 432,      //移除速欄位

            RT_ForceBackup = 433,   //強制做backup

            RT_Max = 799,
            #endregion

            #region 交易所/商品基本資訊 (800-1000)

            Symbol_Init = 800,
            Symbol_Fini = 801,
            Symbol_GetServerStatus = 802,
            Symbol_SetVExch = 803,
            Symbol_ListAllExchanges = 804,              //Sync all exchanges info
            Symbol_FindVExchangeRealID = 807,
            Symbol_FindExchangeQuoteType = 808,
            Symbol_ListRootGroups = 809,                //Sync Root Groups
            Symbol_ListSubGroup = 810,                  //Sync Sub Groups
            Symbol_FindGroup = 811,
            Symbol_FindSymbols = 812,                   //Sync quote Fields
            Symbol_FindSymbol = 813,
            Symbol_SearchSymbols_SearchInfo = 815,      //Search symbol
            Symbol_SearchSymbols_SymbolGroup = 816,     //Search symbol belong to ?
            Symbol_SearchSymbolsByExID = 817,
            Symbol_SearchExactSymbol = 818,             //Search Exact
						Symbol_GetExchTATable = 819,
            Symbol_GetExchQuoteType = 820,
            Symbol_ListSymbolIDs_SST = 821,
            Symbol_ListSubGroup_GetChildren = 822,      //Search Group Children
            Symbol_ListSubGroupID = 823,                //Search GroupID Skip 805~815
            Symbol_GetGroupSymbolIDs = 824,
            Symbol_GetSymbolGroups = 825,
            Symbol_GetSymbolMainDetailIndustryID = 826,
            Symbol_GetSymbolMainDetailIndustryName = 827,
            Symbol_InitCancel = 828,
            Symbol_Reload = 829,
            Symbol_ReloadCancel = 830,
            Symbol_GetHost = 831,
            Symbol_FindSymbolsFullAttr = 832,
            Symbol_SearchGroups = 833,
            Symbol_GetSymbolIndustryID = 834,
            Symbol_GetSymbolIndustryName = 835,
            Symbol_Logout = 836,
            Symbol_SetHost = 837,
            Symbol_Init_V2 = 838,
            Symbol_SearchExactSymbol_V2 = 839,    //Exact symbol Search W/O api-type 

            Symbol_GetMacroIndustry = 842,    //Macro Industry


            #endregion



            Unknown = 999999,

        };
        /// <summary>
        /// Response codes read from the first four bytes of each received payload; DoParseFrame
        /// switches on this value, and codes without a case there are dropped.
        /// </summary>
        enum RespType
        {
            OPNotify = 1800,                    //API Operation Results
            XQDataSvcHost = 1801,               //Get XQDataSvcHost Results
            SettingUserInfo = 1802,             //Get Login UserInfo

            #region IRISServer (1900~1999)
            SettingStatus = 1900,               //系統狀態寄送
            GetVersion_Res = 1901,              //Get Version Results
            GetStartTime_Res = 1902,            //Get Start Time Results
            GetFrameVersion_Res = 1903,         //Get ALDEDOR Frame Version Results
            UniversalProxy_Res_Max = 1999,
            #endregion

            #region STAKP-STA編碼回補(2000~2200)
            KData_Tick = 2000,                  //STA編碼之速報檔返回值S
            KData_Min = 2001,                   //STA編碼之分時檔返回值
            KData_DWM = 2002,                   //STA編碼之日/週/月檔返回值

            TAData_DWM = 2003,                  //DBProxy/HistNetLib TA返回
            KData_Error = 2004,                 //DBProxy/HistNetLib錯誤返回
            TAData_Error = 2005,                //DBProxy/HistNetLib TA錯誤返回

            ErrorFrame = 2006,                  //連線DAQ Engine Error Frame

            PVHData_D = 2007,                   //DBProxy/HistNetLib PVH 歷史K棒數值
            PVHData_Error = 2008,               //DBProxy/HistNetLib PVH錯誤返回

            KData_Notify = 2009,                //盤中發生DBKISS/XSESTKA notify訊息通知            
            TAData_Notify = 2010,               //回補TA 發生DBKISS/XSESTKA notify訊息通知            
            PVHData_Notify = 2011,              //回補PVH 發生DBKISS/XSESTKA notify訊息通知            

            TAData_Min = 2012,                   //STA編碼之分時檔返回值

            #endregion

            #region STAKP-STA編碼RT(2200~2400)
            RTNotify = 2200,
            RTData = 2201,
            RTDecodeNotify = 2202,
            RTPullDecodeNotify = 2203,
            RTMergeTickNotify = 2204,
            #endregion

            #region 交易所/商品基本資訊 (2600~2800)
            Symbol_Progress = 2600,
            Symbol_Notify = 2601,
            Symbol_Data = 2602,
            Symbol_Notify_With_Data = 2603,
            #endregion  

            Symbol_Res_Max = 2799,

        };
        /// <summary>
        /// Sub-codes of an OPNotify reply; DoParseFrame acts on LoginOK only.
        /// </summary>
        enum OPNotify
        {
            OK,
            FAIL,
            LoginOK,
            LogoutOK,
            SetXQDataSvcHostOK
        };
        /// <summary>
        /// Sub-code read right after the response type in RT notify frames and passed to
        /// DoParseFrame_RTNotify to choose the header layout.
        /// </summary>
        public enum RTNotify
        {
            Notify_SystemStatus = 0,
            Notify_Sunrise = 1,
            Notify_ItemChange = 2,
            Notify_TickChange = 3,
            Notify_ItemListChange = 4,
            Notify_ItemFixPageChange = 5,
            Notify_TickArrayChange = 6,
            Notify_SetServerTime = 7,
            Notify_TickDataReady = 8,
            Notify_QuoteAPIStatus = 9,
            Notify_TickDataStatus = 10,
            Notify_ServerTime = 11,
            Notify_PushFrame = 12,
            Notify_PullFrame = 13,
            Notify_PullBackFrame = 14,
            Notify_PushDecodeFrame = 15,
            Notify_PullDecodeFrame = 16,
            Notify_RTMergeTickFrame = 17,
        }
        public enum RTPullDataType
        {
            PullDataType_ProcRefresh = 0,
            PullDataType_ProcTickList = 1,
            PullDataType_ProcFixPage = 2,
            PullDataType_ProcFullContent = 3,
            PullDataType_ProcMultiTickData = 4,
            PullDataType_ProcMinData = 5,
            PullDataType_ProcBackupTick = 6,
            PullDataType_ProcSetTickDataReady = 7,
            PullDataType_ProcNewSymbolTickList = 8,
        }
        /// <summary>
        /// Result code carried by RTData replies next to the request number.
        /// </summary>
        public enum RTResult
        {
            Result_OK = 0,
            Result_Fail = 1,
            Result_Timeout = 2,
            Result_GetTime = 3,
            Result_GetDate = 4,
            Result_GetPullState = 5,
            Result_GetFieldInfo = 6,
            Result_BeginAddQuote = 7,
            Result_EndAddQuote = 8,
            Result_BeginRemoveQuote = 9,
            Result_EndRemoveQuote = 10,
            Result_GetTick = 11,
            Result_GetCurrentIndex = 12,
            Result_GetTickArray = 13,
            Result_MergeMinData = 14,
            Result_GetTickData = 15,
            Result_GetMinTick = 16,
            Result_UnKnown = 17
        };
        #endregion

        

        #region Members

        /// <summary>
        /// Connection states whose names are sent as text to OnConnStatusLabelUpdate.
        /// </summary>
        public enum ConnStatus
        {
            Connecting,
            Connected,
            Disconnect,
            Fail
        }

        /// <summary>
        /// Created, initialised and started once in Init, stopped in Fini, and exposed through
        /// GetCallbackMgr.
        /// </summary>
        public CallbackMgr m_CallbackMgr = null;
        public DataReadyNotifyDelegate OnDataReadyNotify;
        public ConnectStatusDelegate OnConnectStatus;
        public SymbolCacheInitFinishDelegate OnSymbolCacheInitFinish;
        public StatusLabelUpdateDelegate OnStatusLabelUpdate;
        public StatusLabelUpdateDelegate OnConnStatusLabelUpdate;
        public StatusLabelUpdateDelegate OnDataRecvUpdate;


        /// <summary>
        /// Set by Init when both required processes are running; OnSocketConnected then skips the
        /// login exchange and requests the exchange list and root groups directly.
        /// </summary>
        private bool _useXQDAQEngine = false;

        /// <summary>
        /// Serialises the part of Init that creates the parse thread, timer and client socket, so
        /// two concurrent Init calls cannot build two of each.
        /// </summary>
        private Object m_SocketLock = new Object();
        private string m_strDefaultAPPID = "daq";
        private string m_DefaultDAQEngineExePath = @"C:\XQLive\DASRC\exed\DAQEngine";


#region FakeData
        //Login first
        private string m_sFakeUserID = "DEMOUSER";
        /// <summary>
        /// Sent in login, symbol init, RT connect and auth frames; QueryJDKey replaces it with the
        /// key returned by the engine.
        /// </summary>
        private string m_sFakeJDKey = "JDKEY_PLACEHOLDER";
        private string m_sFakeDefExchIDs = "1,2,3,4,5,6";
        private string m_sFakeDataSet = "ALDEDOR";
        private string m_sFakeLang = "TW";
        private string m_sFakeFeatures = "";
        private string m_sFakeAppID = "DAQ";
        private string m_sFakeRealAppID = "DAQ";    //RealAppID 和AppID必須相同

        //Auth second
        private string m_sFakeAuthExchIDs = "1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18";
        private string m_sFakeAuthNewsIDs = "ET,JN,XN,SH,SZ";

        //Hist API Host
        private string m_sFakeHost = "histhost.example";   //測試找公務機
        private string m_sFakeAuthVExchIDs = "";
        private string m_sFakeICAuth = "IC1";

        //STAKP RT Data
        private int m_nJDRTSvr_Port = 443;    //Recommend 443 ~ 40000
        private int m_nJDRTSvr_Mode = 0;      //1:Force Pull-back enable
        private int m_nJDRTSvr_RTver = 6;     //push/pull version
        private int m_nJDRTSvr_Period = 20;   //host quote update , ms
        private int m_nJDRTSvr_Forcelogout = 0;  //0: off 1: client force logout, 正常版本Set nJDRTSvr_Forcelogout為0
        private string m_sJDRTSvr_PushIP = "rtserver.example";
        private string m_sJDRTSvr_PullIP = "rtserver.example";
        private string m_sJDRTSvr_ClientVer = "DAQComm_0.1";
        private string m_sJDRTSvr_ExtraData = "USD";
#endregion

        /// <summary>
        /// Four zero bytes written after the request type in every request as the format field;
        /// DoParseFrame reads the matching field of replies but does not branch on it.
        /// </summary>
        private static byte[] _FormatType = BitConverter.GetBytes(0);
        /// <summary>
        /// Frame delimiters written by MakeFrame; ProcFrame skips the start byte and the two end
        /// bytes by count without comparing their values.
        /// </summary>
        private const byte _FrameStart = 2;
        private const byte _FrameEnd1 = 3;
        private const byte _FrameEnd2 = 4;
        /// <summary>
        /// Fixed width of symbol ID fields in both directions: outgoing IDs are space-padded to it
        /// and GetFrameSymbolID reads at most this many bytes.
        /// </summary>
        private const int _SymbolIDLength = 16;
        /// <summary>
        /// Scratch buffer for peeking at the start byte plus four-byte length of the next frame in
        /// ProcFrame.
        /// </summary>
        private byte[] m_arTmpFrameLen = new byte[5];
        private object m_QueueLock = new object();
        private Thread m_ParseFrameThread = null;
        /// <summary>
        /// Set by Fini; ParseFrame checks it on every loop pass, and Fini signals m_Event
        /// afterwards so a waiting ParseFrame wakes and sees it.
        /// </summary>
        private bool m_bIsExitProcFrame = false;
        /// <summary>
        /// Auto-reset signal from AddFrameData to ParseFrame; because ParseFrame rechecks the queue
        /// before every wait, a Set that arrives while it is busy leaves the event signalled and no
        /// queued frame is left waiting.
        /// </summary>
        private System.Threading.AutoResetEvent m_Event = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// One-second timer driving Timer_CallbackMethod; created once in Init.
        /// </summary>
        private System.Threading.Timer m_Timer = null;
        /// <summary>
        /// Complete frames waiting for ParseFrame; every access is under m_QueueLock.
        /// </summary>
        private Queue<FrameData> m_Queue = new Queue<FrameData>();
        private DAQEngineComm.Network.ClientSocket m_Client = null;
        /// <summary>
        /// Scratch list that Timer_CallbackMethod fills with expired request numbers during one
        /// pass and clears at its end.
        /// </summary>
        private List<int> m_TimeoutRequestIDList = new List<int>();

        /// <summary>
        /// Pending requests keyed by request number: GetRequestNumber adds an entry and
        /// FinishRequestNumber removes it when a reply arrives or the timer expires it, so a reply
        /// arriving after the timeout finds no entry and handlers drop it by testing for
        /// ReqType.Unknown.
        /// </summary>
        private ConcurrentDictionary<int, ResultWaiter> m_mapReqNum2ReqType = new ConcurrentDictionary<int, ResultWaiter>();
        /// <summary>
        /// Last request number handed out; only changed through Interlocked in GetRequestNumber.
        /// </summary>
        private int m_nReqNumber = 0;

        //Symbol Cache begin
        private ReaderWriterLockSlim m_rwLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Comma-separated IDs of all exchanges from the last exchange list, such as "1,2,5"; it
        /// stays empty until that list arrives, and the search queries return nothing while it is
        /// empty. It is written under m_rwLock, which also guards m_arExchInfo, m_arRootGroups and
        /// m_arSubGroupMap.
        /// </summary>
        private string m_sExchIDs = "";
        private ExchInfo[] m_arExchInfo;
        /// <summary>
        /// Two-way maps between exchange ID and exchange code, filled with TryAdd from each
        /// exchange list and read by the Trans methods.
        /// </summary>
        private ConcurrentDictionary<int, string> m_mapExchID2ExchCode = new ConcurrentDictionary<int, string>();
        private ConcurrentDictionary<string, int> m_mapExchCode2ExchID = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// Root groups from the last ListRootGroups reply; the sub groups of each root are filed in
        /// m_arSubGroupMap under that root's numeric group ID.
        /// </summary>
        private GroupFields[] m_arRootGroups;
        // groupType, arr
        private Dictionary<int, GroupFields[]> m_arSubGroupMap = new Dictionary<int, GroupFields[]>();
        //Symbol Cache end

        private RTData m_RTData = new RTData();
        /// <summary>
        /// Receives decoded RT frames; created once in Init over the shared m_RTData.
        /// </summary>
        private ParserMgr m_ParserMgr = null;
        /// <summary>
        /// Raised with the status integer of each Notify_SystemStatus frame.
        /// </summary>
        public RTSystemStatusDelegate OnRTSystemStatus= null;

        #endregion

        #region Init&Create

        /// <summary>
        /// Shared instance created when the type initialises; ForceRTReocver reaches the RT data
        /// table through it.
        /// </summary>
        public static DAQEngineCommMgr instance = new DAQEngineCommMgr();

        /// <summary>
        /// The Fire helpers run on the socket, timer and parse threads; they swallow subscriber
        /// exceptions so a failing handler cannot stop frame processing.
        /// </summary>
        private void FireStatusLabelUpdate(string sData)
        {
            try
            {
                if (OnStatusLabelUpdate != null)
                {
                    OnStatusLabelUpdate(sData);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Same pattern as FireStatusLabelUpdate, for connection-state text.
        /// </summary>
        private void FireConnStatusLabelUpdate(string sData)
        {
            try
            {
                if (OnConnStatusLabelUpdate != null)
                {
                    OnConnStatusLabelUpdate(sData);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Same pattern, for receipt messages such as exchange and symbol counts.
        /// </summary>
        private void FireOnDataRecvUpdate(string sData)
        {
            try
            {
                if (OnDataRecvUpdate != null)
                {
                    OnDataRecvUpdate(sData);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Learns the engine's TCP port: it connects to a local named pipe whose name embeds
        /// m_sFakeAppID, reads lines until the first non-empty one and parses it as an integer. It
        /// returns -1 when the pipe is not connected, when the text is not a number, or when any
        /// step throws, for example when the three-second connect times out; Init stores the result
        /// directly as the server port.
        /// </summary>
        public int QueryServerPortFromXQ()
        {
            int retPort = -1;
            try
            {

                string sPipeName = string.Format("DataPipe{0}_XQExtModule", m_sFakeAppID);
                // The dot names the local machine, and the pipe is opened for reading only because
                // the port text is the only thing exchanged.
                NamedPipeClientStream pipec = new NamedPipeClientStream(".", sPipeName, 
                    PipeDirection.In, PipeOptions.Asynchronous, System.Security.Principal.TokenImpersonationLevel.None);
                pipec.Connect(3000);
                if (!pipec.IsConnected)
                {
                    return retPort;
                }
                String sConMsg = null;
                using (StreamReader sr = new StreamReader(pipec))
                {
                    // Empty lines are skipped; if the stream ends first, sConMsg is left null,
                    // which TryParse rejects, so -1 is returned.
                    while ((sConMsg = sr.ReadLine()) != null)
                    {
                        if (!String.IsNullOrEmpty(sConMsg))
                        {
                            break;
                        }
                    }
                }
                pipec.Close();

                int nPort;
                if (int.TryParse(sConMsg, out nPort))
                {
                    retPort = nPort;
                }
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return retPort;
        }

        /// <summary>
        /// 開啟DAQEngine.exe
        /// </summary>
        /// <param name="sDAQEnginePath"></param>
        /// <returns></returns>
        public bool CreateDAQEngine(string sDAQEnginePath="")
        {
            bool bRet = false;

            try
            {
                // Starts the engine executable from the given folder, or from the default folder
                // when none is given. It returns false if the executable is not there, returns
                // true at once if a process with the same file name is already running, and
                // otherwise returns true after launching it with the app ID, three fixed numbers
                // and GlobalData._sPipeAppName as arguments.
                if (String.IsNullOrEmpty(sDAQEnginePath))
                {
                    sDAQEnginePath = m_DefaultDAQEngineExePath;
                }

                string sDAQEngineFullpath = sDAQEnginePath + @"\DAQEngine.exe";

                if (!System.IO.File.Exists(sDAQEngineFullpath))
                {
                    return bRet;
                }

                // The match is by process name only, compared case-insensitively, so any process
                // with that file name counts as running wherever it was started from.
                string sChkProcessName = System.IO.Path.GetFileNameWithoutExtension(sDAQEngineFullpath).ToLower();
                System.Diagnostics.Process[] allprocs = System.Diagnostics.Process.GetProcesses();
                foreach (System.Diagnostics.Process proc in allprocs)
                {
                    if (proc.ProcessName.ToLower() == sChkProcessName)
                    {
                        return true;
                    }
                }

                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = sDAQEngineFullpath;
                process.StartInfo.Arguments = m_sFakeAppID +" 0 0 10 "+ GlobalData._sPipeAppName;
                process.StartInfo.WorkingDirectory = sDAQEnginePath;
                process.StartInfo.UseShellExecute = false;
                process.Start();

                DateTime startTime;
                // The finally keeps the 50 ms pause after launch even if reading the start time
                // throws; in that case the outer catch logs the exception and the method returns
                // false.
                try
                {
                    startTime = process.StartTime;
                }
                finally
                {
                    System.Threading.Thread.Sleep(50);
                }                

                bRet = true;
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }
        /// <summary>;
        /// 開啟拍拍
        /// </summary>
        /// <param name="strFolder"></param>
        /// <param name="strAPPID"></param>
        /// <returns></returns>
        public bool OpenXQAPP(string strFolder="", string strAPPID="")
        {
            try
            {
                // The default folder is the directory holding this assembly, and the default app
                // ID is m_strDefaultAPPID. The method returns false only when a process with that
                // name is already running; otherwise it launches the executable and returns true,
                // which Init takes as the cue to wait five seconds for the new process.
                if (string.IsNullOrEmpty(strFolder))
                {

                    strFolder = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                }
                if (string.IsNullOrEmpty(strAPPID))
                {
                    strAPPID = m_strDefaultAPPID;
                }
                    
                string strAppPath = strFolder + "\\" + strAPPID + ".exe";                
                string sChkProcessName = System.IO.Path.GetFileNameWithoutExtension(strAppPath).ToLower();
                System.Diagnostics.Process[] allprocs = System.Diagnostics.Process.GetProcessesByName(sChkProcessName);
                foreach (System.Diagnostics.Process proc in allprocs)
                {
                    if (proc.ProcessName.ToLower() == sChkProcessName)
                    {
                        return false;
                    }
                }
                // Disposing the Process object releases only this handle; the started program
                // keeps running.
                using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                {
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.FileName = strAppPath;
                    process.Start();
                }
                   
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return true;
        }

        /// <summary>
        /// 初始化連線
        /// </summary>
        /// <param name="bIsBIG5"></param>
        /// <returns></returns>
        public bool Init(bool bIsBIG5=true)
        {
            bool bRet = false;
            try
            {
                // Init needs running processes named daq and DAQEngine and returns false before
                // any setup if either is missing. Past that check it creates the shared objects
                // once and replaces any existing socket, so calling it again reconnects without
                // duplicating the parse thread or timer.
                if(OpenXQAPP())
                {
                    //Wait ALDEDOR Init
                    System.Threading.Thread.Sleep(5000);
                }
                

                Process[] processesByName = Process.GetProcessesByName("daq");
                Process[] processesByName2 = Process.GetProcessesByName("DAQEngine");
                if (processesByName.Length > 0 && 
                    processesByName2.Length>0)
                {//Connect ALDEDOR
                    this._useXQDAQEngine = true;
                    // The port comes from the named pipe; if the query fails, -1 is stored and the
                    // socket below is configured with it.
                    GlobalData._nServerPort = QueryServerPortFromXQ();
                }
                else
                {//Connect Local
                    return false;
                }

                // RT data is initialised before ParserMgr is built on it; if it fails, false is
                // returned with nothing else created.
                if (!m_RTData.Init())
                {
                    return bRet = false;
                }

                if (m_ParserMgr == null)
                {
                    m_ParserMgr = new ParserMgr();
                    m_ParserMgr.Init(5, m_RTData);
                }
                


                if (m_CallbackMgr == null)
                {
                    m_CallbackMgr = new CallbackMgr();
                    m_CallbackMgr.Init();
                    m_CallbackMgr.Start();
                }

                lock (m_SocketLock)
                {
                    // The parse thread and timer are created on the first Init that gets this far
                    // and are kept across reconnects.
                    if (m_ParseFrameThread == null)
                    {
                        m_ParseFrameThread = new System.Threading.Thread(ParseFrame);
                        m_ParseFrameThread.Start();
                    }

                    if (m_Timer == null)
                    {
                        TimerCallback timerDelegate = new TimerCallback(Timer_CallbackMethod);
                        m_Timer = new System.Threading.Timer(timerDelegate,
                                                null, 1000, 1000);
                    }

                    // The socket always targets localhost on the queried port; the other two
                    // numbers are passed to SocketConfig unchanged.
                    SocketConfig config = new SocketConfig("localhost", GlobalData._nServerPort, 5000, 512 * 1024);

                    // An old client is disconnected first and its handlers are detached, so later
                    // events from it no longer reach this instance.
                    if (m_Client != null)
                    {
                        try
                        {
                            if (m_Client.IsConnected)
                            {
                                m_Client.Disconnect();
                            }
                        }
                        catch (Exception)
                        {

                        }
                        m_Client.OnConnectedEvent -= new System.EventHandler<DAQEngineComm.Network.ConnectedEventArgs>(this.OnSocketConnected);
                        m_Client.OnDisconnectedEvent -= new System.EventHandler<DAQEngineComm.Network.DisconnectedEventArgs>(this.OnSocketDisconnected);
                        m_Client = null;
                    }
                    else
                    {
                        if (m_Client != null && m_Client.IsConnected)
                        {
                            return bRet = true;
                        }
                    }

                    FireConnStatusLabelUpdate(ConnStatus.Connecting.ToString());
                    System.Threading.Thread.Sleep(50);

                    m_Client = new ClientSocket(config);

                    m_Client.OnConnectedEvent += new System.EventHandler<DAQEngineComm.Network.ConnectedEventArgs>(this.OnSocketConnected);
                    m_Client.OnDisconnectedEvent += new System.EventHandler<DAQEngineComm.Network.DisconnectedEventArgs>(this.OnSocketDisconnected);

                    // Init returns true once Connect returns without throwing; whether the link
                    // actually came up is reported through OnSocketConnected or
                    // OnSocketDisconnected.
                    m_Client.Connect();
                }


                bRet = true;
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }

        /// <summary>
        /// 釋放資源
        /// </summary>
        /// <returns></returns>
        public bool Fini()
        {

            // The flag is set before m_Event is signalled so the woken ParseFrame sees it and
            // leaves its loop; the callback and parser managers are stopped in between.
            m_bIsExitProcFrame = true;

            if (m_CallbackMgr != null)
            {
                m_CallbackMgr.Fini();
            }
            if (m_ParserMgr != null)
            {
                m_ParserMgr.Fini();
            }

            m_Event.Set();

            return true;
        }

        #endregion

        #region Socket

        /// <summary>
        /// Runs when the client connects: it starts a ProcThread to read this client's frames and
        /// then begins the symbol-cache sequence. When Init found the engine, it requests the
        /// exchange list and root groups at once; otherwise it logs in, and the LoginOK reply leads
        /// through DoInitSmbolCache and a 100% Symbol_Progress to the same two requests.
        /// </summary>
        private void OnSocketConnected(object sender, DAQEngineComm.Network.ConnectedEventArgs args)
        {
            try
            {
                DAQEngineComm.Network.ClientSocket client = sender as DAQEngineComm.Network.ClientSocket;
                if (client != null)
                {
                    // One reader thread per connection; it ends by itself once this client reports
                    // that it is not connected.
                    Thread work = new Thread(new ParameterizedThreadStart(this.ProcThread));
                    work.Start(client);

                    if (this._useXQDAQEngine)
                    {
                        this.DoListAllExchanges();
                        this.DoListRootGroups();
                    }
                    else
                    {
                        this.DoLogin();
                    }
                }

                if (OnConnectStatus!=null)
                {
                    OnConnectStatus(true);
                }
                
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            FireConnStatusLabelUpdate(ConnStatus.Connected.ToString());
        }
        /// <summary>
        /// Only reports the drop to the label and to OnConnectStatus; waiters still pending are
        /// completed later by the timer.
        /// </summary>
        private void OnSocketDisconnected(object sender, DAQEngineComm.Network.DisconnectedEventArgs args)
        {
            try
            {
                FireConnStatusLabelUpdate(ConnStatus.Disconnect.ToString());

                if (OnConnectStatus != null)
                {
                    OnConnectStatus(false);
                }
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
        }
        /// <summary>
        /// Reader loop for one client: it drains every complete frame from the client's ring
        /// buffer, then blocks on the client's receive handle until more bytes arrive. ProcFrame
        /// returns false on every path, so the thread waits after each drain, and it stops when
        /// IsConnected is false at the top of the loop.
        /// </summary>
        private void ProcThread(Object obj)
        {
            GlobalData.LogInfo("ProcThread Start, ThreadID={0}", System.Threading.Thread.CurrentThread.ManagedThreadId);
            try
            {
                if (obj is ClientSocket)
                {
                    ClientSocket client = obj as ClientSocket;

                    while (true)
                    {
                        if (!client.IsConnected)
                        {
                            break;
                        }

                        if (!ProcFrame(client.SocketBuffer))
                        {
                            client.AsyncRecvWaitHandle.WaitOne();
                        }
                    }
                }

            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            finally
            {
                GlobalData.LogInfo("ProcThread Exit, ThreadID={0}", System.Threading.Thread.CurrentThread.ManagedThreadId);
            }

            return;
        }
        /// <summary>
        /// Every second, finds pending requests whose age has reached TimeoutSec seconds and
        /// completes them as failed and timed out. Example: a waiter with TimeoutSec 2 expires on
        /// the first tick that comes at least 2000 ms after its CreateTime.
        /// </summary>
        private void Timer_CallbackMethod(object state)
        {
            try
            {
                if (m_mapReqNum2ReqType.Count > 0)
                {
                    foreach (var item in m_mapReqNum2ReqType)
                    {
                        if ((DateTime.Now.Subtract(item.Value.CreateTime).TotalMilliseconds >= (item.Value.TimeoutSec * 1000)))
                        {
                            m_TimeoutRequestIDList.Add(item.Key);
                        }
                    }

                    // If a reply removed an entry between the scan and this loop,
                    // FinishRequestNumber returns a fresh Unknown waiter, and completing that
                    // waiter releases no caller.
                    foreach (int reqNum in m_TimeoutRequestIDList)
                    {
                        ResultWaiter waiter = FinishRequestNumber(reqNum, true);
                        waiter.SetComplete();
                    }
                    m_TimeoutRequestIDList.Clear();
                }

            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
        }
        /// <summary>
        /// Hands out the next request number and registers a waiter for it. Numbers count up from
        /// 1; when the increment reaches Int32.MaxValue the counter is reset to 1 and Exchange
        /// returns the value it replaced, so that request keeps Int32.MaxValue and the next one
        /// gets 2. AddOrUpdate replaces any waiter still registered under a reused number.
        /// </summary>
        private ResultWaiter GetRequestNumber(ReqType eReqType, string sReqParam)
        {
            int nReqNum = Interlocked.Increment(ref m_nReqNumber);
            if (nReqNum == Int32.MaxValue)
            {
                nReqNum = Interlocked.Exchange(ref m_nReqNumber, 1);
            }

            ResultWaiter waiter = new ResultWaiter(eReqType, nReqNum, sReqParam);
            m_mapReqNum2ReqType.AddOrUpdate(nReqNum, waiter, (key, value) => value = waiter);

            return waiter;
        }
        /// <summary>
        /// Removes and returns the waiter for a request number. A number that is no longer pending
        /// yields a new waiter with ReqType.Unknown and number -1, which reply handlers test in
        /// order to drop the frame. With bIsTimeout the returned waiter is marked failed and timed
        /// out, and the caller is left to complete it.
        /// </summary>
        private ResultWaiter FinishRequestNumber(int nReqNum, bool bIsTimeout = false)
        {
            ResultWaiter waiter;
            if (!m_mapReqNum2ReqType.TryRemove(nReqNum, out waiter))
            {
                waiter = new ResultWaiter(ReqType.Unknown, -1, "");
            }

            if (bIsTimeout)
            {
                waiter.IsOK = false;
                waiter.IsTimeout = true;
            }

            return waiter;
        }
        /// <summary>
        /// Wraps a payload as start byte, four-byte payload length in the byte order BitConverter
        /// uses, the payload, and two end bytes. Example: a 12-byte payload becomes 19 bytes with
        /// 12 stored in bytes 1 to 4; these 7 bytes of framing are what ProcFrame expects.
        /// </summary>
        private byte[] MakeFrame(List<byte> data)
        {
            List<byte> frame = new List<byte>();
            frame.Add(_FrameStart);
            byte[] arDataLen = BitConverter.GetBytes(data.Count);
            frame.AddRange(arDataLen);
            frame.AddRange(data);
            frame.Add(_FrameEnd1);
            frame.Add(_FrameEnd2);

            return frame.ToArray();
        }
        /// <summary>
        /// Returns false without sending when there is no connected client; otherwise it returns
        /// the result of SendAsync, called with 30 * 1000 as its last argument.
        /// </summary>
        private bool SendFrame(byte[] frame)
        {
            bool bRet = false;

            if (m_Client != null && m_Client.IsConnected)
            {
                bRet = m_Client.SendAsync(frame.ToArray(), frame.Length, 30 * 1000);
            }

            return bRet;
        }
        /// <summary>
        /// Login payload: type and format, then the user ID length and key length as four-byte
        /// integers, then both strings as ASCII, user ID first. No request number is sent; the
        /// engine answers with an OPNotify, and LoginOK there starts the symbol cache.
        /// </summary>
        private bool DoLogin()
        {
            bool bRet = false;
            try
            {
                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes((int)ReqType.Login));
                data.AddRange(_FormatType);

                data.AddRange(BitConverter.GetBytes(m_sFakeUserID.Length));
                data.AddRange(BitConverter.GetBytes(m_sFakeJDKey.Length));

                data.AddRange(Encoding.ASCII.GetBytes(m_sFakeUserID));
                data.AddRange(Encoding.ASCII.GetBytes(m_sFakeJDKey));

                bRet = this.SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }
        /// <summary>
        /// Sends Symbol_Init with eleven string fields: all eleven lengths first, then the text of
        /// each non-empty field in the same order, so an empty field contributes a zero length and
        /// no bytes. No waiter is registered; the engine reports back through Symbol_Progress
        /// frames.
        /// </summary>
        private bool DoInitSmbolCache()
        {
            bool bRet = false;
            try
            {
                FireStatusLabelUpdate("Init SymbolCache");

                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes((int)ReqType.Symbol_Init));
                data.AddRange(_FormatType);

                // The order of this array is the order on the wire for both the lengths and the
                // texts; reordering it changes the frame layout.
                string[] arFields = new string[]
                {
                    m_sFakeDefExchIDs,
                    m_sFakeDataSet,
                    m_sFakeLang,
                    m_sFakeJDKey,
                    m_sFakeFeatures,
                    m_sFakeAppID,
                    m_sFakeRealAppID,
                    m_sFakeAuthExchIDs,
                    m_sFakeHost,
                    m_sFakeAuthVExchIDs,
                    m_sFakeICAuth
                };

                foreach (string sField in arFields)
                {
                    data.AddRange(BitConverter.GetBytes(sField.Length));
                }

                foreach (string sField in arFields)
                {
                    if (sField.Length > 0)
                    {
                        data.AddRange(Encoding.ASCII.GetBytes(sField));
                    }
                }

                bRet = this.SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }
        /// <summary>
        /// Requests the login user info with a registered waiter; the payload is type, format,
        /// request number and a zero integer, and the SettingUserInfo case in DoParseFrame
        /// completes the waiter with the returned text.
        /// </summary>
        private ResultWaiter DoGetJDKey()
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();

                ReqType eReqType = ReqType.GetSettingUserInfo;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);

                waiter = this.GetRequestNumber(eReqType, "");
                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));
                data.AddRange(BitConverter.GetBytes(0));

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }
        /// <summary>
        /// Cuts every complete frame out of the ring buffer. It peeks at five bytes (start byte and
        /// length) and stops unless the buffer holds that length plus 7 bytes of framing; otherwise
        /// it purges the five bytes, reads the payload into a pooled FrameData, purges the two end
        /// bytes and queues the frame. Example: with 30 bytes queued and a length of 20 it takes
        /// one 27-byte frame and leaves 3; with a length of 25 it stops because 30 - 7 &lt; 25.
        /// </summary>
        private bool ProcFrame(DAQEngineComm.Network.RingBuffer ringBuffer)
        {
            bool bRet = false;
            try
            {
                if (ringBuffer == null)
                {
                    return bRet;
                }

                int nQueuedSize = ringBuffer.QueuedSize;
                while (nQueuedSize >= 7) //至少有7byte header
                {
                    // The five bytes are purged separately once the whole frame is known to be
                    // present, so a frame that is still incomplete stays in the buffer for the
                    // next pass.
                    int nRead = ringBuffer.Read(m_arTmpFrameLen, 5, false);
                    if (nRead != 5)
                    {
                        break;
                    }

                    int nFrameSize = BitConverter.ToInt32(m_arTmpFrameLen, 1);
                    if ((nQueuedSize - 7) < nFrameSize)
                    {
                        break;
                    }

                    ringBuffer.Purge(5);
                    // Buffer from the frame pool for nFrameSize bytes; a short read returns it to
                    // the pool and ends this pass.
                    var frame = FrameResourceMgr.instance.PopFrameData(nFrameSize);
                    nRead = ringBuffer.Read(frame.Frame, nFrameSize);
                    if (nRead != nFrameSize)
                    {
                        FrameResourceMgr.instance.PushFrameData(frame);
                        break;
                    }

                    ringBuffer.Purge(2);  //扣掉結尾

                    // FrameSize records the payload length; handlers that need the end of the
                    // payload use it rather than the array length.
                    frame.FrameSize = nRead;
                    AddFrameData(frame);

                    // The queued size is read again after each frame, so the loop keeps going
                    // while further complete frames remain.
                    nQueuedSize = ringBuffer.QueuedSize;
                }

            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }
        private void AddFrameData(FrameData data)
        {
            lock (m_QueueLock)
            {
                m_Queue.Enqueue(data);
            }
            m_Event.Set();
        }
        /// <summary>
        /// Single consumer thread: it takes one frame at a time from m_Queue, parses it, and
        /// returns the buffer to FrameResourceMgr as soon as DoParseFrame returns. When the queue
        /// is empty it blocks on m_Event, and it leaves the loop after Fini sets the exit flag and
        /// signals the event.
        /// </summary>
        private void ParseFrame()
        {
            try
            {
                FrameData data = null;

                while (!m_bIsExitProcFrame)
                {
                    lock (m_QueueLock)
                    {
                        if (m_Queue.Count > 0)
                        {
                            data = m_Queue.Dequeue();
                        }
                    }

                    if (data == null)
                    {
                        m_Event.WaitOne();
                    }
                    else
                    {
                        DoParseFrame(data);

                        FrameResourceMgr.instance.PushFrameData(data);
                    }
                    data = null;
                }

            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            finally
            {
                GlobalData.LogInfo("ParseFrame Exit");
            }
        }
        /// <summary>
        /// Every payload starts with a four-byte response type and a four-byte format field, so
        /// nPos is 8 when it is passed by reference to the handler chosen by the type. OPNotify and
        /// SettingUserInfo are handled inline, and types without a case return false.
        /// </summary>
        private bool DoParseFrame(FrameData data)
        {
            bool bRet = false;
            try
            {
                if (data == null || data.Frame == null)
                {
                    return bRet;
                }

                int nPos = 0;
                int nType = BitConverter.ToInt32(data.Frame, nPos);
                nPos += 4;
                int nFormat = BitConverter.ToInt32(data.Frame, nPos);
                nPos += 4;

                RespType eRespType = (RespType)nType;
                switch (eRespType)
                {
                    case RespType.OPNotify:
                        {
                            int nNotifyType = BitConverter.ToInt32(data.Frame, nPos);
                            nPos += 4;
                            // LoginOK is the only notify code acted on; it starts the symbol cache
                            // initialisation.
                            if (nNotifyType == (int)OPNotify.LoginOK)
                            {
                                this.DoInitSmbolCache();
                            }
                            bRet = true;
                        }
                        break;

                    case RespType.SettingUserInfo:
                        {
                            // SettingUserInfo layout after offset 8: request number, result code,
                            // then a length field.
                            int nReqNum = BitConverter.ToInt32(data.Frame, nPos);
                            nPos += 4;
                            int nResult = BitConverter.ToInt32(data.Frame, nPos);
                            nPos += 4;
                            int nPayLoadDataLen = BitConverter.ToInt32(data.Frame, nPos);
                            nPos += 4;
                            // The length field is used as an end offset, so the ASCII text runs
                            // from offset 20 up to it. Example: a value of 52 gives a 32-byte
                            // string.
                            int nPayLoadSize = (nPayLoadDataLen - nPos);
                            string sResultData = Encoding.ASCII.GetString(data.Frame, nPos, nPayLoadSize);

                            // A reply whose number is no longer pending is ignored; otherwise the
                            // waiter counts as OK only when the returned text is non-empty.
                            ResultWaiter waiter = FinishRequestNumber(nReqNum);
                            if (waiter.reqType == ReqType.Unknown)
                            {
                                return bRet;
                            }

                            if (!String.IsNullOrEmpty(sResultData))
                            {
                                waiter.IsOK = true;
                                waiter.ResultData = sResultData;
                            }
                            else
                            {
                                waiter.IsOK = false;
                            }
                            waiter.SetComplete();

                        }

                        break;

                    case RespType.Symbol_Progress:
                    case RespType.Symbol_Notify:
                    case RespType.Symbol_Data:
                        bRet = DoParseFrame_SymbolCache(data, ref nPos, eRespType);
                        break;

                    case RespType.RTNotify:
                    case RespType.RTData:
                    case RespType.RTDecodeNotify:
                    case RespType.RTMergeTickNotify:
                        bRet = DoParseFrame_RT(data, ref nPos, eRespType);
                        break;
                    case RespType.RTPullDecodeNotify:
                        bRet = DoParseFrame_RT(data, ref nPos, eRespType);
                        break;

                    // All history reply types are routed to DoParseFrame_Hist, which decodes
                    // KData_DWM.
                    case RespType.KData_Tick:
                    case RespType.KData_Min:
                    case RespType.KData_DWM:
                    case RespType.TAData_DWM:
                    case RespType.KData_Error:
                    case RespType.TAData_Error:
                    case RespType.ErrorFrame:
                    case RespType.PVHData_D:
                    case RespType.PVHData_Error:

                    case RespType.KData_Notify:
                    case RespType.TAData_Notify:
                    case RespType.PVHData_Notify:

                    case RespType.TAData_Min:
                        bRet = DoParseFrame_Hist(data, ref nPos, eRespType);
                        break;

                }

            }
            catch (Exception e)
            {
                GlobalData.LogException(e, data != null ? string.Format("FrameSize:{0}", data.FrameSize) : "");
            }
            return bRet;
        }

        #endregion

        #region RT

        /// <summary>
        /// Shared real-time store; FindSymbols replies fill its symbol info and ParserMgr updates
        /// it from decoded frames.
        /// </summary>
        public RTData GetRTData()
        {
            return m_RTData;
        }
        public CallbackMgr GetCallbackMgr()
        {
            return m_CallbackMgr;
        }

        //不可修改
        private static int[] _base = new int[] { 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000 };

        /// <summary>
        /// 轉換價格使用
        /// </summary>
        /// <param name="value"></param>
        /// <param name="nDP"></param>
        /// <returns></returns>
        public static double GetRealPrice(int value, int nDP)
        {
            // Divides by ten to the power nDP, for example 12345 with nDP 2 gives 123.45; nDP must
            // be 0 to 9, the size of _base, or the lookup throws.
            return (double)value / (double)_base[nDP];
        }
        public static int GetIntPrice(double value, int nDP)
        {
            // Inverse of GetRealPrice with rounding: adding 0.5 before the cast rounds
            // non-negative values to the nearest integer. Example: 123.456 with nDP 2 gives
            // 12345.6 + 0.5 = 12346.1, stored as 12346. The cast truncates toward zero, so this
            // rounding holds only for non-negative values.
            return (int)(value * _base[nDP] + 0.5);
        }
        /// <summary>
        /// Looks up an RT item by an RT ID of the form "symbol,exchangeID"; with bIsRTID false the
        /// ID is first converted from the "symbol.code" form by Trans_DBID2RTID, and an ID that
        /// cannot be converted becomes an empty key. Exceptions are logged and give null.
        /// </summary>
        public RTItem GetRTItem(string sFullID, bool bIsRTID = true)
        {
            RTItem item = null;
            try
            {
                if (bIsRTID)
                {
                    item = m_RTData.GetRTItem(ref sFullID);
                }
                else
                {
                    sFullID = Trans_DBID2RTID(sFullID);
                    item = m_RTData.GetRTItem(ref sFullID);
                }
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }

            return item;
        }
        /// <summary>
        /// Sends RT_Init with a registered waiter: request number, mode, the lengths of the serial
        /// string, m_sFakeAppID and the class string, then the three strings as ASCII. IsOK first
        /// holds the send result; the RTData reply replaces it with the engine's result and
        /// completes the waiter.
        /// </summary>
        public ResultWaiter InitRT()
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes((int)ReqType.RT_Init));
                data.AddRange(_FormatType);

                waiter = this.GetRequestNumber(ReqType.RT_Init, "");
                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));

                data.AddRange(BitConverter.GetBytes(m_nJDRTSvr_Mode));
                var serialnum = "Test";
                int nSNLen = serialnum.Length;
                data.AddRange(BitConverter.GetBytes(nSNLen));
                int nUserIDLen = m_sFakeAppID.Length;
                data.AddRange(BitConverter.GetBytes(nUserIDLen));
                var classpacket = "TW";
                int nClassPacketLen = classpacket.Length;
                data.AddRange(BitConverter.GetBytes(nClassPacketLen));
                data.AddRange(Encoding.ASCII.GetBytes(serialnum));
                data.AddRange(Encoding.ASCII.GetBytes(m_sFakeAppID));
                data.AddRange(Encoding.ASCII.GetBytes(classpacket));

                waiter.IsOK = this.SendFrame(MakeFrame(data));

            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }
        /// <summary>
        /// Sends the RT server settings: five integers from the m_nJDRTSvr fields, then the lengths
        /// of the key, push host, pull host, client version and extra data, then those five strings
        /// in the same order. No request number is registered, so the outcome is not reported
        /// through a waiter.
        /// </summary>
        public bool RTConnect()
        {
            bool bRet = false;
            try
            {
                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes((int)ReqType.RT_Connect));
                data.AddRange(_FormatType);
                data.AddRange(BitConverter.GetBytes(m_nJDRTSvr_Port));
                data.AddRange(BitConverter.GetBytes(m_nJDRTSvr_Mode));
                data.AddRange(BitConverter.GetBytes(m_nJDRTSvr_RTver));
                data.AddRange(BitConverter.GetBytes(m_nJDRTSvr_Period));
                data.AddRange(BitConverter.GetBytes(m_nJDRTSvr_Forcelogout));
                int nJDKeyLen = m_sFakeJDKey.Length;
                data.AddRange(BitConverter.GetBytes(nJDKeyLen));
                int nPushLen = m_sJDRTSvr_PushIP.Length;
                data.AddRange(BitConverter.GetBytes(nPushLen));
                int nPullLen = m_sJDRTSvr_PullIP.Length;
                data.AddRange(BitConverter.GetBytes(nPullLen));
                int nClientLen = m_sJDRTSvr_ClientVer.Length;
                data.AddRange(BitConverter.GetBytes(nClientLen));
                int nExtraLen = m_sJDRTSvr_ExtraData.Length;
                data.AddRange(BitConverter.GetBytes(nExtraLen));     

                data.AddRange(Encoding.ASCII.GetBytes(m_sFakeJDKey));
                data.AddRange(Encoding.ASCII.GetBytes(m_sJDRTSvr_PushIP));
                data.AddRange(Encoding.ASCII.GetBytes(m_sJDRTSvr_PullIP));
                data.AddRange(Encoding.ASCII.GetBytes(m_sJDRTSvr_ClientVer));
                data.AddRange(Encoding.ASCII.GetBytes(m_sJDRTSvr_ExtraData));

                bRet = this.SendFrame(MakeFrame(data));

            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }
   
        /// <summary>
        /// Sends the key, the authorised exchange IDs and the authorised news IDs as three lengths
        /// followed by the three ASCII strings; like RTConnect, no reply is tracked.
        /// </summary>
        public bool SetAuth()
        {
            bool bRet = false;
            try
            {
                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes((int)ReqType.SetAuth));
                data.AddRange(_FormatType);
                
                
                data.AddRange(BitConverter.GetBytes(m_sFakeJDKey.Length));
                data.AddRange(BitConverter.GetBytes(m_sFakeAuthExchIDs.Length));
                data.AddRange(BitConverter.GetBytes(m_sFakeAuthNewsIDs.Length));

                data.AddRange(Encoding.ASCII.GetBytes(m_sFakeJDKey));
                data.AddRange(Encoding.ASCII.GetBytes(m_sFakeAuthExchIDs));
                data.AddRange(Encoding.ASCII.GetBytes(m_sFakeAuthNewsIDs));

                bRet = this.SendFrame(MakeFrame(data));

            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }
        /// <summary>
        /// Subscribes quotes for a list such as "A,1;B,2", where each entry is a symbol and an
        /// exchange ID separated by a comma. Before sending, symbols that are missing from RT data
        /// or have no symbol info are requested through DoFindSymbols, without waiting for the
        /// reply. The payload is the add-ref flag, the pull flag and the entry count, then for each
        /// entry the exchange ID twice and the symbol space-padded to 16 bytes.
        /// </summary>
        public bool RefQuote(string sStockNOList, bool bAddRef=true, bool bPull=true)
        {
            bool bRet = false;
            try
            {
                if (String.IsNullOrEmpty(sStockNOList))
                {
                    return bRet;
                }

                string[] arStockNo = sStockNOList.Split(';');
                GetSymbolInfoToRTItem(ref arStockNo);
                
                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes((int)ReqType.RT_RefQuote2));
                data.AddRange(_FormatType);

                int nAddRef = (bAddRef==true)?1:0;
                data.AddRange(BitConverter.GetBytes(nAddRef));
                int nPull = (bPull == true) ? 1 : 0;
                data.AddRange(BitConverter.GetBytes(nPull));

                // Each entry takes 24 bytes after the 20-byte header. Example: two entries give a
                // 68-byte payload and a 75-byte frame.
                int nSize = arStockNo.Length;
                data.AddRange(BitConverter.GetBytes(nSize));
                for (int nIdx = 0; nIdx < arStockNo.Length; nIdx++)
                {
                    string[] fields = arStockNo[nIdx].Split(',');

                    int nExchID; 
                    // A non-numeric exchange ID is sent as 0; an entry without a comma makes
                    // fields[1] throw, which the catch logs, and the method returns false with
                    // nothing sent.
                    if (!int.TryParse(fields[1], out nExchID))
                    {
                        nExchID = 0;
                    }
                    data.AddRange(BitConverter.GetBytes(nExchID));
                    data.AddRange(BitConverter.GetBytes(nExchID));

                    data.AddRange(Encoding.ASCII.GetBytes(fields[0].PadRight(_SymbolIDLength)));
                }

                bRet = this.SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }
        /// <summary>
        /// Mirror of RefQuote for RT_UnRefQuote2: it uses the same entry format and per-entry
        /// record, but only the pull flag comes before the count and no symbol lookup is made.
        /// </summary>
        public bool UnRefQuote(string sStockNOList, bool bPull=false)
        {
            bool bRet = false;
            try
            {
                if (String.IsNullOrEmpty(sStockNOList))
                {
                    return bRet;
                }
                string[] arStockNo = sStockNOList.Split(';');
                
                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes((int)ReqType.RT_UnRefQuote2));
                data.AddRange(_FormatType);

                int nPull = (bPull == true) ? 1 : 0;
                data.AddRange(BitConverter.GetBytes(nPull));

                int nSize = arStockNo.Length;
                data.AddRange(BitConverter.GetBytes(nSize));
                for (int nIdx = 0; nIdx < arStockNo.Length; nIdx++)
                {
                    string[] fields = arStockNo[nIdx].Split(',');

                    int nExchID;
                    if (!int.TryParse(fields[1], out nExchID))
                    {
                        nExchID = 0;
                    }
                    data.AddRange(BitConverter.GetBytes(nExchID));
                    data.AddRange(BitConverter.GetBytes(nExchID));

                    data.AddRange(Encoding.ASCII.GetBytes(fields[0].PadRight(_SymbolIDLength)));
                }

                bRet = this.SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }

        /// <summary>
        /// Registers one tick box for a symbol. It rejects an empty symbol, exchange IDs below 1
        /// and negative box indexes, then sends the padded symbol, exchange ID, symbol type and box
        /// index.
        /// </summary>
        public bool AddTick(string sStockNO, int nExchID, int nSymbolType, int nTickBoxIdx)
        {
            bool bRet = false;
            try
            {
                if (String.IsNullOrEmpty(sStockNO))
                {
                    return bRet;
                }

                if (nExchID < 1 || nTickBoxIdx < 0)
                {
                    return bRet;
                }

                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes((int)ReqType.RT_AddTick2));
                data.AddRange(_FormatType);

                data.AddRange(Encoding.ASCII.GetBytes(sStockNO.PadRight(_SymbolIDLength)));
                data.AddRange(BitConverter.GetBytes(nExchID));
                data.AddRange(BitConverter.GetBytes(nSymbolType));
                data.AddRange(BitConverter.GetBytes(nTickBoxIdx));

                bRet = this.SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }
        /// <summary>
        /// Same checks and layout as AddTick, sent as RT_RemoveTick2.
        /// </summary>
        public bool RemoveTick(string sStockNO, int nExchID, int nSymbolType, int nTickBoxIdx)
        {
            bool bRet = false;
            try
            {
                if (String.IsNullOrEmpty(sStockNO))
                {
                    return bRet;
                }

                if (nExchID < 1 || nTickBoxIdx < 0)
                {
                    return bRet;
                }

                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes((int)ReqType.RT_RemoveTick2));
                data.AddRange(_FormatType);

                data.AddRange(Encoding.ASCII.GetBytes(sStockNO.PadRight(_SymbolIDLength)));
                data.AddRange(BitConverter.GetBytes(nExchID));
                data.AddRange(BitConverter.GetBytes(nSymbolType));
                data.AddRange(BitConverter.GetBytes(nTickBoxIdx));

                bRet = this.SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }

        /// <summary>
        /// Requests a forced backfill of one tick field of a symbol for nStartIdx and nEndIdx. If
        /// the RT item is not known yet, it converts the ID to the "symbol.code" form, waits for a
        /// FindSymbols reply using WaitSymbolInfo's default timeout, and looks again. The tick ID
        /// is then mapped to a tick-box index through the RT data table; -1 means there is no such
        /// box for that exchange and symbol type, and nothing is sent.
        /// </summary>
        public bool ForceRTReocver(string sFullID, int nTickID, int nStartIdx, int nEndIdx)
        {
            bool bRet = false;
            try
            {
                RTItem item = this.GetRTItem(sFullID);
                if (item==null)
                {
                    if(!this.WaitSymbolInfo(Trans_RTID2DBID(sFullID)))
                    {
                        return bRet;
                    }
                    item = this.GetRTItem(sFullID);
                    if (item == null)
                    {
                        return bRet;
                    }
                }

                int nTickBoxIdx = DAQEngineComm.DAQEngineCommMgr.instance.GetRTData().GetRTDataTbl().GetSymbolTickBoxIndex(item.m_nExchID, item.m_nSymbolType, nTickID);
                if (nTickBoxIdx == -1)
                {
                    return bRet;
                }

                bRet = this.RTReocver(item.m_sSymbolID, item.m_nExchID, item.m_nSymbolType, nTickBoxIdx , nStartIdx , nEndIdx);
            }
            catch (Exception)
            {
            }
            return bRet;
        }

        /// <summary>
        /// Same lookup as ForceRTReocver, but it always targets tick box 0 with start and end index
        /// 0.
        /// </summary>
        public bool RTReocver_HeaderFirstTick(string sFullID)
        {
            bool bRet = false;
            try
            {
                RTItem item = this.GetRTItem(sFullID);
                if (item == null)
                {
                    if (!this.WaitSymbolInfo(Trans_RTID2DBID(sFullID)))
                    {
                        return bRet;
                    }
                    item = this.GetRTItem(sFullID);
                    if (item == null)
                    {
                        return bRet;
                    }
                }

                int nTickBoxIdx = 0;

                bRet = this.RTReocver(item.m_sSymbolID, item.m_nExchID, item.m_nSymbolType, nTickBoxIdx, 0, 0);
            }
            catch (Exception)
            {
            }
            return bRet;
        }

        /// <summary>
        /// Sends RT_ForceBackup. It accepts tick-box indexes 0 to 24 only and exchange IDs from 1
        /// up; the payload after type and format is the padded 16-byte symbol, exchange ID, symbol
        /// type, box index, start index and end index.
        /// </summary>
        public bool RTReocver(string sStockNO, int nExchID , int nSymbolType, int nTickBoxIdx , int nStartIdx , int nEndIdx )
        {
            bool bRet = false;

            //RT_ForceBackup 強制做回補

            try
            {
                if (String.IsNullOrEmpty(sStockNO))
                {
                    return bRet;
                }

                if (nExchID < 1 || nTickBoxIdx < 0 || nTickBoxIdx>24)
                {
                    return bRet;
                }

                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes((int)ReqType.RT_ForceBackup));
                data.AddRange(_FormatType);

                data.AddRange(Encoding.ASCII.GetBytes(sStockNO.PadRight(_SymbolIDLength)));
                data.AddRange(BitConverter.GetBytes(nExchID));
                data.AddRange(BitConverter.GetBytes(nSymbolType));
                data.AddRange(BitConverter.GetBytes(nTickBoxIdx));
                data.AddRange(BitConverter.GetBytes(nStartIdx));
                data.AddRange(BitConverter.GetBytes(nEndIdx));


                bRet = this.SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }

        /// <summary>
        /// Collects the IDs whose RT item is missing or has no symbol info, converts each to the
        /// "symbol.code" form, and requests them all in one comma-joined DoFindSymbols call such as
        /// "A.XY,B.XY". The reply fills RT data later; this method does not wait for it.
        /// </summary>
        private bool GetSymbolInfoToRTItem(ref string[] arID)
        {
            bool bRet = false;
            try
            {
                RTItem item = null;
                System.Text.StringBuilder sbNotfound = new System.Text.StringBuilder();
                foreach (string sID in arID)
                {
                    item = this.GetRTItem(sID);
                    if (item == null || !item.HasSymbolInfo())
                    {
                        if (sbNotfound.Length > 0)
                        {
                            sbNotfound.Append(",");
                        }
                        sbNotfound.Append(Trans_RTID2DBID(sID));
                    }
                }

                if (sbNotfound.Length>0)
                {
                    this.DoFindSymbols(sbNotfound.ToString());
                }

                bRet = true;
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }

        /// <summary>
        /// Notify variants carry a four-byte RTNotify code next and go to DoParseFrame_RTNotify.
        /// RTData carries a request number and an RTResult; Result_Fail and Result_Timeout mark the
        /// waiter failed, and every other value marks it OK.
        /// </summary>
        private bool DoParseFrame_RT(FrameData data, ref int nPos, RespType eRespType)
        {
            bool bRet = false;
            try
            {
                switch (eRespType)
                {
                    case RespType.RTNotify:
                    case RespType.RTDecodeNotify:
                    case RespType.RTPullDecodeNotify:
                    case RespType.RTMergeTickNotify:
                        {
                            int nNotify = BitConverter.ToInt32(data.Frame, nPos);
                            nPos += 4;
                            bRet = this.DoParseFrame_RTNotify(data, ref nPos, (RTNotify)nNotify);

                        }
                        break;
                    case RespType.RTData:
                        {
                            int nReqNum = BitConverter.ToInt32(data.Frame, nPos);
                            nPos += 4;
                            int nResult = BitConverter.ToInt32(data.Frame, nPos);
                            nPos += 4;

                            RTResult eRTResult = (RTResult)nResult;

                            ResultWaiter waiter = FinishRequestNumber(nReqNum);
                            if (waiter.reqType == ReqType.Unknown)
                            {
                                return bRet;
                            }

                            if ( eRTResult == RTResult.Result_Fail ||  eRTResult == RTResult.Result_Timeout)
                            {
                                waiter.IsOK = false;
                            }
                            else
                            {
                                waiter.IsOK = true;
                            }
                            waiter.SetComplete();
                        }
                        break;

                }
            }
            catch (Exception)
            {
            }
            return bRet;
        }
        /// <summary>
        /// Decodes the header of each RT notify into the FrameData itself. For decoded push frames,
        /// decoded pull frames and merged-tick frames it sets CurrentPos to the start of the body
        /// before handing the frame to ParserMgr. The field order differs between these kinds, so
        /// each layout must stay exactly as written.
        /// </summary>
        private bool DoParseFrame_RTNotify(FrameData data, ref int nPos, RTNotify eRTNotify)
        {
            bool bRet = false;
            try
            {
                switch (eRTNotify)
                {
                    case RTNotify.Notify_SystemStatus:
                        {
                            int nStatus = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            this.FireOnRTSystemStatus(nStatus);
                        }
                        break;
                    case RTNotify.Notify_QuoteAPIStatus:
                        {
                            int nStatus = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                        }
                        break;
                    case RTNotify.Notify_PushFrame:
                        {
                            int nFrameType;
                            // Push frames carry their type as two ASCII digits one byte past nPos,
                            // and three bytes are consumed in all; if the digits are not numeric,
                            // the frame is dropped.
                            if (!int.TryParse(Encoding.ASCII.GetString(data.Frame, nPos + 1, 2), out nFrameType))
                            {
                                return bRet;
                            }
                            nPos += 3;

                            bRet = this.DoParseFrame_RTPushFrame(data, ref nPos, nFrameType);
                        }
                        break;
                    case RTNotify.Notify_PushDecodeFrame:
                        {
                            // Push decode header: frame type, exchange ID, symbol type, extend
                            // frame type and function code (20 bytes), then the 16-byte symbol
                            // field, so the body starts 36 bytes after nPos.
                            data.nFrameType = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            data.nExchID = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            data.nSymbolType = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            data.nExtendFrameType = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            data.nFunctionCode = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            data.sID = this.GetFrameSymbolID(data, nPos); nPos += _SymbolIDLength;

                            data.CurrentPos = nPos;

                            m_ParserMgr.ProcFrameData(data);
                        }
                        break;
                    case RTNotify.Notify_PullDecodeFrame:
                        {
                            // The pull decode header puts the symbol before the extend frame type
                            // and has no function code (12 bytes, 16 bytes of symbol, then 4
                            // more), so the body starts 32 bytes after nPos; IsRecover marks the
                            // data as backfilled.
                            data.nFrameType = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            data.nExchID = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            data.nSymbolType = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            data.sID = this.GetFrameSymbolID(data, nPos); nPos += _SymbolIDLength;
                            data.nExtendFrameType = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;

                            data.CurrentPos = nPos;
                            data.IsRecover = true;

                            m_ParserMgr.ProcFrameData(data);
                        }
                        break;

                    case RTNotify.Notify_PullFrame:
                        {
                            int nFrameType = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            int nPullType = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            int nPullBackData = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;

                        }
                        break;
                    case RTNotify.Notify_RTMergeTickFrame:
                        {
                            // Merged-tick header: a one-byte header flag, exchange ID, symbol
                            // type, the 16-byte symbol and a one-byte recover flag, 26 bytes in
                            // all; the frame type is then forced to 1 and IsLocalServerData is set
                            // before ParserMgr takes the frame.
                            data.IsHeader = BitConverter.ToBoolean(data.Frame, nPos); nPos += 1;
                            data.nExchID = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            data.nSymbolType = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            data.sID = this.GetFrameSymbolID(data, nPos); nPos += _SymbolIDLength;
                            data.IsRecover = BitConverter.ToBoolean(data.Frame, nPos); nPos += 1;

                            data.CurrentPos = nPos;
                            data.nFrameType = 1; //Proc As Mindata
                            data.IsLocalServerData = true;

                            m_ParserMgr.ProcFrameData(data);
                        }
                        break;

                    case RTNotify.Notify_TickDataStatus:
                        {
                            
                        }
                        break;
                    case RTNotify.Notify_ServerTime:
                        {
                            
                        }
                        break;
                    case RTNotify.Notify_PullBackFrame: 
                        {
                            
                        }
                        break;

                }
            }
            catch (Exception )
            {
            }
            return bRet;
        }
        /// <summary>
        /// Reads the fixed fields of a push frame by its two-digit type; type 87 is read as three
        /// ASCII fields of 8, 6 and 3 bytes.
        /// </summary>
        private bool DoParseFrame_RTPushFrame(FrameData data, ref int nPos, int nFrameType)
        {
            bool bRet = false;
            try
            {
                switch (nFrameType)
                {
                    case 87:
                        {
                            string sID = Encoding.ASCII.GetString(data.Frame, nPos, _SymbolIDLength / 2); nPos += _SymbolIDLength / 2;
                            string sID2 = Encoding.ASCII.GetString(data.Frame, nPos, 6); nPos += 6;
                            string sID3 = Encoding.ASCII.GetString(data.Frame, nPos, 3); nPos += 3;
                        }
                        break;
                    case 97:
                        {
                            string sString = Encoding.ASCII.GetString(data.Frame, nPos, (data.Frame.Length - nPos) + 1);
                        }
                        break;
                    case 98:
                        {
                            string sString3 = Encoding.ASCII.GetString(data.Frame, nPos, (data.Frame.Length - nPos) + 1);
                        }
                        break;
                }

            }
            catch (Exception)
            {
            }
            return bRet;
        }

        /// <summary>
        /// Reads a symbol of up to 16 bytes and stops before the first byte outside 0x1E to 0x7D.
        /// Example: 'A','B','C' followed by a zero byte gives "ABC", while space padding is kept
        /// because a space is inside the range. It returns empty when the field would reach or pass
        /// the end of the array, or when the first byte is already out of range; callers still
        /// advance nPos by the full 16.
        /// </summary>
        public string GetFrameSymbolID(FrameData data, int nStartIdx)
        {
            string sRet = "";
            try
            {
                if (data == null || data.Frame == null)
                {
                    return sRet;
                }
                if ((nStartIdx + _SymbolIDLength) >= data.Frame.Length)
                {
                    return sRet;
                }
                int nEndIdx = nStartIdx + _SymbolIDLength - 1;
                for (int i = nStartIdx; i < (nStartIdx + _SymbolIDLength); i++)
                {
                    if (data.Frame[i] < 0x1E || data.Frame[i] > 0x7D)
                    {
                        nEndIdx = i - 1;
                        break;
                    }
                }

                sRet = Encoding.ASCII.GetString(data.Frame, nStartIdx, (nEndIdx - nStartIdx) + 1);
            }
            catch (Exception )
            {
            }
            return sRet;
        }
        private void FireOnRTSystemStatus(int nStatus)
        {
            try
            {
                if (OnRTSystemStatus != null)
                {
                    OnRTSystemStatus(nStatus);
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region Hist

        /// <summary>
        /// Sends the history host name as a length plus ASCII text; no reply is awaited.
        /// </summary>
        private void DoSetHistHost(string sHostD)
        {
            try
            {
                List<byte> data = new List<byte>();

                ReqType eReqType = ReqType.SetXQDataSvcHost;

                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);

                data.AddRange(BitConverter.GetBytes(sHostD.Length));
                data.AddRange(Encoding.ASCII.GetBytes(sHostD));

                SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
        }
        private ResultWaiter DoHistData_SD(string sSymbolID, int nFreq, int nSD, int nED)
        {
            ResultWaiter waiter = null;
            try
            {
                // Daily history request for one symbol between nSD and nED, with a registered
                // waiter that a KData_DWM reply completes; BitConverter.GetBytes(bool) yields one
                // byte, so the three flags take three bytes and every other number takes four.
                List<byte> data = new List<byte>();
                ReqType eReqType = ReqType.KData_SD;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);

                waiter = this.GetRequestNumber(eReqType, sSymbolID);

                data.AddRange(BitConverter.GetBytes(true));   //是否使用XQ資料庫
                data.AddRange(BitConverter.GetBytes(false));   //是否詳取指定市場
                data.AddRange(BitConverter.GetBytes(true));   //是否返回市場別資料

                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));  //UUID
                data.AddRange(BitConverter.GetBytes(1));  //frame數1~999

                data.AddRange(Encoding.ASCII.GetBytes(sSymbolID.PadRight(19)));  //代碼

                data.AddRange(BitConverter.GetBytes(1));  //是否有交易所字串
                data.AddRange(BitConverter.GetBytes(nFreq));   //週期
                data.AddRange(BitConverter.GetBytes(nSD));  //起始時間，格式:yyymmdd

                data.AddRange(BitConverter.GetBytes(nED)); //結束時間，格式:yyymmdd

                data.AddRange(BitConverter.GetBytes(0));

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }
        /// <summary>
        /// Decodes KData_DWM replies: request number, a HistHeader_DWM structure, then RecordCount
        /// HistRecord_DWM records. The waiter's text is the header alone, or with records the
        /// header followed by the first and the last record; for example, with 3 records it is
        /// header + rec[0] + rec[2]. Other types routed here return false.
        /// </summary>
        private bool DoParseFrame_Hist(FrameData data, ref int nPos, RespType eRespType)
        {
            bool bRet = false;
            try
            {
                switch (eRespType)
                {
                    case RespType.KData_DWM:
                        {
                            int nReqNum = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            ResultWaiter waiter = FinishRequestNumber(nReqNum);
                            if (waiter.reqType == ReqType.Unknown)
                            {
                                return bRet;
                            }

                            Data.HistHeader_DWM header = NetworkUtil.Deserialize<Data.HistHeader_DWM>(data.Frame, nPos);
                            nPos += Marshal.SizeOf(typeof(Data.HistHeader_DWM));

                            if (header.RecordCount > 0)
                            {
                                Data.HistRecord_DWM[] recs = NetworkUtil.DeserializeArray<Data.HistRecord_DWM>(data.Frame, header.RecordCount, nPos);
                                if (header.RecordCount > 0)
                                {
                                    string strTmp = header.ToString();
                                    strTmp += recs[0].ToString();
                                    strTmp += recs[header.RecordCount - 1].ToString();
                                    waiter.ResultData = strTmp;
                                    waiter.IsOK = true;
                                    waiter.SetComplete();

                                    return true;
                                }
                            }

                            waiter.ResultData = header.ToString();
                            waiter.IsOK = true;
                            waiter.SetComplete();
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
            return bRet;
        }

        public void SetHistHost(string sHost, System.Threading.CancellationTokenSource token = null)
        {
            DoSetHistHost(sHost);
        }
        /// <summary>
        /// Waits on the waiter that the KData_DWM reply or the timer completes, and returns "" on
        /// failure, empty data or a cancelled token; the token is checked only after the wait, so
        /// cancelling does not shorten it.
        /// </summary>
        public string QueryHist_SD(string sID, int nFreq, int nSD, int nED, System.Threading.CancellationTokenSource token = null)
        {
            string strRet = "";
            ResultWaiter waiter = DoHistData_SD(sID, nFreq, nSD, nED);
            waiter.WaitResult();
            if (!waiter.IsOK)
            {
                return strRet;
            }
            if (String.IsNullOrEmpty(waiter.ResultData))
            {
                return strRet;
            }

            if (token != null && token.IsCancellationRequested)
            {
                return strRet;
            }
            strRet = waiter.ResultData;
            return strRet;
        }
        #endregion

        #region Symbol Cache
        /// <summary>
        /// Requests the exchange list; the payload is type, format and request number only, and the
        /// Symbol_Data reply rebuilds m_arExchInfo, m_sExchIDs and the code maps.
        /// </summary>
        private ResultWaiter DoListAllExchanges()
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                
                ReqType eReqType = ReqType.Symbol_ListAllExchanges;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);

                waiter = this.GetRequestNumber(eReqType, "");
                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }   
        /// <summary>
        /// Same shape for root groups; the reply stores them, requests every root's sub groups and
        /// raises OnSymbolCacheInitFinish.
        /// </summary>
        private ResultWaiter DoListRootGroups()
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                
                ReqType eReqType = ReqType.Symbol_ListRootGroups;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);

                waiter = this.GetRequestNumber(eReqType, "");
                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }        
        /// <summary>
        /// The group ID is kept as the waiter's RequestParam so the reply can be filed under it in
        /// m_arSubGroupMap; it is also sent after the request number.
        /// </summary>
        private ResultWaiter DoListSubGroup(int nGroupID)
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                
                ReqType eReqType = ReqType.Symbol_ListSubGroup;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);
                
                waiter = this.GetRequestNumber(eReqType, nGroupID.ToString());
                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));
                data.AddRange(BitConverter.GetBytes(nGroupID));

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }
        /// <summary>
        /// RequestParam "type,groupID" lets the reply recover the group type; the payload adds the
        /// type and the group ID as a length plus ASCII text.
        /// </summary>
        private ResultWaiter DoListSubGroupID_GetChildren(int nGroupType, string sGroupID)
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                
                ReqType eReqType = ReqType.Symbol_ListSubGroup_GetChildren;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);

                string sReqParam = string.Format("{0},{1}", nGroupType, sGroupID);
                waiter = this.GetRequestNumber(eReqType, sReqParam);
                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));
                data.AddRange(BitConverter.GetBytes(nGroupType));
                data.AddRange(BitConverter.GetBytes(sGroupID.Length));
                data.AddRange(Encoding.ASCII.GetBytes(sGroupID));

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }
        /// <summary>
        /// Requests the symbol IDs of one group, laid out like DoListSubGroupID_GetChildren with
        /// the root group ID first; the reply text comes back whole in ResultData.
        /// </summary>
        private ResultWaiter DoGetGroupSymbolIDs(int nRootGroupID, string sGroupID)
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                
                ReqType eReqType = ReqType.Symbol_GetGroupSymbolIDs;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);
                string sReqParam = string.Format("{0},{1}", nRootGroupID, sGroupID);
                waiter = this.GetRequestNumber(eReqType, sReqParam);
                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));
                data.AddRange(BitConverter.GetBytes(nRootGroupID));
                data.AddRange(BitConverter.GetBytes(sGroupID.Length));
                data.AddRange(Encoding.ASCII.GetBytes(sGroupID));

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }
        /// <summary>
        /// Requests full symbol info for a comma-separated list of "symbol.code" IDs, sent as a
        /// length plus ASCII text. The reply stores every record in m_RTData, which is how
        /// GetRTItem later finds symbol info, and sets the array as ResultObj.
        /// </summary>
        private ResultWaiter DoFindSymbols(string sSymbolIDList)
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                
                ReqType eReqType = ReqType.Symbol_FindSymbols;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);
                
                waiter = this.GetRequestNumber(eReqType, sSymbolIDList);
                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));
                data.AddRange(BitConverter.GetBytes(sSymbolIDList.Length));
                data.AddRange(Encoding.ASCII.GetBytes(sSymbolIDList));

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }
        
        /// <summary>
        /// Keyword search: the keyword is encoded as Big5 or GB2312 according to GlobalData.IsBIG5
        /// and sent after the request number, maximum count and a zero integer, as a length plus
        /// bytes. Callers prefix the keyword with the exchange ID list, for example "1,2,5;ABC".
        /// </summary>
        private ResultWaiter DoSearchSymbols_SearchInfo(string sKeyword, int nMaxCount=200)
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                ReqType eReqType = ReqType.Symbol_SearchSymbols_SearchInfo;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);

                string sReqParam = string.Format("{0},{1}", sKeyword, nMaxCount);
                waiter = this.GetRequestNumber(eReqType, sReqParam);

                byte[] bufKeyword = null; 
                if (GlobalData.IsBIG5)
                {
                    bufKeyword = Encoding.GetEncoding("big5").GetBytes(sKeyword);
                }
                else
                {
                    bufKeyword = Encoding.GetEncoding("gb2312").GetBytes(sKeyword);
                }

                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));
                data.AddRange(BitConverter.GetBytes(nMaxCount));
                data.AddRange(BitConverter.GetBytes(0));
                data.AddRange(BitConverter.GetBytes(bufKeyword.Length));
                data.AddRange(bufKeyword);

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }
        /// <summary>
        /// Same layout as DoSearchSymbols_SearchInfo for the symbol-group search; the reply is a
        /// Data_SearchSymbols structure.
        /// </summary>
        private ResultWaiter DoSearchSymbols_SearchSymbolGroup(string sKeyword, int nMaxCount=300)
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                ReqType eReqType = ReqType.Symbol_SearchSymbols_SymbolGroup;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);
                
                string sReqParam = string.Format("{0};{1}", sKeyword, nMaxCount);
                waiter = this.GetRequestNumber(eReqType, sReqParam);

                byte[] bufKeyword = null;
                if (GlobalData.IsBIG5)
                {
                    bufKeyword = Encoding.GetEncoding("big5").GetBytes(sKeyword);
                }
                else
                {
                    bufKeyword = Encoding.GetEncoding("gb2312").GetBytes(sKeyword);
                }

                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));
                data.AddRange(BitConverter.GetBytes(nMaxCount));
                data.AddRange(BitConverter.GetBytes(0));
                data.AddRange(BitConverter.GetBytes(bufKeyword.Length));
                data.AddRange(bufKeyword);

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }
        /// <summary>
        /// Exact search: the symbol and the exchange ID list are encoded with the same Big5 or
        /// GB2312 choice, and the body is the encoded concatenation with the exchange IDs first.
        /// </summary>
        private ResultWaiter DoSearchSymbols_SearchExactSymbol(string sSymbolID, string sExchIDs)
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                ReqType eReqType = ReqType.Symbol_SearchExactSymbol_V2;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);

                string sReqParam = sExchIDs + sSymbolID; ;
                waiter = this.GetRequestNumber(eReqType, sReqParam);

                byte[] bufExchIDs = null;
                if (GlobalData.IsBIG5)
                {
                    bufExchIDs = Encoding.GetEncoding("big5").GetBytes(sExchIDs); 
                }
                else
                {
                    bufExchIDs = Encoding.GetEncoding("gb2312").GetBytes(sExchIDs); 
                }

                byte[] bufSymbolID = null;
                if (GlobalData.IsBIG5)
                {
                    bufSymbolID = Encoding.GetEncoding("big5").GetBytes(sSymbolID); 
                }
                else
                {
                    bufSymbolID = Encoding.GetEncoding("gb2312").GetBytes(sSymbolID);
                }

                byte[] bufReqParam = null;
                if (GlobalData.IsBIG5)
                {
                    bufReqParam = Encoding.GetEncoding("big5").GetBytes(sReqParam);
                }
                else
                {
                    bufReqParam = Encoding.GetEncoding("gb2312").GetBytes(sReqParam);
                }

                // The two lengths are written symbol first, although the body puts the exchange
                // IDs first. Example: exchanges "1,2" and symbol "ABCD" give lengths 4 and 3, then
                // the bytes of "1,2ABCD".
                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));
                data.AddRange(BitConverter.GetBytes(bufSymbolID.Length));
                data.AddRange(BitConverter.GetBytes(bufExchIDs.Length));
                data.AddRange(bufReqParam);

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }
        /// <summary>
        /// Macro industry query: four lengths, then the concatenated bytes of group, sub group 1, 2
        /// and 3 in that order. Example: "A", "", "B", "" give lengths 1, 0, 1, 0 and the body
        /// "AB".
        /// </summary>
        private ResultWaiter DoGetMacroIndustry(string sGroupID, string sSubGroup1, string sSubGroup2, string sSubGroup3)
        {
            ResultWaiter waiter = null;
            try
            {
                List<byte> data = new List<byte>();
                ReqType eReqType = ReqType.Symbol_GetMacroIndustry;
                data.AddRange(BitConverter.GetBytes((int)eReqType));
                data.AddRange(_FormatType);

                string sReqParam = sGroupID + sSubGroup1 + sSubGroup2 + sSubGroup3; ;
                waiter = this.GetRequestNumber(eReqType, sReqParam);

                byte[] bufGroupID = null;
                if (GlobalData.IsBIG5)
                {
                    bufGroupID = Encoding.GetEncoding("big5").GetBytes(sGroupID);
                }
                else
                {
                    bufGroupID = Encoding.GetEncoding("gb2312").GetBytes(sGroupID);
                }

                byte[] bufSubGroup1 = null;
                if (GlobalData.IsBIG5)
                {
                    bufSubGroup1 = Encoding.GetEncoding("big5").GetBytes(sSubGroup1);
                }
                else
                {
                    bufSubGroup1 = Encoding.GetEncoding("gb2312").GetBytes(sSubGroup1);
                }

                byte[] bufSubGroup2 = null;
                if (GlobalData.IsBIG5)
                {
                    bufSubGroup2 = Encoding.GetEncoding("big5").GetBytes(sSubGroup2);
                }
                else
                {
                    bufSubGroup2 = Encoding.GetEncoding("gb2312").GetBytes(sSubGroup2);
                }


                byte[] bufSubGroup3 = null;
                if (GlobalData.IsBIG5)
                {
                    bufSubGroup3 = Encoding.GetEncoding("big5").GetBytes(sSubGroup3);
                }
                else
                {
                    bufSubGroup3 = Encoding.GetEncoding("gb2312").GetBytes(sSubGroup3);
                }

                byte[] bufReqParam = null;
                if (GlobalData.IsBIG5)
                {
                    bufReqParam = Encoding.GetEncoding("big5").GetBytes(sReqParam);
                }
                else
                {
                    bufReqParam = Encoding.GetEncoding("gb2312").GetBytes(sReqParam);
                }

                data.AddRange(BitConverter.GetBytes(waiter.RequestNumber));
                data.AddRange(BitConverter.GetBytes(bufGroupID.Length));
                data.AddRange(BitConverter.GetBytes(bufSubGroup1.Length));
                data.AddRange(BitConverter.GetBytes(bufSubGroup2.Length));
                data.AddRange(BitConverter.GetBytes(bufSubGroup3.Length));
                data.AddRange(bufReqParam);

                waiter.IsOK = SendFrame(MakeFrame(data));
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return waiter;
        }

        /// <summary>
        /// Symbol_Progress carries a request number and a two-byte percentage; the pending entry is
        /// dropped and the value is reported as text, with 100 reported as finished and followed by
        /// the exchange and root-group requests. Symbol_Data carries a request number and a result
        /// code, and its body is decoded according to the request type stored in the waiter,
        /// because the reply does not say which request it answers.
        /// </summary>
        private bool DoParseFrame_SymbolCache(FrameData data, ref int nPos, RespType eRespType)
        {
            bool bRet = false;
            try
            {
                switch (eRespType)
                {
                    case RespType.Symbol_Progress:
                        {
                            int nReqNum = BitConverter.ToInt32(data.Frame, nPos); nPos += 4;
                            int nPerc = BitConverter.ToInt16(data.Frame, nPos); nPos += 2;

                            FinishRequestNumber(nReqNum, false);

                            if (nPerc == 100)
                            {//Initialize 完成
                                FireStatusLabelUpdate("Init OK");

                                DoListAllExchanges();
                                DoListRootGroups();
                            }
                            else
                            {
                                FireStatusLabelUpdate(string.Format("{0}%", nPerc));
                            }
                            bRet = true;
                        }
                        break;
                    case RespType.Symbol_Data:
                        {
                            int nReqNum = BitConverter.ToInt32(data.Frame, nPos);
                            nPos += 4;
                            int nResult = BitConverter.ToInt32(data.Frame, nPos);
                            nPos += 4;

                            ResultWaiter waiter = FinishRequestNumber(nReqNum);
                            if (waiter.reqType == ReqType.Unknown)
                            {
                                return bRet;
                            }

                            bRet = this.PraseSymbolCacheData(waiter, data.Frame, nPos, data.FrameSize);

                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
            return bRet;
        }
        /// <summary>
        /// Dispatches on the original request type; nStartIdx points past the request number and
        /// result code, and frameSize marks the end of the payload. Returns true whenever decoding
        /// does not throw, including request types that have no case here.
        /// </summary>
        private bool PraseSymbolCacheData(ResultWaiter waiter, byte[] frame, int nStartIdx, int frameSize)
        {
            bool bRet = false;

            int nPos = nStartIdx;
            try
            {
                ReqType eReqType = (ReqType)waiter.reqType;
                switch (eReqType)
                {
                    case ReqType.Symbol_ListAllExchanges:
                        {
                            int nRecordCount = BitConverter.ToInt32(frame, nPos);
                            nPos += 4;
                            // A count with no bytes after it, meaning the payload ends right after
                            // the count, leaves the cache unchanged.
                            if (nPos != frameSize)
                            {
                                ExchInfo[] arExchInfo = NetworkUtil.DeserializeArray<ExchInfo>(frame, nRecordCount, nPos);
                                if (arExchInfo.Length > 0)
                                {
                                    // The array, the ID list and the maps are updated together
                                    // under the write lock; for example, exchanges 1, 2 and 5 give
                                    // m_sExchIDs "1,2,5".
                                    this.m_rwLock.EnterWriteLock();
                                    try
                                    {
                                        this.m_arExchInfo = arExchInfo;
                                        this.m_sExchIDs = "";
                                        foreach (var info in this.m_arExchInfo)
                                        {
                                            if (this.m_sExchIDs.Length == 0)
                                            {
                                                this.m_sExchIDs += info.nExchID;
                                            }
                                            else
                                            {
                                                this.m_sExchIDs += "," + info.nExchID;
                                            }

                                        }

                                        for (int i = 0; i < arExchInfo.Length; i++)
                                        {
                                            // TryAdd keeps the first code seen for an ID and the
                                            // first ID seen for a code, so a later exchange list
                                            // does not change existing mappings.
                                            this.m_mapExchID2ExchCode.TryAdd(arExchInfo[i].nExchID, arExchInfo[i].sCode);
                                            this.m_mapExchCode2ExchID.TryAdd(arExchInfo[i].sCode, arExchInfo[i].nExchID);
                                        }
                                    }
                                    finally
                                    {
                                        this.m_rwLock.ExitWriteLock();
                                    }
                                    FireOnDataRecvUpdate(string.Format("Recv ExchCnt={0}", nRecordCount));
                                }
                            }
                        }
                        break;
                    case ReqType.Symbol_ListRootGroups:
                        {
                            int nRecordCount = BitConverter.ToInt32(frame, nPos);
                            nPos += 4;
                            GroupFields[] arGF = NetworkUtil.DeserializeArray<GroupFields>(frame, nRecordCount, nPos);
                            if (arGF.Length > 0)
                            {
                                this.m_rwLock.EnterWriteLock();
                                this.m_arRootGroups = arGF;
                                this.m_rwLock.ExitWriteLock();
                                FireOnDataRecvUpdate(string.Format("Recv RootGroups"));
                            }

                            // Every root group ID must parse as an integer; a non-numeric one
                            // throws, stops the remaining sub-group requests and skips
                            // OnSymbolCacheInitFinish, and the outer catch logs it.
                            this.m_rwLock.EnterReadLock();
                            try
                            {
                                foreach (var gf in arGF)
                                {
                                    this.DoListSubGroup(int.Parse(gf.sGroupID));
                                }
                            }
                            finally
                            {
                                this.m_rwLock.ExitReadLock();
                            }

                            //------------------------
                            if(OnSymbolCacheInitFinish!=null)
                            {
                                // Raised as soon as the sub-group requests are sent, before their
                                // replies arrive, so GetMainGroup can still return null at this
                                // point.
                                OnSymbolCacheInitFinish();
                            }
                        }
                        break;
                    case ReqType.Symbol_ListSubGroup:
                        {
                            int nRecordCount = BitConverter.ToInt32(frame, nPos);
                            nPos += 4;

                            int nGroupID;
                            // The group ID comes back from RequestParam; a value that cannot be
                            // parsed files the groups under -1.
                            if (!int.TryParse(waiter.RequestParam, out nGroupID))
                            {
                                nGroupID = -1;
                            }

                            GroupFields[] arGF = NetworkUtil.DeserializeArray<GroupFields>(frame, nRecordCount, nPos);
                            if (arGF.Length > 0)
                            {
                                this.m_rwLock.EnterWriteLock();
                                try
                                {
                                    if (!this.m_arSubGroupMap.ContainsKey(nGroupID))
                                    {
                                        this.m_arSubGroupMap.Add(nGroupID, null);
                                    }
                                    this.m_arSubGroupMap[nGroupID] = arGF;
                                }
                                catch (Exception e)
                                {
                                    GlobalData.LogException(e);
                                }
                                finally
                                {
                                    this.m_rwLock.ExitWriteLock();
                                }
                                FireOnDataRecvUpdate(string.Format("Recv GroupID={0}", nGroupID));
                            }
                        }
                        break;
                    case ReqType.Symbol_ListSubGroupID:
                        {
                            // Sub-group ID replies and group symbol ID replies are plain ASCII
                            // filling the rest of the payload; an empty body marks the waiter
                            // failed.
                            int nLen = frameSize - nPos;
                            if (nLen > 0)
                            {
                                String IDStr = Encoding.ASCII.GetString(frame, nPos, nLen);
                                waiter.IsOK = true;
                                waiter.ResultData = IDStr;
                            }
                            else
                            {
                                waiter.IsOK = false;
                            }
                            waiter.SetComplete();
                        }
                        break;
                    case ReqType.Symbol_ListSubGroup_GetChildren:
                        {
                            int nRecordCount = BitConverter.ToInt32(frame, nPos);
                            nPos += 4;

                            // RequestParam holds "type,groupID", and the type is used only in the
                            // status message. IsOK is not set in this case, so it still holds the
                            // send result from the request.
                            string[] arParam = waiter.RequestParam.Split(',');
                            int nType;
                            if (!int.TryParse(arParam[0], out nType))
                            {
                                nType = -1;
                            }
                            string sGroupName = arParam[1];

                            GroupFields[] arGF = NetworkUtil.DeserializeArray<GroupFields>(frame, nRecordCount, nPos);
                            waiter.ResultObj = arGF;
                            waiter.SetComplete();
                            if (arGF.Length > 0)
                            {
                                FireOnDataRecvUpdate(string.Format("Recv GroupID={0}", nType));
                            }
                        }
                        break;
                    case ReqType.Symbol_GetGroupSymbolIDs:
                        {
                            int nLen = frameSize - nPos;
                            if (nLen > 0)
                            {
                                String IDStr = Encoding.ASCII.GetString(frame, nPos, nLen);
                                waiter.IsOK = true;
                                waiter.ResultData = IDStr;
                            }
                            else
                            {
                                waiter.IsOK = false;
                            }
                            waiter.SetComplete();
                        }
                        break;
                    case ReqType.Symbol_FindSymbols:
                        {
                            int nRecordCount = BitConverter.ToInt32(frame, nPos);
                            nPos += 4;

                            SymbolInfo_QuoteFields[] arSI = null;
                            // With a zero count ResultObj stays null, which WaitSymbolInfo and
                            // QuerySymbolIDs treat as not found.
                            if (nRecordCount > 0)
                            {
                                arSI = NetworkUtil.DeserializeArray<SymbolInfo_QuoteFields>(frame, nRecordCount, nPos);
                                try
                                {
                                    for (int i = 0; i < arSI.Length; i++)
                                    {
                                        this.m_RTData.SetSymbolInfo(ref arSI[i]);
                                    }
                                }
                                finally
                                {
                                    // Set in finally so the caller still gets the array even if
                                    // storing one record in m_RTData throws.
                                    waiter.ResultObj = arSI;
                                }
                            }

                            waiter.SetComplete();
                            if (arSI != null && arSI.Length > 0)
                            {
                                FireOnDataRecvUpdate(string.Format("Recv SymInfo={0}", nRecordCount));
                            }
                        }
                        break;
                    case ReqType.Symbol_SearchSymbols_SearchInfo:
                        {
                            int nRecordCount = BitConverter.ToInt32(frame, nPos);
                            nPos += 4;

                            SearchInfo[] arSI = null;
                            if (nRecordCount > 0)
                            {
                                arSI = NetworkUtil.DeserializeArray<SearchInfo>(frame, nRecordCount, nPos);
                                waiter.ResultObj = arSI;
                            }

                            waiter.SetComplete();
                            if (arSI != null && arSI.Length > 0)
                            {
                                FireOnDataRecvUpdate(string.Format("Recv Search={0}", nRecordCount));
                            }
                        }
                        break;
                    case ReqType.Symbol_SearchSymbols_SymbolGroup:
                        {
                            // Body: symbol-group count, ID-name pair count and an unsigned data
                            // length, then that many bytes decoded with Encoding.Default; a length
                            // above Int32.MaxValue makes Convert.ToInt32 throw, and the waiter is
                            // then completed by the timer.
                            Data_SearchSymbols data;
                            data.nSymbolGroupCount = BitConverter.ToInt32(frame, nPos);
                            nPos += 4;
                            data.nGroupIDNamePairCount = BitConverter.ToInt32(frame, nPos);
                            nPos += 4;
                            data.lDataLen = BitConverter.ToUInt32(frame, nPos);
                            int nLen = Convert.ToInt32(data.lDataLen);
                            nPos += 4;
                            data.sData = Encoding.Default.GetString(frame, nPos, nLen);

                            waiter.ResultObj = data;
                            waiter.SetComplete();


                        }
                        break;
                    case ReqType.Symbol_SearchExactSymbol_V2:
                        {
                            // A body with no bytes means no match and gives a null result.
                            if (nPos == frameSize)
                            {
                                waiter.ResultObj = null;
                                waiter.SetComplete();
                            }
                            else
                            {
                                string sRet = Encoding.Default.GetString(frame, nPos, frameSize - nPos);

                                waiter.ResultObj = sRet;
                                waiter.SetComplete();
                            }
                        }
                        break;
                    case ReqType.Symbol_GetMacroIndustry:
                        {
                            // The reply text is decoded with the same Big5 or GB2312 choice as the
                            // request; an empty body completes the waiter with ResultData unset.
                            int nLen = frameSize - nPos;
                            if (nLen > 0)
                            {
                                string IDStr = "";
                                if (GlobalData.IsBIG5)
                                {
                                    IDStr = Encoding.GetEncoding("big5").GetString(frame, nPos, nLen);
                                }
                                else
                                {
                                    IDStr = Encoding.GetEncoding("gb2312").GetString(frame, nPos, nLen);
                                }
                                waiter.IsOK = true;
                                waiter.ResultData = IDStr;
                            }
                            waiter.SetComplete();
                        }
                        break;
                }

                bRet = true;
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }

        #region Create ReadOnly
        /// <summary>
        /// Returns the cached array itself, read under the read lock, so callers receive the same
        /// array the cache holds.
        /// </summary>
        public ExchInfo[] GetAllExchangeInfo()
        {
            ExchInfo[] arExchInfo = null;

            this.m_rwLock.EnterReadLock();
            try
            {
                arExchInfo = this.m_arExchInfo;
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            finally
            {
                this.m_rwLock.ExitReadLock();
            }

            return arExchInfo;
        }
        /// <summary>
        /// Empty until the first exchange list arrives.
        /// </summary>
        public string GetAllExchangeIDs()
        {
            return m_sExchIDs;
        }      
        /// <summary>
        /// Returns the sub groups filed under root group ID nType (1 by default), or null when that
        /// root's sub-group reply has not arrived yet; the early return inside try still releases
        /// the read lock in finally.
        /// </summary>
        public GroupFields[] GetMainGroup(int nType = 1)
        {
            GroupFields[] arGF = null;
            this.m_rwLock.EnterReadLock();
            try
            {
                if (!this.m_arSubGroupMap.ContainsKey(nType))
                {
                    return null;
                }

                arGF = this.m_arSubGroupMap[nType];
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            finally
            {
                this.m_rwLock.ExitReadLock();
            }            
            return arGF;
        }
        #endregion
        /// <summary>
        /// QueryListSubGroupID
        /// </summary>
        /// <returns></returns>
        public GroupFields[] QueryListSubGroupID(int nGroupType, string sGroupID, System.Threading.CancellationTokenSource token = null)
        {
            // Waits for the GetChildren reply and returns its groups, or null on a send failure, a
            // timeout, a cancelled token or an empty result.
            GroupFields[] arRet = null;
            ResultWaiter waiter = DoListSubGroupID_GetChildren(nGroupType, sGroupID);
            waiter.WaitResult();

            if (!waiter.IsOK)
            {
                return arRet;
            }

            if (waiter.ResultObj == null)
            {
                return arRet;
            }

            if (token != null && token.IsCancellationRequested)
            {
                return arRet;
            }

            GroupFields[] temp = waiter.ResultObj as GroupFields[];
            if (temp == null || temp.Length==0)
            {
                return arRet;
            }
            arRet = temp;

            return arRet;
        }
        /// <summary>
        /// QueryGroupSymbolIDs
        /// </summary>
        /// <param name="nGroupID"></param>
        /// <returns></returns>
        public string QueryGroupSymbolIDs(int nGroupID, string sGroupID, System.Threading.CancellationTokenSource token = null)
        {
            // Waits for the group symbol ID reply and returns its text, or "" on failure, empty
            // text or a cancelled token.
            string strRet = "";
            ResultWaiter waiter = DoGetGroupSymbolIDs(nGroupID, sGroupID);
            waiter.WaitResult();
            if (!waiter.IsOK)
            {
                return strRet;
            }
            if (String.IsNullOrEmpty(waiter.ResultData))
            {
                return strRet;
            }

            if (token != null && token.IsCancellationRequested)
            {
                return strRet;
            }
            strRet = waiter.ResultData;
            return strRet;
        }
        /// <summary>
        /// 查詢完整商品標的資訊，含及時資訊
        /// </summary>
        public bool WaitSymbolInfo(string sFullID, int nTimeout=1)
        {
            // Sends DoFindSymbols for the given "symbol.code" IDs and waits with nTimeout; it
            // returns true only when the reply carried at least one record, and those records are
            // then already in m_RTData, so a following GetRTItem can find them.
            bool bRet = false;
            try
            {
                ResultWaiter waiter = DoFindSymbols(sFullID);
                waiter.WaitResult(nTimeout);
                if (!waiter.IsOK)
                {
                    return bRet;
                }
                if (waiter.ResultObj == null)
                {
                    return bRet;
                }
                bRet = true;
            }
            catch (Exception e)
            {
                GlobalData.LogException(e);
            }
            return bRet;
        }
        /// <summary>
        /// 查詢完整商品標的資訊，含及時資訊
        /// </summary>
        /// <param name="sIDList"></param>
        /// <returns></returns>
        public SymbolInfo_QuoteFields[] QuerySymbolIDs(string sIDList, System.Threading.CancellationTokenSource token = null)
        {
            // Same request as WaitSymbolInfo with the default wait; returns the records, or null
            // on failure, no records or a cancelled token.
            SymbolInfo_QuoteFields[] arSI = null;
            ResultWaiter waiter = DoFindSymbols(sIDList);
            waiter.WaitResult();
            if (!waiter.IsOK)
            {
                return arSI;
            }
            if (waiter.ResultObj == null)
            {
                return arSI;
            }

            if (token != null && token.IsCancellationRequested)
            {
                return arSI;
            }
            SymbolInfo_QuoteFields[] temp = waiter.ResultObj as SymbolInfo_QuoteFields[];
            if (temp == null || temp.Length == 0)
            {
                return arSI;
            }
            arSI = temp;

            return arSI;
        }
        /// <summary>
        /// Returns null until the exchange list has arrived, because the keyword is sent prefixed
        /// with m_sExchIDs. It waits with 2 and looks only at ResultObj, not IsOK.
        /// </summary>
        public SearchInfo[] QuerySearchSymbol(string sKeyword, int nMaxCount=200, System.Threading.CancellationTokenSource token = null)
        {
            SearchInfo[] arRet = null;
            if (this.m_sExchIDs.Length == 0)
            {
                return arRet;
            }
            string sKeywordRT = m_sExchIDs + ";" + sKeyword;
            ResultWaiter waiter = DoSearchSymbols_SearchInfo(sKeywordRT, nMaxCount);
            waiter.WaitResult(2);
            if (waiter.ResultObj == null)
            {
                return arRet;
            }

            if (token != null && token.IsCancellationRequested)
            {
                return arRet;
            }
            SearchInfo[] temp = waiter.ResultObj as SearchInfo[];
            if (temp == null || temp.Length == 0)
            {
                return arRet;
            }
            arRet = temp;

            return arRet;
        }
        /// <summary>
        /// Starts from a zeroed result that is returned on any miss, waits with 10, and unboxes the
        /// reply's structure as it is.
        /// </summary>
        public Data_SearchSymbols QuerySearchSymbolGroup(string sKeyword, int nMaxCount, System.Threading.CancellationTokenSource token = null)
        {
            Data_SearchSymbols retData;
            retData.nSymbolGroupCount = 0;
            retData.nGroupIDNamePairCount = 0;
            retData.lDataLen = 0;
            retData.sData = null;

            if (this.m_sExchIDs.Length == 0)
            {
                return retData;
            }
            string sKeywordRT = m_sExchIDs + ";" + sKeyword;
            ResultWaiter waiter = DoSearchSymbols_SearchSymbolGroup(sKeywordRT, nMaxCount);
            waiter.WaitResult(10);
            if (waiter.ResultObj == null)
            {
                return retData;
            }

            if (token != null && token.IsCancellationRequested)
            {
                return retData;
            }

            retData = (Data_SearchSymbols)waiter.ResultObj;

            return retData;
        }
        /// <summary>
        /// Sends the keyword and m_sExchIDs as separate fields; returns null before the exchange
        /// list arrives or when the reply body is empty.
        /// </summary>
        public string QueryExactSearchSymbol(string sKeyword)
        {
            string sRet = null;
            if (this.m_sExchIDs.Length == 0)
            {
                return sRet;
            }
            string sKeywordRT = sKeyword;
            ResultWaiter waiter = DoSearchSymbols_SearchExactSymbol(sKeywordRT, m_sExchIDs);
            waiter.WaitResult(2);
            if (waiter.ResultObj == null)
            {
                return sRet;
            }

            sRet = waiter.ResultObj as string;

            return sRet;
        }
        /// <summary>
        /// Asks the engine for the login key and waits with 30. On failure or empty text, the user
        /// ID and key go back to their initial values; otherwise the key is replaced. When the key
        /// has more than two ';'-separated fields, the second becomes the user ID, for example
        /// "a;b;c" sets it to "b".
        /// </summary>
        public string QueryJDKey()
        {
            ResultWaiter waiter = DoGetJDKey();
            waiter.WaitResult(30);
            if (!waiter.IsOK || String.IsNullOrEmpty(waiter.ResultData))
            {
                m_sFakeUserID = "DEMOUSER";
                m_sFakeJDKey = "JDKEY_PLACEHOLDER";
            }
            else
            {
                m_sFakeJDKey = waiter.ResultData;
            }

            string[] arKeyFields = m_sFakeJDKey.Split(';');

            if (arKeyFields.Length>2)
            {
                m_sFakeUserID = arKeyFields[1];
            }

            return m_sFakeJDKey;
        }

        /// <summary>
        /// 查詢巨觀產業摘要
        /// </summary>
        public string QueryMacroIndustryInfo(string sGroupID="", string sSubGroup1="", string sSubGroup2="", string sSubGroup3="", System.Threading.CancellationTokenSource token = null)
        {
            // Waits with 10 for the macro industry reply and returns its text, or "" on failure,
            // empty text or a cancelled token.
            string strRet = "";
            ResultWaiter waiter = DoGetMacroIndustry(sGroupID, sSubGroup1, sSubGroup2, sSubGroup3);
            waiter.WaitResult(10);
            if (!waiter.IsOK)
            {
                return strRet;
            }
            if (String.IsNullOrEmpty(waiter.ResultData))
            {
                return strRet;
            }

            if (token != null && token.IsCancellationRequested)
            {
                return strRet;
            }
            strRet = waiter.ResultData;
            return strRet;
        }


        /// <summary>
        /// Returns "" for an exchange ID not present in the last exchange list.
        /// </summary>
        public string TransExchID2ExchCode(int nExchID)
        {
            if (this.m_mapExchID2ExchCode.ContainsKey(nExchID))
            {
                return this.m_mapExchID2ExchCode[nExchID];
            }
            return "";
        }
        /// <summary>
        /// Returns -1 for an unknown code; Trans_DBID2RTID checks for that value.
        /// </summary>
        public int TransExchCode2ExchID(string sExchCode)
        {
            if (this.m_mapExchCode2ExchID.ContainsKey(sExchCode))
            {
                return this.m_mapExchCode2ExchID[sExchCode];
            }
            return -1;
        }
        /// <summary>
        /// Converts "symbol.code" to "symbol,exchangeID" by position: the last two characters are
        /// taken as the exchange code and the character before them is dropped as the separator.
        /// Example: "ABCD.XY" gives keyword "ABCD" and code "XY", then "ABCD,7" if XY maps to 7.
        /// IDs shorter than four characters, or with an unknown code, give "".
        /// </summary>
        public string Trans_DBID2RTID(string sFullID)
        {
            if (sFullID.Length < 4)
            {
                return "";
            }

            string sKeyWord = sFullID.Substring(0, sFullID.Length - 3);
            string sExchCode = sFullID.Substring(sFullID.Length - 2, 2);

            int nExchID = TransExchCode2ExchID(sExchCode);
            if (nExchID == -1)
            {
                return "";
            }

            return string.Format("{0},{1}", sKeyWord, nExchID);
        }
        /// <summary>
        /// Converts "symbol,exchangeID" back by splitting at the last comma, so a symbol containing
        /// commas survives; for example "ABCD,7" gives "ABCD.XY". Codes of any length are produced
        /// here, but Trans_DBID2RTID reads back only two-character codes.
        /// </summary>
        public string Trans_RTID2DBID(string sFullID)
        {
            if (sFullID.Length < 4)
            {
                return "";
            }

            int nSplitIdx = sFullID.LastIndexOf(',');
            if (nSplitIdx == -1)
            {
                return "";
            }

            string sKeyWord = sFullID.Substring(0, nSplitIdx);
            int nExchID;
            if (!int.TryParse(sFullID.Substring(nSplitIdx + 1, sFullID.Length - nSplitIdx - 1), out nExchID))
            {
                return "";
            }
            string sExchCode = TransExchID2ExchCode(nExchID);
            if (String.IsNullOrEmpty(sExchCode))
            {
                return "";
            }


            return string.Format("{0}.{1}", sKeyWord, sExchCode);
        }

        #endregion




    }
}
