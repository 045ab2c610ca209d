/*
 * Picks the WPF data template for an auto-trade time row. When the container is a FrameworkElement
 * and the item is an AutoTradeTime whose CbxTemplate is 1, CacheTimeTemplate is returned; any
 * other container, item type or CbxTemplate value falls through to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using CyleRix.StrategySettingWizard.Interface.TradeScriptService;

namespace CyleRix.StrategySettingWizard.Utility
{
    /// <summary>
    /// 針對要顯示的簡單項目，換成指定的 ControlTemplate（ AutoTradeTimeCacheTemplate ）
    /// </summary>
    public class AutoTradeTimeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Assigned from outside, usually in XAML; if it is left unset, items with CbxTemplate 1
        /// get null.
        /// </summary>
        public DataTemplate CacheTimeTemplate { get; set; }
        public DataTemplate SeparatorTemplate { get; set; }
        public DataTemplate DefaulteTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // 只會給  FrameworkElement 和 FrameworkContentElement 使用
            var ele = container as FrameworkElement;
            if (ele != null)
            {
                var time = item as AutoTradeTime;
                if (time != null)
                {
                    switch (time.CbxTemplate)
                    {
                        //任意時間盤中觸發 選單
                        case 1:
                            return CacheTimeTemplate;
                    }

                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
