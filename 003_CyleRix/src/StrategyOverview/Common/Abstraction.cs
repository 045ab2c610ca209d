/*
 * Declares the contracts behind a strategy overview grid: a view service, a view model, rows, a
 * dashboard, filters and columns. The service works through IDs: GetRowsAdded turns a set of
 * account IDs into lists of row IDs, each row ID has its own detail and removal streams, and the
 * dashboard stream is keyed by a set of row IDs. Details arrive as Action delegates to apply to
 * the write-only Mutable interfaces, while the readable counterparts implement
 * INotifyPropertyChanged for binding.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategyProfit.ViewModel;
using CyleRix.Utility.XamlExtension.DynamicColumn;

namespace CyleRix.StrategyOverview.Common
{
    /// <summary>
    /// Adds a sortable Title to the edit-columns command of IColumnWithMenuBase.
    /// </summary>
    public interface IColumnBase : IColumnWithMenuBase
    {
        ISortableTitle Title { get; }
    }

    /// <summary>
    /// Inside this namespace, IColumnEditService, IColumnEditStorage and IColumnSetting resolve to
    /// these declarations, not the same-named ones in the imported StrategyProfit.Interface. This
    /// service deals in column Types, with a Try-style edit returning the new list through out.
    /// </summary>
    public interface IColumnEditService
    {
        IList<Type> GetInitColumns();
        bool TryEditColumns(out IList<Type> infos);
    }

    public interface IColumnEditStorage
    {
        bool TryLoad(out IList<IColumnSetting> val);
        IList<IColumnSetting> GetDefault();
        void Save(IList<IColumnSetting> toSave);
    }

    /// <summary>
    /// IsVisibleInPopup, IsChecked and IsEnabled are independent flags, and OrderIndex gives the
    /// position.
    /// </summary>
    public interface IColumnSetting
    {
        string Description { get; }
        bool IsChecked { get; }
        bool IsEnabled { get; }
        int OrderIndex { get; }
        bool IsVisibleInPopup { get; }

    }

    public interface IColumnWithMenuBase
    {
        RelayCommand EditColumnsCommand { get; }
    }

    /// <summary>
    /// IsTraded, IsLong and IsShort share names with write-only flags on IOverviewRowMutable.
    /// </summary>
    public interface IFilterController : INotifyPropertyChanged
    {
        bool IsTraded { get; set; }
        bool IsScheduled { get; set; }
        bool IsLoss { get; set; }
        bool IsProfit { get; set; }
        bool IsLong { get; set; }
        bool IsShort { get; set; }
        string SearchText { get; set; }
    }

    /// <summary>
    /// One ISortableTitle per sortable column; positions get separate Long and Short titles,
    /// matching the two parts of IPositionData.
    /// </summary>
    public interface IOverviewColumnManager
    {
        ISortableTitle Name { get; }
        ISortableTitle TotalProfit { get; }
        ISortableTitle UnrealizedProfit { get; }
        ISortableTitle RealizedProfit { get; }
        ISortableTitle ExecuteState { get; }
        ISortableTitle Account { get; }
        ISortableTitle SchedulerInfo { get; }
        ISortableTitle TotalPosition { get; }
        ISortableTitle LongTotalPosition { get; }
        ISortableTitle ShortTotalPosition { get; }
        ISortableTitle FilledPosition { get; }
        ISortableTitle LongFilledPosition { get; }
        ISortableTitle ShortFilledPosition { get; }

    }
    /// <summary>
    /// Positions and counts are int, while the three Amount values are long and can exceed int
    /// range; IOverviewDashBoardMutable declares the same fourteen names as setters of matching
    /// types.
    /// </summary>
    public interface IOverviewDashBoard : INotifyPropertyChanged
    {
        int Profit { get; }
        int LongPosition { get; }
        long LongAmount { get; }
        int ShortPosition { get; }
        long ShortAmount { get; }
        int NetPosition { get; }
        long NetAmount { get; }
        int ExecutingCount { get; }
        int FilledPosition { get; }
        int ShortFilledPosition { get; }
        int ROI { get; }
        int AverageROI { get; }
        int MaxStrategyProfitRate { get; }
        int MaxStrategyLossRate { get; }
    }

    public interface IOverviewDashBoardMutable
    {
        int Profit { set; }
        int LongPosition { set; }
        int FilledPosition { set; }
        int ROI { set; }
        int AverageROI { set; }
        int MaxStrategyProfitRate { set; }
        int MaxStrategyLossRate { set; }
        int ExecutingCount { set; }
        int ShortPosition { set; }
        int ShortFilledPosition { set; }
        long LongAmount { set; }
        long ShortAmount { set; }
        int NetPosition { set; }
        long NetAmount { set; }
    }

    public interface IOverviewRow : INotifyPropertyChanged
    {
        RelayCommand ExecuteCommand { get; }
        RelayCommand StopCommand { get; }
        RelayCommand JumpCommand { get; }
        RelayCommand EditCommand { get; }
        RelayCommand ColumnReorderCommand { get; }

        string Name { get; }
        int TotalProfit { get; }
        IPositionData FilledPosition { get; }
        IPositionData TotalPosition { get; }
        int RealizedProfit { get; }
        int UnrealizedProfit { get; }
        ProfitExecuteState ExecuteState { get; }
        string Account { get; }
        ISchedulerInfo SchedulerInfo { get; }
    }

    /// <summary>
    /// Fed by the Action&lt;IOverviewRowMutable&gt; values from GetRowDetail. It also takes times
    /// and IsTraded, IsLong and IsShort flags the readable row lacks, and SchedulerData where that
    /// row exposes SchedulerInfo.
    /// </summary>
    public interface IOverviewRowMutable
    {
        string Name { set; }
        int TotalProfit { set; }
        IPositionData FilledPosition { set; }
        IPositionData TotalPosition { set; }
        int RealizedProfit { set; }
        int UnrealizedProfit { set; }
        ProfitExecuteState ExecuteState { set; }
        string Account { set; }
        ISchedulerData SchedulerData { set; }
        DateTime ExecuteTime { set; }
        DateTime StopTime { set; }
        DateTime SchedulerStartTime { set; }
        bool IsTraded { set; }
        bool IsLong { set; }
        bool IsShort { set; }
    }

    public interface IPositionData
    {
        int Long { get; }
        int Short { get; }
    }

    public interface ISchedulerData
    {
        bool IsScheduled { get; }
        string DateTimeString { get; }
    }

    public interface ISchedulerInfo : ISchedulerData
    {
        RelayCommand SetScheduleTimeCommand { get; }
    }
    /// <summary>
    /// IDisposable, so its owner must dispose it; AccountList is read-only while SelectedAccounts
    /// can be set.
    /// </summary>
    public interface IStrategyOverviewViewModel : INotifyPropertyChanged, IDisposable
    {
        IList<OverviewAccount> AccountList { get; }
        string SelectedMessage { get; }
        IList<OverviewAccount> SelectedAccounts { get; set; }
        IFilterController Filters { get; }
        IOverviewDashBoard DashBoard { get; }
        IOverviewColumnManager Columns { get; }
        IList<IColumnInfo> ColumnInfos { get; }
        IList<IOverviewRow> Rows { get; }
        ICollectionView CollectionView { get; }

        bool IsSelectAll { get; set; }
        bool IsRunning { get; }

        RelayCommand StopAllCommand { get; }
        RelayCommand EditColumnsCommand { get; }
    }

    /// <summary>
    /// Row-level calls take row ID strings, the element type GetRowsAdded emits, while
    /// JumpToStrategy and EditStrategy take a strategy string. ExecuteRows and StopRows report one
    /// bool for a whole ID list.
    /// </summary>
    public interface IStrategyOverviewViewService
    {
        IObservable<IList<OverviewAccount>> GetAccountList();
        IObservable<IList<string>> GetRowsAdded(HashSet<string> accountIDs);
        IObservable<Action<IOverviewRowMutable>> GetRowDetail(string rowID);
        IObservable<bool> GetRowRemoved(string rowID);
        IObservable<Action<IOverviewDashBoardMutable>> GetDashBoardDetail(HashSet<string> rowIDs);
        IObservable<bool> GetRunningState();

        bool TryModifyScheduler(string rowID, out ISchedulerData data);
        bool ExecuteRows(IList<string> rowIDs);
        bool StopRows(IList<string> rowIDs);
        void JumpToStrategy(string strategy);
        void EditStrategy(string strategy);
    }
}
