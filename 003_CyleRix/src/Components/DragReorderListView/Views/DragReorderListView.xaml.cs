namespace CyleRix.Components.DragReorderListView.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// DragReorderListView.xaml 的互動邏輯。
    /// </summary>
    public partial class DragReorderListView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DragReorderListView"/> class.
		/// </summary>
		public DragReorderListView()
		{
			// All behaviour comes from the XAML and its view model; this type adds no logic.
			InitializeComponent();
		}
	}
}
