using System;
using System.Collections;
using System.Windows;
using System.Windows.Interop;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.StrategyEventArgs;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Common.XQData;
using BrideMex.Common.Trade;
using BrideMex.Signal;
using BrideMex.SSAlgorithmMiddle;
using BrideMex.Strategy;
using BrideMex.Utilities;
using BrideMex.Utilities.StrategyUtils;

using CyleRix.Components.MessageBox;
using CyleRix.Interface;
using CyleRix.Properties;
using CyleRix.ViewConfig;

using JalriLia;
using static JalriLia.ClassifyTreeManager;

namespace CyleRix.Utility
{
    /// <summary>
    /// Toolbar commands for creating a strategy and stepping the font size. They are held in
    /// dependency properties so XAML can bind to them.
    /// </summary>
    public class ToolBarCommand : DependencyObject, IToolBarCommand
    {
        #region 私有变量
        IList _selectItem;
        #endregion

        #region 构造函数

        /// <summary>
        /// The third argument keeps the delegate targets strongly referenced, so the commands stay
        /// live as long as this instance.
        /// </summary>
        public ToolBarCommand()
        {
            CreatStrategy = new RelayCommand(CreatStrategyAction, CanCreatStrategy, true);
            IncreasedFontSize = new RelayCommand(IncreasedFontSizeAction, CanIncreasedFontSize, true);
            DecreasedFontSize = new RelayCommand(DecreasedFontSizeAction, CanDecreasedFontSize, true);
        }        

        #endregion

        #region ChangSelectd
        /// <summary>
        /// Stores the tree selection that CreatStrategyAction uses to choose where the new strategy
        /// goes.
        /// </summary>
        public void ChangeSelected(object sender, TreeItemAllSelectedEventArgs e)
        {
            _selectItem = e.SelectedList;
            CreatStrategy.RaiseCanExecuteChanged();
        }
        #endregion


        #region RelayCommand属性
        public static readonly DependencyProperty CreatStrategyProperty = DependencyProperty.Register("CreatStrategy", typeof(RelayCommand),
            typeof(ToolBarCommand), null);

        public static readonly DependencyProperty IncreasedFontSizeProperty = DependencyProperty.Register("IncreasedFontSize", typeof(RelayCommand),
            typeof(ToolBarCommand), null);

        public static readonly DependencyProperty DecreasedFontSizeProperty = DependencyProperty.Register("DecreasedFontSize", typeof(RelayCommand),
            typeof(ToolBarCommand), null);

        public RelayCommand CreatStrategy
        {
            get { return (RelayCommand)GetValue(CreatStrategyProperty); }
            set { SetValue(CreatStrategyProperty, value); }
        }

        public RelayCommand IncreasedFontSize
        {
            get { return (RelayCommand)GetValue(IncreasedFontSizeProperty); }
            set { SetValue(IncreasedFontSizeProperty, value); }
        }

        public RelayCommand DecreasedFontSize
        {
            get { return (RelayCommand)GetValue(DecreasedFontSizeProperty); }
            set { SetValue(DecreasedFontSizeProperty, value); }
        }
        #endregion

        #region CreatStrategyProperty Method
        public void CreatStrategyAction()
        {
            StrategyTreeItemSource creatClassNode = null;
            // With no selection, or more than one selected item, the strategy is created under the
            // Strategy root.
            if (_selectItem == null || _selectItem.Count != 1)
            {
                creatClassNode = TreeViewManager.GetRootItemBySystemType(TreeViewSystemType.Strategy);
            }
            else
            {
                //选择了一个节点。1:用户新建，2：右键新建，3：默认工具按钮新建，建立到不同的策略分类节点上
                string itemId = _selectItem[0] as string;
                // A single selected item holds a node id. An id with no matching node cancels the
                // create.
                creatClassNode = TreeViewManager.GetTreeItemSourceById(itemId);
                if (creatClassNode == null)
                    return;

                bool isParentUserDefindClass = creatClassNode.SystemType ==
                    TreeViewSystemType.Strategy && creatClassNode.ItemType
                    == TreeViewItemType.Category;

                // Only a Strategy category can hold the new strategy. Any other selected node
                // falls back to the Strategy root.
                if (!isParentUserDefindClass)
                {
                    creatClassNode = TreeViewManager.GetRootItemBySystemType(TreeViewSystemType.Strategy);
                }
            }
            if (creatClassNode == null)
            {
                return;
            }

            XSTradeStrategy strategy;
            // The wizard is owned by the main window. A strategy is created only when the wizard
            // reports success and returns one.
            bool wizResult = WizardUtility.OpenWizard(out strategy, creatClassNode.ItemId, null, BrideMexMainWindow.Instance);

            if (wizResult && strategy != null)
            {
                TreeViewManager.CreateStrategy(creatClassNode, strategy);
                // Switches the bottom panel to its first tab after the strategy is added.
                BrideMexMainWindow.Instance.GetXSBottomTabControl().SelectedIndex = 0;
            }
        }

