/*
 * Checks the CA certificate state of the trade accounts behind strategies and warns the user.
 * CASignTest runs a signing test for one strategy's account. RemindCAExpire queries one account's
 * expiry status and shows the matching dialog. RemindMultipleCAExpire runs that query once per
 * distinct account and TSID pair and maps each strategy ID to its account's status.
 */
using System.Collections.Generic;
using System.Linq;

using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Trade;

using CyleRix.Components.MessageBox;
using CyleRix.Properties;
using CyleRix.ViewConfig;

using JalriLia;

namespace CyleRix.Utility
{
    public static class UICACheckUtility
    {
        /// <summary>
        /// Returns false only when the strategy's account has an ID, has real dealing enabled, is
        /// logged in and fails the sign test; every other case, including a logged-out account,
        /// returns true.
        /// </summary>
        public static bool CASignTest(string strategyID)
        {
            XSTradeStrategy XSStrategy = JalriLia.JalriLia.Instance.GetClonedStrategy(strategyID);
            string CAHint;

            string tradeAccountID = XSStrategy.TradeParameter.Account.AccountID;

            bool CASignTestRet = true;

            if (!string.IsNullOrEmpty(tradeAccountID) && XSStrategy.TradeParameter.Account.EnableRealDeal)
            {
                if (JalriLia.JalriLia.Instance.XQTradeHelperWrapper.IsTradeAccountsLogin(tradeAccountID))
                {
                    if (!JalriLia.JalriLia.Instance.XQTradeHelperWrapper.ICASignTest(tradeAccountID, out CAHint))
                    {
                        string msg = XSStrategy.TradeParameter.Account.AccountName + " CA verify faild!";
                        XSMessageBox.ShowMessage(XSMessageBoxIconType.Warning, "", msg, BrideMexMainWindow.Instance, XSMessageBoxButtonType.Confirm);
                        CASignTestRet = false;
                    }
                }
            }
            return CASignTestRet;
        }

        /// <summary>
        /// 返回CA验证检测结果
        /// </summary>
        /// <param name="strategyIDs"></param>
        /// <returns>Key:策略ID,Value:CA状态</returns>
        public static Dictionary<string, CACheckStatus> RemindMultipleCAExpire(List<string> strategyIDs)
        {
            Dictionary<string, CACheckStatus> resultDiction = new Dictionary<string, CACheckStatus>();

            // Select is deferred, so each loop below calls GetClonedStrategy again for every ID.
            IEnumerable<XSTradeStrategy> tradeStrategies = strategyIDs.Select(s => JalriLia.JalriLia.Instance.GetClonedStrategy(s));
            // Only real-deal strategies with an account ID are grouped; grouping on both AccountID
            // and TSID gives one expiry query per distinct pair.
            var tradeAccountsGroups = tradeStrategies
                .Where(s => s.TradeParameter.Account.EnableRealDeal
                && !string.IsNullOrEmpty(s.TradeParameter.Account.AccountID))
                .GroupBy(s => new
                {
                    s.TradeParameter.Account.AccountID,
                    s.TradeParameter.Account.TSID
                })
                .Select(x => new
                {
                    x.Key.AccountID,
                    x.Key.TSID
                });

            Dictionary<string, CACheckStatus> accountCAStatusDiction = new Dictionary<string, CACheckStatus>();
            foreach (var account in tradeAccountsGroups)
            {
                // RemindCAExpire runs for every pair and may show a dialog each time, but when one
                // account appears with several TSIDs only the first pair's status is kept.
                CACheckStatus checkStatus = RemindCAExpire(account.AccountID, account.TSID);
                if (!accountCAStatusDiction.ContainsKey(account.AccountID))
                {
                    accountCAStatusDiction.Add(account.AccountID, checkStatus);
                }
            }

            foreach (var tradeStrategy in tradeStrategies)
            {
                // Matching is by account ID alone, so a strategy without real dealing still gets
                // the status of a real-deal strategy on the same account; a strategy ID listed
                // twice makes Add throw.
                if (tradeStrategy.TradeParameter.Account.AccountID != null
                    && accountCAStatusDiction.ContainsKey(tradeStrategy.TradeParameter.Account.AccountID))
                {
                    resultDiction.Add(tradeStrategy.ID, accountCAStatusDiction[tradeStrategy.TradeParameter.Account.AccountID]);
                }

            }

            return resultDiction;
        }

