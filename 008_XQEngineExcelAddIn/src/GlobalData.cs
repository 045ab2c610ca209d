/*
 * Holds add-in-wide constants and shared mutable state such as the server port, the Excel language
 * code, the resource manager, the add-in instance and the ribbon control. It also offers helpers
 * for embedded resource files, localized strings and logging. Every logging method goes through
 * GetLog, which creates the log folder and the log file on first use, under a lock. GetRCString
 * falls back to the key itself when no ResourceManager has been assigned or when the lookup
 * throws.
 */
using DAQEngineComm.Util;
using System;
using System.IO;
using System.Reflection;
using System.Resources;

namespace XQEngineExcelAddIn
{
    public static class GlobalData
    {
        public const string _sExcelAddInName = "XQEngineExcelAddIn";
        public const string _XQ_DDE = @"XQ|Quote!";  //XQ DDE
        public const string _XQ_HIST_DDE = @"XQ|Hist!"; //XQ 歷史資料DDE
        public const string _XQ_KLINE_DDE = @"XQ|Kline!"; //XQ K線DDE
        public const string _XQ_INDUSTRY_DDE = @"XQ|MacroIndustry!"; //XQ 產業DDE

        /// <summary>
        /// Format template where {0} is the topic; the doubled quotes are literal quote marks in a
        /// verbatim string, so string.Format(_XQ_RTD, "X") gives =RTD("xqrtd.rtdserver",,"X").
        /// </summary>
        public const string _XQ_RTD = @"=RTD(""xqrtd.rtdserver"",,""{0}"")";

        /// <summary>
        /// Starts at -1 and is not assigned anywhere in this class.
        /// </summary>
        public static int _nServerPort = -1;

        public static bool IsBig5()
        {
            // Any code other than 2052 counts as Big5, so the default of 1028 makes this return
            // true.
            return _ExcelLanguageCode != 2052;
        }

        public static int _ExcelLanguageCode = 1028;

        /// <summary>
        /// 語言檔管理器
        /// </summary>
        public static ResourceManager RCMgr = null;

        /// <summary>
        /// 以語言檔 Key 取得對應 Langauge (.xls.XML) 內容
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public static string GetRCString(string sKey)
        {
            try
            {
                if (RCMgr != null)
                {
                    return RCMgr.GetString(sKey);
                }

                // With no ResourceManager assigned, the key itself is returned so callers still
                // get a non-empty label.
                return sKey;
            }
            catch (Exception ex)
            {
                // A lookup failure is logged and then falls back to the key instead of
                // propagating.
                LogException(ex);
                return sKey;
            }
        }

        /// <summary>
        /// 提供 Ribbon Menu 用來取得 ThisAddIn 的實體，比如 CoreEngineServer
        /// </summary>
        public static ThisAddIn ThisApp = null;

        /// <summary>
        /// 取得 Excel AddIn 內的嵌入式檔案 (文字檔)
        /// </summary>
        /// <param name="sFilename"></param>
        /// <returns></returns>
        public static string GetResourceTextFile(string sFilename)
        {
            string result = string.Empty;

            // The manifest name is the fixed namespace prefix plus sFilename, so "a.txt" is looked
            // up as XQEngineExcelAddIn.ResourcesFile.a.txt; a name that is not embedded gives a
            // null stream and an empty result.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("XQEngineExcelAddIn.ResourcesFile." + sFilename))
            {
                if (stream == null)
                    return result;

                using (StreamReader sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                }
            }

            return result;
        }

        /// <summary>
        /// 取得 Excel AddIn 內的嵌入式檔案 (圖檔)
        /// </summary>
        /// <param name="sFilename"></param>
        /// <returns></returns>
        public static Stream GetResourceStream(string sFilename)
        {
            // Returns null when the resource is absent, and the caller must dispose the returned
            // stream.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("XQEngineExcelAddIn.ResourcesFile." + sFilename);
        }

        /// <summary>
        /// Log 檔管理
        /// </summary>
        static object _BKLogLock = new object();
        private static BkLogFile _BKLog = null;

        private static BkLogFile GetLog()
        {
            // The lock keeps two threads that log at the same moment from each creating a
            // BkLogFile.
            lock (_BKLogLock)
            {
                if (_BKLog == null)
                {
                    // The folder is relative to the process's current directory at the time of the
                    // first log call.
                    string sLogFolder = string.Format("{0}\\Log", System.Environment.CurrentDirectory);

                    if (Directory.Exists(sLogFolder) == false)
                        Directory.CreateDirectory(sLogFolder);

                    // The doubled braces come out of Format as a literal ${DATE}, giving a path
                    // such as <cwd>\Log\XQEngineExcelAddIn${DATE}.log for BkLogFile.
                    _BKLog = new BkLogFile(string.Format(@"{0}\{1}${{DATE}}.log", sLogFolder, _sExcelAddInName), 2);
                    _BKLog.WriteWithTime("Init", "");
                }
            }

            return _BKLog;
        }

        public static void LogInfo(string message, params object[] args)
        {
            GetLog().WriteWithTime("[INFO] " + message, args);
        }

        public static void LogError(string message, params object[] args)
        {
            GetLog().WriteWithTime("[Error] " + message, args);
        }

        /// <summary>
        /// 寫 Exception 用 
        /// </summary>
        public static void LogException(Exception ex, string sExtra = "")
        {
            // A null or empty sExtra leaves out the Extra part of the line.
            if (string.IsNullOrEmpty(sExtra))
                GetLog().WriteWithTime("[Exception] Ex={0} {1}", ex.Message, ex.StackTrace);
            else
                GetLog().WriteWithTime("[Exception] Ex={0} {1} Extra={2}", ex.Message, ex.StackTrace, sExtra);
        }

        #region Property 

        /// <summary>
        /// 用來標示 XQFrontEnd 目前啟用的按鈕 (https://docs.microsoft.com/en-us/visualstudio/vsto/excel-ribbon-customization-in-vsto?view=vs-2019)
        /// </summary>
        public static RibbonControl MenuControl = null;

        /// <summary>
        /// 允許使用的市場 
        /// </summary>
        public static readonly string[] AuthorizedExchName = { "TW", "TE", "TF", "SG" ,"FX" };

        #endregion
    }
}
