/*
 * Fills a tab control with four labeled tabs, each showing a text block, and one ellipsis path
 * button stretched horizontally with a path width of 40. All of these are added once, from the
 * constructor, through the base class. GetTemporaryData returns a fixed string and SetStrategy
 * returns true.
 */
using System.Windows;
using System.Windows.Controls;
using CyleRix.Interface;

namespace CyleRix.Components.CustomerTabControl
{
    public class BottomTradeUserAccountTab : XSTabControl
    {
        public BottomTradeUserAccountTab()
        {
            Initialize();
        }

        private void Initialize()
        {
            AddTabItem("策略損益", new TextBlock { Text = "123" });
            AddTabItem("商品損益", new TextBlock { Text = "123" });
            AddTabItem("委託狀態", new TextBlock { Text = "123" });
            AddTabItem("執行紀錄", new TextBlock { Text = "123" });

            AddButton(new XSPathButton(IConType.Ellipsis, string.Empty, null) { HorizontalAlignment = HorizontalAlignment.Stretch, PathWidth = 40 });
        }

        public object GetTemporaryData()
        {
            return "123";
        }

        public bool SetStrategy(StrategyInfo info)
        {
            return true;
        }
    }
}
