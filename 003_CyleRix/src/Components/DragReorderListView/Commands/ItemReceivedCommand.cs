namespace CyleRix.Components.DragReorderListView.Commands
{
	using System;
	using System.Windows.Input;
	using CyleRix.Components.DragReorderListView.ViewModels;

	/// <summary>
	/// Adds the view model's incoming item to the list; the command parameter is not used.
	/// </summary>
	public class ItemReceivedCommand : ICommand
    {
		/// <summary>
		/// The drag reorder list view model
		/// </summary>
		private readonly DragReorderListViewModel _DragReorderListViewModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemReceivedCommand"/> class.
		/// </summary>
		/// <param name="DragReorderListViewModel">The drag reorder list view model.</param>
		public ItemReceivedCommand(DragReorderListViewModel DragReorderListViewModel)
		{
			_DragReorderListViewModel = DragReorderListViewModel;
		}

		/// <summary>
		/// Defines the method that determines whether the command can execute in its current state.
		/// </summary>
		/// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to <see langword="null" />.</param>
		/// <returns><see langword="true" /> if this command can be executed; otherwise, <see langword="false" />.</returns>
		public bool CanExecute(object parameter)
		{
			// Always executable, so CanExecuteChanged is never raised.
			return true;
		}

		/// <summary>
		/// Hypothetical event handler for the parent
		/// </summary>
		public event EventHandler CanExecuteChanged;

		/// <summary>
		/// The hypothetical command that the parent could execute
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public void Execute(object parameter)
		{
			// The incoming item must be set on the view model before executing, since only that
			// property is read.
			_DragReorderListViewModel.AddItem(_DragReorderListViewModel.IncomingDragReorderListItemViewModel);
		}
	}
}
