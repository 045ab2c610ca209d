/*
 * A Button whose XAML part is loaded by InitializeComponent and which carries a SortDirection
 * dependency property, defaulting to Descending, for styles or bindings to read or set.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using BrideMex.Common.Enums;

namespace CyleRix.ExecutionRecord
{
    public partial class SortingButton : Button
    {
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Dependency property")]
        static SortingButton()
        {
        }

        public SortingButton()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The registered name matches the wrapper below, and XAML and bindings find the property
        /// by that name.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.Register("SortDirection", typeof(SortDirection), typeof(SortingButton), new PropertyMetadata(SortDirection.Descending));

        public SortDirection SortDirection
        {
            get { return (SortDirection)GetValue(SortDirectionProperty); }
            set { SetValue(SortDirectionProperty, value); }
        }
    }
}
