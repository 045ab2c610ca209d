using System;
using System.Text;
using BrideMex.Common;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;
using BrideMex.Common.ExecuteRecord;

namespace JalriLia
{
    class MobilePushNotification
    {
        /// <summary>
        /// Supplied by the constructor; used for strategy lookups and to reach XQAppWrapper.
        /// </summary>
        private JalriLia _tradeStrategyManager;

        public string Field(string fieldName, string fieldValue)
        {
            return fieldName + "\u0006" + fieldValue + "\u0005";
        }

        public string Field(string fieldName, int fieldValue)
        {
            return Field(fieldName, fieldValue.ToString("G"));
        }

        public string Field(string fieldName, DateTime fieldValue)
        {
            // Produces year, month and day, a dash, then 24-hour hours, minutes, seconds and
            // milliseconds with no separators.
            return Field(fieldName, fieldValue.ToString("yyyyMMdd-HHmmssfff"));
        }

        public string Field(string fieldName, double fieldValue)
        {
            // "G" formatting follows the current culture, so the decimal separator depends on the
            // machine's culture settings.
            return Field(fieldName, fieldValue.ToString("G"));
        }

        /// <summary>
        /// Every message begins with these header fields in this fixed order, and AppLang is always
        /// "TW".
        /// </summary>
        private StringBuilder InitMessageBuilder(string id, string name, ExecutionRecordItem item)
        {
            return new StringBuilder()
                .Append(Field("Id", id))
                .Append(Field("Name", name))
                .Append(Field("DateTime", item.TriggerTime))
                .Append(Field("Symbol", item.Symbol))
                .Append(Field("Index", item.Index))
                .Append(Field("AppLang", "TW"));
        }

        /// <summary>
        /// Label is bound at runtime through dynamic, so a record object without a Label member
        /// throws when this runs. An empty or null label becomes an empty string; otherwise it is
        /// wrapped in brackets.
        /// </summary>
        static string GetTradeOrderLabel(dynamic data)
        {
            return string.IsNullOrEmpty(data.Label) ? string.Empty : $"[{data.Label}]";
        }

        private void SendOrderMessage(string id, string name, ExecutionRecordItem item)
        {
            int filled = 0;
            int target = 0;
            double price = 0.0;
            int priceMode = 0;
            LongShortType type = LongShortType.Invalid;
            // The label is read before the cast below, and that cast throws if RecordData is not
            // an SOOrder.
            string label = GetTradeOrderLabel(item.RecordData);

            SOOrder raw = (SOOrder)item.RecordData;
            filled = raw.Filled;
            target = raw.P1;

            // Direction comes from comparing filled with target. For example, Filled 2 and P1 5
            // gives Long with the buy price settings, while Filled 5 and P1 2 gives Short with the
            // sell settings.
            if (filled < target)
            {
                type = LongShortType.Long;
                priceMode = raw.BuyPriceMode;
                // A price is taken only when the price mode is 0; any other mode leaves price at
                // 0.0.
                if (priceMode == 0)
                {
                    price = raw.BuyPrice;
                }
            }
            else if (filled > target)
            {
                type = LongShortType.Short;
                priceMode = raw.SellPriceMode;
                if (priceMode == 0)
                {
                    price = raw.SellPrice;
                }
            }
            else
            {
                // When filled equals target, price and priceMode stay 0 and BSType is sent as 0.
                type = LongShortType.Invalid;
            }
            
            var message = InitMessageBuilder(id, name, item)
                .Append(Field("Filled", filled))
                .Append(Field("TargetPosition", target))
                .Append(Field("Price", price))
                .Append(Field("PriceMode", priceMode))
                .Append(Field("BSType", GetBSType_ForMobile(type)))
                .Append(Field("Label", label))
                .ToString();
            _tradeStrategyManager.XQAppWrapper.SendMsgToMobile(message, ActionType.Send);
        }

        private void SendFilledMessage(string id, string name, ExecutionRecordItem item)
        {
            // Only records with Section 3 are pushed; records with any other section are dropped
            // without a message.
            if (item.Section == 3)
            {
                string fullMessage = GetFormattedFilledMessage(id, name, item);
                // The message is sent even if the formatter returned an empty string because the
                // record data or the strategy was missing.
                _tradeStrategyManager.XQAppWrapper.SendMsgToMobile(fullMessage, ActionType.Matched);
            }
        }

        private void SendAlertMessage(string id, string name, ExecutionRecordItem item)
        {
            if (item.Section == 3)
            {
                string fullMessage = GetFormattedAlertMessage(id, name, item);
                _tradeStrategyManager.XQAppWrapper.SendMsgToMobile(fullMessage, ActionType.OutputAlert);
            }
        }

        private int GetBSType_ForMobile(LongShortType bsType)
        {
            // Invalid is sent as 0; every other value is sent as its enum integer.
            return (bsType == LongShortType.Invalid) ? 0 : (int)bsType;
        }

        public MobilePushNotification(JalriLia tradeStrategyManager)
        {
            _tradeStrategyManager = tradeStrategyManager;
        }

