/*
 * Writes plain-text reports for automated test runs into a per-day file under the install folder's
 * XS\Print directory. Init must run first: it subscribes to strategy state changes, stores the app
 * info manager, creates the lock and reads the install path. When the ATTest setting is "1", a
 * change to None or Error appends the strategy's name, per-symbol profits, error records and the
 * remaining executing count. Once no strategy is executing, an empty "_Finish" file is created as
 * a completion marker. Every write goes through the shared _strFullPath field, so SetFullPath is
 * called right before each group of appends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Common.XSTradeProfit;

using BrideMex.Interface.Manager;
using static JalriLia.AutoTest.AutoTest;

namespace JalriLia.AutoTest
{
    /// <summary>
    /// 用于做自动化测试专用。 
    /// </summary>
    class AutoTestPrinter
    {
        /// <summary>
        /// 提供接口存取的单例物件 
        /// </summary>
        public static AutoTestPrinter PrinterManager
        {
            // Lazy builds the single instance on first access, and its default mode makes that
            // creation thread-safe.
            get { return _lazyAutoTestPrinter.Value; }
        }

        #region private data
        //加锁物件用的
        private static object _lockObj;
        //安装路径，输出的档案会写在这路径下
        private string _XQInstallPath;
        //存ResultFile的完整路径
        private string _strFullPath;

        //单例物件固定写法
        private static readonly Lazy<AutoTestPrinter> _lazyAutoTestPrinter =
           new Lazy<AutoTestPrinter>(() => new AutoTestPrinter());
        
        //应用程序信息物件
        public IXQAppInfoManager XQAppWrapper { get; set; }
        //TradeStrategyManager 获利统计暂存物件
        private XSTradeProfitManager _profitManager { get { return JalriLia.Instance.ProfitManager; } }
        #endregion

        #region public method
        /// <summary>
        /// 初始化，Init之前不能做任何AutoTestPrinter manager接口的调用
        /// </summary>
        public void Init(IXQAppInfoManager xqAppMgr)
        {
            // The handler locks on _lockObj, which is only assigned two lines below.
            JalriLia.Instance.StrategyStateChange += OnStrategyStateChange;
            XQAppWrapper = xqAppMgr;
            _lockObj = new object();
           
            //取得安装路径用的
            if (XQAppWrapper != null)
            {
                // Without a manager the install path stays null, and Path.Combine in SetFullPath
                // would then throw ArgumentNullException.
                _XQInstallPath = XQAppWrapper.GetApInfo("InstallFolder");
            }
        }
        /// <summary>
        /// 当前自动下单/出场的的次数
        /// </summary>
        public void WriteAutoExecuteCount()
        {
            // Output goes to one file per day, e.g. on 15 March it is BrideMex0315.txt.
            SetFullPath(DateTime.Today.ToString("MMdd"));

            // AppendText creates the file when it is missing and otherwise appends to the end.
            using (StreamWriter w = File.AppendText(_strFullPath))
            {
                string str = "AutoExecuteCount : " + (AutoTestManager.AutoExecuteCount).ToString();
                w.Write(str);
                w.Write(Environment.NewLine);
            }
        }

        /// <summary>
        /// 当前执行中的策略数量
        /// </summary>
        public void WriteExecutingCount()
        {
            SetFullPath(DateTime.Today.ToString("MMdd"));

            using (StreamWriter w = File.AppendText(_strFullPath))
            {
                string str = "ExecutingListCount : " + JalriLia.Instance.GetExecutingList(false).Count.ToString();
                w.Write(str);
                w.Write(Environment.NewLine);
                // The second newline leaves a blank line that ends one strategy's block in the
                // daily report.
                w.Write(Environment.NewLine);
            }
        } 
        #endregion

        #region private method
        private AutoTestPrinter()
        {
        }

        /// <summary>
        /// 设置档名完整路径
        /// </summary>
        private void SetFullPath(string s)
        {
            // With s = "0315" the path is InstallFolder\XS\Print\BrideMex0315.txt; with
            // "0315_Finish" it names the finish-marker file.
            string fileName = "BrideMex" + s + ".txt";
            _strFullPath = Path.Combine(_XQInstallPath, "XS", "Print", fileName);
        }

        /// <summary>
        /// 开关条件式单状态改变后输出信息到指定位址
        /// </summary>
        private void OnStrategyStateChange(string id, StrategyState state)
        {
            // Nothing is written unless the DAINI.ATTest setting is exactly "1"; with any other
            // value or no setting, even the finish marker is skipped.
            if (XQAppWrapper != null && XQAppWrapper.GetSettingValue("DAINI.ATTest") == "1")
            {
                // Only a change to None or Error writes a strategy block; the finish check below
                // runs on every state change.
                if (state == StrategyState.None || state == StrategyState.Error)
                {
                    lock (_lockObj)
                    {
                        // The path is reset here because the finish block below may have left
                        // _strFullPath pointing at the "_Finish" file.
                        SetFullPath(DateTime.Today.ToString("MMdd"));

                        //输出获利
                        WriteProfit(id);
                        //输出错误讯息
                        WriteExecutionErrorRecord(id, state);
                        //输出还有几个策略开关在执行
                        WriteExecutingCount();
                    }
                }

                //最后一个策略开关完成后才输出信息和建立该档案
                lock (_lockObj)
                {
                // With one strategy left, its stop event writes its block first, then sees a count
                // of zero and creates the marker.
                if (JalriLia.Instance.GetExecutingList(false).Count == 0)
                {
                    SetFullPath(DateTime.Today.ToString("MMdd") + "_Finish");

                    // The marker is created only once per day; later events that find an empty
                    // list leave the existing file as it is.
                    if (!File.Exists(_strFullPath))
                    {
                        File.Create(_strFullPath);
                    }
                }
                }
            }
        }

        /// <summary>
        /// 输出策略错误讯息
        /// </summary>
        private void WriteExecutionErrorRecord(string strGUID, StrategyState state)
        {
            // A null list is reported as zero records, and the state and count lines are still
            // written.
            List<ExecutionRecordItem> executionItems = JalriLia.Instance.GetErrorRecordForATTest(strGUID);
            int nCount = 0;
            if (executionItems != null)
            {
                nCount = executionItems.Count;
            }           

            using (StreamWriter w = File.AppendText(_strFullPath))
            {
                string stateString = "StrategyState : ";
                // Every state other than None is labelled Error; the caller passes only None or
                // Error.
                if (state == StrategyState.None)
                {
                    stateString += "None";
                }
                else
                {
                    stateString += "Error";
                }
                w.Write(stateString);
                w.Write(Environment.NewLine);

                string itemCntStr = "ErrorRecordCount : " + nCount.ToString();
                w.Write(itemCntStr);
                w.Write(Environment.NewLine);

                if (executionItems != null)
                {
                    foreach (ExecutionRecordItem item in executionItems)
                    {
                        // Each record becomes one line, such as "TypeString : Message".
                        string itemStr = item.TypeString + " : " + item.Message;
                        w.Write(itemStr);
                        w.Write(Environment.NewLine);
                    }
                }
            }
        }

        /// <summary>
        /// 输出获利
        /// </summary>
        /// <param name="strGUID">策略GUID</param>
        private void WriteProfit(string strGUID)
        {
            //取得策略名称
            string strStrategyName = JalriLia.Instance.GetStrategyName(strGUID);

            //写策略名称
            using (StreamWriter w = File.AppendText(_strFullPath))
            {
                string str = "GUID : " + strGUID + " StrategyName : " + strStrategyName;
                w.Write(str);
                w.Write(Environment.NewLine);
            }

            //属性不存在或空白跳掉
            List<string> symbols = JalriLia.Instance.GetSymbolList(strGUID);
            // With no symbol list, only the GUID and name line has been written for this strategy.
            if (symbols == null)
            {
                return;
            }

            //取得个标的的已实现 / 未实现获利
            List<SymbolProfit> profits = _profitManager.GetSymbolProfits(strGUID, symbols);
            //没有获利资料时跳掉
            if (profits == null)
            {
                return;
            }

            using (StreamWriter w = File.AppendText(_strFullPath))
            {
                int nSymbolCnt = symbols.Count();
                string strSymbolCnt = "nSymbolCnt : " + nSymbolCnt.ToString();
                w.Write(strSymbolCnt);
                w.Write(Environment.NewLine);

                //输出标的名字，已实现获利，未实现获利
                string strNameAndProfit = "Symbol SectionCProfit HistoryProfit";
                w.Write(strNameAndProfit);
                w.Write(Environment.NewLine);

                // Symbols and profits are paired by index, so profits needs at least nSymbolCnt
                // entries or ElementAt throws ArgumentOutOfRangeException.
                for (int j = 0; j < nSymbolCnt; j++)
                {
                    string[] strData = new string[3];
                    strData[0] = symbols.ElementAt(j);
                    strData[1] = profits.ElementAt(j).SectionCProfit.ToString();
                    strData[2] = profits.ElementAt(j).ProfitData.HistoryProfit.ToString();
                    // The three values are joined with spaces to match the header columns, e.g.
                    // symbol A gives "A 120 35" for a SectionCProfit of 120 and a HistoryProfit of
                    // 35.
                    string resultString = string.Join(" ", strData);
                    w.Write(resultString);
                    w.Write(Environment.NewLine);
                }
            }
        }
        #endregion
    }
}
