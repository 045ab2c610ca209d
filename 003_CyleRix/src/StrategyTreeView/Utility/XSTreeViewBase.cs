/*
 * Base control that keeps the XSTreeEvents route its subclasses raise events through.
 */
using System.Windows.Controls;
namespace CyleRix.StrategyTreeView.Utility
{
    public class XSTreeViewBase : UserControl
    {
        protected XSTreeEvents EventRoute;

        public XSTreeViewBase()
        {

        }

        public void SetEventConnect(XSTreeEvents eventRoute)
        {
            // A null route keeps the previous one.
            if (eventRoute == null) { return; }
            EventRoute = eventRoute;
        }
    }
}
