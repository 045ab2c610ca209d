/*
 * Persisted definition of one trading strategy: symbol source, script and trade settings, run
 * state and push options, plus methods that turn it into JSON for clients. A new instance gets a
 * fresh GUID as its ID, and Clone deep-copies everything, including that ID. FilterStockSetting is
 * rebuilt on every read and uses SymbolGroupID as its Source only when the group type is Filter,
 * so edits made to it are not kept.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Force.DeepCloner;

namespace BrideMex.Common
{
    using BrideMex.Common.Enums;
    using BrideMex.Common.Script;
    using BrideMex.Common.Trade;
    public class XSTradeStrategy
    {
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// The empty default is overwritten by the constructor with a new GUID string. Json.NET
        /// runs that constructor during deserialization and then replaces the ID when the JSON
        /// supplies one.
        /// </summary>
        public string ID { get; set; } = string.Empty;
        public StrategyType Type { get; set; } = StrategyType.StrategyType_User;
        /// <summary>
        /// 多空分類
        /// </summary>
        public LongShortType StrategyLongShorte { get; set; } = LongShortType.None;
        /// <summary>
        /// 0標的組類型：自選或自定義
        /// </summary>
        public SymbolGroupType SymbolGroupType { get; set; }
        /// <summary>
        /// 自選股標的組ＩＤ
        /// </summary>
        public string SymbolGroupID { get; set; } = string.Empty;
        public string SymbolName { get; set; } = string.Empty;
        /// <summary>
        /// 股票代號列表
        /// </summary>
        public string Symbols { get; set; } = string.Empty;
        /// <summary>
        /// <para>是否自動為新股票執行策略</para>
        /// <para>當觸發事為symbolList時，是否新股票出現在列表中時，自動為其執行一次指令碼策略中的腳本</para>
        /// </summary>
        public bool IsAutoExcuteNewSymbol { get; set; }
        /// <summary>
        /// <para>選股觸發腳本設置</para>
        /// </summary>
        public XQScriptSetting ScriptSetting { get; set; } = new XQScriptSetting();
        /// <summary>
        /// <para>交易設置</para>
        /// </summary>
        public XSTradeSetting TradeParameter { get; set; } = new XSTradeSetting();
        /// <summary>
        /// The stock screen the symbols come from, when the symbol group is a screen.
        /// </summary>
        [JsonIgnore]
        public FilterStockSetting FilterStockSetting => new FilterStockSetting
        {
            Source = SymbolGroupType == SymbolGroupType.Filter ? SymbolGroupID : string.Empty
        };
        /// <summary>
        /// 策略中更新的選股結果表讀取配置
        /// </summary>
        public SDTSetting SDTSetting { get; set; } = new SDTSetting();
        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime ModifyTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// 上次执行
        /// </summary>
        public DateTime LastExecuteTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// 策略狀態
        /// </summary>
        public StrategyState State { get; set; }

        /// <summary>
        /// 上次執行ID，停止策略時更新資料，用於策略恢復執行判斷
        /// </summary>
        public long LastInstanceID { get; set; } = -1;
        /// <summary>
        /// 用戶記事
        /// </summary>
        public string Notes { get; set; } = string.Empty;

        /// <summary>
        /// 最近的錯誤提示
        /// </summary>
        public string LastErrorMsg { get; set; } = string.Empty;

        /// <summary>
        /// 回報資料等待時間上限
        /// </summary>
        public  int TradeReportWaitingTime { get; set; } = 30;

        /// <summary>
        /// SymbolExecState does not override Equals or GetHashCode, so this set compares by
        /// reference. Two entries with the same SymbolID are both kept, and a lookup needs the
        /// exact same instance.
        /// </summary>
        public HashSet<SymbolExecState> ExecSymbols { get; set; } = new HashSet<SymbolExecState>();
       
        /// <summary>
        /// 是否已收藏
        /// </summary>
        public bool IsFavorite { get; set; }

        public bool IsPush { get; set; }

        public bool PushToPhone { get; set; }
        public PushTarget PushTarget { get; set; }

        /// <summary>
        /// 構造函數
        /// </summary>
        public XSTradeStrategy()
        {
            this.ID = Guid.NewGuid().ToString();
        }
        public XSTradeStrategy Clone()
        {
            // DeepClone copies the whole object graph, so the clone's settings and ExecSymbols can
            // change without affecting this instance. The ID is copied too, so a clone meant as a
            // separate strategy needs a new one.
            return this.DeepClone();
        }
        public object JsonObj()
        {
            // Symbols is a comma-separated list: "2330,2317" becomes two entries and an empty
            // string becomes an empty array. A trailing comma leaves an empty last entry, because
            // Split keeps empty parts. A null Symbols is not equal to string.Empty, so it reaches
            // Split and throws.
            var st = this.Symbols == string.Empty ? new string[] { } : this.Symbols.Split(',');
            // The symbol settings are nested under TradeSetting. A null ScriptSetting serializes
            // as null, but TradeParameter must not be null because its JsonObj is called directly.
            var jsonClient = new
            {
                Name = this.Name,
                ID = this.ID,
                TradeSetting = new
                {
                    SymbolGroupType = this.SymbolGroupType,
                    SymbolSetting = st,
                    SymbolGroupID = this.SymbolGroupID,
                    IsAutoExcuteNewSymbol = this.IsAutoExcuteNewSymbol
                },
                ScriptSetting = this.ScriptSetting?.JsonObj(),
                TradeParameter = this.TradeParameter.JsonObj()
                
            };
            return jsonClient;
        }

        public string JsonString()
        {
            var st = this.Symbols == string.Empty ? new string[] { } : this.Symbols.Split(',');
            var jsonClient = new
            {
                Name = this.Name,
                ID = this.ID,
                TradeSetting = new
                {
                    SymbolGroupType = this.SymbolGroupType,
                    SymbolSetting = st,
                    SymbolGroupID = this.SymbolGroupID,
                    PostPoneExec = this.SymbolGroupID,
                    ExecPeriod = this.SymbolGroupID,
                    OnlyExecOncePerDay = this.SymbolGroupID,
                    IsAutoExcuteNewSymbol = this.IsAutoExcuteNewSymbol
                },
                ScriptSetting = this.ScriptSetting?.JsonObj(),
                TradeParameter = this.TradeParameter.JsonObj()

            };
            return JsonConvert.SerializeObject(jsonClient);
        }

        /// <summary>
        /// Profit and the position and fill counts pass through exactly as the caller gives them.
        /// The method only adds identity, account and timing fields around them.
        /// </summary>
        public string StateJsonString (int profit, int positionLong, int positionShort, int filledLong, int filledShort, string accountName)
        {
            // ErrorTime is the time of this call, not when the pause or error began, and it is
            // empty in every other state. In the format string, '/' and ':' are culture separators
            // and may print differently outside invariant cultures.
            string timeError = (this.State == StrategyState.StrategyState_Pause 
                                || this.State == StrategyState.StrategyState_Error) ? DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") : "";
            // The "d" format writes the account type as its number, so a value of 1 becomes "1".
            // TradeParameter.Account must not be null here. A strategy that has never run reports
            // DateTime.MinValue, formatted, as LastExecuteTime.
            var stateData = new
            {
                ID = this.ID,
                Name = this.Name,
                AccountID = this.TradeParameter.Account.AccountID,
                TSID = this.TradeParameter.Account.TSID,
                AccType = this.TradeParameter.Account.AccountType.ToString("d"),
                AccName = accountName,
                StateCode = this.State,
                LastExecuteTime = this.LastExecuteTime.ToString("yyyy/MM/dd HH:mm:ss.fff"),
                ErrorTime = timeError,
                Profit = profit,
                PositionLong = positionLong,
                PositionShort = positionShort,
                FilledLong = filledLong,
                FilledShort = filledShort
            };
            return JsonConvert.SerializeObject(stateData);
        }

        public string StateJsonStringNotRealDeal(int profit, int positionLong, int positionShort, int filledLong, int filledShort)
        {
            string timeError = (this.State == StrategyState.StrategyState_Pause
                                || this.State == StrategyState.StrategyState_Error) ? DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") : "";

            // Produces the same keys as StateJsonString but with empty account fields. It never
            // reads TradeParameter.Account, and clients get one shape from both methods.
            var stateData = new
            {
                ID = this.ID,
                Name = this.Name,
                AccountID = string.Empty,
                TSID = string.Empty,
                AccType = string.Empty,
                AccName = string.Empty,
                StateCode = this.State,
                LastExecuteTime = this.LastExecuteTime.ToString("yyyy/MM/dd HH:mm:ss.fff"),
                ErrorTime = timeError,
                Profit = profit,
                PositionLong = positionLong,
                PositionShort = positionShort,
                FilledLong = filledLong,
                FilledShort = filledShort
            };
            return JsonConvert.SerializeObject(stateData);
        }
    }
}
