/*
 * Keeps a filterable list of per-strategy, per-symbol profit rows in step with change notices.
 * ProfitChange turns each strategy and symbol pair into a ProfitDetailID and queues it on a
 * producer-consumer utility. ProcessNewID takes IDs off the queue and, on the UI dispatcher,
 * either refreshes the matching row from the service or adds a new one. ClearStrategy applies to
 * one strategy's queued IDs and rows. Edits to the two filter strings go through throttles built
 * with SearchDelayTime, and are then rebuilt into name filters for the filter utility.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using CyleRix.Properties;
using CyleRix.StrategyProfit.Design;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategyProfit.Utility;

namespace CyleRix.StrategyProfit.ViewModel
{
	/// <summary>
	/// A bindable row keyed by strategy and symbol ID; AssignedFrom fills its values from the
	/// service, and its commands call back into the same service.
	/// </summary>
	public class ProfitDetailRow : ViewModelBase
	{
		public ProfitDetailID ID { get; }
		string _strategyName;
		public string StrategyName
		{
			get => _strategyName;
			set => Set(ref _strategyName, value);
		}

		string _symbolName;
		public string SymbolName
		{
			get => _symbolName;
			set => Set(ref _symbolName, value);
		}

		double _validEntructedBid;
		public double ValidEntructedBid
		{
			get => _validEntructedBid;
			set => Set(ref _validEntructedBid, value);
		}

		double _validEntructedAsk;
		public double ValidEntructedAsk
		{
			get => _validEntructedAsk;
			set => Set(ref _validEntructedAsk, value);
		}

		double _bidDeal;
		public double BidDeal
		{
			get => _bidDeal;
			set => Set(ref _bidDeal, value);
		}
		double _askDeal;
		public double AskDeal
		{
			get => _askDeal;
			set => Set(ref _askDeal, value);
		}
		double _strategyPosition;
		public double StrategyPosition
		{
			get => _strategyPosition;
			set => Set(ref _strategyPosition, value);
		}
		double _traderPosition;
		public double TraderPosition
		{
			get => _traderPosition;
			set => Set(ref _traderPosition, value);
		}
		decimal _intradayProfit;
		public decimal IntradayProfit
		{
			get => _intradayProfit;
			set => Set(ref _intradayProfit, value);
		}
		
		decimal _strategyProfit;
		public decimal StrategyProfit
		{
			get => _strategyProfit;
			set => Set(ref _strategyProfit, value);
		}

		RelayCommand _clickName;
		public RelayCommand ClickStrategyName => _clickName ?? (_clickName =
			new RelayCommand(() =>
			{
				_profitService.OpenStrategy(ID.StrategyID);
			}));

		RelayCommand _stopSymbol;
		public RelayCommand StopSymbol => _stopSymbol ?? (_stopSymbol =
			new RelayCommand(() =>
			{
				// The user's answer is passed on as is, so StopSymbol is called whether the reply
				// is yes or no.
				var yesOrNo = _profitService.YesOrNo(Resources.CancelEntrustmentDescription, Resources.StopSymbolTitle);
				_profitService.StopSymbol(ID, yesOrNo);
			}));

		/// <summary>
		/// Each setter raises its own change notice, and only when the value differs.
		/// </summary>
		public void AssignedFrom(DetailProfitData data)
		{
			AskDeal = data.AskDeal;
			BidDeal = data.BidDeal;
			IntradayProfit = data.IntradayProfit;
			StrategyName = data.StrategyName;
			StrategyPosition = data.StrategyPosition;
			StrategyProfit = data.StrategyProfit;
			SymbolName = data.SymbolName;
			TraderPosition = data.TraderPosition;
			ValidEntructedAsk = data.ValidEntructedAsk;
			ValidEntructedBid = data.ValidEntructedBid;
		}

		IStrategyProfitService _profitService;

		public ProfitDetailRow(IStrategyProfitService profitService , ProfitDetailID id)
		{
			_profitService = profitService;
			// The row builds its own ID from the two fields rather than keeping the caller's
			// instance.
			ID = new ProfitDetailID()
			{
				StrategyID = id.StrategyID,
				SymbolID = id.SymbolID
			};
		}
	}

	class StrategyNameFilter : IFilter<ProfitDetailRow>
	{
		public string String { get; set; }
		/// <summary>
		/// A row passes when the filter text is blank or occurs anywhere in the strategy name,
		/// ignoring case.
		/// </summary>
		public bool Handle(ProfitDetailRow row)
		{
			return ProfitDetailViewModel.ContainsIgnoreCast(row.StrategyName, String);
		}
	}

	class SymbolNameFilter : IFilter<ProfitDetailRow>
	{
		public string String { get; set; }
		public bool Handle(ProfitDetailRow row)
		{
			return ProfitDetailViewModel.ContainsIgnoreCast(row.SymbolName, String);
		}
	}

	public partial class ProfitDetailViewModel : ViewModelBase, IDisposable
	{
		static readonly TimeSpan SearchDelayTime = TimeSpan.FromSeconds(0.2);
		IStrategyProfitService _service;
		ObservableCollection<ProfitDetailRow> _rows = new ObservableCollection<ProfitDetailRow>();
		public ICollectionView CollectionView { get; }
		string _strategyFilter = "";
		public string StrategyFilter
		{
			get => _strategyFilter;
			set
			{
				// Set returns true only for a real change, so reassigning the same text queues no
				// refilter; the false argument skips the messenger broadcast.
				if (Set(ref _strategyFilter, value, false))
				{
					_strategyFilterThrottle.Invoke(() => AssignFilter());
				}
			}
		}
		string _symbolFilter = "";
		public string SymbolFilter
		{
			get => _symbolFilter;
			set
			{
				if (Set(ref _symbolFilter, value, false))
				{
					_symbolFilterThrottle.Invoke(() => AssignFilter());
				}
			}
		}
		Utility.ThrottleUtility _strategyFilterThrottle = new Utility.ThrottleUtility(SearchDelayTime);
		Utility.ThrottleUtility _symbolFilterThrottle = new Utility.ThrottleUtility(SearchDelayTime);
		Utility.NewProfitFilterUtility<ProfitDetailRow> _newFilterUtility;

		/// <summary>
		/// A blank value on either side counts as a match. Otherwise this is an ordinal,
		/// case-insensitive substring test, so "alpha" matches "AlphaOne", and a row with no name
		/// passes every filter.
		/// </summary>
		internal static bool ContainsIgnoreCast(string lhs, string rhs)
		{
			if (string.IsNullOrWhiteSpace(lhs) || string.IsNullOrWhiteSpace(rhs)) { return true; }
			return 0 <= lhs.IndexOf(rhs, StringComparison.OrdinalIgnoreCase);
		}

		void AssignFilter()
		{
			// Both filters are rebuilt from the current text each time, so changing one keeps the
			// other in force.
			var filters = new IFilter<ProfitDetailRow>[] 
			{
				new StrategyNameFilter() { String = StrategyFilter },
				new SymbolNameFilter() { String = SymbolFilter},
			};
			_newFilterUtility.Update(filters);
		}

		bool MatchRow(ProfitDetailRow row , ProfitDetailID id)
		{
			var matchStrategy = row.ID.StrategyID.Equals(id.StrategyID);
			var matchSymbol = row.ID.SymbolID.Equals(id.SymbolID);
			return matchStrategy && matchSymbol;
		}
		Utility.ProducerConsumerUtility<ProfitDetailID> _addRowPCUtility;
		async Task ProcessNewID(ProfitDetailID searchingID)
		{
			// The search runs inside the dispatcher call, so it cannot race with rows being added
			// or removed there.
			await DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
			{
				var targetRow = _rows.FirstOrDefault(r => MatchRow(r,searchingID));
				// An existing row keeps its old values when the service reports no data for its
				// ID.
				if (targetRow != null)
				{
					if (_service.UpdateDetailProfit(searchingID, out var data))
					{
						targetRow.AssignedFrom(data);
					}
				}
				else { AddRow(searchingID); }
			});
		}

		void ProfitChange(string strategyID, string symbolID)
		{
			// Notices without a symbol are ignored, since detail rows need both IDs.
			if (symbolID == null) { return; }
			var newID = new ProfitDetailID() { StrategyID = strategyID, SymbolID = symbolID };
			_addRowPCUtility.Produce(newID);
		}

		void ClearStrategy(string strategyID)
		{
			Func<ProfitDetailID, bool> SameID = (id) => (id.StrategyID == strategyID);

			// The same strategy test is applied to queued IDs here and, below, to the existing
			// rows.
			_addRowPCUtility.Clear(id => SameID(id));

			DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
			{
				// ToArray snapshots the matches, because removing from _rows while enumerating it
				// would throw.
				var toRemoves = _rows.Where(i => SameID(i.ID)).ToArray();
				foreach (var toRemove in toRemoves)
				{
					Delete(toRemove);
				}
			});
		}

		void AddRow(ProfitDetailID id)
		{
			var newRow = new ProfitDetailRow(_service, id);
			// A row is added only when the service has data for its ID. Otherwise it is discarded,
			// and a later notice for the same ID tries again.
			if (_service.UpdateDetailProfit(id, out var data))
			{
				newRow.AssignedFrom(data);
				_rows.Add(newRow);
			}
		}

		public void Delete(ProfitDetailRow row)
		{
			_rows.Remove(row);
		}

		public void Jump(string strategyName)
		{
			StrategyFilter = strategyName;
			// The setter only queues a throttled refilter when the text actually changed; this
			// call runs AssignFilter through InvokeRightNow, even when the name is already in the
			// box.
			_strategyFilterThrottle.InvokeRightNow(() => AssignFilter());
		}
		/// <summary>
		/// Parameterless constructor for the designer, backed by DesignStrategyProfitService.
		/// </summary>
		public ProfitDetailViewModel() : this(new DesignStrategyProfitService())
		{ }

		public void Dispose()
		{
		}
	}
}
