using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using BrideMex.Common.ErrorCode;
using BrideMex.Common.StrategyTreeView;
using CyleRix.StrategyTreeView.Components;
using JalriLia;

namespace CyleRix.StrategyTreeView.Utility
{
    /// <summary>
    /// Derives from DependencyObject so that FavoriteMenuitemStatus and PushToPhoneState can be
    /// bound directly by the context menu's items. Each command pairs an action from _executer with
    /// the matching check from _canExecutes.
    /// </summary>
    public class TreeItemMenuDataContext : DependencyObject
    {
        ITreeViewCommandExecuters _executer;
        TreeViewCanExecutes _canExecutes;
        IEnumerable<StrategyTreeViewItem> _selectedItems;

        #region dependency property
        /// <summary>
        /// True when the single selected item can be starred. False when it is a strategy that is
        /// already a favourite.
        /// </summary>
        public bool FavoriteMenuitemStatus
        {
            get { return (bool)GetValue(FavoriteMenuitemStatusProperty); }
            set { SetValue(FavoriteMenuitemStatusProperty, value); }
        }

        public static readonly DependencyProperty FavoriteMenuitemStatusProperty =
            DependencyProperty.Register("FavoriteMenuitemStatus", typeof(bool), typeof(TreeItemMenuDataContext), null);

        /// <summary>
        /// True when the single selected item may be pushed to the phone, as decided by
        /// RefreshPushPhoneState.
        /// </summary>
        public bool PushToPhoneState
        {
            get { return (bool)GetValue(PushToPhoneStateProperty); }
            set { SetValue(PushToPhoneStateProperty, value); }
        }

        public static readonly DependencyProperty PushToPhoneStateProperty =
            DependencyProperty.Register("PushToPhoneState", typeof(bool), typeof(TreeItemMenuDataContext), null);
        #endregion

        private RelayCommand _openCommand;
        private RelayCommand _runCommand;
        private RelayCommand _stopCommand;
        private RelayCommand _runChildrenCommand;
        private RelayCommand _stopChildrenCommand;
        private RelayCommand _scheduleCommand;
        private RelayCommand<bool> _addOrRemoveStarCommand;
        private RelayCommand _backTestCommand;
        private RelayCommand<bool> _pushToPhoneCommand;
        private RelayCommand _editCommand;
        private RelayCommand _moveCommand;
        private RelayCommand _copyCommand;
        private RelayCommand _deleteCommand;
        private RelayCommand _renameCommand;
        private RelayCommand _exportCommand;
        private RelayCommand _addSubdirectoryCommand;
        private RelayCommand _addAutoTradeCommand;
        private RelayCommand<object> _fontSizeChangeCommand;

        public TreeItemMenuDataContext(ITreeViewCommandExecuters executer, TreeViewCanExecutes canExecutes)
        {
            if (executer == null)
                return;

            _executer = executer;
            _canExecutes = canExecutes;
        }

