/*
 * Backs a wizard page where the user sets a strategy's starting position for each symbol, from
 * either a custom list or the account's current holdings. The constructor stores services and
 * strategy flags and hooks the setting service's streams. It then waits for the first
 * CustomPositionArgs on the dispatcher, merges account holdings into the custom rows and assigns
 * Source, whose change event rebuilds the row collections. Rows are split by whether their trade
 * symbol ID is in the strategy's executing symbol set. ExitCommand writes the rows of the current
 * source back to the fields and the strategy, then hands a CustomPositionArgs to the exit
 * callback. Symbol adds and filter-stock refreshes finish asynchronously or in callbacks and
 * marshal their row changes onto the UI dispatcher.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using BrideMex.Common.Enums;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;
using CyleRix.Properties;
using GalaSoft.MvvmLight.Threading;
using System.Reactive.Subjects;
using System.Windows;
using JalriLia;
using Newtonsoft.Json.Linq;
using Trade = BrideMex.Common.Trade;
using System.Globalization;

using IExecutingSymbolServiceTypes = CyleRix.StrategySettingWizard.Interface.IExecutingSymbolServiceTypes;

namespace CyleRix.StrategySettingWizard.ViewModel
{
	/// <summary>
	/// Rows0 holds rows whose trade symbol ID is in _execSymbolTradeIDList and Rows1 holds the
	/// rest; both are rebuilt from _dataCustom or _dataAsInventory, depending on Source.
	/// </summary>
	public class CustomPositionSettingViewModel : ValidatedViewModelBase
	{
		/// <summary>
		/// Leaves every service and the strategy unset, so members that use them need the other
		/// constructor.
		/// </summary>
		public CustomPositionSettingViewModel()
		{ }

		public CustomPositionSettingViewModel(
			ICustomPositionService service, ICustomPositionSettingService settingService, IBasicSettingService basicSettingService,
			BrideMex.Common.XSTradeStrategy strategy, string accountName, string accountID, TradingType tradingType,
			IObservable<CustomPositionArgs> argsLoader, Action<CustomPositionArgs> onExit, Action onCancel)
		{
			// Exit stays disabled while loading because its can-execute check reads IsLoading; the
			// setter's RaiseCanExecuteChanged calls also create both commands lazily.
			IsLoading = true;

			this._service = service;
			this._settingService = settingService;
			this._basicSettingService = basicSettingService;
			// _onExit is assigned only inside the args subscription, so Exit cannot run before the
			// first args are handled.
			this._onCancel = onCancel;
			this._strategy = strategy;

			var tradeSetting = _strategy.TradeParameter;
			List<Trade.TradePosition> tradePositions = tradeSetting.InventoryTradePosition;

			StrategyName = strategy.Name;
			_accountID = accountID;
			_tradingType = tradingType;
			AccountName = accountName;
			// The first two of these setters also write the value back to the strategy's trade
			// parameter, so these assignments store the same values again.
			IsAutoExecuteSymbolHasPosition = tradeSetting.IsAutoExecSymbolHasPosition;
			IsAutoExecuteSymbolHasPosition_AccountHolding = tradeSetting.IsAutoExecSymbolHasPosition_AccountHolding;
			IsAutoExecuteWhilePositionChange = tradeSetting.IsAutoExecuteWhilePositionChange;
			IsAutoSyncWhilePositionChange = tradeSetting.IsAutoSyncWhilePositionChange;

			// Initialize and handle service
			HandleSettingService();
			// Replay(1) buffers the latest args, so a value pushed before the subscription
			// attaches still arrives; the handler runs on the dispatcher because it writes bound
			// properties and the row collections.
			argsLoader.Replay(1).Connect(_disposer).ObserveOnDispatcher().Subscribe(async args =>
			{
				// The Source subscription must exist before Source is assigned further down, since
				// that assignment is what builds the rows.
				EventInitialize();

				// load inventory data
				if (args != null)
				{
					// Precondition: the position service must also implement ISymbolNameGetter, or
					// this cast throws.
					ISymbolNameGetter nameGetter = (ISymbolNameGetter)service;

					#region As Inventory Data Source
					var positions = await LoadPositionSource();

					// Each holding becomes a row whose strategy and account values both equal the
					// account's; a missing Entry falls back to today at 00:00:00.000, and a
					// present one is parsed with the current culture and reformatted.
					this._dataAsInventory = positions.Select(pos => new CustomPositionRowData()
					{
						Price = decimal.ToDouble(pos.Price),
						AccountPrice = decimal.ToDouble(pos.Price),
						AccountPosition = pos.Position,
						Position = pos.Position,
						SymbolID = pos.Symbol,
						SymbolName = nameGetter.GetSymbolName(pos.Symbol),
						CreatePositionTime = pos.Entry == null ? DateTime.Today.ToString("yyyy/MM/dd HH:mm:ss.fff") : DateTime.Parse(pos.Entry).ToString("yyyy/MM/dd HH:mm:ss.fff"),
						FromLastExecution = pos.FromLastExecution
					}).ToArray();
					#endregion

					#region Custom Position Source
					// If CustomPositions is not an IList, this yields null and the custom data
					// stays unset.
					var datasource = args.CustomPositions as IList<ICustomPositionRowData>;
					var asInventorySource = _dataAsInventory;
					if (datasource != null && datasource.Any())
					{
						if (asInventorySource != null && asInventorySource.Any())
						{
							// For every held symbol, matching custom rows take the account
							// position and price; if a symbol is held twice, the later holding's
							// values remain.
							foreach (var inventory in asInventorySource)
							{
								var symbol = inventory.SymbolID;
								foreach (var data in datasource)
								{
									if (symbol == data.SymbolID)
									{
										data.AccountPosition = inventory.AccountPosition;
										data.AccountPrice = inventory.AccountPrice;
									}
								}
							}
						}

						// Custom rows with no matching holding get zeros, so both nullable account
						// fields have a value from here on.
						foreach (var data in datasource)
						{
							if (!data.AccountPosition.HasValue)
								data.AccountPosition = 0;
							if (!data.AccountPrice.HasValue)
								data.AccountPrice = 0.0;
						}

						this._dataCustom = datasource;
						// These Clone results are the baseline that SaveCustomData compares
						// against to detect edited rows.
						foreach (var item in _dataCustom)
						{
							this._tmpDataCustom.Add(item.Clone<ICustomPositionRowData>());
						}
					}
					#endregion

					// Update all properties according to data
					Source = args.Source;
					Option = args.Option;
					IsEnabled = args.IsEnabled;


					if (Source == CustomPositionSource.LastExec)
					{
						var desString = string.Format(Resources.SymbolCountFormat, _dataAsInventory.Count());
						Description = desString;
					}
					else if (Source == CustomPositionSource.AsInventory)
					{

						IsAsInventorySettingVisible = Visibility.Visible;
					}

					IsLoading = false;
					IsFilterStockLoading = false;
					var updateTime = args.LastInventoryUpdateTime.ToString("yyyy/MM/dd HH:mm:ss");
					DisplayLastInventoryUpdateTime = string.Format(Resources.LastUpdateTime, updateTime);
				}

				// This runs even when args is null; re-raising CanExecuteChanged lets Exit become
				// enabled now that _onExit is set.
				this._onExit = onExit;
				this._onCancel = onCancel;
				ExitCommand.RaiseCanExecuteChanged();
			}).DisposeBy(_disposer);
		}

		private ICustomPositionService _service;
		private ICustomPositionSettingService _settingService;
		private IBasicSettingService _basicSettingService;
		private Action<CustomPositionArgs> _onExit;
		private Action _onCancel;
		private BrideMex.Common.XSTradeStrategy _strategy;
		private string _accountID;
		private TradingType _tradingType;

		private Subject<bool> updated = new Subject<bool>();

		#region Wizard Fields
		public string StrategyName { get; private set; }
		public string AccountName { get; }
		private CustomPositionSource _source = default(CustomPositionSource);
		private CustomPositionOption _option = default(CustomPositionOption);
		public ObservableCollection<CustomPositionRowViewModel> Rows0 { get; } = new ObservableCollection<CustomPositionRowViewModel>();
		public ObservableCollection<CustomPositionRowViewModel> Rows1 { get; } = new ObservableCollection<CustomPositionRowViewModel>();
		public static double PriceMinimum => 0d;

		private IList<ICustomPositionRowData> _dataAsInventory;
		private IList<ICustomPositionRowData> _dataCustom;

		private List<ICustomPositionRowData> _tmpDataCustom = new List<ICustomPositionRowData>();

		/// <summary>
		/// Collects the rows from both collections into _dataCustom and clears FromLastExecution on
		/// any row that differs from its loaded baseline.
		/// </summary>
		private void SaveCustomData()
		{
			var list = new List<ICustomPositionRowData>();
			foreach (var row in Rows0)
			{
				list.Add(row);
			}
			foreach (var row in Rows1)
			{
				list.Add(row);
			}
			// Rows with zero position are dropped; for example, rows with positions 5, 0 and -2
			// keep only 5 and -2.
			_dataCustom = list.Where(i => i.Position != 0).Select(i => i.Clone<ICustomPositionRowData>()).ToArray();

			// Check if data changed
			foreach (var newData in _dataCustom)
			{
				foreach (var oldData in _tmpDataCustom)
				{
					if (newData.SymbolID == oldData.SymbolID)
					{
						// Serializing both objects to JSON compares every public property, so a
						// change in any field, such as Position going from 2 to 3, clears
						// FromLastExecution; symbols that have no baseline row keep their flag.
						var new_obj = JObject.FromObject(newData);
						var old_obj = JObject.FromObject(oldData);

						if (!JToken.DeepEquals(new_obj, old_obj))
						{
							newData.FromLastExecution = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike SaveCustomData, this keeps zero-position rows and also writes each row's
		/// CreatePositionTime into the strategy's InventoryTradePosition list.
		/// </summary>
		private void SaveInventoryData()
		{
			var list = new List<ICustomPositionRowData>();
			foreach (var row in Rows0)
			{
				list.Add(row);
			}
			foreach (var row in Rows1)
			{
				list.Add(row);
			}
			_dataAsInventory = list.Select(i => i.Clone<ICustomPositionRowData>()).ToArray();

			//update strategy inventory position
			var data = _strategy.TradeParameter.InventoryTradePosition;
			foreach (var dt in _dataAsInventory)
			{
				// The flag stays true only when no existing entry matched, and that is the case
				// that appends a new TradePosition; every matching entry gets the entry time.
				bool found = true;
				var symbol = dt.SymbolID;
				foreach (var tradeSymbols in data)
				{
					if (symbol == tradeSymbols.Symbol)
					{
						found = false;
						tradeSymbols.Entry = dt.CreatePositionTime;
					}
				}
				if (found)
				{
					var item = new Trade.TradePosition();
					item.Symbol = symbol;
					item.Entry = dt.CreatePositionTime;
					data.Add(item);
				}
			}
		}

		/// <summary>
		/// Wraps the data in a row view model (an empty row when data is null) and files it by
		/// trade symbol ID; when the ID lookup returns null, the row is returned but goes into
		/// neither collection.
		/// </summary>
		private CustomPositionRowViewModel AddRow(ICustomPositionRowData data = null)
		{
			var row = data == null
				? CustomPositionRowViewModel.CreateEmptyRow(_service)
				: CustomPositionRowViewModel.CreateFrom(_service, data);

			var symbolTradeID = JalriLia.JalriLia.Instance.GetTradeSymbolID(row.SymbolID);
			if (symbolTradeID != null)
			{
				if (_execSymbolTradeIDList.Contains(symbolTradeID))
					Rows0.Add(row);
				else
					Rows1.Add(row);
			}

			// Any change in a row's HasErrors re-evaluates Exit, whose handler asks for
			// confirmation while errors exist.
			row.ObserveProperty(_ => _.HasErrors).Subscribe(_ => ExitCommand.RaiseCanExecuteChanged());
			return row;
		}
		/// <summary>
		/// Backed by _autoExecuteWhilePositionChangeVisibility; the constructor's handler makes it
		/// Visible only when the loaded source is AsInventory.
		/// </summary>
		public System.Windows.Visibility IsAsInventorySettingVisible
		{
			get
			{
				return _autoExecuteWhilePositionChangeVisibility;
			}
			set
			{
				Set(ref _autoExecuteWhilePositionChangeVisibility, value);
			}
		}
		private Visibility _autoExecuteWhilePositionChangeVisibility = Visibility.Collapsed;
		public bool IsAutoExecuteSymbolHasPosition
		{
			get
			{
				return _isAutoExecuteSymbolHasPosition;
			}
			set
			{
				// Writes through to the strategy at once, so the change stays on the strategy
				// object even if the wizard is cancelled.
				Set(ref _isAutoExecuteSymbolHasPosition, value);
				_strategy.TradeParameter.IsAutoExecSymbolHasPosition = value;
			}
		}

		private bool _isAutoExecuteSymbolHasPosition = true;
		public bool IsAutoExecuteSymbolHasPosition_AccountHolding
		{
			get
			{
				return _isAutoExecuteSymbolHasPosition_AccountHolding;
			}
			set
			{
				Set(ref _isAutoExecuteSymbolHasPosition_AccountHolding, value);
				_strategy.TradeParameter.IsAutoExecSymbolHasPosition_AccountHolding = value;
			}
		}
		private bool _isAutoExecuteSymbolHasPosition_AccountHolding = true;

		public bool IsAutoExecuteWhilePositionChange
		{
			get
			{
				return _isAutoExecuteWhilePositionChange;
			}
			set
			{
				// Unlike the two flags above, this one is not written to the strategy; it reaches
				// the caller only through the exit args.
				Set(ref _isAutoExecuteWhilePositionChange, value);
			}
		}

		private bool _isAutoExecuteWhilePositionChange = true;

		public bool IsAutoSyncWhilePositionChange
		{
			get
			{
				return _isAutoSyncWhilePositionChange;
			}
			set
			{
				// Copied to the strategy only when Exit runs.
				Set(ref _isAutoSyncWhilePositionChange, value);
			}
		}

		private bool _isAutoSyncWhilePositionChange = true;

		public string DisplayLastInventoryUpdateTime
		{
			get
			{
				return _displayLastInventoryUpdateTime;
			}
			set
			{
				Set(ref _displayLastInventoryUpdateTime, value);
			}
		}
		private string _displayLastInventoryUpdateTime;
		public bool IsLoading
		{
			get { return _isLoading; }
			set
			{
				// Command states are re-checked only when the value actually changes.
				if (Set(ref _isLoading, value))
				{
					ExitCommand.RaiseCanExecuteChanged();
					CancelCommand.RaiseCanExecuteChanged();
				}
			}
		}
		private bool _isLoading;
		public bool IsFilterStockLoading
		{
			get { return _isFilterStockLoading; }
			set
			{
				if (Set(ref _isFilterStockLoading, value))
				{
					ExitCommand.RaiseCanExecuteChanged();
					CancelCommand.RaiseCanExecuteChanged();
				}
			}
		}
		private bool _isFilterStockLoading;

		public CustomPositionSource Source
		{
			get { return _source; }
			set
			{
				if (Set(ref _source, value))
				{
					// Pushing the new value rebuilds the rows through the EventInitialize
					// subscription.
					_sourceSubject.OnNext(value);
				}
			}
		}
		public CustomPositionOption Option
		{
			get { return _option; }
			set { Set(ref _option, value); }
		}
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { Set(ref _isEnabled, value); }
		}
		private bool _isEnabled;
		public bool IsUnMatchedShow { get => _isUnMatchedShow; set => Set(ref _isUnMatchedShow, value); }
		private bool _isUnMatchedShow = true;

		public bool IsShowFilterStock
		{
			get => _isShowFilterStock;
			set => Set(ref _isShowFilterStock, value);
		}

		private bool _isShowFilterStock;

		/// <summary>
		/// A comma-separated list of executing symbols; InitExecuteSymbols replaces it only with a
		/// non-empty result.
		/// </summary>
		private string _execSymbols = "";
		private List<string> _execSymbolTradeIDList = new List<string>();

		public string DisplayFilterStockLastExecTime
		{
			// The getter prefixes a fixed label, while the setter stores only the raw time text.
			get => "選股法最後執行時間 " + _filterStockLastExecTime;
			set => Set(ref _filterStockLastExecTime, value);
		}

		private string _filterStockLastExecTime = "";
		public string Description
		{
			get { return _description; }
			set { Set(ref _description, value); }
		}
		private string _description;
		public string SymbolErrorMessage
		{
			get { return _errorMessage; }
			private set { Set(ref _errorMessage, value); }
		}

		private string _errorMessage;

		public Visibility ShowSymbolErrorMessage
		{
			get { return _showSymbolErrorMessage; }
			private set { Set(ref _showSymbolErrorMessage, value); }
		}

		private Visibility _showSymbolErrorMessage = Visibility.Collapsed;

		public string FilterStockErrorMessage
		{
			get { return _filterStockErrorMessage; }
			private set { Set(ref _filterStockErrorMessage, value); }
		}

		private string _filterStockErrorMessage;

		public Visibility ShowFilterStockErrorMessage
		{
			get { return _showFilterStockErrorMessage; }
			private set { Set(ref _showFilterStockErrorMessage, value); }
		}

		private Visibility _showFilterStockErrorMessage = Visibility.Collapsed;

		public RelayCommand UpdateCommand => _settingService.Update;
		public RelayCommand ExitCommand => _exitCommand ?? (_exitCommand = new RelayCommand(() =>
		{
			// Exit proceeds when no row has errors, or when the user confirms the YesNo prompt
			// despite errors; only the data of the current source is saved, but both lists go into
			// the args.
			if (!(Rows0.Any(i => i.HasErrors) || Rows1.Any(i => i.HasErrors)) || _service.YesNo("註：策略部位大於帳號部位"))
			{
				if (Source == CustomPositionSource.LastExec)
				{
					this.SaveCustomData();
				}
				else if (Source == CustomPositionSource.AsInventory)
				{
					this.SaveInventoryData();
				}

				_strategy.TradeParameter.IsAutoSyncWhilePositionChange = this.IsAutoSyncWhilePositionChange;
				CustomPositionArgs args = new CustomPositionArgs()
				{
					Source = this.Source,
					Option = this.Option,
					CustomPositions = this._dataCustom,
					PositionsAsInventory = this._dataAsInventory,
					IsEnabled = this.IsEnabled,
					IsAutoExecuteSymbolHasPosition = this.IsAutoExecuteSymbolHasPosition,
					IsAutoExecuteSymbolHasPosition_AccountHolding = this.IsAutoExecuteSymbolHasPosition_AccountHolding,
					IsAutoExecuteWhilePositionChange = this.IsAutoExecuteWhilePositionChange
				};

				this._onExit(args);
			}
		},
		() => !IsLoading && !IsFilterStockLoading && _onExit != null));
		private RelayCommand _exitCommand;
		public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
		{
			this._onCancel();
		},
		() => _onCancel != null));
		private RelayCommand _cancelCommand;

		public RelayCommand AddSymbolCommand
		{
			get
			{
				// Each read of the property re-raises CanExecuteChanged on the already-created
				// command.
				_addSymbolCommand?.RaiseCanExecuteChanged();
				return _addSymbolCommand ?? (_addSymbolCommand = new RelayCommand(AddSymbol, true));
			}
		}
		public RelayCommand<object> DeleteSymbolCommand
		{
			get
			{
				return _deleteSymbolCommand ?? (_deleteSymbolCommand = new RelayCommand<object>(obj => DeleteSymbol(obj)));
			}
		}
		public RelayCommand DeleteAllSymbolsCommand
		{
			get
			{
				_deleteAllSymbolsCommand?.RaiseCanExecuteChanged();
				return _deleteAllSymbolsCommand ?? (_deleteAllSymbolsCommand = new RelayCommand(DeleteAllSymbols, true));
			}
		}

		public RelayCommand RunFilterStockCommand
		{
			get
			{
				_runFilterStockCommand?.RaiseCanExecuteChanged();
				return _runFilterStockCommand ?? (_runFilterStockCommand = new RelayCommand(RunFilterStock, true));
			}
		}

		public RelayCommand<string> OpenAutoTradeHelp
		{
			get
			{
				return _openAutoTradeHelp ?? (_openAutoTradeHelp = new RelayCommand<string>(s => _basicSettingService.OpenAutoTradeHelp(s)));
			}
		}

		private RelayCommand<string> _openAutoTradeHelp;
		private RelayCommand _addSymbolCommand;
		private RelayCommand<object> _deleteSymbolCommand;
		private RelayCommand _deleteAllSymbolsCommand;
		private RelayCommand _runFilterStockCommand;
		#endregion Wizard Fields

		private CompositeDisposable _disposer = new CompositeDisposable();

		public string AsScriptMessage => _settingService.AsScriptMessage;

		public void Dispose()
		{
			// Ends the subscriptions that were registered with _disposer.
			_disposer.Dispose();
		}

		#region Wizard Events
		private Subject<CustomPositionSource> _sourceSubject = new Subject<CustomPositionSource>();

		/// <summary>
		/// Switching to AsInventory first saves any custom rows into _dataCustom, so edits made
		/// there are shown again on switching back to LastExec.
		/// </summary>
		private void EventInitialize()
		{
			_sourceSubject.Subscribe(
				s =>
				{
					// Switches on the Source property rather than s; both hold the same value
					// because the setter updates the field before pushing.
					switch (Source)
					{
						case CustomPositionSource.LastExec:
							InitializeFromData(_dataCustom);
							break;

						case CustomPositionSource.AsInventory:
							if (Rows0.Any() || Rows1.Any())
								SaveCustomData();

							InitializeFromData(_dataAsInventory);
							break;
					}
				}).DisposeBy(_disposer);
		}
		/// <summary>
		/// Also serves as the sink for the setting service's Data stream; it does nothing for null
		/// data or while a filter-stock run is loading.
		/// </summary>
		private void InitializeFromData(IEnumerable<ICustomPositionRowData> data)
		{
			if (data == null)
				return;

			if (IsFilterStockLoading)
				return;

			InitExecuteSymbols();
			// string.Join over a single string returns it unchanged, so the comma list goes to the
			// trade ID lookup as is, and the resulting IDs decide Rows0 or Rows1 in AddRow.
			_execSymbolTradeIDList = JalriLia.JalriLia.Instance.GetTradeSymbolIDs(string.Join(",", this._execSymbols)).Split(',').ToList();

			Rows0.Clear();
			Rows1.Clear();
			foreach (var item in data)
			{
				AddRow(item);
			}

		}
		#endregion Wizard Events
		#region CustomPositionSetting

		private void HandleSettingService()
		{
			var s = _settingService;
			// Data is handled on the dispatcher, while the Description and IsLoading subscriptions
			// below run on whatever thread the service emits on.
			s.Data.ObserveOnDispatcher().Do(_ => { }).Subscribe(InitializeFromData).DisposeBy(_disposer);
			s.Description.Subscribe(des => { Description = des; });
			s.IsLoading.Subscribe(isLoading => { IsLoading = isLoading; });
		}

		/// <summary>
		/// Resolves the strategy's executing symbols from its group type: Portfolio uses the group
		/// ID string itself, the listed group kinds are resolved by XQSymbolGroupUtil, FilterStock
		/// takes the last filter result, and three types resolve nothing.
		/// </summary>
		private void InitExecuteSymbols()
		{
			var groupType = _strategy.SymbolGroupType;
			var manager = JalriLia.JalriLia.Instance;
			string symbolIDs = "";
			switch (groupType)
			{
				case SymbolGroupType.Portfolio:
					symbolIDs = _strategy.SymbolGroupID;
					break;
				case SymbolGroupType.Symbols:
					symbolIDs = _strategy.Symbols;
					break;
				case SymbolGroupType.Market:
				case SymbolGroupType.MarketList:
				case SymbolGroupType.IndustryCategory:
				case SymbolGroupType.SmartSelection:
				case SymbolGroupType.SymbolDisposition:
					manager.XQSymbolGroupUtil.GetSymbolIDsByGroupID(_strategy.SymbolGroupID, out symbolIDs, groupType);
					break;
				case SymbolGroupType.FilterStock:
					{
						symbolIDs = this.InitFilterStockSymbols();
						this.IsShowFilterStock = true;
						break;
					}
				case SymbolGroupType.ParticipantsList:
					symbolIDs = manager.ReadSymbolsFromFile(_strategy.SymbolGroupID);
					break;
				case SymbolGroupType.StockSelectionCustomList:
					break;
				case SymbolGroupType.ScriptSelection:
					break;
				case SymbolGroupType.BacktestSimulatedList:
					break;
			}

			if (!string.IsNullOrEmpty(symbolIDs))
			{
				this._execSymbols = symbolIDs;
			}
		}

		/// <summary>
		/// Takes the stored filter result and its time; a time in yyyyMMdd-HHmmss form is shown as
		/// yyyy/MM/dd HH:mm:ss, and any other text leaves the displayed time unchanged.
		/// </summary>
		private string InitFilterStockSymbols()
		{
			BrideMex.BrideMexMgr.Instance.XQSymbolUtil.GetFilterStockLastResult(_strategy.SymbolGroupID, out var symbols, out var updateTime);
			if (DateTime.TryParseExact(updateTime, "yyyyMMdd-HHmmss", null, DateTimeStyles.None, out var time))
			{
				updateTime = time.ToString("yyyy/MM/dd HH:mm:ss");
				this.DisplayFilterStockLastExecTime = updateTime;
			}

			// A refresh started by RunFilterStock ends here, because the callback of that refresh
			// calls InitExecuteSymbols on the UI thread.
			this.IsFilterStockLoading = false;

			return symbols;
		}

		/// <summary>
		/// Works only for the LastExec source; the current symbol IDs are passed on so that symbols
		/// already in the rows are not added again.
		/// </summary>
		private void AddSymbol()
		{
			if (this.Source != CustomPositionSource.LastExec)
				return;

			List<string> symbs = new List<string>();
			foreach (var row in Rows0)
			{
				symbs.Add(row.SymbolID);
			}
			foreach (var row in Rows1)
			{
				symbs.Add(row.SymbolID);
			}
			var symbolIDs = string.Join(",", symbs);
			IExecutingSymbolServiceTypes.ExecutingSymbolData newSymbols = _basicSettingService.FromSymbol("");
			AddNewRowData(newSymbols, symbolIDs);
		}

		/// <summary>
		/// Adds rows for newly picked symbols that are valid for the account type (the simulated
		/// type when real trading is off), skipping any already present by raw or trade ID.
		/// </summary>
		private async void AddNewRowData(IExecutingSymbolServiceTypes.ExecutingSymbolData data, string oldSymbolIDs)
		{
			if (data.SymbolCount == 0)
				return;

			var manager = JalriLia.JalriLia.Instance;
			var trade = this._strategy.TradeParameter;

			string[] newSymbols = data.SymbolGroupID.Split(',');

			var accountType = trade.Account.EnableRealDeal ? trade.Account.AccountType : TradeAccountType.XQSIM;
			manager.FilterInvalidateSymbols(data.SymbolGroupID, out string validSymbols, accountType);
			if (string.IsNullOrEmpty(validSymbols))
			{
				// When no picked symbol is valid, every picked symbol counts as invalid and
				// nothing is added.
				GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher?.Invoke(
					() => UpdateRepeatSymbolErrorMsg(0, newSymbols.Count()));
				return;
			}
			string[] symbolIds = validSymbols.Split(',');

			string[] newTradeIds = manager.GetTradeSymbolIDs(string.Join(",", symbolIds)).Split(',');
			string[] oldSymbolTradeIds = oldSymbolIDs.Split(',');
			string[] symbolTradeIds = manager.GetTradeSymbolIDs(oldSymbolIDs).Split(',');

			// Except also removes duplicates; for example, picks "A,A,B" that are all valid and
			// not yet present add A and B and report one repeat.
			var addSymbols = newTradeIds.Except(oldSymbolTradeIds).Except(symbolTradeIds).ToArray();
			const string createPositionTimeFormat = "yyyy/MM/dd HH:mm:ss.fff";
			string defaultPositionCreateTime = DateTime.Today.ToString(createPositionTimeFormat);
			var sAccount = trade.Account;

			var positions = await LoadPositionSource();

			List<CustomPositionRowData> addRows = new List<CustomPositionRowData>();
			foreach (var symbolID in addSymbols)
			{
				// A new row defaults to position 1 at price 0; if the account holds the symbol,
				// the held position and price become both the account and strategy values.
				var row = new CustomPositionRowData()
				{
					SymbolID = symbolID,
					SymbolName = _basicSettingService.GetSymbolName(symbolID),
					Position = 1,
					Price = 0.0,
					AccountPosition = 0,
					AccountPrice = 0.0,
					FromLastExecution = false,
					CreatePositionTime = defaultPositionCreateTime,
				};

				var position = positions.FirstOrDefault(s => s.Symbol == symbolID);

				if (position != null)
				{
					row.AccountPosition = position.Position;
					row.AccountPrice = decimal.ToDouble(position.Price);
					row.Position = row.AccountPosition;
					row.Price = row.AccountPrice;
				}

				addRows.Add(row);
			}
			// For example, with 5 symbols picked, 4 valid and 1 of those already present, this
			// reports 1 invalid and 1 repeat and adds 3 rows.
			int invalidSymbolCount = newSymbols.Count() - symbolIds.Count();
			int repeatSymbolCount = symbolIds.Count() - addSymbols.Count();
			// If DispatcherHelper was never initialized, the ?. skips both the message and the new
			// rows.
			GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher?.Invoke(() =>
			{
				UpdateRepeatSymbolErrorMsg(repeatSymbolCount, invalidSymbolCount);
				foreach (CustomPositionRowData row in addRows)
				{
					AddRow(row);
				}
			});
		}

		/// <summary>
		/// Queries the account's holdings and copies each stored strategy entry time onto the
		/// matching holding; if the same symbol appears twice in the strategy list, the later entry
		/// wins.
		/// </summary>
		async private System.Threading.Tasks.Task<IEnumerable<Trade.TradePosition>> LoadPositionSource()
		{
			IEnumerable<Trade.TradePosition> positions = null;
			positions = (await (BrideMex.BrideMexMgr.Instance.XQTradeHelperWrapper.QueryHoldingPosition(_accountID, _tradingType))).Positions;

			List<Trade.TradePosition> tradePositions = _strategy.TradeParameter.InventoryTradePosition;
			foreach (var pos in positions)
			{
				foreach (var tradeSymbols in tradePositions)
				{
					if (pos.Symbol == tradeSymbols.Symbol)
					{
						pos.Entry = tradeSymbols.Entry;
					}
				}
			}

			return positions;
		}

		/// <summary>
		/// Hides the message first, so when both counts are zero it stays hidden; otherwise one of
		/// the three texts is shown.
		/// </summary>
		private void UpdateRepeatSymbolErrorMsg(int repeatSymbolCount, int invalidSymbolCount)
		{
			ShowSymbolErrorMessage = Visibility.Collapsed;

			if (repeatSymbolCount > 0 && invalidSymbolCount > 0)
			{
				SymbolErrorMessage = string.Format(Resources.RemoveRepeatAndInvalidSymbols, repeatSymbolCount, invalidSymbolCount);
				ShowSymbolErrorMessage = Visibility.Visible;
			}
			else if (repeatSymbolCount > 0)
			{
				SymbolErrorMessage = string.Format(Resources.RemoveRepeatSymbols, repeatSymbolCount);
				ShowSymbolErrorMessage = Visibility.Visible;
			}
			else if (invalidSymbolCount > 0)
			{
				SymbolErrorMessage = string.Format(Resources.RemoveInvalidSymbols, invalidSymbolCount);
				ShowSymbolErrorMessage = Visibility.Visible;
			}
		}

		private void UpdateFilterStockErrorMsg(string errorMsg)
		{
			ShowFilterStockErrorMessage = Visibility.Collapsed;

			// An empty string means success and leaves the message hidden.
			if (errorMsg != String.Empty)
			{
				ShowFilterStockErrorMessage = Visibility.Visible;
				FilterStockErrorMessage = errorMsg;
			}
		}

		private void DeleteSymbol(Object obj)
		{
			if (!(obj is CustomPositionRowViewModel delItem))
				return;

			// Removes the item from both collections because the caller does not say which one
			// holds it; Remove on the other collection does nothing.
			Rows0.Remove(delItem);
			Rows1.Remove(delItem);
		}

		private void DeleteAllSymbols()
		{
			// Only the displayed rows are cleared; the saved lists change only when Exit or a
			// source switch saves them.
			Rows0.Clear();
			Rows1.Clear();
		}

		/// <summary>
		/// Refreshes the filter-stock result; a zero return leaves IsFilterStockLoading true until
		/// the callback re-runs InitExecuteSymbols, which clears it for the FilterStock group type.
		/// </summary>
		private void RunFilterStock()
		{
			IsFilterStockLoading = true;
			var strategy = _strategy;
			var sourceType = strategy.SymbolGroupType;
			var manager = JalriLia.JalriLia.Instance;
			int ret = JalriLia.JalriLia.Instance.XQSymbolGroupUtil.RefFilterStockResult(strategy.ID,
				strategy.SymbolGroupID,
				(fileName, symbols, message) =>
				{
					// The callback stores the new symbols, releases the result reference and
					// recomputes trade IDs before the UI step re-sorts the rows.
					_execSymbols = symbols;

					manager.XQSymbolGroupUtil.UnRefFilterStockResult(
						strategy.ID, strategy.SymbolGroupID);
					this._execSymbolTradeIDList = JalriLia.JalriLia.Instance.GetTradeSymbolIDs(string.Join(",", this._execSymbols)).Split(',').ToList();

					GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher?.Invoke(() =>
					{
						this.InitExecuteSymbols();
						List<ICustomPositionRowData> temp = new List<ICustomPositionRowData>();
						foreach (var row in Rows0)
						{
							temp.Add(row);
						}
						foreach (var row in Rows1)
						{
							temp.Add(row);
						}
						// All rows are cleared and added again so that AddRow re-files each one
						// into Rows0 or Rows1 against the new symbol set.
						Rows0.Clear();
						Rows1.Clear();
						foreach (ICustomPositionRowData row in temp)
						{
							AddRow(row);
						}
					});
				});
			string errMsg = string.Empty;
			// A nonzero return means no callback will clear loading, so it is cleared here and the
			// current time is stamped with an error message.
			if (ret != 0)
			{
				IsFilterStockLoading = false;
				DisplayFilterStockLastExecTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
				errMsg = "選股錯誤";
			}

			UpdateFilterStockErrorMsg(errMsg);
		}
		#endregion CustomPositionSetting

		#region Error handling logic
		public string ErrorProperty
		{
			get
			{
				// Each read calls AddError with an empty message under this property's name and
				// returns an empty string.
				this.AddError(string.Empty, nameof(ErrorProperty));
				return string.Empty;
			}
		}
		#endregion Error handling logic
	}

}
