/*
 * Binds a list view to an XSUserViewModel's user collection and keeps the last item selected and
 * scrolled into view. The Start and Cancel menu handlers block on the model's tasks, and Start
 * failures are shown in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using XSLynxCompileForm.ViewModels;

namespace XSLynxCompileForm
{
    public partial class MainWindow : Window
    {
        public XSUserViewModel Model { get; } = new XSUserViewModel();

        public MainWindow()
        {
            InitializeComponent();
            listView.ItemsSource = Model.Users;
            // Every change to the collection, removals included, selects the last item. On an
            // empty list that index is -1.
            Model.Users.CollectionChanged += (sender, arg) =>
            {
                listView.SelectedIndex = listView.Items.Count - 1;
                listView.ScrollIntoView(listView.SelectedItem);
            };
        }

        private void MenuItemStartClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Model.Start().Wait();
            }
            catch (Exception ex)
            {
                // Flatten plus InnerException shows the first real failure instead of the
                // AggregateException wrapper.
                if (ex is AggregateException) ex = (ex as AggregateException).Flatten().InnerException;
                MessageBox.Show($"{ex}", ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void MenuItemCancelClick(object sender, RoutedEventArgs e)
        {
            this.Model.Cancel().Wait();
        }
    }
}