        /// <summary>
        /// 每次右键时触发
        /// 根据选中项目来设置menuitem的状态值
        /// </summary>
        /// <param name="target"></param>
        /// <param name="selectedItems"></param>
        public void Refresh(StrategyTreeViewItem target, IList<StrategyTreeViewItem> selectedItems = null)
        {
            // The selection is stored before Initialize runs, because Initialize reads only this
            // field and not the parameter.
            _selectedItems = selectedItems;
            _canExecutes.Refresh(target, selectedItems);
            Initialize();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Initialize()
        {
            // The favourite and push states are recomputed only for a single selection. With no
            // selection or several selected items, both dependency properties keep their earlier
            // values, and RefreshPushPhoneState is skipped, because it reads only the first item.
            if (_selectedItems != null && _selectedItems.Any())
            {
                if (_selectedItems.Count() == 1)
                {
                    // The count check above guarantees exactly one item, so FirstOrDefault never
                    // yields null here. OriginalSource itself is not checked.
                    StrategyTreeItemSource source = _selectedItems.FirstOrDefault().OriginalSource;
                    switch (source.ItemType)
                    {
                        // Directories, packages, strategy bodies and unknown types always report
                        // true, because only 策略 items are looked up in the favourite list.
                        case TreeViewItemType.目录:
                        case TreeViewItemType.策略包:
                            FavoriteMenuitemStatus = true;
                            break;
                        case TreeViewItemType.策略体:
                            FavoriteMenuitemStatus = true;
                            break;
                        case TreeViewItemType.策略:
                            List<string> favoriteList = JalriLia.JalriLia.Instance.GetFavoriteList();
                            // True means the strategy is not yet a favourite, so the menu offers
                            // to add it. False means it is already in the favourite list, so the
                            // menu offers to remove it.
                            FavoriteMenuitemStatus = !favoriteList.Contains(source.ItemId);
                            break;
                        default:
                            FavoriteMenuitemStatus = true;
                            break;
                    }
                }
                else
                    return;
            }
            else
                return;

            #region 策略与策略体收藏，推送
            // This runs after the favourite status is set, and only on the single-selection path.
            // That path ensures _selectedItems has an element for RefreshPushPhoneState to read.
            RefreshPushPhoneState();
            #endregion
        }

        /// <summary>
        /// 刷新推送可用状态
        /// </summary>
        private void RefreshPushPhoneState()
        {
            //ItemType==1,SystemType==1时，检查是否有交集
            //ItemType==1,SystemType==6时，disable
            //ItemType==3时，检查是否包含在PushList中
            StrategyTreeItemSource source = _selectedItems.FirstOrDefault().OriginalSource;
            // Only 策略包 and 策略 items change PushToPhoneState. Any other item type, or a 策略包 whose
            // SystemType is neither 我的 nor 策略库, leaves the value from the previous right-click in
            // place.
            if (source.ItemType == TreeViewItemType.策略包)
            {
                if (source.SystemType == TreeViewSystemType.我的)
                {
                    List<string> executingList = JalriLia.JalriLia.Instance.GetExecutingList(false);
                    List<string> pushList = JalriLia.JalriLia.Instance.GetPushList();
                    // For a 我的 package, push is offered only when no executing strategy is already
                    // in the push list. For example, executing {A, B} with push list {C} gives
                    // true, but executing {A, B} with push list {B} gives false. An empty
                    // executing list always gives true.
                    PushToPhoneState = !executingList.Intersect(pushList).Any() ? true : false;
                }
                else if (source.SystemType == TreeViewSystemType.策略库)
                {
                    PushToPhoneState = false;
                }
            }
            else if (source.ItemType == TreeViewItemType.策略)
            {
                List<string> pushList = JalriLia.JalriLia.Instance.GetPushList();
                // A strategy can be pushed only while its ItemId is absent from the push list.
                // This mirrors the favourite check, so the same menu item can switch between
                // adding and removing.
                PushToPhoneState = !pushList.Contains(source.ItemId);
            }
        }

        #region property
        public RelayCommand OpenCommand
        {
            get
            {
                // Every read of a command property asks WPF to re-query its CanExecute. Rebinding
                // the menu after Refresh therefore updates each item's enabled state without
                // recreating the command.
                _openCommand?.RaiseCanExecuteChanged();
                return _openCommand ?? (_openCommand = new RelayCommand(_executer.Open, _canExecutes.CanOpen));
            }
        }

        public RelayCommand RunCommand
        {
            get
            {
                _runCommand?.RaiseCanExecuteChanged();
                return _runCommand ?? (_runCommand = new RelayCommand(_executer.Run, _canExecutes.CanRun));
            }
        }

        public RelayCommand StopCommand
        {
            get
            {
                _stopCommand?.RaiseCanExecuteChanged();
                return _stopCommand = new RelayCommand(_executer.Stop, _canExecutes.CanStop);
            }
        }

        public RelayCommand RunChildrenCommand
        {
            get
            {
                _runChildrenCommand?.RaiseCanExecuteChanged();
                return _runChildrenCommand ?? (_runChildrenCommand = new RelayCommand(_executer.RunChildren, _canExecutes.CanRunChildren));
            }
        }

        public RelayCommand StopChildrenCommand
        {
            get
            {
                _stopChildrenCommand?.RaiseCanExecuteChanged();
                return _stopChildrenCommand = new RelayCommand(_executer.StopChildren, _canExecutes.CanChildrenStop);
            }
        }

        public RelayCommand ScheduleCommand
        {
            get
            {
                _scheduleCommand?.RaiseCanExecuteChanged();
                return _scheduleCommand ?? (_scheduleCommand = new RelayCommand(_executer.Schedule, _canExecutes.CanSchedule));
            }
        }

        public RelayCommand<bool> AddOrRemoveStarCommand
        {
            get
            {
                _addOrRemoveStarCommand?.RaiseCanExecuteChanged();
                // The bool parameter comes from the binding. It is paired with
                // FavoriteMenuitemStatus, so the same command handles both adding and removing a
                // star.
                return _addOrRemoveStarCommand ?? (_addOrRemoveStarCommand = new RelayCommand<bool>(_executer.AddOrRemoveStar, _canExecutes.CanAddOrRemoveStar));
            }
        }

        public RelayCommand BackTestCommand
        {
            get
            {
                _backTestCommand?.RaiseCanExecuteChanged();
                return _backTestCommand ?? (_backTestCommand = new RelayCommand(_executer.BackTest, _canExecutes.CanBackTest));
            }
        }

        public RelayCommand<bool> PushToPhoneCommand
        {
            get
            {
                _pushToPhoneCommand?.RaiseCanExecuteChanged();
                // The bool parameter is paired with PushToPhoneState and is set by the menu item
                // that invokes it.
                return _pushToPhoneCommand ?? (_pushToPhoneCommand = new RelayCommand<bool>(_executer.PushToPhone, _canExecutes.CanPushToPhone));
            }
        }


        public RelayCommand EditCommand
        {
            get
            {
                _editCommand?.RaiseCanExecuteChanged();
                return _editCommand ?? (_editCommand = new RelayCommand(_executer.Edit, _canExecutes.CanEdit));
            }
        }

        public RelayCommand MoveCommand
        {
            get
            {
                _moveCommand?.RaiseCanExecuteChanged();
                return _moveCommand ?? (_moveCommand = new RelayCommand(_executer.Move, _canExecutes.CanMove));
            }
        }

        public RelayCommand CopyCommand
        {
            get
            {
                _copyCommand?.RaiseCanExecuteChanged();
                return _copyCommand ?? (_copyCommand = new RelayCommand(_executer.Copy, _canExecutes.CanCopy));
            }
        }

        public RelayCommand DeleteCommand
        {
            get
            {
                _deleteCommand?.RaiseCanExecuteChanged();
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(_executer.Delete, _canExecutes.CanDelete));
            }
        }

