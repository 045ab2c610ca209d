/*
 * Code-behind for a user control: it builds a view model around a strategy-profit service and
 * makes it the data context before the XAML content loads.
 */
using System.Windows.Controls;
using CyleRix.StrategyProfit.ExternalService;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategyProfit.ViewModel;

namespace CyleRix.StrategyProfit.View
{
    /// <summary>
    /// Interaction logic for ProfitDetail.xaml
    /// </summary>
    public partial class ProfitDetail : UserControl
    {
        public ProfitDetailViewModel ViewModel { get;}
        public ProfitDetail() : this(new XQStrategyProfitService())
        {
        }

        public ProfitDetail(IStrategyProfitService serv)
        {
            // The data context is set before InitializeComponent, so bindings created from the
            // XAML see the view model from the start.
            DataContext = ViewModel = new ProfitDetailViewModel(serv);
            InitializeComponent();
        }
    }
}
