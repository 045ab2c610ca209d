using System;
using System.Windows.Data;
using CyleRix.StrategyProfit.Interface;

namespace CyleRix.StrategyProfit.ViewModel
{
	public partial class ProfitDetailViewModel
	{
		/// <summary>
		/// Rows follow the service's symbol profit changes; a cleared strategy loses its rows and
		/// a jump to the detail view filters on the strategy's name.
		/// </summary>
		public ProfitDetailViewModel(IStrategyProfitService service)
		{
			_service = service;
			CollectionView = CollectionViewSource.GetDefaultView(_rows);
			_newFilterUtility = new Utility.NewProfitFilterUtility<ProfitDetailRow>(CollectionView);
			_addRowPCUtility = new Utility.ProducerConsumerUtility<ProfitDetailID>(ProcessNewID);
			_service.SymbolProfitValueChange.Subscribe(e => ProfitChange(e.StrategyID, e.SymbolID));
			_service.ClearStrategyProfit.Subscribe(ClearStrategy);
			_service.OnJumpedToDetail += Jump;
		}
	}
}
