/*
 * Code-behind for the wizard step that edits a trade script's basic settings. The constructor
 * binds each input to paths under the data context, and JumpPoints lists the places a jump list
 * can scroll to. Each clickable point pairs a title with the element to scroll to and an optional
 * action that moves focus into it. Dispose releases this view and its parameter and
 * custom-position child views.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using BrideMex.Utilities.Performance;
using CyleRix.Properties;
using CyleRix.StrategySettingWizard.Enums;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.ViewModel;
using Xceed.Wpf.Toolkit;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    /// <summary>
    /// TradeScriptBasicSettingPartView.xaml
    /// </summary>
    public partial class TradeScriptBasicSettingPartView : UserControl, IDisposable
    {
        public TradeScriptBasicSettingPartView()
        {
            InitializeComponent();

            // The step providers hand in the wizard's view model: this step shows its basic
            // settings and the trade settings' real-trade account.
            uxStrategyName.SetBinding(TextBox.TextProperty, new Binding("BasicSettingViewModel.StrategyName") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            uxComment.SetBinding(TextBox.TextProperty, "BasicSettingViewModel.Comments");
            uxScriptSearchBox.SetBinding(DataContextProperty, "BasicSettingViewModel.TradeScriptSearchViewModel");
            uxParameterView.SetBinding(DataContextProperty, "BasicSettingViewModel.ParameterViewModel");
            // The selector offers every SymbolState value and binds the chosen one to
            // ExecutingSymbol.
            uxExecutingSymbolSelector.ItemsSource = Enum.GetValues(typeof(SymbolState));
            uxExecutingSymbolSelector.SetBinding(Selector.SelectedItemProperty, "BasicSettingViewModel.ExecutingSymbol");
            uxRealTrade.ContentTemplate = (DataTemplate)Resources["RealTradeTemplate"];
            uxRealTrade.SetBinding(ContentProperty, "TradeSettingViewModel.RealTrade");
            uxTradeReportWaitingTime.SetBinding(IntegerUpDown.ValueProperty, "BasicSettingViewModel.TradeReportWaitingTime");
            // The wait-time input's enabled state follows the view model's flag, not code here.
            uxTradeReportWaitingTime.SetBinding(IsEnabledProperty, "BasicSettingViewModel.TradeReportWaitingTimeEnable.IsEnabled");
            uxCustomPositionView.SetBinding(DataContextProperty, "BasicSettingViewModel.CustomPosition.Value");
        }

        /// <summary>
        /// This is a lazy iterator, so new JumpPoint objects are made on each enumeration. Under
        /// PointsToGroup's rules, this order yields a one-item group for the strategy name, then
        /// the BasicSetting title, then a group of the script, symbol and real-trade points.
        /// </summary>
        public IEnumerable<JumpPoint> JumpPoints
        {
            get
            {
                yield return JumpPoint.CreateClickable(Properties.Resources.StrategyNameTitle, uxStrategyJumpPoint, () =>
                    {
                        uxStrategyName.SelectAll();
                        uxStrategyName.Focus();
                    });
                yield return JumpPoint.CreateNonClickable(Properties.Resources.BasicSetting);
                // Uses the label's current text as the title. Jumping here asks the search box
                // view model to focus its text.
                yield return JumpPoint.CreateClickable(uxTradeScript.Content.ToString(), uxTradeScript, () =>
                {
                    (uxScriptSearchBox.DataContext as SearchBoxViewModel).ToFocusOnText = true;
                });
                yield return JumpPoint.CreateClickable(uxExecutingSymbol.Content.ToString(), uxExecutingSymbol, null);
                yield return JumpPoint.CreateClickable(Properties.Resources.RealTradeTitle, uxRealTrade, JumpPointUtility.FocusAction(uxRealTrade));
            }
        }

        public void Dispose()
        {
            this.ClearControl();
            uxParameterView.ClearControl();
            uxCustomPositionView.ClearControl();
        }
    }
}
