/*
 * Shows a modal dialog where the user ticks columns on or off, and returns one flag per column.
 * ChooseColumn puts a ColumnChooser in a fixed-size window and gives it a ColumnChooserViewModel
 * as data context. The view model pairs each column name with its initial flag as a
 * ColumnChooserEntry, and each entry flips itself through ToggleCommand. The close command closes
 * the window and sets a local flag. The caller can then tell a close through that command from any
 * other close, which yields false and a null result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CyleRix.Properties;

namespace CyleRix.StrategyProfit.View.Component
{
	/// <summary>
	/// Interaction logic for ColumnChooser.xaml
	/// </summary>
	public partial class ColumnChooser : UserControl
	{
		public ColumnChooser()
		{
			InitializeComponent();
		}
		public static bool ChooseColumn(IEnumerable<string> columns, IEnumerable<bool> initialSettings, out IEnumerable<bool> result)
		{
			var closeCommandInvoked = false;
			var window = new Window
			{
				Title = CyleRix.Properties.Resources.ModifyField,
				Height = 576,
				Width = 816,
				ResizeMode = ResizeMode.NoResize
			};
			var vm = new ColumnChooserViewModel(columns, initialSettings, () =>
			{
				window.Close();
				closeCommandInvoked = true;
			});
			var view = new ColumnChooser() { DataContext = vm };
			window.Content = view;
			window.ShowDialog();
			if (closeCommandInvoked)
			{
				// The result is a deferred query over the entries, read in column order when it is
				// enumerated.
				result = vm.Selections.Select(i => i.IsSelected);
				return true;
			}
			result = null;
			return false;
		}

	}

	public class ColumnChooserUtility
	{
		public static bool ChooseColumn(IEnumerable<string> columns, out IEnumerable<bool> result, IEnumerable<bool> initialSettings = null)
		{
			// A null initialSettings becomes one false per column, so every entry starts unticked.
			return ColumnChooser.ChooseColumn(columns, initialSettings ??
				columns.Select(i => false), out result);
		}

	}

	class ColumnChooserViewModel
	{
		public IList<ColumnChooserEntry> Selections { get; }
		public RelayCommand _closeCommand;
		public RelayCommand CloseCommand => _closeCommand ?? (_closeCommand =
			new RelayCommand(() => { _toClose.Invoke(); }));
		System.Action _toClose;

		public ColumnChooserViewModel(IEnumerable<string> columns, IEnumerable<bool> initialSettings, System.Action toClose)
		{
			// Zip stops at the shorter sequence, so surplus names or surplus flags produce no
			// entry.
			Selections = columns.Zip(initialSettings, (name, selected) => new { Name = name, Selected = selected })
				.Select(e => new ColumnChooserEntry() { Name = e.Name, IsSelected = e.Selected })
				.ToArray();
			_toClose = toClose;
		}
	}

	class ColumnChooserEntry : ObservableObject
	{
		RelayCommand _toggleCommand;
		bool _isSelected = false;
		public bool IsSelected
		{
			get => _isSelected; set
			{
				Set(ref _isSelected, value);
			}
		}
		public string Name { get; set; }
		public RelayCommand ToggleCommand => _toggleCommand ?? (_toggleCommand = new RelayCommand(() =>
		{
			IsSelected = !IsSelected;
		}));
	}
}