        public bool CanCreatStrategy()
        {
            return true;
        }
        #endregion

        #region IncreasedFontSizeProperty Method
        public void IncreasedFontSizeAction()
        {
            // The setting must be a FontSizeLevel name. Any other string leaves the size
            // unchanged.
            string fontLevel = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.FontSize);

            if (!Enum.IsDefined(typeof(FontSizeLevel), fontLevel))
            {
                return;
            }

            FontSizeLevel curLevel = (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), fontLevel);

            XSFontInfo curInfo = XSFontInfoManager.Manager.GetFontInfo(curLevel);
            XSFontInfo nextInfo = XSFontInfoManager.Manager.Next(curInfo);
            // When Next gives back the same size type there is no larger step, so no change is
            // pushed.
            if (curInfo.FontSizeType != nextInfo.FontSizeType)
            {
                ViewSettingManager.ViewSetting.PushXSFontInfoChange(this, new XSFontInfoChangeEventArgs() { NewValue = nextInfo.FontSizeType, OldValue = curInfo.FontSizeType });
            }

            // Both commands are re-queried because one step can leave or reach either end of the
            // range.
            IncreasedFontSize.RaiseCanExecuteChanged();
            DecreasedFontSize.RaiseCanExecuteChanged();
        }

        public bool CanIncreasedFontSize()
        {
            // Disabled when the setting is not a FontSizeLevel name, or when Next gives no other
            // size.
            string fontLevel = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.FontSize);

            if (!Enum.IsDefined(typeof(FontSizeLevel), fontLevel))
            {
                return false;
            }

            FontSizeLevel curLevel = (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), fontLevel);

            XSFontInfo curInfo = XSFontInfoManager.Manager.GetFontInfo(curLevel);
            XSFontInfo nextInfo = XSFontInfoManager.Manager.Next(curInfo);
            if (curInfo.FontSizeType != nextInfo.FontSizeType)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region DecreasedFontSizeProperty Method
        public void DecreasedFontSizeAction()
        {
            string fontLevel = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.FontSize);

            if (!Enum.IsDefined(typeof(FontSizeLevel), fontLevel))
            {
                return;
            }

            FontSizeLevel curLevel = (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), fontLevel);

            XSFontInfo curInfo = XSFontInfoManager.Manager.GetFontInfo(curLevel);
            // When Previous gives back the same size type there is no smaller step, so no change
            // is pushed.
            XSFontInfo preInfo = XSFontInfoManager.Manager.Previous(curInfo);
            if (curInfo.FontSizeType != preInfo.FontSizeType)
            {
                ViewSettingManager.ViewSetting.PushXSFontInfoChange(this, new XSFontInfoChangeEventArgs() { NewValue = preInfo.FontSizeType, OldValue = curInfo.FontSizeType });
            }

            IncreasedFontSize.RaiseCanExecuteChanged();
            DecreasedFontSize.RaiseCanExecuteChanged();
        }

        public bool CanDecreasedFontSize()
        {
            // Disabled when the setting is not a FontSizeLevel name, or when Previous gives no
            // other size.
            string fontLevel = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.FontSize);

            if (!Enum.IsDefined(typeof(FontSizeLevel), fontLevel))
            {
                return false;
            }

            FontSizeLevel curLevel = (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), fontLevel);

            XSFontInfo curInfo = XSFontInfoManager.Manager.GetFontInfo(curLevel);
            XSFontInfo preInfo = XSFontInfoManager.Manager.Previous(curInfo);
            if (curInfo.FontSizeType != preInfo.FontSizeType)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