        private string GetFormattedFilledMessage(string id, string name, ExecutionRecordItem item)
        {
            if (item.RecordData == null)
            {
                return string.Empty;
            }

            XSTradeStrategy strategy = JalriLia.Instance.GetClonedStrategy(id);
            if (strategy == null)
            {
                return string.Empty;
            }

            SOFilled raw = (SOFilled)item.RecordData;
            string label = GetTradeOrderLabel(item.RecordData);
            // BSType comes from the strategy's configured long/short setting, not from the
            // direction of this fill.
            LongShortType type = strategy.TradeParameter.SecuritySetting.LongShort;

            // Vol is the absolute quantity, so a Qty of -3 is sent as 3; direction is carried
            // separately in BuySell.
            return InitMessageBuilder(id, name, item)
                .Append(Field("BuySell", raw.BS))
                .Append(Field("Price", raw.Price))
                .Append(Field("Vol", Math.Abs(raw.Qty)))
                .Append(Field("BSType", GetBSType_ForMobile(type)))
                .Append(Field("Label", label))
                .ToString();
        }

        private string GetFormattedAlertMessage(string id, string name, ExecutionRecordItem item)
        {
            if (item.RecordData == null)
            {
                return string.Empty;
            }

            SymbolAlert raw = (SymbolAlert)(item.RecordData);
            // Unlike the filled path, this uses the manager's long/short lookup and does not
            // require the strategy to exist.
            LongShortType type = _tradeStrategyManager.GetStrategyLongShort(id);

            return InitMessageBuilder(id, name, item)
                .Append(Field("Message", raw.Alert))
                .Append(Field("BSType", GetBSType_ForMobile(type)))
                .ToString();
        }

        /// <summary>
        /// Error-type messages use the strategy's own stored ID and Name. ActionType is sent as the
        /// enum integer, alongside the record's type text and message.
        /// </summary>
        private string GetFormattedErrorMessage(string id, ExecutionRecordItem item)
        {
            string fullMessage = string.Empty;
            XSTradeStrategy strategy = JalriLia.Instance.GetClonedStrategy(id);
            if (strategy == null)
            {
                return fullMessage;
            }

            string symbols = item.Symbol;
            string time = item.TriggerTime.ToString("HHmmss");
            // A symbol "2330" triggered at 09:05:07 gives "2330|090507". An empty symbol gives an
            // empty field, with no time.
            string symbols_time = (symbols.Length > 0) ? symbols + "|" + time : string.Empty;

            fullMessage = new StringBuilder()
                .Append(Field("ID", strategy.ID))
                .Append(Field("Name", strategy.Name))
                .Append(Field("DateTime", item.TriggerTime))
                .Append(Field("AppLang", "TW"))
                .Append(Field("ActionType", (int)item.Type))
                .Append(Field("ActionMsg", item.TypeString))
                .Append(Field("Message", item.Message))
                .Append(Field("Symbols", symbols_time))
                .ToString();

            return fullMessage;
        }

        /// <summary>
        /// Only formats the message and never sends it. Matched records produce text only for
        /// Section 3, the listed error types go through the error formatter, and every other type
        /// returns an empty string.
        /// </summary>
        public string GetFormattedMessage(string id, string name, ExecutionRecordItem record)
        {
            string msg = string.Empty;
            switch (record.Type)
            {
                case ActionType.Matched:
                    if (record.Section == 3)
                    {
                        msg = GetFormattedFilledMessage(id, name, record);
                    }
                    break;

                case ActionType.SendFailed:
                case ActionType.Cancel:
                case ActionType.Modify:
                case ActionType.DealTime:
                case ActionType.OrderRejected:
                case ActionType.OutputGrayAlert:
                case ActionType.MainAxisSkip:
                case ActionType.RankingWarningMobile:
                    msg = GetFormattedErrorMessage(id, record);
                    break;

                default:
                    break;
            }

            return msg;
        }

        public void SendMessage(string strategyId, System.Collections.Generic.List<ExecutionRecordItem> records)
        {
            // A missing strategy ends the call and nothing is sent.
            XSTradeStrategy strategy = _tradeStrategyManager.GetClonedStrategy(strategyId);
            if (strategy == null)
            {
                return;
            }

            if (strategy.IsPush)
            {
                // Records are pushed only when push is enabled and the target includes mobile,
                // either Mobile or Both.
                if (strategy.PushTarget == PushTarget.Mobile || strategy.PushTarget == PushTarget.Both)
                {
                    string name = strategy.Name;
                    foreach (ExecutionRecordItem item in records)
                    {
                        // Only OutputAlert and Matched records are sent here. Error types that
                        // GetFormattedMessage can format are skipped by this method.
                        switch (item.Type)
                        {
                            case ActionType.OutputAlert:
                                SendAlertMessage(strategyId, name, item);
                                break;

                            case ActionType.Matched:
                                SendFilledMessage(strategyId, name, item);
                                break;

                            default:
                                break;
                        }
                    }

                }
            }

        }
    }
}
