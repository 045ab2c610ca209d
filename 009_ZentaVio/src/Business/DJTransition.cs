/*
 * Holds the parameters and result counters of a file-conversion run, plus a base class whose
 * virtual hooks subclasses override to perform it. Init stores a DJTransitionConfig. When that
 * config's RetryCount is zero, Init fills it from the retryCount value under the Db node of the
 * XML configuration. TransitionConnectionRetry calls Transition once, then repeats it while the
 * DJTranstionResult reports a connection error and retries remain. The begin, delete, error and
 * end hooks each format one line and hand it to LogInfoMessage under LogName; TransitionBegin and
 * TransitionEnd read the file named in the stored config, so Init must run before them.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Web;
using System.Net;
using System.Configuration.Install;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Messaging;
using System.Security.Cryptography;
using ZentaVio.Business;

namespace ZentaVio.Business
{
    /// <summary>
    /// 執行結果
    /// </summary>
    public class DJTranstionResult
    {

        /// <summary>
        /// Counters default to zero; this class only holds them, and no method in it updates them.
        /// </summary>
        public int InsertOK
        {
            get;
            set;
        }
        /// <summary>
        /// 執行結果 - 更新成功筆數
        /// </summary>
        public int UpdateOK
        {
            get;
            set;
        }
        /// <summary>
        /// 執行結果 - 刪除成功筆數
        /// </summary>
        public int DeleteOK
        {
            get;
            set;
        }
        /// <summary>
        /// 執行結果 - 新增失敗筆數
        /// </summary>
        public int InsertError
        {
            get;
            set;
        }
        /// <summary>
        /// 執行結果 - 更新失敗筆數
        /// </summary>
        public int UpdateError
        {
            get;
            set;
        }
        /// <summary>
        /// 執行結果 - 刪除失敗筆數
        /// </summary>
        public int DeleteError
        {
            get;
            set;
        }

        /// <summary>
        /// 連線失敗
        /// </summary>
        public bool IsConnectError
        {
            // Read by DJTransition.IsConnectionError; while it is true and retries remain,
            // TransitionConnectionRetry runs Transition again.
            get;
            set;
        }

    }

    /// <summary>
    /// 轉檔參數
    /// </summary>
    public class DJTransitionConfig
    {
        /// <summary>
        /// Transition Type
        /// </summary>
        public string Type = string.Empty;

        /// <summary>
        /// Transition Mode
        /// </summary>
        public string Mode = string.Empty;

        /// <summary>
        /// Branch id
        /// </summary>
        public string Bid = string.Empty;

        /// <summary>
        /// Area id
        /// </summary>
        public string Aid = string.Empty;

        /// <summary>
        /// 日期
        /// </summary>
        public string Date = string.Empty;

        /// <summary>
        /// 轉檔的檔案名稱
        /// </summary>
        public string FileName = string.Empty;

        /// <summary>
        /// KIND
        /// </summary>
        public string Kind = string.Empty;

        /// <summary>
        /// 資料筆數
        /// </summary>
        public string Count = string.Empty;

        /// <summary>
        /// 程式版本
        /// </summary>
        public string Version = string.Empty;

        /// <summary>
        /// Cookie
        /// </summary>
        public string Cookie = string.Empty;

        /// <summary>
        /// FieldTerminator
        /// </summary>
        public string FieldTerminator = string.Empty;

        /// <summary>
        /// 市場別 - 如果不為空值則代表刪除該支庫該市場的所有資料後再進行轉檔
        /// </summary>
        public string Market = string.Empty;

        /// <summary>
        /// 刪除所有支庫的資料後再進行轉檔
        /// </summary>
        public string ClearAll = string.Empty;

        /// <summary>
        /// 時序代碼
        /// </summary>
        public string TT = string.Empty;

        /// <summary>
        /// 連線異常時重試的次數
        /// </summary>
        public int RetryCount = 0;

        /// <summary>
        /// Copies every field one by one into a new instance; all fields are strings or an int, so
        /// assigning a field on the copy leaves the original unchanged.
        /// </summary>
        public DJTransitionConfig Clone()
        {
            DJTransitionConfig newObj = new DJTransitionConfig();
            newObj.Type = this.Type;
            newObj.Mode = this.Mode;
            newObj.Bid = this.Bid;
            newObj.Aid = this.Aid;
            newObj.Date = this.Date;
            newObj.FileName = this.FileName;
            newObj.Kind = this.Kind;
            newObj.Count = this.Count;
            newObj.Version = this.Version;
            newObj.Cookie = this.Cookie;
            newObj.FieldTerminator = this.FieldTerminator;
            newObj.Market = this.Market;
            newObj.ClearAll = this.ClearAll;
            newObj.TT = this.TT;
            newObj.RetryCount = this.RetryCount;

            return newObj;
        }

    }

    /// <summary>
    /// 轉檔主角
    /// 
    /// DJTransition 運作的流程順序為: 
    ///   */ Usage()
    ///   */ Init( string args[] )
    ///   */ Transition()
    ///      > TransitionBegin()
    ///      > TransitionDelete () - 會印出 N 次
    ///      > TransitionError () - 會印出 N 次
    ///      > TransitionEnd ()
    ///   */ 結束程式
    /// </summary>
    public class DJTransition
    {

        #region Config 設定

        /// <summary>
        /// 設定檔
        /// </summary>
        private DJXmlConfig m_config = new DJXmlConfig();

        /// <summary>
        /// Log Category Name
        /// </summary>
        public string LogName { get; set; }

        /// <summary>
        /// 組態設定
        /// </summary>
        public DJXmlConfig Config
        {
            // The backing field is created with the instance and has no setter, so this getter
            // never returns null; Init reads ConfNode from it.
            get { return m_config; }
        }

        /// <summary>
        /// 轉檔參數
        /// </summary>
        private DJTransitionConfig m_transitionConfig = null;

        /// <summary>
        /// Holds the same object passed to Init(DJTransitionConfig); TransitionBegin, TransitionEnd
        /// and TransitionConnectionRetry read it directly, so it must be set before they run.
        /// </summary>
        public DJTransitionConfig TransitionConfig
        {
            get
            {
                return m_transitionConfig;
            }
            set
            {
                m_transitionConfig = value;
            }
        }
        #endregion

        #region 執行結果

        /// <summary>
        /// 執行結果
        /// </summary>
        private DJTranstionResult m_transitionResult = null;

        /// <summary>
        /// Null until assigned; IsConnectionError treats null as no connection error, and
        /// TransitionConnectionRetry resets it to null before each repeat so the next Transition
        /// call starts with no result.
        /// </summary>
        public DJTranstionResult TransitionResult
        {
            get
            {
                return m_transitionResult;
            }
            set
            {
                m_transitionResult = value;
            }
        }

        #endregion

        #region 支庫介面操作相關資料

        /// <summary>
        /// 支庫管理員
        /// </summary>
        private DJBranchManager m_branch = null;

        /// <summary>
        /// 支庫管理員
        /// </summary>
        public DJBranchManager BranchManager
        {
            get
            {
                return m_branch;
            }
            set
            {
                // The assigned value is stored as given, and until the first set the getter
                // returns null.
                m_branch = value;
            }
        }
        #endregion

        #region 轉檔方法
        /// <summary>
        /// 轉檔使用說明
        /// </summary>
        public virtual void Usage()
        {
        }

        /// <summary>
        /// 轉檔初始化
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public virtual int Init(string[] args)
        {
            // The base version ignores args and returns 1.
            return 1;
        }

        /// <summary>
        /// 轉檔初始化
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public virtual int Init(DJTransitionConfig config)
        {
            // Returns 1 on every path; a missing Db node only leaves RetryCount as the caller gave
            // it.
            int iReturn = 1;
            // Stores the reference, not a copy, so the RetryCount update below is also seen
            // through the caller's object.
            m_transitionConfig = config;

            XmlNode DbNode = null;
            XmlNode ConfNode = this.Config.ConfNode;
            // The leading // searches the whole document for a Config element with a Db child, not
            // only from the root.
            DbNode = ConfNode.SelectSingleNode("//Config/Db");
            if (DbNode != null)
            {
                // A nonzero RetryCount from the caller is kept; only zero is replaced by the value
                // read from the Db node's retryCount.
                if (config.RetryCount == 0)
                {
                    config.RetryCount = FenroDex.GetDataValueInt(DbNode, "retryCount", "0");
                }
            }

            return iReturn;
        }

        /// <summary>
        /// 進行資料轉檔
        /// </summary>
        public virtual void Transition()
        {
        }

        #endregion

        #region Transition 轉檔事件進行的過程

        /// <summary>
        /// 開始進行轉檔
        /// </summary>
        /// <returns></returns>
        public virtual int TransitionBegin()
        {
            // Returns 1 only when the configured file exists, else 0; both outcomes are logged.
            int iReturn = 0;
            StringBuilder message = new StringBuilder();
            if (File.Exists(m_transitionConfig.FileName))
            {
                iReturn = 1;
                // Size is logged in whole kilobytes by integer division, e.g. a 3,500-byte file
                // gives 3500 / 1024 = 3, logged as KB=(3).
                FileInfo fi = new FileInfo(m_transitionConfig.FileName);
                message.AppendFormat("DJTransition:TransitionBegin() OK FullName=({0}),KB=({1}),LastWriteTime=({2})",
                                                                       fi.FullName,
                                                                       (fi.Length / 1024).ToString(),
                                                                       fi.LastWriteTime.ToString());

            }
            else
            {
                message.AppendFormat("DJTransition:TransitionBegin() Error : File Not Exist FileName=({0})",
                                                               m_transitionConfig.FileName);
            }
            LogInfoMessage(message.ToString(), LogName);

            return iReturn;
        }

        /// <summary>
        /// 刪除舊的資料
        /// </summary>
        /// <param name="count"></param>
        /// <param name="mssage"></param>
        public virtual void TransitionDelete(int count, string mssage)
        {
            // Writes one log line per call, e.g. count 5 and message "x" give
            // Count=(5),Message=(x).
            StringBuilder message = new StringBuilder();
            message.AppendFormat("DJTransition:TransitionDelete() Count=({0}),Message=({1})", count.ToString(), mssage);
            LogInfoMessage(message.ToString(), LogName);
        }

        /// <summary>
        /// 轉檔過程若產生錯誤
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="mssage"></param>
        public virtual void TransitionError(string record, int errorCode, string mssage)
        {
            StringBuilder message = new StringBuilder();
            // The record text and message go into the line unchanged, each inside parentheses.
            message.AppendFormat("DJTransition:TransitionError() Record=({0}),ErrorCode=({1}),ErrorMessage=({2})", record, errorCode.ToString(), mssage);
            LogInfoMessage(message.ToString(), LogName);
        }

        /// <summary>
        /// 轉檔結束
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="successCount"></param>
        /// <param name="errorCount"></param>
        public virtual void TransitionEnd(int totalCount, int successCount, int errorCount)
        {
            StringBuilder message = new StringBuilder();
            // FileInfo does not require the file to exist; only its full path, built from
            // FileName, is logged here.
            FileInfo fi = new FileInfo(m_transitionConfig.FileName);
            message.AppendFormat("DJTransition:TransitionEnd() OK FullName=({0}),TotalCount=({1}),SuccessCount=({2}),ErrCount=({3})",
                                                                       fi.FullName,
                                                                         totalCount.ToString(),
                                                                         successCount.ToString(),
                                                                         errorCount.ToString());
            LogInfoMessage(message.ToString(), LogName);
        }

        #endregion

        /// <summary>
        /// 是否因連線異常
        /// </summary>
        /// <returns></returns>
        public bool IsConnectionError()
        {
            // False when no result has been set, so a run that never assigns TransitionResult is
            // not retried.
            bool isReturn = false;
            if (m_transitionResult != null && m_transitionResult.IsConnectError)
            {
                isReturn = true;
            }
            return isReturn;
        }

        /// <summary>
        /// 發生連線異常錯誤時重試
        /// </summary>
        public void TransitionConnectionRetry()
        {
            // This first Transition call does not count against RetryCount.
            Transition();

            int retry = m_transitionConfig.RetryCount;
            bool connError = IsConnectionError();
            if (connError)
            {
                // Each pass uses one retry, so RetryCount 2 allows at most three Transition calls
                // in total; the loop stops early once a run ends without a connection error.
                while (retry > 0 & connError)
                {
                    // Cleared so that only a result set by the repeated Transition call can report
                    // another connection error.
                    m_transitionResult = null;
                    Transition();
                    connError = IsConnectionError();
                    retry--;
                }
            }
        }

        #region Log 紀錄

        /// <summary>
        /// 將訊息做為一般資訊紀錄在 Log 中
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="cate"></param>
        public virtual void LogInfoMessage(string mesg, string cate)
        {
            // Every info message goes through this one call with the fixed arguments 10 and
            // "DJTransition", so overriding it redirects the output of all hooks.
            FenroDex.Log(mesg, 10, cate, "DJTransition");
        }

        /// <summary>
        /// 將訊息做為例外情況紀錄在 Log 中
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="exception"></param>
        /// <param name="cate"></param>
        public virtual void LogExceptionMessage(string mesg, Exception exception, string cate)
        {
            // Uses the same fixed arguments as LogInfoMessage and also passes the exception along;
            // no method in this class calls it.
            FenroDex.LogException(mesg, exception, 10, cate, "DJTransition");
        }
        #endregion

        #region 建構式
        /// <summary>
        /// 建構式
        /// </summary>
        public DJTransition()
        {
        }
        #endregion

    }
}
