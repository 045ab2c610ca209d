using System.Collections.Generic;
using System.Threading.Tasks;
using BrideMex.Common.Enums;
using BrideMex.Common.Trade;

namespace BrideMex.Interface
{
    public delegate void TradeMessageEvent(TradeMessage tradeMessage);

    public delegate void TradeRecordEvent(string strategyID, MatchOrderRecord tradeRecord);

    public delegate void AccountLoginEvent(TradeAccountInfo accInfo, bool login);

    public delegate void AccountHoldingChangeEvent(string accID, string symbolID);

    /// <summary>
    /// The host's trade services: accounts, their login and certificate state, orders, fills and
    /// holdings. Implemented by the host.
    /// </summary>
    public interface IXQTradeHelperWrapper
    {
        event TradeMessageEvent TradeMessageArrive;

        event TradeRecordEvent TradeRecordArrive;

        event AccountLoginEvent AccountLogin;

        event AccountHoldingChangeEvent AccountHoldingChange;

        TradeAccountInfo GetAccountInfo(string accountID);

        List<TradeAccountInfo> GetAccountList();

        bool IsTradeAccountsLogin(string accountID);

        /// <summary>
        /// Needs uid and tsid as well as the account ID, matching TradeAccountSetting.UID and TSID.
        /// </summary>
        TradeAccountLoginStatus CheckAccountLoginStatus(string accountID, string uid, string tsid);

        string TransformAccountID(string accountID);

        bool IsSupportAutoTrade(string tsid);

        bool IsSupportProbation(string tsid);

        /// <summary>
        /// The name says this runs on the UI thread. Its result comes back through code.
        /// </summary>
        bool CASignTestOnUITrhead(string accountID, int flags, out string code);

        bool ICASignTest(string accountID, out string hint);

        /// <summary>
        /// Returns an int. The expiry comes back as a string, plus the remaining days, through out
        /// parameters.
        /// </summary>
        int ICAExpireCheck(string accountID, string tsid, out string expireDateTime, out int remainDays);

        List<MatchOrderRecord> GetOrderRecords(string accountID);

        List<MatchOrderRecord> GetOrderRecords(string accountID, string strategyID, string instanceID, bool all);

        /// <summary>
        /// Cancels several orders by number in one call and reports a single bool for the whole
        /// batch.
        /// </summary>
        bool CancelOrder(string accountID, List<string> orderNos, string instanceID);

        void CancelOrderBySymbol(string accountID, string strategyID, string symbol, string instanceID);

        /// <summary>
        /// Asynchronous, so await the task before reading holdings.
        /// </summary>
        Task<HoldingPositionResult> RefreshHoldingPosition(string accountID, TradingType tradeType);

        Task<HoldingPositionResult> QueryHoldingPosition(string accountID, TradingType tradeType);

        void ShowXQTradeSettingDlg();
    }
}
