using System;
using System.Collections.Generic;
using System.IO;
using BrideMex.Utilities;
using BrideMex.Utilities.Storage;
using BrideMex.Common;
using BrideMex.Common.BianryDataFormat;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Utilities.Logger;
using static BrideMex.Utilities.Logger.Logger;
using JalriLia.DataTransferObject;
using BrideMex.Common.Trade;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Common.ExportImport;
using BrideMex.Interface.Manager;
using BrideMex.Interface.Util;
using static JalriLia.XSTradeSoundManager;
using Newtonsoft.Json;
using JalriLia.ExecutionRecord;

namespace JalriLia
{
    public partial class JalriLia : IJalriLia
    {
        private static readonly Lazy<JalriLia> _lazyInstance = new Lazy<JalriLia>(
            () => new JalriLia());

        /// <summary>
        /// 檢查帳號是否有設定Field試用限制(FieldLimit 1403 訊息需產生交易訊息)
        /// </summary>
        /// <param name="strategyID">策略ID</param>
        private bool CheckFieldLimit(string strategyID, SymbolError errorData)
        {
            try
            {
                // Read before the error code is checked, so it runs on every call, and any
                // exception it throws is caught and logged below.
                AutoTradeAuth auth = XQAppWrapper.GetAutoTradeAuth();
                if (errorData.ErrCode == 1403)
                {
                    var executer = GetExecuter(strategyID);
                    //不是指標
                    if (executer != null)
                    {
                        //不是指標，有套經典指標(執行器限制)
                        if (executer.ExecuteType != ExecuteBy.All_Symbol)
                        {
                            // Only the trial and renew authorizations raise the popup. The last
                            // argument differs (-1 for trial, 8 for renew), and any other auth
                            // value shows no popup but still gets the message set below.
                            switch (auth)
                            {
                                case AutoTradeAuth.AutoTradeMediaPlayerTrial:
                                case AutoTradeAuth.AutoTradeMediaPlayerTrialContinue:
                                    TrialPopup?.Invoke(strategyID, Properties.Resource.Trial_Message_Script, -1);
                                    break;
                                case AutoTradeAuth.AutoTradeRenew:
                                    TrialPopup?.Invoke(strategyID, Properties.Resource.Trial_Message_Script, 8);
                                    break;
                            }
                        }
                        // Set for every executer on 1403, including All_Symbol ones that never get
                        // a popup, so the strategy still reports why it stopped.
                        executer.Strategy.LastErrorMsg = Properties.Resource.Trial_Message_Script;
                    }
                    // Error 1403 always returns false, even when no executer is found, so callers
                    // treat the symbol error as a field-limit hit either way.
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.ToString());
            }
            // Reached when the error code is not 1403, and also when an exception was caught
            // above, so a failure while checking counts as no field limit.
            return true;
        }

        private void UpdateInitPosition(string strategyID, string symbolID, SymbolStatementData? symbolStmt)
        {
            Dictionary<string, string> map = null;
            XSTradeStrategy strategy = getStrategyRef(strategyID);

            if (symbolStmt == null)
            {
                LogManager.Error("UpdateInitPosition fail, symbolStmt is null");
                return;
            }

            if (strategy == null || strategy.TradeParameter.EnableInitPosition == false)
            {
                LogManager.Error("UpdateInitPosition fail, strategy not exist or not enable");
                return;
            }

            // The symbol must resolve to an entry in map, and map[symbolID] below is the trade
            // symbol the position is stored under. A negative result, a null map or a missing key
            // all stop without changes.
            if (XQSymbolGroupUtil.CheckTradeSymbolID(symbolID, out map) < 0 || map == null || !map.ContainsKey(symbolID))
            {
                LogManager.Error("UpdateInitPosition fail, CheckTradeSymbolID fail");
                return;
            }

            // Zero-quantity positions are cleared before the new starting position is written, so
            // stale empty entries do not sit beside it.
            RemovePositionZero(strategy);

            UpdateInitPosition(strategy, map[symbolID], symbolStmt.Value.Position, Convert.ToDecimal(symbolStmt.Value.AveragePrice));

            // Listeners are notified before the save, so they see the change even if saving fails.
            StrategyPropertyChange?.Invoke(strategyID, StrategyChangeEnum.TradeParam);
            _persistStorage.Save(XSTradeStrategyDTOConverter.Convert(strategy));
        }

        private void playStrategyFilledSound(SOFilled record, string strategyID)
        {
            XSTradeStrategy strategy = getStrategyRef(strategyID);
            if (strategy == null)
                return;


            TradeSoundSetting setting = strategy.TradeParameter.SoundSetting;
            // Any BS value other than 0 is treated as a sell.
            if (record.BS == 0)//buy
            {           
                // add to player list
                if (setting.IsSetBuySound && !SoundManager.AddToPlayList(setting.BuySoundPath, strategyID, "buy"))
                {
                    string msg = string.Format(Properties.Resource.SoundNotExist, Properties.Resource.Bid, Path.GetFileName(setting.BuySoundPath));
                    _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", strategyID, ActionType.CustomScript, msg);
                }
            }
            else //sell
            {
                // add to player list
                if (setting.IsSetSellSound && !SoundManager.AddToPlayList(setting.SellSoundPath, strategyID, "sell"))
                {
                    string msg = string.Format(Properties.Resource.SoundNotExist, Properties.Resource.Ask, Path.GetFileName(setting.SellSoundPath));
                    _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", strategyID, ActionType.CustomScript, msg);
                }
            }

        }

        private void playXSFilledSound(string soundPath, string strategyID)
        {
            // add to player list
            if (!SoundManager.AddToPlayList(soundPath, strategyID))  //自行判斷buy or sell
            {
                string msg = string.Format(Properties.Resource.SoundNotExist_Script, soundPath);
                _executionRecordManager.AddCustomExecutionRecord(DateTime.Now, "", strategyID, ActionType.CustomScript, msg);
            }
        }
    }
}
