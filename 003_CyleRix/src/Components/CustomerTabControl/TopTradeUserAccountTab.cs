/*
 * Follows the same pattern as the bottom tab control on a smaller scale: one labeled tab holding a
 * text block, plus an ellipsis path button left at its default layout, both added from the
 * constructor.
 */
using System.Windows.Controls;
using CyleRix.Interface;

namespace CyleRix.Components.CustomerTabControl
{
    public class TopTradeUserAccountTab : XSTabControl
    {
        public TopTradeUserAccountTab()
        {
            Initialize();
        }

        private void Initialize()
        {
            AddTabItem("統計結果", new TextBlock { Text = "123" });

            AddButton(new XSPathButton(IConType.Ellipsis, string.Empty, null));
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
