using BrideVo.Common;
using BrideVo.Common.Data;
using BrideVo.Common.Event;
using BrideVo.Script;
using System;

namespace BrideVo.Compile
{
    /// <summary>
    /// Settings and event hooks for one compile job. Defaults are set in the property initializers.
    /// </summary>
    public class CompileRequest
    {
        /// <summary>
        /// 在編譯時不使用資料庫物件，無法存取資料庫、設定、...
        /// </summary>
        public bool DryRun { get; set; } = false;
        /// <summary>
        /// 在編譯時啟用文法檢查。
        /// </summary>
        /// <remarks>2020/12/29增加此屬性以提供是否啟用文法檢查</remarks>
        public bool GrammarUsage { get; set; } = true;
        /// <summary>
        /// Script 類別，在通常狀況下，都需要傳入此參數，除了在呼叫資料庫中的 XML 文章時會為空。
        /// </summary>
        public ScriptDoc Script { get; set; }
        /// <summary>
        /// 撰寫 XML 時所用的語言，目前可能為 js(JustScript), dj(DirectJS) 或 clp(DJClip)。
        /// </summary>
        public String Lang { get; set; }
        /// <summary>
        /// 用以回應編譯中用到的模組，如檔案, SMTP, Peopleware。
        /// </summary>
        public IStorage Storage { get; set; }

        /// <summary>
        /// 紀錄編譯時使用到的 functions。 
        /// </summary>
        public IFunctionTracker Tracker { get; set; }

        /// <summary>
        /// 設定工作由那個部門執行，例如法務、WEB、App 或 MideFen。
        /// </summary>
        public WorkItem WorkStage { get; set; }

        /// <summary>
        /// 進入解析模式，編譯時不真正執行，而是將所有會用到的 Domain / Template 進行解析，
        /// 在此結果進 Trace 紀錄，之後執行時則直接載入且不再解釋。
        /// </summary>
        /// <remarks>2018年11月26日新增分析旗標，如果要進入分析模式，此旗標為True</remarks>
        public bool AnalysisMode { get; set; } = false;

        /// <summary>
        /// 編譯開始事件，基本上委由 CompileRequest 的 OnCompileBegin 發生。
        /// 
        /// 建構元會將 GlobalConfig.CompileEvents.CompileBeginEvents 中的事件加入到這裏。
        /// </summary>
        public event CompileBeginEvent OnCompileBeginEvents;
        /// <summary>
        /// 編譯完成事件，基本上由 CompileRequest 的 OnCompileEnd 發生。
        /// 
        /// 建構元會將 GlobalConfig.CompileEvents.CompileEndEvents 中的事件加入到這裏。
        /// </summary>
        public event CompileEndEvent OnCompileEndEvents;

        /// <summary>
        /// 當 EditorLayoutType 設為 Xmla，XML 文章格式化時可用的屬性。
        /// </summary>
        /// <remarks>
        /// 設為 FALSE 時，xmla 文章完全不更動。
        /// 設定為 TRUE 時，在開啟 xmla 編輯時會進行內容的排版。
        /// </remarks>
        public bool IsNeedBeautify { get; set; } = false;

        /// <summary>
        /// 工作目錄，預設為 GlobalConfig.XSFolder。
        /// </summary>
        public String WorkingDirectory { get; set; } = GlobalConfig.XSFolder;

        /// <summary>
        /// 執行逾時時間，預設 300 秒。
        /// </summary>
        public TimeSpan ExecutionTimeout { get; set; } = TimeSpan.FromSeconds(300);
        /// <summary>
        /// 伺服器時間偏移量。
        /// </summary>
        public TimeSpan ServerTimeOffset { get; set; } = TimeSpan.FromSeconds(0);

        /// <summary>
        /// 觸發編譯開始事件。
        /// </summary>
        public void OnCompileBegin(Object e)
        {
            // Events are raised on the calling thread; with no subscribers nothing happens.
            OnCompileBeginEvents?.Invoke(this, e);
        }

        /// <summary>
        /// 觸發編譯完成事件。
        /// </summary>
        public void OnCompileEnd(CompileResponse e)
        {
            OnCompileEndEvents?.Invoke(this, e);
        }

        /// <summary>
        /// 是否為除錯模式。
        /// </summary>
        public bool IsDebugMode { get; set; }

        /// <summary>
        /// 建構元
        /// </summary>
        public CompileRequest()
        {
            // Handlers registered globally at the time of construction are copied in; handlers
            // added globally later do not reach requests that already exist.
            foreach (var handler in GlobalConfig.CompileEvents.CompileBeginEvents)
            {
                OnCompileBeginEvents += handler;
            }

            foreach (var handler in GlobalConfig.CompileEvents.CompileEndEvents)
            {
                OnCompileEndEvents += handler;
            }
        }
    }
}
