using System;
using System.Windows;
using System.Windows.Controls;
using CyleRix.StrategyTreeView.Interface;
using CyleRix.Utility;

namespace CyleRix.UserControls
{
    /// <summary>
    /// The main window's tool bar: new strategy, executing overview and font size. Its commands
    /// come from ToolBarCommand, which follows the tree's selection; it is usable only while the
    /// user is logged in.
    /// </summary>
    public partial class TopToolBar : UserControl
    {
        private readonly ToolBarCommand _command = new ToolBarCommand();
        private IXSTreeEvents _treeEvents;

        public event EventHandler XSExecutingOverviewClick;

        public TopToolBar()
        {
            InitializeComponent();
            DataContext = _command;
            IsEnabled = false;
        }

        /// <summary>
        /// Follows the tree's multi-selection, which decides whether a strategy can be created.
        /// </summary>
        public void SetTreeEvent(IXSTreeEvents treeEvents)
        {
            if (_treeEvents != null)
            {
                _treeEvents.TreeItemMultiSelected -= _command.ChangeSelected;
            }
            _treeEvents = treeEvents;
            if (_treeEvents != null)
            {
                _treeEvents.TreeItemMultiSelected += _command.ChangeSelected;
            }
        }

        public void Login()
        {
            IsEnabled = true;
        }

        public void Logout()
        {
            IsEnabled = false;
        }

        private void ExecutingOverviewButton_Click(object sender, RoutedEventArgs e)
        {
            XSExecutingOverviewClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
