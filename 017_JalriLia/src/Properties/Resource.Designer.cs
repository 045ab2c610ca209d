namespace JalriLia.Properties {
    /// <summary>
    ///   一個強型別的資源類別，用於查詢當地語系化的字串等等。
    /// </summary>
    // 這個類別是自動產生的，其做法是透過如 ResGen 或 Visual Studio 這類工具從 .ResX 檔案讀取，
    // 然後執行不同的指令程式建立而成的。
    // 若要加入或移除成員，請編輯您的 .ResX 檔案，然後重新執行 ResGen
    // (以 -str 命令選項)，或重建 VS 專案。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   傳回這個類別使用的快取 ResourceManager 執行個體。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JalriLia.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   覆寫目前執行緒的 CurrentUICulture 屬性，對所有
        ///   使用這個強類型資源類別的資源查閱執行 ResourceManager 查閱。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   查詢類似 此屬性不應該被呼叫 的當地語系化字串。
        /// </summary>
        internal static string Acc_NotSupport {
            get {
                return ResourceManager.GetString("Acc_NotSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 帳號尚未登入。 的當地語系化字串。
        /// </summary>
        internal static string Account_Not_Login {
            get {
                return ResourceManager.GetString("Account_Not_Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 帳號登入中，尚未完成。 的當地語系化字串。
        /// </summary>
        internal static string Account_Wait_Login {
            get {
                return ResourceManager.GetString("Account_Wait_Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 帳號管理中查無帳號資料 的當地語系化字串。
        /// </summary>
        internal static string AccountNone {
            get {
                return ResourceManager.GetString("AccountNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 新增完成 的當地語系化字串。
        /// </summary>
        internal static string ActionType_ATAddSymbols {
            get {
                return ResourceManager.GetString("ActionType_ATAddSymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 斷線 的當地語系化字串。
        /// </summary>
        internal static string ActionType_ATDisconnect {
            get {
                return ResourceManager.GetString("ActionType_ATDisconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 恢復連線 的當地語系化字串。
        /// </summary>
        internal static string ActionType_ATReconnect {
            get {
                return ResourceManager.GetString("ActionType_ATReconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 自動交易啟動 的當地語系化字串。
        /// </summary>
        internal static string ActionType_ATStart {
            get {
                return ResourceManager.GetString("ActionType_ATStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 啟動腳本失敗 的當地語系化字串。
        /// </summary>
        internal static string ActionType_ATStartFail {
            get {
                return ResourceManager.GetString("ActionType_ATStartFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 運作時顯示風險聲明 的當地語系化字串。
        /// </summary>
        internal static string ActionType_ATStartUI {
            get {
                return ResourceManager.GetString("ActionType_ATStartUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 自動交易終止 的當地語系化字串。
        /// </summary>
        internal static string ActionType_ATStop {
            get {
                return ResourceManager.GetString("ActionType_ATStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 自動交易結束 的當地語系化字串。
        /// </summary>
        internal static string ActionType_ATTerminated {
            get {
                return ResourceManager.GetString("ActionType_ATTerminated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託系統斷線 的當地語系化字串。
        /// </summary>
        internal static string ActionType_ATTradeDisconnect {
            get {
                return ResourceManager.GetString("ActionType_ATTradeDisconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託系統恢復連線 的當地語系化字串。
        /// </summary>
        internal static string ActionType_ATTradeReconnect {
            get {
                return ResourceManager.GetString("ActionType_ATTradeReconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 其他 的當地語系化字串。
        /// </summary>
        internal static string ActionType_Custom {
            get {
                return ResourceManager.GetString("ActionType_Custom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 部位查詢中 的當地語系化字串。
        /// </summary>
        internal static string ActionType_GetSymbolResetPosition {
            get {
                return ResourceManager.GetString("ActionType_GetSymbolResetPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 播放聲音 的當地語系化字串。
        /// </summary>
        internal static string ActionType_PlaySound {
            get {
                return ResourceManager.GetString("ActionType_PlaySound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 呼叫訊息通知 的當地語系化字串。
        /// </summary>
        internal static string ActionType_Print {
            get {
                return ResourceManager.GetString("ActionType_Print", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 即時狀態註記 的當地語系化字串。
        /// </summary>
        internal static string ActionType_RTUpdateStatus {
            get {
                return ResourceManager.GetString("ActionType_RTUpdateStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 即時狀態註記_合併 的當地語系化字串。
        /// </summary>
        internal static string ActionType_RTUpdateStatus_Merge {
            get {
                return ResourceManager.GetString("ActionType_RTUpdateStatus_Merge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 即時狀態註記_略過 的當地語系化字串。
        /// </summary>
        internal static string ActionType_RTUpdateStatus_Skip {
            get {
                return ResourceManager.GetString("ActionType_RTUpdateStatus_Skip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託單取消 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOCancelAllOrders {
            get {
                return ResourceManager.GetString("ActionType_SOCancelAllOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 呼叫取消委託單 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOCancelAllOrdersBlocked {
            get {
                return ResourceManager.GetString("ActionType_SOCancelAllOrdersBlocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託回應取消委託單 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOCancelAllOrdersCompleted {
            get {
                return ResourceManager.GetString("ActionType_SOCancelAllOrdersCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 成交 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOFilled {
            get {
                return ResourceManager.GetString("ActionType_SOFilled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 成交回應(賣) 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOFilled_Ask {
            get {
                return ResourceManager.GetString("ActionType_SOFilled_Ask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 成交回應(買) 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOFilled_Bid {
            get {
                return ResourceManager.GetString("ActionType_SOFilled_Bid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 成交回應(初始部位) 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOFilled_IsInitPos {
            get {
                return ResourceManager.GetString("ActionType_SOFilled_IsInitPos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託回應成交重置 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOFilled_Reset {
            get {
                return ResourceManager.GetString("ActionType_SOFilled_Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 下單 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOOrder {
            get {
                return ResourceManager.GetString("ActionType_SOOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 呼叫下單 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOOrderBlocked {
            get {
                return ResourceManager.GetString("ActionType_SOOrderBlocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 略過下單 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SOOrderIgnored {
            get {
                return ResourceManager.GetString("ActionType_SOOrderIgnored", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 通知 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolAlert {
            get {
                return ResourceManager.GetString("ActionType_SymbolAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 開始買賣 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolEnterRealtime {
            get {
                return ResourceManager.GetString("ActionType_SymbolEnterRealtime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 無法註冊腳本 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolError {
            get {
                return ResourceManager.GetString("ActionType_SymbolError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 初始化完成 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolInit {
            get {
                return ResourceManager.GetString("ActionType_SymbolInit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 換日重置 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolResetDay {
            get {
                return ResourceManager.GetString("ActionType_SymbolResetDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 初始化部位恢復中 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolResetPosition {
            get {
                return ResourceManager.GetString("ActionType_SymbolResetPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 初始化部位恢復完成 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolResetPositionEnd {
            get {
                return ResourceManager.GetString("ActionType_SymbolResetPositionEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 開始初始化部位恢復 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolResetPositionStart {
            get {
                return ResourceManager.GetString("ActionType_SymbolResetPositionStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 即時資料重置 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolResetSession {
            get {
                return ResourceManager.GetString("ActionType_SymbolResetSession", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 行情系統中斷 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolRestart {
            get {
                return ResourceManager.GetString("ActionType_SymbolRestart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 開始初始化 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolStart {
            get {
                return ResourceManager.GetString("ActionType_SymbolStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 盤中初始化出錯 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolStartFail {
            get {
                return ResourceManager.GetString("ActionType_SymbolStartFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 初始化結束 的當地語系化字串。
        /// </summary>
        internal static string ActionType_SymbolStop {
            get {
                return ResourceManager.GetString("ActionType_SymbolStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託回應 的當地語系化字串。
        /// </summary>
        internal static string ActionType_TradeProcSOrderAction {
            get {
                return ResourceManager.GetString("ActionType_TradeProcSOrderAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託回應(買) 的當地語系化字串。
        /// </summary>
        internal static string ActionType_TradeProcSOrderAction_Buy {
            get {
                return ResourceManager.GetString("ActionType_TradeProcSOrderAction_Buy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託回應(取消) 的當地語系化字串。
        /// </summary>
        internal static string ActionType_TradeProcSOrderAction_Cancel {
            get {
                return ResourceManager.GetString("ActionType_TradeProcSOrderAction_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託回應(修改) 的當地語系化字串。
        /// </summary>
        internal static string ActionType_TradeProcSOrderAction_Modify {
            get {
                return ResourceManager.GetString("ActionType_TradeProcSOrderAction_Modify", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託回應(賣) 的當地語系化字串。
        /// </summary>
        internal static string ActionType_TradeProcSOrderAction_Sell {
            get {
                return ResourceManager.GetString("ActionType_TradeProcSOrderAction_Sell", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 遠端啟動訊號停止 的當地語系化字串。
        /// </summary>
        internal static string AllATStopByMobile {
            get {
                return ResourceManager.GetString("AllATStopByMobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 賣 的當地語系化字串。
        /// </summary>
        internal static string Ask {
            get {
                return ResourceManager.GetString("Ask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 委託連線中斷，無法下單 的當地語系化字串。
        /// </summary>
        internal static string ATTradeDisconnect {
            get {
                return ResourceManager.GetString("ATTradeDisconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本啟動失敗：此腳本並不支援 Freq 模式 的當地語系化字串。
        /// </summary>
        internal static string Auth_NotSupportedFreq {
            get {
                return ResourceManager.GetString("Auth_NotSupportedFreq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本啟動失敗：使用群組類型的股票為無限盤專業版專屬功能 的當地語系化字串。
        /// </summary>
        internal static string AuthExecuteSymbolGroupTypeLimit {
            get {
                return ResourceManager.GetString("AuthExecuteSymbolGroupTypeLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 啟動檔數為 {0} ,無限盤試用版限制啟動檔數不得超過 {1} 档（不含自選股）因此選股範圍不得超過 {2}檔。
        ///查詢類似 啟動檔數為 {0} ,無限盤專業版限制啟動檔數不得超過 {1} 檔（包含自選股）。 的當地語系化字串。
        /// </summary>
        internal static string AuthExecuteSymbolsCountLimit {
            get {
                return ResourceManager.GetString("AuthExecuteSymbolsCountLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本啟動失敗：腳本群組為無限盤專業版專屬功能 的當地語系化字串。
        /// </summary>
        internal static string AuthScriptGroup {
            get {
                return ResourceManager.GetString("AuthScriptGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 買 的當地語系化字串。
        /// </summary>
        internal static string Bid {
            get {
                return ResourceManager.GetString("Bid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 成交 的當地語系化字串。
        /// </summary>
        internal static string BT_SOFilled {
            get {
                return ResourceManager.GetString("BT_SOFilled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 由於 {0} 已過期，策略將於 {1} 自動停止。 的當地語系化字串。
        /// </summary>
        internal static string CAExpireMSN {
            get {
                return ResourceManager.GetString("CAExpireMSN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 將於 {0} 到期。 的當地語系化字串。
        /// </summary>
        internal static string CAExpireMSN_Date {
            get {
                return ResourceManager.GetString("CAExpireMSN_Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 IP交易憑證 的當地語系化字串。
        /// </summary>
        internal static string CAExpireMSN_Expire {
            get {
                return ResourceManager.GetString("CAExpireMSN_Expire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 剩餘 {0} 天 的當地語系化字串。
        /// </summary>
        internal static string CAExpireMSN_Remain {
            get {
                return ResourceManager.GetString("CAExpireMSN_Remain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 來源於 {0} 的委託記錄與成交回報 的當地語系化字串。
        /// </summary>
        internal static string CAExpireMSN_Soruce {
            get {
                return ResourceManager.GetString("CAExpireMSN_Soruce", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 自動停止交易 的當地語系化字串。
        /// </summary>
        internal static string CAExpireMSN_Stop {
            get {
                return ResourceManager.GetString("CAExpireMSN_Stop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 預設 的當地語系化字串。
        /// </summary>
        internal static string DefaultSound {
            get {
                return ResourceManager.GetString("DefaultSound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 選股 的當地語系化字串。
        /// </summary>
        internal static string ExecuteFilterStock {
            get {
                return ResourceManager.GetString("ExecuteFilterStock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 (賣) 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Ask {
            get {
                return ResourceManager.GetString("ExecutionRecord_Ask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 (買) 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Bid {
            get {
                return ResourceManager.GetString("ExecutionRecord_Bid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 類型,日期,時間,股票代碼,方向,股數,價格,委託單號,成交號碼,訊息 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_CsvHeader {
            get {
                return ResourceManager.GetString("ExecutionRecord_CsvHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 無訊息 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_EmptyMessage {
            get {
                return ResourceManager.GetString("ExecutionRecord_EmptyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 新增啟動劇本 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_ATAddSymbols {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_ATAddSymbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 斷線 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_ATDisconnect {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_ATDisconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 啟動劇本初始化失敗 原因：{2} {3} 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_ATStartFail {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_ATStartFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} End Date:{2} 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_ATStop {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_ATStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}({1}) 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_PlaySound_Line {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_PlaySound_Line", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，已發送取消委託單要求 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SOCancelAllOrders {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SOCancelAllOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，呼叫 onBlockOrder，已取代傳送 取消委託單要求 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SOCancelAllOrdersBlocked {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SOCancelAllOrdersBlocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，取消委託單委託中心回應 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SOCancelAllOrdersCompleted {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SOCancelAllOrdersCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 委託單成交回應 {2} 股數:{3} 價格:{4} 委託單號:{5} 成交序號:{6} {7} 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SOFilled {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SOFilled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 委託單成交 重置部位 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SOFilledReset {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SOFilledReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 股數:{2} 價格:{3} 委託單號:{4} 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SOOrder {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SOOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，呼叫 onBlockOrder，已送出 {1} 股數:{2} 價格:{3} {4} 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SOOrderBlocked {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SOOrderBlocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，無法符合股價/漲跌幅的範圍，回報委託中心不送單 {1} 股數:{2} 價格:{3} 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SOOrderIgnored {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SOOrderIgnored", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 註冊價格 {2} 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SymbolAlert {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SymbolAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，劇本 {1} 開始即時報價 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SymbolEnterRealTime {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SymbolEnterRealTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 無法註冊腳本 {2} 原因：{3} 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SymbolError {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SymbolError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 換日重置 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SymbolResetDay {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SymbolResetDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} Target:{2} Qty:{3} Bids:{4} Claims:{5} Used:{6} 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SymbolResetPosition {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SymbolResetPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 初始化部位恢復完成 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SymbolResetPositionEnd {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SymbolResetPositionEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 開始初始化部位恢復 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SymbolResetPositionStart {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SymbolResetPositionStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，{1} 委託中心即時資料重置 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SymbolResetSession {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SymbolResetSession", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，劇本 {1} 盤中初始化出錯 原因：{2} {3} 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SymbolStartFail {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SymbolStartFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0}，劇本 {1} 盤中初始化結束 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Fmt_SymbolStop {
            get {
                return ResourceManager.GetString("ExecutionRecord_Fmt_SymbolStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 以市價 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_MarketPrice {
            get {
                return ResourceManager.GetString("ExecutionRecord_MarketPrice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 價格 {0}。 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecord_Price {
            get {
                return ResourceManager.GetString("ExecutionRecord_Price", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 解析失敗 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecordReaderError_ParseError {
            get {
                return ResourceManager.GetString("ExecutionRecordReaderError_ParseError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 發送資料失敗 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecordReaderError_SendData {
            get {
                return ResourceManager.GetString("ExecutionRecordReaderError_SendData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 等待資料回應逾時 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecordReaderError_Timeout {
            get {
                return ResourceManager.GetString("ExecutionRecordReaderError_Timeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 其他未知狀況 的當地語系化字串。
        /// </summary>
        internal static string ExecutionRecordReaderError_Unknown {
            get {
                return ResourceManager.GetString("ExecutionRecordReaderError_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 掛載腳本設定參數 [{0}] 成交量 {1}、成交值 {2} 其中一個條件需大於 {3} 。 的當地語系化字串。
        /// </summary>
        internal static string FilterStock_ConditionError {
            get {
                return ResourceManager.GetString("FilterStock_ConditionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 掛載腳本執行選股腳本 [{0}] 發生錯誤。 的當地語系化字串。
        /// </summary>
        internal static string FilterStock_ExecuteError {
            get {
                return ResourceManager.GetString("FilterStock_ExecuteError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 選股失敗，只保留自選股。 的當地語系化字串。
        /// </summary>
        internal static string FilterStock_Fail {
            get {
                return ResourceManager.GetString("FilterStock_Fail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 掛載腳本設定參數 [{0}] 格式錯誤 。 的當地語系化字串。
        /// </summary>
        internal static string FilterStock_ParamError {
            get {
                return ResourceManager.GetString("FilterStock_ParamError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 掛載選股腳本 [{0}] 無法註冊腳本。 的當地語系化字串。
        /// </summary>
        internal static string FilterStock_ScriptError {
            get {
                return ResourceManager.GetString("FilterStock_ScriptError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 掛載腳本選股有誤，股票代碼只能為 4 碼數字或是由數字與一個星號 (*) 字元的排列組合。 的當地語系化字串。
        /// </summary>
        internal static string FilterStock_SymbolError {
            get {
                return ResourceManager.GetString("FilterStock_SymbolError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 掛載腳本選股系统错误，無法获得 ScriptArg 資訊。 的當地語系化字串。
        /// </summary>
        internal static string FilterStock_SystemError {
            get {
                return ResourceManager.GetString("FilterStock_SystemError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 交易部位查詢失敗 代碼：{0} 訊息：{1} 的當地語系化字串。
        /// </summary>
        internal static string HoldingQuery_Fail {
            get {
                return ResourceManager.GetString("HoldingQuery_Fail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 初始化部位查詢失敗 的當地語系化字串。
        /// </summary>
        internal static string InitPosition_QueryFail {
            get {
                return ResourceManager.GetString("InitPosition_QueryFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 達設定部位損益停止交易。 的當地語系化字串。
        /// </summary>
        internal static string LimitStop {
            get {
                return ResourceManager.GetString("LimitStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 依據管理者手動停止。 的當地語系化字串。
        /// </summary>
        internal static string MannualStop {
            get {
                return ResourceManager.GetString("MannualStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 連線錯誤 的當地語系化字串。
        /// </summary>
        internal static string NetworkError {
            get {
                return ResourceManager.GetString("NetworkError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 限制版本啟動劇本中有選股腳本 的當地語系化字串。
        /// </summary>
        internal static string NoFilterStockAuth {
            get {
                return ResourceManager.GetString("NoFilterStockAuth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 尚未選擇腳本 的當地語系化字串。
        /// </summary>
        internal static string NotChooseScriptYet {
            get {
                return ResourceManager.GetString("NotChooseScriptYet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 尚未編譯腳本 的當地語系化字串。
        /// </summary>
        internal static string NotCompiledYet {
            get {
                return ResourceManager.GetString("NotCompiledYet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本参数选股的数量必须小于设定值 {0} 檔。 的當地語系化字串。
        /// </summary>
        internal static string OverScriptArgSymbolLimit {
            get {
                return ResourceManager.GetString("OverScriptArgSymbolLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 遠端指令停止 的當地語系化字串。
        /// </summary>
        internal static string PhoneStop {
            get {
                return ResourceManager.GetString("PhoneStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 啟動清單內有股票前後重複。 的當地語系化字串。
        /// </summary>
        internal static string Precheck_DuplicateSymbol {
            get {
                return ResourceManager.GetString("Precheck_DuplicateSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 股票清單讀取錯誤，請檢查啟動清單內的股票清單檔設定是否有誤。 的當地語系化字串。
        /// </summary>
        internal static string Precheck_FileNotFound {
            get {
                return ResourceManager.GetString("Precheck_FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 啟動清單內使用選股腳本但沒有設置基礎股票清單。 的當地語系化字串。
        /// </summary>
        internal static string Precheck_FilterStockNoSymbol {
            get {
                return ResourceManager.GetString("Precheck_FilterStockNoSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 設定的類股(群組)不存在，請檢查啟動清單設定是否有誤。 的當地語系化字串。
        /// </summary>
        internal static string Precheck_GroupNotExist {
            get {
                return ResourceManager.GetString("Precheck_GroupNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 啟動檔數為 0 ，請設定啟動清單。 的當地語系化字串。
        /// </summary>
        internal static string Precheck_NoSymbol {
            get {
                return ResourceManager.GetString("Precheck_NoSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本参数选股存在重复股票。 的當地語系化字串。
        /// </summary>
        internal static string Precheck_ScriptArgDuplicateSymbol {
            get {
                return ResourceManager.GetString("Precheck_ScriptArgDuplicateSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本参数选股使用的股票清單讀取錯誤，請檢查 參数清單檔设定是否有誤。 的當地語系化字串。
        /// </summary>
        internal static string Precheck_ScriptArgFileNotFound {
            get {
                return ResourceManager.GetString("Precheck_ScriptArgFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本参数选股设定的群组 {0} 不存在，请检查腳本参数选股设定是否有誤。 的當地語系化字串。
        /// </summary>
        internal static string Precheck_ScriptArgGroupNotExist {
            get {
                return ResourceManager.GetString("Precheck_ScriptArgGroupNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 AT腳本註冊錯誤，請先至腳本編輯區執行腳本註冊。 的當地語系化字串。
        /// </summary>
        internal static string Precheck_ScriptNotCompile {
            get {
                return ResourceManager.GetString("Precheck_ScriptNotCompile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 啟動清單內的 ATGroup 腳本不存在。 的當地語系化字串。
        /// </summary>
        internal static string Precheck_ScriptNotExist {
            get {
                return ResourceManager.GetString("Precheck_ScriptNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 帳號管理中無此帳號 的當地語系化字串。
        /// </summary>
        internal static string PrecheckAccount {
            get {
                return ResourceManager.GetString("PrecheckAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 \n啟動檢查完畢 的當地語系化字串。
        /// </summary>
        internal static string PreCheckDone {
            get {
                return ResourceManager.GetString("PreCheckDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 初始化部位查詢 的當地語系化字串。
        /// </summary>
        internal static string Query_Initposition {
            get {
                return ResourceManager.GetString("Query_Initposition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 預約交易 的當地語系化字串。
        /// </summary>
        internal static string Schedule {
            get {
                return ResourceManager.GetString("Schedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本執行發生錯誤，應用程式無法繼續運行 {0}。 的當地語系化字串。
        /// </summary>
        internal static string ScheduleExecuteErrorMulti {
            get {
                return ResourceManager.GetString("ScheduleExecuteErrorMulti", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本執行發生錯誤，應用程式無法繼續運行。 的當地語系化字串。
        /// </summary>
        internal static string ScheduleExecuteErrorOne {
            get {
                return ResourceManager.GetString("ScheduleExecuteErrorOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 預約排程停止 的當地語系化字串。
        /// </summary>
        internal static string ScheduleStop {
            get {
                return ResourceManager.GetString("ScheduleStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本參數選股-- 的當地語系化字串。
        /// </summary>
        internal static string ScriptArgPrefix {
            get {
                return ResourceManager.GetString("ScriptArgPrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 找不到預設聲音檔案 的當地語系化字串。
        /// </summary>
        internal static string SoundNotExist {
            get {
                return ResourceManager.GetString("SoundNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 請到「我的→群組管理」設定聲音檔。 的當地語系化字串。
        /// </summary>
        internal static string SoundNotExist_Script {
            get {
                return ResourceManager.GetString("SoundNotExist_Script", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 於委託單記錄視窗觸發停止 的當地語系化字串。
        /// </summary>
        internal static string StopByMobile {
            get {
                return ResourceManager.GetString("StopByMobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 劇本初始化中，無法進行停止。 的當地語系化字串。
        /// </summary>
        internal static string StopWhenPreparing {
            get {
                return ResourceManager.GetString("StopWhenPreparing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 劇本啟動停止，帳號 {0} 未登入 的當地語系化字串。
        /// </summary>
        internal static string TradeAccountNotLoginFormat {
            get {
                return ResourceManager.GetString("TradeAccountNotLoginFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 自動交易執行失敗：主機憑證異常訊息 {0}。 的當地語系化字串。
        /// </summary>
        internal static string Trail_Message_Account {
            get {
                return ResourceManager.GetString("Trail_Message_Account", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 自動交易執行失敗：無限盤試用版限制啟動檔數不得超過 1 檔。 的當地語系化字串。
        /// </summary>
        internal static string Trial_Message_ExecCountLimit {
            get {
                return ResourceManager.GetString("Trial_Message_ExecCountLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 自動交易執行失敗：無限盤試用版不可啟用選股功能 的當地語系化字串。
        /// </summary>
        internal static string Trial_Message_FilterLimit {
            get {
                return ResourceManager.GetString("Trial_Message_FilterLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 腳本啟動失敗：此腳本並不支援 Freq 模式 的當地語系化字串。
        /// </summary>
        internal static string Trial_Message_Freq {
            get {
                return ResourceManager.GetString("Trial_Message_Freq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 自動交易執行失敗：無限盤試用版限制不可啟用排程功能 的當地語系化字串。
        /// </summary>
        internal static string Trial_Message_Group {
            get {
                return ResourceManager.GetString("Trial_Message_Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 自動交易執行失敗：無限盤試用版限制不可使用腳本參數劇本。 的當地語系化字串。
        /// </summary>
        internal static string Trial_Message_Script {
            get {
                return ResourceManager.GetString("Trial_Message_Script", resourceCulture);
            }
        }
    }
}
