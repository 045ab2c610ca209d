/*
 * Turns the trading engine's profit-manager and strategy-manager singletons into observable
 * streams and query methods for a strategy-profit view. The constructor attaches private handlers
 * to the engine's events, and Dispose detaches the same set. Each handler pushes into a Subject
 * that consumers see only as an IObservable. Several sequences emit a snapshot read from the
 * engine when subscribed, then continue with live updates filtered to one strategy ID. Query
 * methods copy engine profit records into view data objects, and stop commands are handed to the
 * thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.XSTradeProfit;
using BrideMex.Interface.Util;
using BrideMex.Utilities;
using Logger = BrideMex.Utilities.Logger;
using CyleRix.Components.MessageBox;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.Utility;
using CyleRix.ViewConfig;
using JalriLia;

namespace CyleRix.StrategyProfit.ExternalService
{
  internal class XQStrategyProfitService : IStrategyProfitService, IDisposable
  {
    /// <summary>
    /// The engine singletons keep references to these handlers, so this instance stays reachable
    /// and keeps receiving events until Dispose runs.
    /// </summary>
    public XQStrategyProfitService()
    {
      ProfitManager.StrategyProfitChange += ProfitManager_StrategyProfitChange;
      ProfitManager.SymbolProfitChange += ProfitManager_SymbolProfitChange;

      ProfitManager.StrategyProfitClear += ProfitManager_StrategyProfitClear;
      ProfitManager.StrategyProfitReload += ProfitManager_StrategyProfitReload;

      ProfitManager.SymbolProfitAdd += ProfitManager_SymbolProfitAdd;

      this.StrategyManager.StrategySymbolStateChange += JalriLia_StrategySymbolStateChange;

      this.StrategyManager.StrategyStateChange += StrategyManager_StrategyStateChange;
    }

    /// <summary>
    /// Must detach exactly the handlers the constructor attached; a handler left attached would
    /// keep being invoked by the engine after disposal.
    /// </summary>
    public void Dispose()
    {
      ProfitManager.StrategyProfitChange -= ProfitManager_StrategyProfitChange;
      ProfitManager.SymbolProfitChange -= ProfitManager_SymbolProfitChange;

      ProfitManager.StrategyProfitClear -= ProfitManager_StrategyProfitClear;
      ProfitManager.StrategyProfitReload -= ProfitManager_StrategyProfitReload;

      ProfitManager.SymbolProfitAdd -= ProfitManager_SymbolProfitAdd;

      this.StrategyManager.StrategySymbolStateChange -= JalriLia_StrategySymbolStateChange;

      this.StrategyManager.StrategyStateChange -= StrategyManager_StrategyStateChange;
    }

    /// <summary>
    /// Read from the singleton on every access rather than cached, so the constructor and Dispose
    /// each act on whatever manager the singleton holds at that moment.
    /// </summary>
    private XSTradeProfitManager ProfitManager => JalriLia.JalriLia.Instance.ProfitManager;

    private JalriLia.JalriLia StrategyManager => JalriLia.JalriLia.Instance;


    private IXQSymbolGroupUtil XqSymbolUtil => BrideMexMgr.Instance.XQSymbolUtil;

    #region signal

    /// <summary>
    /// These subjects are hot: a subscriber gets only values pushed after it subscribes, and OnNext
    /// runs on whichever thread the engine raised its event on.
    /// </summary>
    private Subject<SymbolProfitChangeArgs> _symbolProfitChange = new Subject<SymbolProfitChangeArgs>();
    private Subject<string> _clearStrategyProfit = new Subject<string>();
    private Subject<string> _reloadStrategyProfit = new Subject<string>();
    private Subject<StrategyStateChangeArgs> _strategystateChanged = new Subject<StrategyStateChangeArgs>();
    private Subject<Tuple<string, IList<SymbolProfitData>>> _symbolProfitAdd = new Subject<Tuple<string, IList<SymbolProfitData>>>();
    /// <summary>
    /// GetStateCountSequence uses only Item1 (the strategy ID) from this stream as a trigger; the
    /// state payload is not read.
    /// </summary>
    private Subject<Tuple<string, SymbolExecState>> _strategySymbolStateChangeSequence = new Subject<Tuple<string, SymbolExecState>>();

    public IObservable<SymbolProfitChangeArgs> SymbolProfitValueChange => this._symbolProfitChange;

    public IObservable<string> ClearStrategyProfit => this._clearStrategyProfit;

    public IObservable<string> ReloadStrategyProfit => this._reloadStrategyProfit;

    public IObservable<StrategyStateChangeArgs> StrategyStateChanged => this._strategystateChanged;

    public IObservable<double> FontSizeSequence
    {
      get
      {
        // Each get builds a new pipeline. Only this event branch is marshalled to the dispatcher;
        // the initial value below is emitted on the subscribing thread.
        var AosAssignedReceive = Observable.FromEventPattern<XSFontInfoChangeEventArgs>(ViewSettingManager.ViewSetting, "XSFontInfoChange").Select(e => e.EventArgs.NewValue).ObserveOnDispatcher();
        // The first value comes from the saved preset. A preset string that does not parse as
        // FontSizeLevel, empty included, falls back to Medium. Both the preset and later changes
        // are mapped to a point size through the font manager.
        return Observable.Return(true).Select(
            _ => Enum.TryParse(ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.FontSizePreset), out FontSizeLevel info) ? info : FontSizeLevel.Medium)
            .Merge(AosAssignedReceive).Select(info => XSFontInfoManager.Manager.GetFontInfo(info).FontSize);
      }
    }

    /// <summary>
    /// Emits state counts for one strategy: one read when subscribed, then a fresh engine read each
    /// time a symbol-state event names this strategy.
    /// </summary>
    public IObservable<StateCountArgs> GetStateCountSequence(string strategyID)
    {
      var GetResult = new Func<StateCountArgs>(() =>
      {
        var fet = this.StrategyManager.GetStrategySymbolState(strategyID);
        // A missing state record is logged and turned into null, which the final Where drops, so
        // subscribers never receive null.
        if (fet == null)
        {
          Logger.Logger.LogUI.Info("[商品監控:狀態統計更新值為NULL] StrategyID:" + strategyID);
          return null;
        }


        return new StateCountArgs { Error = fet.ErrorCount, Stop = fet.StopCount, Executing = fet.ExecutingCount, Preparing = fet.PreparingCount, Total = fet.TotalCount };

      });

      // GetResult runs inside Select, so the engine is read at subscription and at each event, not
      // when this method is called. For example, after subscribing for "S1", the snapshot is
      // emitted first, an event for "S2" is dropped, and an event for "S1" triggers a new read.
      return Observable.Return(true).Concat(this._strategySymbolStateChangeSequence.Select(i => i.Item1).Where(id => id == strategyID).Select(_ => true)).Select(_ => GetResult()).Where(i => i != null);
    }

    public event Action<string> OnJumpedToDetail;

    #endregion

    #region Interface IStrategyProfitService.
    public IEnumerable<string> GetOverviewProfits()
    {
      // IDs are taken from a copied collection, so later engine changes do not affect what the
      // caller enumerates.
      return ProfitManager.GetCopiedStrategyProfits().Select(i => i.StrategyID);
    }

    public IObservable<IEnumerable<SymbolProfitData>> GetSymbolProfitAddSequence(string strategyID)
    {
      // Wrapping the copy in Return(true).Select defers it until subscription, so each subscriber
      // gets the records current at that time.
      var AosInitialData = Observable.Return(true).Select(_ => ProfitManager.GetCopiedSymbolProfits(strategyID).Select(ToProfitData));

      // Live additions are posted to the dispatcher and kept only when their strategy ID matches.
      var AosAssignedReceive = this._symbolProfitAdd.ObserveOnDispatcher().Where(e => e.Item1 == strategyID).Select(e => e.Item2);

      return Observable.Merge(AosAssignedReceive, AosInitialData);

    }

    public void JumpToDetail(string strategyName)
    {
      OnJumpedToDetail(strategyName);
    }

    public RelayCommand StopSelectedSymbol { get; set; }
    #endregion

    #region	Operation

    public void StopSymbol(ProfitDetailID profit, bool isCancel)
    {
      // Fire-and-forget: the caller is not told when the stop finishes or whether it threw.
      Task.Run(() => StopSymbolImplementation(profit, isCancel));
    }

    public void StopSymbol(IEnumerable<ProfitDetailID> profitList, bool isCancel)
    {
      // Stops run one after another inside a single task. profitList is enumerated later on a pool
      // thread, so the caller should not modify it after this call.
      Task.Run(() =>
      {
        foreach (var profit in profitList)
          StopSymbolImplementation(profit, isCancel);
      });
    }

    private void StopSymbolImplementation(ProfitDetailID profit, bool isCancel)
    {
      JalriLia.JalriLia.Instance.StopStrategySymbol(profit.StrategyID, profit.SymbolID, isCancel);
    }

    public void OpenStrategy(string strategyID)
    {
      BrideMexMainWindow.AddTabItem(strategyID, BrideMex.Common.StrategyTreeView.TreeViewSystemType.TCPAX_System, BrideMex.Common.StrategyTreeView.TreeViewItemType.Strategy);
    }

    public void StopStrategy(string strategyID, bool isCancelEntrust)
    {
      JalriLia.JalriLia.Instance.Stop(strategyID, StopBy.User, isCancelEntrust);
    }

    #endregion

    public bool UpdateDetailProfit(ProfitDetailID ID, out DetailProfitData resultData)
    {
      // The returned object is the engine's own record, so its values are read directly at this
      // moment.
      var symbolProfit = ProfitManager.GetStrategySymbolProfitRef(ID.StrategyID, ID.SymbolID);

      if (symbolProfit == null)
      {
        resultData = null;
        // False with a null result signals that the engine has no record for this strategy/symbol
        // pair.
        return false;
      }

      // Ask maps to sold quantities and Bid to bought quantities; TraderPosition comes from
      // RealtimeFilled and StrategyPosition from Position.
      resultData = new DetailProfitData
      {
        AskDeal = symbolProfit.ProfitData.QuantitySold,
        BidDeal = symbolProfit.ProfitData.QuantityBought,
        IntradayProfit = symbolProfit.SectionCProfit,
        StrategyName = this.StrategyManager.GetStrategyName(ID.StrategyID),
        StrategyPosition = symbolProfit.ProfitData.Position,
        StrategyProfit = symbolProfit.TotalProfit,
        SymbolName = GetSymbolName(ID.SymbolID),
        TraderPosition = symbolProfit.ProfitData.RealtimeFilled,
        ValidEntructedAsk = symbolProfit.ProfitData.QuantitySelling,
        ValidEntructedBid = symbolProfit.ProfitData.QuantityBuying
      };

      return true;
    }

    public bool YesOrNo(string message, string caption)
    {
      // Modal over the main window; returns true only when Confirm is pressed.
      return XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning, caption, message, BrideMexMainWindow.Instance, XSMessageBoxButtonType.ConfirmCancel).ButtonState == XSMessageBoxButtonType.Confirm;
    }

    public OverviewProfitData UpdateOverviewProfit(string id)
    {
      return new OverviewProfitData()
      {
        StrategyName = this.StrategyManager.GetStrategyName(id),
        IntradayProfit = (double)ProfitManager.GetStrategyDayProfit(id),
        StrategyProfit = (double)ProfitManager.GetStrategyTotalProfit(id),
      };
    }

    public SymbolProfitData UpdateSymbolProfit(ProfitDetailID ID)
    {
      var profit = ProfitManager.GetStrategySymbolProfitRef(ID.StrategyID, ID.SymbolID);
      // Instead of null, a missing record yields a placeholder row with Error status, so callers
      // always get an object they can display.
      if (profit == null)
      {
        Logger.Logger.LogUI.Info("[商品監控:更新值為NULL] StrategyID:" + ID.StrategyID + ", SymbolID:" + ID.SymbolID);
        return new SymbolProfitData()
        {
          SymbolID = ID.SymbolID,
          SymbolName = GetSymbolName(ID.SymbolID),
          Status = ProfitExecuteState.Error,
        };
      }

      return ToProfitData(profit);
    }

    private string GetSymbolName(string symbolID)
    {
      return this.XqSymbolUtil.FormatStockNameAT(symbolID);
    }

    private SymbolProfitData ToProfitData(SymbolProfit sp)
    {
      return new SymbolProfitData
      {
        SymbolID = sp.ProfitData.SymbolID,
        AskDeal = sp.ProfitData.QuantitySold,
        BidDeal = sp.ProfitData.QuantityBought,
        IntradayProfit = sp.SectionCProfit,
        StrategyPosition = sp.ProfitData.Position,
        RealPosition = sp.ProfitData.RealtimeFilled,
        SymbolName = GetSymbolName(sp.ProfitData.SymbolID),
        ValidEntructedAsk = sp.ProfitData.QuantitySelling,
        ValidEntructedBid = sp.ProfitData.QuantityBuying,
        Status = Translator.ExecuteState[sp.State],
      };
    }

    private bool IsStrategyRunning(StrategyState state)
    {
      // Only Running and RunningUnsafety count as running; every listed stop/finish state and any
      // unlisted state give false.
      switch (state)
      {
        // RunningByTrader: 因條件單為不可恢復性, 在交易員重啟下理應判斷不為RUNNING, 紀錄於邏輯B7(20190924)
        case StrategyState.RunningByTrader:
        case StrategyState.Finished:
        case StrategyState.Error:
        case StrategyState.StopByUser:
          return false;

        case StrategyState.Running:
        case StrategyState.RunningUnsafety:
          return true;
      }

      return false;
    }

    #region	Event handler

    private void ProfitManager_StrategyProfitChange(string strategyID, decimal totalProfit, decimal dayProfit)
    {
      // Strategy-level changes are published with SymbolID null so subscribers can tell them from
      // per-symbol changes. The profit amounts are not forwarded; the Update methods read current
      // values.
      this._symbolProfitChange.OnNext(new SymbolProfitChangeArgs { StrategyID = strategyID, SymbolID = null });
    }

    private void ProfitManager_SymbolProfitChange(string strategyID, string symbolID, decimal totalProfit, decimal dayProfit)
    {
      this._symbolProfitChange.OnNext(new SymbolProfitChangeArgs { StrategyID = strategyID, SymbolID = symbolID });
    }

    private void ProfitManager_StrategyProfitClear(string strategyID)
    {
      this._clearStrategyProfit.OnNext(strategyID);
    }

    private void StrategyManager_StrategyProfitClear(string strategyID)
    {
      this._clearStrategyProfit.OnNext(strategyID);
    }

    private void ProfitManager_StrategyProfitReload(string strategyID)
    {
      this._reloadStrategyProfit.OnNext(strategyID);
    }

    private void ProfitManager_SymbolProfitAdd(string strategyID, List<SymbolProfit> data)
    {
      // Conversion happens eagerly on the engine's thread, including symbol-name lookups, before
      // the batch is published.
      IList<SymbolProfitData> more = data.Select(ToProfitData).ToArray();

      this._symbolProfitAdd.OnNext(Tuple.Create(strategyID, more));
    }

    private void JalriLia_StrategySymbolStateChange(string strategyID, SymbolExecState state)
    {
      var args = new Tuple<string, SymbolExecState>(strategyID, state);
      this._strategySymbolStateChangeSequence.OnNext(args);
    }

    private void StrategyManager_StrategyStateChange(string id, StrategyState state)
    {
      // The engine's detailed state is reduced to a single running flag through IsStrategyRunning.
      var args = new StrategyStateChangeArgs { ID = id, IsRunning = IsStrategyRunning(state) };
      this._strategystateChanged.OnNext(args);
    }

    #endregion

    public YesNoCancelEnum YesNoCancel(string message, string caption, string yesNoDescription)
    {
      const XSMessageBoxIconType iconType = XSMessageBoxIconType.Warning;
      const XSMessageBoxButtonType buttonType = XSMessageBoxButtonType.ConfirmCancel;
      var window = BrideMexMainWindow.Instance;
      const bool moveToOwnerCenter = true;
      var result = XSMessageBox.ShowDialog(iconType, caption, message, yesNoDescription, true, window, buttonType, moveToOwnerCenter);

      // Cancel wins regardless of the checkbox. Otherwise, a checked box gives Yes, and an
      // unchecked or null box gives No. For example, Confirm with the box ticked returns Yes.
      return result.ButtonState == XSMessageBoxButtonType.Cancel ? YesNoCancelEnum.Cancel : result.IsChecked == true ? YesNoCancelEnum.Yes : YesNoCancelEnum.No;
    }

    public bool IsEnabledRealDeal(string strategyID)
    {
      // A clone is read, so no engine state is touched; an unknown ID returns false instead of
      // throwing.
      var strategy = StrategyManager.GetClonedStrategy(strategyID);
      if (strategy == null) return false;
      return strategy.TradeParameter.Account.EnableRealDeal;
    }

    public bool IsStrategyRunning(string strategyID)
    {
      // Queries the engine's current state and applies the same running rule used for state-change
      // events.
      var state = JalriLia.JalriLia.Instance.GetStrategyState(strategyID);
      return IsStrategyRunning(state);
    }

    public delegate SymbolProfitInitializeArgs SymbolProfitSaveLoader(string strategyID, SymbolProfitInitializeArgs toSave);
  }

  /// <summary>
  /// Maps engine symbol execution states to view states; its five entries are the only states
  /// ToProfitData can translate.
  /// </summary>
  static class Translator
  {
    public static IReadOnlyDictionary<SymbolExecStateEnum, ProfitExecuteState> ExecuteState { get; } = new Dictionary<SymbolExecStateEnum, ProfitExecuteState>
    {
      {SymbolExecStateEnum.Error, ProfitExecuteState.Error},
      {SymbolExecStateEnum.Executing, ProfitExecuteState.Executing},
      {SymbolExecStateEnum.Prepare, ProfitExecuteState.Preparing},
      {SymbolExecStateEnum.Stop, ProfitExecuteState.Stop},
      {SymbolExecStateEnum.WaitStop, ProfitExecuteState.WaitStop},
    };
  }
}