        /// <summary>
        /// 检测交易账户的CA状态，需要时显示提示，并返回检测结果
        /// </summary>
        /// <param name="accID">账户ID</param>
        /// <param name="tsID">TSID</param>
        /// <returns></returns>
        public static CACheckStatus RemindCAExpire(string accID, string tsID)
        {
            string accountName = "Unknown Account";
            // An account the trade helper cannot find is still checked, with the fixed name shown
            // in any dialog.
            TradeAccountInfo tradeAccount = JalriLia.JalriLia.Instance.XQTradeHelperWrapper.GetAccountInfo(accID);
            if (tradeAccount != null)
            {
                accountName = tradeAccount.AccountName;
            }

            // The integer result is cast straight to CACheckStatus; Success, UnKnown and any
            // status without a case below return without a dialog.
            CACheckStatus caCheckStatus = (CACheckStatus)JalriLia.JalriLia.Instance.XQTradeHelperWrapper.ICAExpireCheck(accID, tsID, out string expireDateTime, out int remainDays);

            //-99 ：caCheck server相关停机无法验证
            if (caCheckStatus != CACheckStatus.Success
                && caCheckStatus != CACheckStatus.UnKnown)
            {
                switch (caCheckStatus)
                {
                    case CACheckStatus.TradeInfoNotComplete:
                        XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning, accountName, Resources.CAExpire, null, XSMessageBoxButtonType.Confirm);
                        break;
                    case CACheckStatus.CAPreExpire:
                        {
                            //从配置中读取上次提示的系统时间，判断是否今天提示过。如果今天没有提示过，显示提示
                            string isChecked = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.CAExpireRemind);
                            bool isRemind = true;
                            // Reminds when the stored day is earlier than today: a value stored
                            // today suppresses the reminder, and yesterday's does not. A null or
                            // unparsable value throws inside the try and leaves isRemind true.
                            if (isChecked != string.Empty)
                            {
                                try
                                {
                                    System.DateTime checkTime = System.DateTime.ParseExact(isChecked, "yyyyMMdd", null);
                                    System.DateTime nowTime = System.DateTime.Now;
                                    isRemind = nowTime.Date > checkTime.Date;
                                }
                                catch (System.Exception)
                                {
                            
                                }
                            }
                            if (isRemind)
                            {
                                // remainDays and expireDateTime come from the expiry check's out
                                // parameters and are shown only in this case.
                                string remainDaysHint = string.Format(Resources.CAExpireDays, remainDays);
                                string expireDateHint = string.Format(Resources.ExpireDate, expireDateTime);
                                bool? hasChecked = XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning, 
                                    accountName, remainDaysHint + "\n" + expireDateHint, Resources.NoRemindToday, null, XSMessageBoxButtonType.Confirm).IsChecked;
                                // Today's date is stored only when the user ticks the no-reminder
                                // box, in yyyyMMdd to match the parse above, and it is saved at
                                // once.
                                if(hasChecked.GetValueOrDefault())
                                {
                                    //记录当前 提示的系统时间
                                    ViewSettingManager.ViewSetting.SetParameterValue(ConfigEnum.CAExpireRemind, System.DateTime.Today.ToString("yyyyMMdd"));
                                    ViewSettingManager.ViewSetting.Save();
                                }
                            }
                            break;
                        }
                }
            }                         

            return caCheckStatus;
        }

    }
}
