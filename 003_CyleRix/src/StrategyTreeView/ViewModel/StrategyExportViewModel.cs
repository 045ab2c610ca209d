/*
 * Holds the options and counters an export view binds to: several on/off flags, a password string,
 * and the visibility and counts of search results and selections. Each value is a WPF dependency
 * property on a DependencyObject, so it must be read and written on the thread that created the
 * object, and bindings are told of every change. Only the constructor sets a value. All the others
 * keep their registered defaults until the owner or a two-way binding changes them.
 */
using System.Windows;

namespace CyleRix.StrategyTreeView.ViewModel
{
    public class StrategyExportViewModel : DependencyObject
    {
        public StrategyExportViewModel()
        {
            // SearchInfo has no default in its registration, which would leave it Visible, so it
            // is hidden here until something else sets it.
            SearchInfo = Visibility.Collapsed;
        }
        /// <summary>
        /// The bool flags below are registered without metadata, so each starts as false.
        /// </summary>
        public bool RefDependencyFunction
        {
            get { return (bool)GetValue(RefDependencyFunctionProperty); }
            set { SetValue(RefDependencyFunctionProperty, value); }
        }

        public static readonly DependencyProperty RefDependencyFunctionProperty =
            DependencyProperty.Register("RefDependencyFunction", typeof(bool), typeof(StrategyExportViewModel));

        public bool IncludeFilterStock
        {
            get { return (bool)GetValue(IncludeFilterStockProperty); }
            set { SetValue(IncludeFilterStockProperty, value); }
        }

        public static readonly DependencyProperty IncludeFilterStockProperty =
            DependencyProperty.Register("IncludeFilterStock", typeof(bool), typeof(StrategyExportViewModel));

        public bool CannotViewCode
        {
            get { return (bool)GetValue(CannotViewCodeProperty); }
            set { SetValue(CannotViewCodeProperty, value); }
        }

        public static readonly DependencyProperty CannotViewCodeProperty =
            DependencyProperty.Register("CannotViewCode", typeof(bool), typeof(StrategyExportViewModel));

        public bool OldStylePath
        {
            get { return (bool)GetValue(OldStylePathProperty); }
            set { SetValue(OldStylePathProperty, value); }
        }

        public static readonly DependencyProperty OldStylePathProperty =
            DependencyProperty.Register("OldStylePath", typeof(bool), typeof(StrategyExportViewModel));

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public static readonly DependencyProperty IsPasswordProperty =
            DependencyProperty.Register("IsPassword", typeof(bool), typeof(StrategyExportViewModel));

        /// <summary>
        /// Starts as null, not empty, so readers must handle null until something sets it.
        /// </summary>
        public string PasswordCode
        {
            get { return (string)GetValue(PasswordCodeProperty); }
            set { SetValue(PasswordCodeProperty, value); }
        }

        public static readonly DependencyProperty PasswordCodeProperty =
            DependencyProperty.Register("PasswordCode", typeof(string), typeof(StrategyExportViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Starts as Visible because it has no metadata, unlike SearchInfo, which the constructor
        /// collapses.
        /// </summary>
        public Visibility SearchResultVisibility
        {
            get { return (Visibility)GetValue(SearchResultVisibilityProperty); }
            set { SetValue(SearchResultVisibilityProperty, value); }
        }

        public static readonly DependencyProperty SearchResultVisibilityProperty =
            DependencyProperty.Register("SearchResultVisibility", typeof(Visibility), typeof(StrategyExportViewModel));

        /// <summary>
        /// An int registered with no metadata, so it starts at 0.
        /// </summary>
        public int SearchCount
        {
            get { return (int)GetValue(SearchCountProperty); }
            set { SetValue(SearchCountProperty, value); }
        }

        public static readonly DependencyProperty SearchCountProperty =
            DependencyProperty.Register("SearchCount", typeof(int), typeof(StrategyExportViewModel));

        public Visibility SearchInfo
        {
            get { return (Visibility)GetValue(SearchInfoProperty); }
            set { SetValue(SearchInfoProperty, value); }
        }

        public static readonly DependencyProperty SearchInfoProperty =
            DependencyProperty.Register("SearchInfo", typeof(Visibility), typeof(StrategyExportViewModel));

        /// <summary>
        /// The selection count is kept as a string, not a number, so the owner formats it before
        /// setting it. It starts as null.
        /// </summary>
        public string SelectedCount
        {
            get { return (string)GetValue(SelectedCountProperty); }
            set { SetValue(SelectedCountProperty, value); }
        }

        public static readonly DependencyProperty SelectedCountProperty =
            DependencyProperty.Register("SelectedCount", typeof(string), typeof(StrategyExportViewModel), new PropertyMetadata(null));
    }
}
