/*
 * Keeps one profit row per strategy, built at start from the service's overview list and refreshed
 * as symbol profits change. The constructor adds the initial rows and takes the default collection
 * view. It then subscribes to the service's change and clear streams and creates the
 * producer-consumer utility that feeds ProcessNewID. Each change notice is queued as a
 * ProfitDetailID, but only its strategy part is used. On the UI dispatcher, the matching row is
 * refreshed or a new one is added, and a clear notice removes that strategy's rows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using CyleRix.Properties;
using CyleRix.StrategyProfit.Interface;

namespace CyleRix.StrategyProfit.ViewModel
{
	/// <summary>
	/// A bindable overview row keyed by StrategyID, with commands that open, stop or show details
	/// for the strategy through the service.
	/// </summary>
	public class ProfitOverviewRow : ViewModelBase
	{
		public string StrategyID { get; }
		string _strategyName;
		public string StrategyName
		{
			get => _strategyName;
			set => Set(ref _strategyName, value);
		}

		double _intradayProfit;
		public double IntradayProfit
		{
			get => _intradayProfit;
			set => Set(ref _intradayProfit, value);
		}

		double _strategyProfit;
		public double StrategyProfit
		{
			get => _strategyProfit;
			set => Set(ref _strategyProfit, value);
		}


		RelayCommand _clickStrategyName;
		public RelayCommand ClickStrategyName => _clickStrategyName ?? (_clickStrategyName =
			new RelayCommand(() =>
			{
				_profitService.OpenStrategy(StrategyID);
			}));

		RelayCommand _clickStop;
		public RelayCommand ClickStop => _clickStop ?? (_clickStop =
			new RelayCommand(() =>
			{
				// The user's answer goes to StopStrategy whatever it is.
				var yesOrNo = _profitService.YesOrNo(Resources.CancelEntrustmentDescription, Resources.StopStrategyTitle);
				_profitService.StopStrategy(StrategyID, yesOrNo);
			}));

		RelayCommand _clickDetail;
		public RelayCommand ClickDetail => _clickDetail ?? (_clickDetail =
			new RelayCommand(() =>
			{
				// Passes the display name, not StrategyID, to JumpToDetail.
				_profitService.JumpToDetail(_strategyName);
			}));

		IStrategyProfitService _profitService;

		public void AssignedFrom(OverviewProfitData data)
		{
			IntradayProfit = data.IntradayProfit;
			StrategyName = data.StrategyName;
			StrategyProfit = data.StrategyProfit;
		}

		public ProfitOverviewRow(IStrategyProfitService profitService , string strategyID)
		{
			_profitService = profitService;
			StrategyID = strategyID;
		}
	}

	public class ProfitOverviewViewModel : ViewModelBase, IDisposable
	{
		IStrategyProfitService _profitService;
		System.Collections.ObjectModel.ObservableCollection<ProfitOverviewRow> _rows = new System.Collections.ObjectModel.ObservableCollection<ProfitOverviewRow>();
		public System.ComponentModel.ICollectionView CollectionView { get; }

		public ProfitOverviewViewModel() : this(new Design.DesignStrategyProfitService())
		{ }

		public ProfitOverviewViewModel(IStrategyProfitService service)
		{
			_profitService = service;
			foreach (var row in _profitService.GetOverviewProfits())
			{
				AddRow(row);
			}
			CollectionView = CollectionViewSource.GetDefaultView(_rows);
			_profitService.SymbolProfitValueChange.Subscribe(e => ProfitChange(e.StrategyID, e.SymbolID));
			_profitService.ClearStrategyProfit.Subscribe(e => ClearStrategy(e));
			_addRowPCUtility = new Utility.ProducerConsumerUtility<ProfitDetailID>(ProcessNewID);
		}
		Utility.ProducerConsumerUtility<ProfitDetailID> _addRowPCUtility;

		void AddRow(string strategyID)
		{
			var newRow = new ProfitOverviewRow(_profitService, strategyID);
			// The service hands back data directly with no success flag, so every new strategy
			// gets a row.
			var newData = _profitService.UpdateOverviewProfit(strategyID);
			newRow.AssignedFrom(newData);
			_rows.Add(newRow);
		}
		async Task ProcessNewID(ProfitDetailID searchingID)
		{
			var strategyID = searchingID.StrategyID;
			await DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
			{
				// The symbol part of the ID is ignored, so a change to any symbol refreshes the
				// whole strategy row.
				var targetRow = _rows.FirstOrDefault(r => r.StrategyID == strategyID);
				if (targetRow != null)
				{
					var newData = _profitService.UpdateOverviewProfit(strategyID);
					targetRow.AssignedFrom(newData);
				}
				else { AddRow(strategyID); }
			});
		}

		void ClearStrategy(string strategyID)
		{
			Func<ProfitDetailID, bool> SameID = (id) => (id.StrategyID == strategyID);

			_addRowPCUtility.Clear(id => SameID(id));

			// The rows are looked up and removed on the dispatcher, so the lookup cannot race with
			// a row being added there.
			DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
			{
				// ToArray snapshots the matches before removal, because changing _rows during
				// enumeration would throw.
				var toRemoves = _rows.Where(i => i.StrategyID == strategyID).ToArray();
				foreach (var toRemove in toRemoves)
				{
					_rows.Remove(toRemove);
				}
			});
		}

		void ProfitChange(string strategyID, string symbolID)
		{
			// There is no null-symbol check here, so every notice, with or without a symbol,
			// updates its strategy row.
			var newID = new ProfitDetailID() { StrategyID = strategyID, SymbolID = symbolID };
			_addRowPCUtility.Produce(newID);
		}

		public void Delete(ProfitOverviewRow row)
		{
			_rows.Remove(row);
		}
		public void Dispose()
		{
		}
	}
}
