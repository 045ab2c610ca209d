// Stand-in for the Extended WPF Toolkit's CheckComboBox: a drop-down list whose entries carry a
// check box; the checked entries are the selected items (SelectedItemsOverride when one is
// bound) and the box shows them joined by Delimiter.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// In this stub the control derives from the WPF ComboBox, unlike the toolkit, whose
    /// CheckComboBox derives from the toolkit's own Selector class.
    /// </summary>
    public class CheckComboBox : ComboBox
    {
        public static readonly DependencyProperty SelectedItemsOverrideProperty =
            DependencyProperty.Register(nameof(SelectedItemsOverride), typeof(IList), typeof(CheckComboBox),
                new PropertyMetadata(null, (d, e) => ((CheckComboBox)d).OnSelectedItemsOverrideChanged(e.OldValue as IList, e.NewValue as IList)));
        public static readonly DependencyProperty DelimiterProperty =
            DependencyProperty.Register(nameof(Delimiter), typeof(string), typeof(CheckComboBox), new PropertyMetadata(",", (d, e) => ((CheckComboBox)d).UpdateText()));

        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();
        private bool _updating;

        public CheckComboBox()
        {
            IsEditable = true;
            IsReadOnly = true;
            _selectedItems.CollectionChanged += (s, e) => OnSelectionChanged();
            var check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(ContentControl.ContentProperty, new Binding());
            check.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnItemToggled));
            check.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(OnItemToggled));
            check.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(OnItemLoaded));
            ItemTemplate = new DataTemplate { VisualTree = check };
        }

        /// <summary>
        /// A list the caller owns that takes the checked items instead of SelectedItems.
        /// </summary>
        public IList SelectedItemsOverride
        {
            get { return (IList)GetValue(SelectedItemsOverrideProperty); }
            set { SetValue(SelectedItemsOverrideProperty, value); }
        }

        public string Delimiter
        {
            get { return (string)GetValue(DelimiterProperty); }
            set { SetValue(DelimiterProperty, value); }
        }

        /// <summary>
        /// The checked items: SelectedItemsOverride when set, else the box's own list.
        /// </summary>
        public new IList SelectedItems
        {
            get { return SelectedItemsOverride ?? _selectedItems; }
        }

        private void OnSelectedItemsOverrideChanged(IList oldList, IList newList)
        {
            if (oldList is INotifyCollectionChanged oldNotify)
            {
                oldNotify.CollectionChanged -= OnOverrideCollectionChanged;
            }
            if (newList is INotifyCollectionChanged newNotify)
            {
                newNotify.CollectionChanged += OnOverrideCollectionChanged;
            }
            OnSelectionChanged();
        }

        private void OnOverrideCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnSelectionChanged();
        }

        private void OnItemLoaded(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox)sender;
            _updating = true;
            box.IsChecked = SelectedItems.Contains(box.DataContext);
            _updating = false;
        }

        private void OnItemToggled(object sender, RoutedEventArgs e)
        {
            if (_updating)
            {
                return;
            }
            var box = (CheckBox)sender;
            var item = box.DataContext;
            bool isChecked = box.IsChecked == true;
            if (isChecked && !SelectedItems.Contains(item))
            {
                SelectedItems.Add(item);
            }
            else if (!isChecked && SelectedItems.Contains(item))
            {
                SelectedItems.Remove(item);
            }
        }

        private void OnSelectionChanged()
        {
            UpdateText();
            if (ItemsSource == null && Items.Count == 0)
            {
                return;
            }
            _updating = true;
            foreach (var item in Items)
            {
                var container = ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                var box = container == null ? null : FindCheckBox(container);
                if (box != null)
                {
                    box.IsChecked = SelectedItems.Contains(item);
                }
            }
            _updating = false;
        }

        private static CheckBox FindCheckBox(DependencyObject parent)
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is CheckBox box)
                {
                    return box;
                }
                var found = FindCheckBox(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private void UpdateText()
        {
            Text = string.Join(Delimiter ?? ",", SelectedItems.Cast<object>().Select(i => i?.ToString()));
        }
    }
}