        public RelayCommand RenameCommand
        {
            get
            {
                _renameCommand?.RaiseCanExecuteChanged();
                return _renameCommand ?? (_renameCommand = new RelayCommand(_executer.Rename, _canExecutes.CanRename));
            }
        }

        public RelayCommand ExportCommand
        {
            get
            {
                _exportCommand?.RaiseCanExecuteChanged();
                return _exportCommand ?? (_exportCommand = new RelayCommand(_executer.Export, _canExecutes.CanExport));
            }
        }

        public RelayCommand AddSubdirectoryCommand
        {
            get
            {
                _addSubdirectoryCommand?.RaiseCanExecuteChanged();
                return _addSubdirectoryCommand ?? (_addSubdirectoryCommand = new RelayCommand(_executer.AddSubdirectory, _canExecutes.CanAddSubdirectory));
            }
        }

        public RelayCommand AddAutoTradeCommand
        {
            get
            {
                _addAutoTradeCommand?.RaiseCanExecuteChanged();
                return _addAutoTradeCommand ?? (_addAutoTradeCommand = new RelayCommand(_executer.AddAutoTrade, _canExecutes.CanAddAutoTrade));
            }
        }

        public RelayCommand<object> FontSizeChangeCommand
        {
            get
            {
                _fontSizeChangeCommand?.RaiseCanExecuteChanged();
                return _fontSizeChangeCommand ?? (_fontSizeChangeCommand = new RelayCommand<object>(_executer.FontSizeChange, _canExecutes.CanFontSizeChange()));
            }
        }

        #endregion
    }
}
