namespace CyleRix.Components.DragReorderListView.Commands
{
	using System;
	using System.Windows.Input;
	using CyleRix.Components.DragReorderListView.ViewModels;

	/// <summary>
	/// Class ItemInsertedCommand.
	/// </summary>
	/// <seealso cref="System.Windows.Input.ICommand" />
	public class ItemInsertedCommand : ICommand
    {
		/// <summary>
		/// The view model
		/// </summary>
		private readonly DragReorderListViewModel _viewModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemInsertedCommand"/> class.
		/// </summary>
		/// <param name="viewModel">The view model.</param>
		public ItemInsertedCommand(DragReorderListViewModel viewModel)
		{
			_viewModel = viewModel;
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
			// Reads both items from the view model at execution time, so they must be set before
			// the command runs; the parameter is ignored.
			_viewModel.InsertItem(_viewModel.InsertedDragReorderListItemViewModel, _viewModel.TargetDragReorderListItemViewModel);
		}
	}
}
