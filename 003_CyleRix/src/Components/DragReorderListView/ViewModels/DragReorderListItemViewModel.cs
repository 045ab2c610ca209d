/*
 * Holds the state of one row in the drag-reorder list: its text and its checked, enabled and
 * popup-visibility flags. The list view model copies these values when it snapshots rows, and
 * reads IsEnabled to decide whether a row may be a drop target.
 */
using GalaSoft.MvvmLight;

namespace CyleRix.Components.DragReorderListView.ViewModels
{
    public class DragReorderListItemViewModel : ViewModelBase
    {
        private string _description;
        private bool _isChecked;
        private bool _isEnabled;
        private bool _isVisibleInPopup;

        /// <summary>
        /// These setters write their fields directly instead of calling Set, so changes made after
        /// construction raise no property-changed notification.
        /// </summary>
        public string Description
        {
            get => _description;
            set => _description = value;
        }

        public bool IsChecked
        {
            get => _isChecked;
            set => _isChecked = value;
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => _isEnabled = value;
        }

        public bool IsVisibleInPopup
        {
            get => _isVisibleInPopup;
            set => _isVisibleInPopup = value;
        }

        public DragReorderListItemViewModel(string description,
            bool isEnabled,
            bool isChecked = false,
            bool isVisibleInPopup = true)
        {
            Description = description;
            IsEnabled = isEnabled;
            IsChecked = isChecked;
            IsVisibleInPopup = isVisibleInPopup;
        }
    }
}
