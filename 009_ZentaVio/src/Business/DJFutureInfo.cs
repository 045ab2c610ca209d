/*
 * Data holders for futures product and contract details, each with a Clone that copies every
 * field. In the two classes that have time tables, Clone rebuilds each Dictionary and every string
 * array in it, so edits to the clone's tables or arrays leave the source unchanged. Datas becomes
 * a new Hashtable that holds the same keys and value objects, so objects stored in it are shared
 * between source and clone. DJFutureSpecialHistoryCommInfo holds only strings and ints, so its
 * Clone is a flat field-by-field copy. No field is validated; callers assign the public fields
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace ZentaVio.Business
{
    /// <summary>
    /// 期貨商品資訊
    /// </summary>
    public class DJFutureSymbolInfo
    {
        /// <summary>
        /// String fields start as empty strings, not null, and Clone copies them by assignment.
        /// </summary>
        public string Name = string.Empty;
        public string Currency = string.Empty;
        public string Type = string.Empty;
        public string XQSymbol = string.Empty;
        public string TradeSymbol = string.Empty;
        /// <summary>
        /// Precision defaults to 1 here but to 0 in the contract classes.
        /// </summary>
        public int Precision = 1;
        public int Cust = 0;
        /// <summary>
        /// Each int key maps to an array of strings. Clone copies every array with ToArray, so a
        /// null array value makes Clone throw ArgumentNullException.
        /// </summary>
        public Dictionary<int, string[]> MatchTimes = new Dictionary<int, string[]>();
        public Dictionary<int, string[]> TradeTimes = new Dictionary<int, string[]>();
        /// <summary>
        /// The table is untyped. Clone creates a new table, but the objects stored in it are the
        /// same instances in both copies.
        /// </summary>
        public Hashtable Datas = new Hashtable();
        /// <summary>
        /// 單位
        /// </summary>
        public int Unit = 0;
        /// <summary>
        /// XQ期貨商品代號
        /// </summary>
        public string FutureSymbol = string.Empty;
        /// <summary>
        /// 合約價值
        /// </summary>
        public double ContractValue = 0;
        /// <summary>
        /// 契約金A(約定保證金)
        /// </summary>
        public double ValueA = 0;
        /// <summary>
        /// 契約金B
        /// </summary>
        public double ValueB = 0;
        /// <summary>
        /// 契約金C
        /// </summary>
        public double ValueC = 0;
        /// <summary>
        /// 契約金AM
        /// </summary>
        public double ValueAM = 0;
        /// <summary>
        /// 契約金BM
        /// </summary>
        public double ValueBM = 0;
        /// <summary>
        /// 契約金CM
        /// </summary>
        public double ValueCM = 0;
        /// <summary>
        /// 原始保證金
        /// </summary>
        public double InitialMargin = 0;
        /// <summary>
        /// 維持保證金
        /// </summary>
        public double KeepMargin = 0;
        /// <summary>
        /// 當沖保證金
        /// </summary>
        public double DayTradeMargin = 0;
        /// <summary>
        /// 結算保證金
        /// </summary>
        public double SettleMargin = 0;
        /// <summary>
        /// 風險係數
        /// </summary>
        public double RiskRate = 0;
        /// <summary>
        /// 風險係數M
        /// </summary>
        public double RiskRateM = 0;
        /// <summary>
        /// 風險係數D
        /// </summary>
        public double RiskRateD = 0;
        /// <summary>
        /// 選擇權類型
        /// </summary>
        public string OptionType = string.Empty;
        /// <summary>
        /// 期貨類型組別
        /// </summary>
        public string FutureType = string.Empty;
        /// <summary>
        /// 檔次類型
        /// </summary>
        public string TickType = string.Empty;
        /// <summary>
        /// (結算保證金aB)結算保證金套入演算為0 = AM 結算保證金套入演算為1 = BM
        /// </summary>
        public string Kind = string.Empty;
        /// <summary>
        /// 最大量
        /// </summary>
        public int MaxValue = 0;
        /// <summary>
        /// 流動性群組
        /// </summary>
        public string FlowGroup = string.Empty;
        /// <summary>
        /// 約定保證金(AM或BM)
        /// </summary>
        public string V26 = string.Empty;
        /// <summary>
        /// 商品類別
        /// </summary>
        public string V21 = string.Empty;
        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public DJFutureSymbolInfo Clone()
        {
            // Type and Cust are copied along with the other fields.
            DJFutureSymbolInfo result = new DJFutureSymbolInfo();

            // Strings are immutable, so sharing them by assignment never lets a change to one
            // object show in the other.
            result.Name = this.Name;
            result.Currency = this.Currency;
            result.Type = this.Type;
            result.Cust = this.Cust;

            result.XQSymbol = this.XQSymbol;
            result.TradeSymbol = this.TradeSymbol;
            result.Precision = this.Precision;
            result.Unit = this.Unit;

            result.FutureSymbol = this.FutureSymbol;
            result.ContractValue = this.ContractValue;
            result.ValueA = this.ValueA;
            result.ValueB = this.ValueB;
            result.ValueC = this.ValueC;
            result.ValueAM = this.ValueAM;
            result.ValueBM = this.ValueBM;
            result.ValueCM = this.ValueCM;
            result.InitialMargin = this.InitialMargin;
            result.KeepMargin = this.KeepMargin;
            result.DayTradeMargin = this.DayTradeMargin;
            result.SettleMargin = this.SettleMargin;
            result.OptionType = this.OptionType;
            result.FutureType = this.FutureType;
            result.RiskRate = this.RiskRate;
            result.RiskRateM = this.RiskRateM;
            result.RiskRateD = this.RiskRateD;
            result.TickType = this.TickType;
            result.Kind = this.Kind;
            result.MaxValue = this.MaxValue;
            result.FlowGroup = this.FlowGroup;
            result.V26 = this.V26;
            result.V21 = this.V21;
            // A new dictionary is built so that adding or removing keys on the clone does not
            // touch the source table.
            result.MatchTimes = new Dictionary<int, string[]>();
            foreach (var item in this.MatchTimes)
            {
                 // ToArray creates a new array, so replacing an element in the clone's array
                 // leaves the source array as it was.
                 result.MatchTimes[item.Key] = item.Value.ToArray<string>();
            }
            result.TradeTimes = new Dictionary<int, string[]>();
            foreach (var item in this.TradeTimes)
            {
                result.TradeTimes[item.Key] = item.Value.ToArray<string>();
            }
            // The Hashtable copy constructor copies the entries, not the stored objects.
            result.Datas = new Hashtable(this.Datas);
            return result;
        }
    }

    /// <summary>
    /// 期貨合約資訊
    /// </summary>
    public class DJFutureCommInfo
    {
        /// <summary>
        /// XQ代號 合約代號
        /// </summary>
        public string CommId = string.Empty;
        /// <summary>
        /// BF商品代號
        /// </summary>
        public string TradeID = string.Empty;
        /// <summary>
        /// XQ特殊代號
        /// </summary>
        public string XQSymble = string.Empty;
        /// <summary>
        /// Has no doc comment of its own; Clone copies it along with the other identifiers.
        /// </summary>
        public string TargetXQId = string.Empty;
        /// <summary>
        /// 結束日
        /// </summary>
        public string EndDate = string.Empty;
        /// <summary>
        /// 小數位
        /// </summary>
        public int Precision = 0;
        /// <summary>
        /// Same shape as in DJFutureSymbolInfo, and cloned the same way.
        /// </summary>
        public Dictionary<int, string[]> MatchTimes = new Dictionary<int, string[]>();
        public Dictionary<int, string[]> TradeTimes = new Dictionary<int, string[]>();
        public Hashtable Datas = new Hashtable();
        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public DJFutureCommInfo Clone()
        {
            // Every field is copied: scalars and strings by assignment, and both time tables down
            // to their arrays.
            DJFutureCommInfo result = new DJFutureCommInfo();
            result.CommId = this.CommId;
            result.TradeID = this.TradeID;
            result.XQSymble = this.XQSymble;
            result.TargetXQId = this.TargetXQId;
            result.Precision = this.Precision;
            result.EndDate = this.EndDate;
            result.MatchTimes = new Dictionary<int, string[]>();
            foreach (var item in this.MatchTimes)
            {
                 // Each array is copied, so a null array value makes this loop throw.
                 result.MatchTimes[item.Key] = item.Value.ToArray<string>();
            }
            result.TradeTimes = new Dictionary<int, string[]>();
            foreach (var item in this.TradeTimes)
            {
                result.TradeTimes[item.Key] = item.Value.ToArray<string>();
            }
            // The new table holds the same stored objects as the source.
            result.Datas = new Hashtable(this.Datas);
            return result;
        }
    }

    /// <summary>
    /// 期貨合約資訊
    /// </summary>
    public class DJFutureSpecialHistoryCommInfo
    {
        /// <summary>
        /// XQ代號 合約代號
        /// </summary>
        public string CommId = string.Empty;
        /// <summary>
        /// XQ代號 商品代號
        /// </summary>
        public string TradeID = string.Empty;
        /// <summary>
        /// 起始日
        /// </summary>
        public string StartDate = string.Empty;
        /// <summary>
        /// 小數位
        /// </summary>
        public int Precision = 0;
        /// <summary>
        /// 期貨標示
        /// </summary>
        public string ContractID = string.Empty;
        /// <summary>
        /// 所屬年
        /// </summary>
        public string Year = string.Empty;
        /// <summary>
        /// 所屬月
        /// </summary>
        public string Month = string.Empty;
        /// <summary>
        /// 特殊價
        /// </summary>
        public int SPrice = 0;
        /// <summary>
        /// 漲跌
        /// </summary>
        public string Capu = string.Empty;
        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public DJFutureSpecialHistoryCommInfo Clone()
        {
            // Every field is a string or an int, so plain assignment gives a copy that changes
            // independently of the source.
            DJFutureSpecialHistoryCommInfo result = new DJFutureSpecialHistoryCommInfo();
            result.CommId = this.CommId;
            result.TradeID = this.TradeID;
            result.StartDate = this.StartDate;
            result.Precision = this.Precision;
            result.ContractID = this.ContractID;
            result.Year = this.Year;
            result.Month = this.Month;
            // SPrice is an int, copied by value.
            result.SPrice = this.SPrice;
            result.Capu = this.Capu;
            return result;
        }
    }
}
