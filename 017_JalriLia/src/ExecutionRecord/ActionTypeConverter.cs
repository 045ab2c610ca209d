/*
 * Turns an ActionType value, plus an optional payload, into display text for an execution record.
 * Each Convert overload first checks the static lookup table. A type missing from the table comes
 * back as its enum name. A few types get text chosen from fields of the payload, and the rest take
 * the table's text. The detail helpers read payload members dynamically and catch any failure, so
 * a malformed payload yields generic text rather than an exception from those helpers.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using BrideMex.Common.Enums;

namespace JalriLia.ExecutionRecord
{
    internal static class ActionTypeConverter
    {
        /// <summary>
        /// string 转换, 当认不出当前枚举类型时, 会转换成枚举原字符串.
        /// </summary>
        /// <param name="type">ActionType枚举.</param>
        /// <returns>对应的文字表示</returns>
        public static string Convert(ActionType type, dynamic data)
        {
            // Table membership gates everything below: a type missing from _toString gets its enum
            // name even if a case further down names it, so adding a detailed case also needs a
            // table entry.
            if (!_toString.ContainsKey(type))
            {
                return type.ToString();
            }
            // Only these three types look at data; with a dynamic argument the helper calls bind
            // at run time, so the payload's actual members decide the text.
            switch (type)
            {
                case ActionType.SOFilled:
                    return ToString_SOOrder(data);
                case ActionType.TradeProcSOrderAction:
                    return ToString_TradeProcSOrderAction(data);
                case ActionType.RTUpdateStatus:
                    return ToString_RTUpdateStatus(data);
                default:
                    // For every other mapped type the payload is ignored. The table's strings were
                    // read from resources once, when the class was first used, whereas the helpers
                    // read resources on each call.
                    return _toString[type];
            }
        }

        /// <summary>
        /// Does the same lookup for a JObject payload, but has no RTUpdateStatus case: that type
        /// falls to the default branch and returns the table's generic text, never the merge or
        /// skip variants. A call whose argument is statically typed JObject binds to this overload
        /// rather than the dynamic one.
        /// </summary>
        public static string Convert(ActionType type, JObject data)
        {
            if (!_toString.ContainsKey(type))
            {
                return type.ToString();
            }
            switch (type)
            {
                case ActionType.SOFilled:
                    // The JObject is handed to helpers that take dynamic, so its properties are
                    // read through dynamic member access; any failure there lands in the helper's
                    // catch.
                    return ToString_SOOrder(data);
                case ActionType.TradeProcSOrderAction:
                    return ToString_TradeProcSOrderAction(data);
                default:
                    return _toString[type];
            }
        }

        /// <summary>
        /// The checks are ordered: IsInitPos wins over Section, and BS is looked at only when
        /// Section is 3. Example: IsInitPos 0, Section 3, BS 1 gives the ask text; IsInitPos 2
        /// gives the reset text whatever Section holds.
        /// </summary>
        private static string ToString_SOOrder(dynamic data)
        {
            try
            {
                if (data.IsInitPos == 1)
                {
                    return Properties.Resource.ActionType_SOFilled_IsInitPos;
                }
                if (data.IsInitPos == 2 || data.IsInitPos == 3)
                {
                    return Properties.Resource.ActionType_SOFilled_Reset;
                }
                // Any Section other than 3 keeps the plain filled text, whatever BS holds.
                if (data.Section != 3)
                {
                    return Properties.Resource.ActionType_SOFilled;
                }
                if (data.BS == 0)
                {
                    return Properties.Resource.ActionType_SOFilled_Bid;
                }
                return Properties.Resource.ActionType_SOFilled_Ask;
            }
            catch
            {
                // A missing member or a failed comparison gives the same plain text as the table
                // entry for SOFilled.
                return Properties.Resource.ActionType_SOFilled;
            }

        }

        /// <summary>
        /// Casts data.Action to TradeProcSOrderActions; Buy, Sell, Cancel and Modify get their own
        /// text, and any other value gets the generic text.
        /// </summary>
        private static string ToString_TradeProcSOrderAction(dynamic data)
        {
            try
            {
                switch ((TradeProcSOrderActions)data.Action)
                {
                    case TradeProcSOrderActions.Buy:
                        return Properties.Resource.ActionType_TradeProcSOrderAction_Buy;
                    case TradeProcSOrderActions.Sell:
                        return Properties.Resource.ActionType_TradeProcSOrderAction_Sell;
                    case TradeProcSOrderActions.Cancel:
                        return Properties.Resource.ActionType_TradeProcSOrderAction_Cancel;
                    case TradeProcSOrderActions.Modify:
                        return Properties.Resource.ActionType_TradeProcSOrderAction_Modify;
                    default:
                        return Properties.Resource.ActionType_TradeProcSOrderAction;
                }
            }
            catch
            {
                // If Action is absent or cannot be cast to the enum, the generic text is returned
                // as well.
                return Properties.Resource.ActionType_TradeProcSOrderAction;
            }
        }
        /// <summary>
        /// Maps UpdateStatus 1 to the merge text and 2 to the skip text; any other value gives the
        /// generic RTUpdateStatus text.
        /// </summary>
        private static string ToString_RTUpdateStatus(dynamic data)
        {
            try
            {
                if (data.UpdateStatus == 1)
                {
                    return Properties.Resource.ActionType_RTUpdateStatus_Merge;
                }
                else if (data.UpdateStatus == 2)
                {
                    return Properties.Resource.ActionType_RTUpdateStatus_Skip;
                }
                return Properties.Resource.ActionType_RTUpdateStatus;
            }
            catch
            {
                // Unlike the other fallbacks, this one is a fixed literal rather than resource
                // text, so it does not change with the resource culture.
                return "RTUpdateStatus";
            }
        }

        /// <summary>
        /// 字符串对应
        /// </summary>
        private static Dictionary<ActionType, string> _toString = new Dictionary<ActionType, string>()
        {
            { ActionType.ATStart, Properties.Resource.ActionType_ATStart },
            { ActionType.ATStartUI, Properties.Resource.ActionType_ATStartUI },
            { ActionType.ATStartFail, Properties.Resource.ActionType_ATStartFail },
            { ActionType.ATStop, Properties.Resource.ActionType_ATStop },
            { ActionType.ATTerminated, Properties.Resource.ActionType_ATTerminated },
            { ActionType.ATAddSymbols, Properties.Resource.ActionType_ATAddSymbols },
            { ActionType.ATDisconnect, Properties.Resource.ActionType_ATDisconnect },
            { ActionType.ATReconnect, Properties.Resource.ActionType_ATReconnect },
            { ActionType.SymbolStart, Properties.Resource.ActionType_SymbolStart },
            { ActionType.SymbolStartFail, Properties.Resource.ActionType_SymbolStartFail },
            { ActionType.SymbolInit, Properties.Resource.ActionType_SymbolInit },
            { ActionType.SOOrder, Properties.Resource.ActionType_SOOrder },
            { ActionType.SOOrderBlocked, Properties.Resource.ActionType_SOOrderBlocked },
            { ActionType.SOFilled, Properties.Resource.ActionType_SOFilled },
            { ActionType.SymbolError, Properties.Resource.ActionType_SymbolError },
            { ActionType.SymbolStop, Properties.Resource.ActionType_SymbolStop },
            { ActionType.SymbolAlert, Properties.Resource.ActionType_SymbolAlert },
            { ActionType.SymbolEnterRealtime, Properties.Resource.ActionType_SymbolEnterRealtime },
            { ActionType.SymbolResetSession, Properties.Resource.ActionType_SymbolResetSession },
            { ActionType.SymbolResetDay, Properties.Resource.ActionType_SymbolResetDay },
            { ActionType.Print, Properties.Resource.ActionType_Print },
            { ActionType.SOOrderIgnored, Properties.Resource.ActionType_SOOrderIgnored },
            { ActionType.TradeProcSOrderAction, Properties.Resource.ActionType_TradeProcSOrderAction },
            { ActionType.PlaySound, Properties.Resource.ActionType_PlaySound },
            { ActionType.SymbolRestart, Properties.Resource.ActionType_SymbolRestart },
            { ActionType.SymbolResetPosition, Properties.Resource.ActionType_SymbolResetPosition },
            { ActionType.RTUpdateStatus, Properties.Resource.ActionType_RTUpdateStatus },
            { ActionType.SOCancelAllOrders, Properties.Resource.ActionType_SOCancelAllOrders },
            { ActionType.SOCancelAllOrdersCompleted, Properties.Resource.ActionType_SOCancelAllOrdersCompleted },
            { ActionType.SOCancelAllOrdersBlocked, Properties.Resource.ActionType_SOCancelAllOrdersBlocked },
            { ActionType.SOResetPosition, Properties.Resource.ActionType_SymbolResetPosition },
            { ActionType.ATTradeDisconnect, Properties.Resource.ActionType_ATTradeDisconnect },
            { ActionType.ATTradeReconnect, Properties.Resource.ActionType_ATTradeReconnect },
            { ActionType.SymbolResetPositionStart, Properties.Resource.ActionType_SymbolResetPositionStart },
            { ActionType.GetSymbolResetPosition, Properties.Resource.ActionType_GetSymbolResetPosition },
            { ActionType.SymbolResetPositionEnd, Properties.Resource.ActionType_SymbolResetPositionEnd },
            { ActionType.Custom, Properties.Resource.ActionType_Custom},
        };
    }
}
