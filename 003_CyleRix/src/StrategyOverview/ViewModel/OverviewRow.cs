/*
 * A view-model row for one strategy in an overview grid. Its properties go through MvvmLight's
 * Set, which raises a change notification only when the value actually differs. Execute-state
 * changes are also pushed into a Reactive subject, and StateSequence starts each subscriber with
 * the current state. Batch edits go through AcceptModifier, which runs the caller's action against
 * the mutable interface and then signals Modified once. Scheduler data is not kept as given: it
 * passes through Converter, and only the result is exposed.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using CyleRix.StrategyOverview.Common;
using CyleRix.StrategyProfit.Interface;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace CyleRix.StrategyOverview.ViewModel
{
    class OverviewRow : ViewModelBase, IOverviewRow, IOverviewRowMutable
    {
        private string _name;
        private int _totalProfit;
        private int _realizedProfit;
        private int _unrealizedProfit;
        private IPositionData _filledPosition;
        private IPositionData _totalPosition;
        private ProfitExecuteState _executeState;

        /// <summary>
        /// Emits true after each AcceptModifier call and is never completed.
        /// </summary>
        private Subject<bool> _modified = new Subject<bool>();
        /// <summary>
        /// Fed only from the ExecuteState setter, so it carries actual changes, never repeats of
        /// the same state.
        /// </summary>
        private Subject<ProfitExecuteState> _executeStateChanged = new Subject<ProfitExecuteState>();
        private string _account;
        private ISchedulerInfo _schedulerInfo;
        private bool _isFiltered;
        private int _sortIndex;
        private bool _isSelected;

        public bool IsSelected { get => _isSelected;
            set { Set(ref _isSelected, value);
            }
        }
        public string Name { get => _name;
            set
            {
                Set(ref _name, value);
            }
        }

        public int TotalProfit { get => _totalProfit;
            set
            {
                Set(ref _totalProfit, value);
            }
        }

        public int RealizedProfit { get => _realizedProfit;
            set
            {
                Set(ref _realizedProfit, value);
            }
        }

        public int UnrealizedProfit { get => _unrealizedProfit;
            set
            {
                Set(ref _unrealizedProfit, value);
            }
        }
        public ProfitExecuteState ExecuteState { get => _executeState;
            set
            {
                // Set returns false when the new value equals the current one, which keeps
                // duplicate states out of the stream.
                if(Set(ref _executeState, value))
                {
                    _executeStateChanged.OnNext(value);
                }
            }
        }
       
        public string Account { get => _account;
            set
            {
                Set(ref _account, value);
            }
        }

        public ISchedulerInfo SchedulerInfo { get => _schedulerInfo;  }

        /// <summary>
        /// Write-only. Converter must be assigned before this is set, because invoking a null
        /// delegate throws NullReferenceException.
        /// </summary>
        public ISchedulerData SchedulerData { set {
                var scheData = value;
                _schedulerInfo = this.Converter(scheData);
                RaisePropertyChanged(() => this.SchedulerInfo);
            }
        }  
        
        public RelayCommand ExecuteCommand { get; set; }
        public RelayCommand StopCommand { get; set; }
        public RelayCommand JumpCommand { get; set; }
        public RelayCommand EditCommand { get; set; }
        public IObservable<ProfitExecuteState> StateSequence {
            get
            {
                // Defer reads ExecuteState when each subscription starts, not when the property is
                // read. So a subscriber that attaches after a later state change gets that newer
                // state first, then each further change.
                return Observable.Defer(() => _executeStateChanged.StartWith(this.ExecuteState));
            }
        }
        public Func<ISchedulerData, ISchedulerInfo> Converter { get; set; }
        public string RowID { get; set; }

        public RelayCommand ColumnReorderCommand { get; set; }

        /// <summary>
        /// The modifier may set any number of properties. Modified still fires once even if nothing
        /// changed, and it does not fire if the modifier throws.
        /// </summary>
        public void AcceptModifier(Action<IOverviewRowMutable> modifier)
        {
            modifier(this);
            _modified.OnNext(true);
        }

        public IObservable<bool> Modified { get => _modified; }

        public int SortIndex { get => _sortIndex;
            set
            {
                Set(ref _sortIndex, value);
            }
        }

        public bool IsFiltered { get => _isFiltered;  set {
                Set(ref _isFiltered, value);
            }
        }

        public IPositionData FilledPosition { get => _filledPosition;
            set
            {
                Set(ref _filledPosition, value);
            }
        }

        public IPositionData TotalPosition { get => _totalPosition;  set {
                Set(ref _totalPosition, value);
            }
        }

        /// <summary>
        /// These auto-properties, down to IsShort, raise no change notification, so bound views
        /// won't refresh when they are reassigned.
        /// </summary>
        public DateTime ExecuteTime { get; set; }
        public DateTime StopTime { get; set; }
        public DateTime SchedulerStartTime { get; set; }

        public bool IsTraded { get; set; }

        public bool IsLong { get; set; }

        public bool IsShort { get; set; }
    }
}
