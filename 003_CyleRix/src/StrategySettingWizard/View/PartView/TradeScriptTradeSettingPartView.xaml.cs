using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using BrideMex.Common.Entities;

using CyleRix.StrategySettingWizard.Interface;

namespace CyleRix.StrategySettingWizard.View.PartView
{
    public partial class TradeScriptTradeSettingPartView : UserControl
    {
        public TradeScriptTradeSettingPartView()
        {
            InitializeComponent();
        }
        public IEnumerable<JumpPoint> JumpPoints
        {
            get
            {
                // The first entry is a plain section heading; the entries after it jump to
                // controls in this view.
                yield return JumpPoint.CreateNonClickable(Properties.Resources.TradeSetting);
                
                // Safety takes its label from its Header and gets a focus action; default price
                // takes its label from its Content and has no action.
                yield return JumpPoint.CreateClickable(uxSafety.Header.ToString(), uxSafety, JumpPointUtility.FocusAction(uxSafety));
                yield return JumpPoint.CreateClickable(uxDefaultPrice.Content.ToString(), uxDefaultPrice, null);
            }
        }

        private void CB_Sound_Loaded(object sender, RoutedEventArgs e)
        {
            // Every sound box starts on its first item when loaded, whatever value it held before.
            if (sender is ComboBox)
                (sender as ComboBox).SelectedIndex = 0;
        }
    }
}

namespace CyleRix.StrategySettingWizard.View.PartView.TradeScriptTradeSettingPartViewExtensions
{
    public static class Extensions
    {
        /// <summary>
        /// An empty string is the default for the attached Unit property.
        /// </summary>
        static string Unit = "";
        
        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.RegisterAttached("Unit", typeof(string), typeof(Extensions), new PropertyMetadata(Unit));

        public static string GetUnit(DependencyObject obj)
        {
            return (string)obj.GetValue(UnitProperty);
        }

        public static void SetUnit(DependencyObject obj, string value)
        {
            obj.SetValue(UnitProperty, value);
        }
    }
}
