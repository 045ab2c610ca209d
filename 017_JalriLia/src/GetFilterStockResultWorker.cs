/*
 * Asks the symbol-group utility for a filter-stock result for the strategy's group and hands it a
 * callback that runs when the result comes back. While the strategy is still executing, the
 * callback logs completion, copies the returned value into arg.Value and keeps any non-empty
 * message in errMsg. Whatever the strategy state, the callback then releases the reference on the
 * same group. The method returns the code from RefFilterStockResult together with errMsg.
 */
using System;
using System.Threading.Tasks;
using BrideMex.Common.Events;
using BrideMex.Common.Script;
using BrideMex.Common;
using BrideMex.Interface.Util;
using System.Text;
using BrideMex.Utilities.Logger;
using BrideMex.Common.Enums;

namespace JalriLia
{
    public class GetFilterStockResultWorker
    {
        public async Task<Tuple<int, string>> DoWork(Executer executer, XQScriptArg arg, IXQSymbolGroupUtil XQSymbolGroupUtil)
        {
            var strategy = executer.Strategy;
            XQSymbolGroupUtil.GenGroupSymbolShowName((SymbolGroupType)999, arg.GroupID);
            // The same builder is captured by the callback, which clears and reuses it for the
            // completion log line.
            var sb = new StringBuilder("PreExcuteFilterStock ");
            sb.AppendFormat("run filterstock {0}", strategy.SymbolGroupID);
            Logger.LogManager.Info(sb.ToString());
            string errMsg = string.Empty;

            // errMsg is read only after RefFilterStockResult returns, so the tuple carries the
            // callback's message only if the callback has already run by then.
            return new Tuple<int, string>(XQSymbolGroupUtil.RefFilterStockResult(strategy.ID, arg.GroupID, new FilterStockResultBackEvent((f, s, m) => {
                if (strategy.State == StrategyState.Excuting)
                {
                    sb.Clear();
                    sb.AppendFormat("PreExcuteFilterStock {0} finish", arg.GroupID);
                    Logger.LogManager.Info(sb.ToString());
                    arg.Value = s;
                    if (!string.IsNullOrEmpty(m))
                    {
                        errMsg = m;
                    }
                }

                // Releases by arg.GroupID, the group the reference was taken with.
                XQSymbolGroupUtil?.UnRefFilterStockResult(strategy.ID, arg.GroupID);
                return;
            })), errMsg);
        }
    }
}
