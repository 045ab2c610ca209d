/*
 * Code-behind for the overview control: it wraps the given strategy-profit service in a view model
 * and makes that the data context before the XAML content loads.
 */
using System.Windows.Controls;
using CyleRix.StrategyProfit.ExternalService;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategyProfit.ViewModel;

namespace CyleRix.StrategyProfit.View
{
    /// <summary>
    /// Interaction logic for ProfitOverview.xaml
    /// </summary>
    public partial class ProfitOverview : UserControl
    {
        public ProfitOverviewViewModel ViewModel { get; }
        public ProfitOverview() : this(new XQStrategyProfitService())
        {
        }

        public ProfitOverview(IStrategyProfitService serv)
        {
            // Assigning first means the bindings built by InitializeComponent already find the
            // view model.
            DataContext = ViewModel = new ProfitOverviewViewModel(serv);
            InitializeComponent();
        }
    }
}
