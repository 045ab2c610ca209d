// Stand-in for the native host program's trade services (IXQTradeHelperWrapper): the user's
// trade accounts, their login and CA certificate (with its expiry date), orders, fills and
// holdings, all kept in memory. The certificate expiry check is real: an expired certificate is
// reported expired and fails the signing test.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrideMex.Common.Enums;
using BrideMex.Common.Trade;
using BrideMex.Interface;

namespace XQHost
{
    public class XQTradeHelperWrapper : IXQTradeHelperWrapper
    {
        private class Account
        {
            public TradeAccountInfo Info;
            public bool LoggedIn;
            public bool SupportsAutoTrade = true;
            public bool SupportsProbation;
            public DateTime CAExpiry;
            public List<TradePosition> Holdings = new List<TradePosition>();
        }

        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
        private readonly List<MatchOrderRecord> _orders = new List<MatchOrderRecord>();

        /// <summary>Days before expiry from which a certificate is reported as about to expire.</summary>
        public int CARemindDays { get; set; } = 30;

        public event TradeMessageEvent TradeMessageArrive;

        public event TradeRecordEvent TradeRecordArrive;

        public event AccountLoginEvent AccountLogin;

        public event AccountHoldingChangeEvent AccountHoldingChange;

        public void AddAccount(TradeAccountInfo info, DateTime caExpiry, bool supportsProbation = false)
        {
            _accounts[info.AccountID] = new Account { Info = info, CAExpiry = caExpiry, SupportsProbation = supportsProbation };
        }

        public void Login(string accountID, bool login)
        {
            var acc = _accounts[accountID];
            acc.LoggedIn = login;
            AccountLogin?.Invoke(acc.Info, login);
        }

        public void SetHolding(string accountID, string symbol, int position, decimal price)
        {
            var acc = _accounts[accountID];
            acc.Holdings.RemoveAll(p => p.Symbol == symbol);
            if (position != 0)
            {
                acc.Holdings.Add(new TradePosition { Symbol = symbol, Position = position, Price = price, Entry = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") });
            }
            AccountHoldingChange?.Invoke(accountID, symbol);
        }

        /// <summary>An order report of the trade server: kept, and passed on to the strategy centre.</summary>
        public void ReportOrder(MatchOrderRecord record)
        {
            _orders.RemoveAll(o => o.OrderNo == record.OrderNo);
            _orders.Add(record);
            TradeRecordArrive?.Invoke(record.StrategyID, record);
        }

        public void ReportTradeMessage(TradeMessage message) => TradeMessageArrive?.Invoke(message);

        public TradeAccountInfo GetAccountInfo(string accountID) => accountID != null && _accounts.TryGetValue(accountID, out var a) ? a.Info : null;

        public List<TradeAccountInfo> GetAccountList() => _accounts.Values.Select(a => a.Info).ToList();

        public bool IsTradeAccountsLogin(string accountID) => accountID != null && _accounts.TryGetValue(accountID, out var a) && a.LoggedIn;

        public TradeAccountLoginStatus CheckAccountLoginStatus(string accountID, string uid, string tsid)
        {
            if (accountID == null || !_accounts.TryGetValue(accountID, out var a))
            {
                return TradeAccountLoginStatus.OFF;
            }
            return a.LoggedIn ? TradeAccountLoginStatus.ON_PROCC_LOGIN : TradeAccountLoginStatus.OFF;
        }

        public string TransformAccountID(string accountID) => accountID;

        public bool IsSupportAutoTrade(string tsid) => _accounts.Values.Any(a => a.Info.TSID == tsid && a.SupportsAutoTrade);

        public bool IsSupportProbation(string tsid) => _accounts.Values.Any(a => a.Info.TSID == tsid && a.SupportsProbation);

        public bool CASignTestOnUITrhead(string accountID, int flags, out string code) => ICASignTest(accountID, out code);

        public bool ICASignTest(string accountID, out string hint)
        {
            var status = (CACheckStatus)ICAExpireCheck(accountID, null, out _, out _);
            hint = status.ToString();
            return status == CACheckStatus.Success || status == CACheckStatus.CAWillExpire;
        }

        public int ICAExpireCheck(string accountID, string tsid, out string expireDateTime, out int remainDays)
        {
            expireDateTime = string.Empty;
            remainDays = 0;
            if (accountID == null || !_accounts.TryGetValue(accountID, out var a))
            {
                return (int)CACheckStatus.TradeInfoNotComplete;
            }
            expireDateTime = a.CAExpiry.ToString("yyyy/MM/dd");
            remainDays = (int)Math.Floor((a.CAExpiry - DateTime.Now).TotalDays);
            if (a.CAExpiry <= DateTime.Now)
            {
                return (int)CACheckStatus.CAIsExpire;
            }
            return (int)(remainDays <= CARemindDays ? CACheckStatus.CAWillExpire : CACheckStatus.Success);
        }

        public List<MatchOrderRecord> GetOrderRecords(string accountID) => _orders.Where(o => o.Account == accountID).ToList();

        public List<MatchOrderRecord> GetOrderRecords(string accountID, string strategyID, string instanceID, bool all)
        {
            return _orders.Where(o => o.Account == accountID && o.StrategyID == strategyID && (all || o.UnMatched != 0)).ToList();
        }

        public bool CancelOrder(string accountID, List<string> orderNos, string instanceID)
        {
            var orders = _orders.Where(o => o.Account == accountID && orderNos.Contains(o.OrderNo) && o.Cancelable).ToList();
            foreach (var o in orders)
            {
                o.UnMatched = 0;
                o.Cancelable = false;
                o.State = TradeOrderState.Canceled;
            }
            return orders.Count > 0;
        }

        public void CancelOrderBySymbol(string accountID, string strategyID, string symbol, string instanceID)
        {
            var nos = _orders.Where(o => o.Account == accountID && o.StrategyID == strategyID && (symbol == "" || o.Symbol == symbol)).Select(o => o.OrderNo).ToList();
            CancelOrder(accountID, nos, instanceID);
        }

        public Task<HoldingPositionResult> RefreshHoldingPosition(string accountID, TradingType tradeType) => QueryHoldingPosition(accountID, tradeType);

        public Task<HoldingPositionResult> QueryHoldingPosition(string accountID, TradingType tradeType)
        {
            var result = new HoldingPositionResult();
            if (accountID != null && _accounts.TryGetValue(accountID, out var a) && a.LoggedIn)
            {
                result.Status = true;
                result.TSID = a.Info.TSID;
                result.UID = a.Info.UID;
                result.Positions = a.Holdings.Select(p => new TradePosition { Symbol = p.Symbol, Position = p.Position, Price = p.Price, Entry = p.Entry }).ToList();
            }
            return Task.FromResult(result);
        }

        public void ShowXQTradeSettingDlg()
        {
        }
    }
}
