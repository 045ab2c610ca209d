/*
 * An ItemsControl that adds a string Header, default empty, and a Brush HeaderBrush, default null,
 * as dependency properties that styles and bindings can set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace CyleRix.StrategyProfit.View
{
	class DashBoardGroup : ItemsControl, IDashBoardGroup
	{
		private static string HeaderDefaultValue = "";
		/// <summary>
		/// Static fields are initialized in textual order, so each default field must stay above
		/// the registration that reads it.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty = DependencyProperty
			.Register(nameof(Header), typeof(string), typeof(DashBoardGroup), new PropertyMetadata(HeaderDefaultValue));

		public string Header
		{
			get => (string)GetValue(HeaderProperty);
			set => SetValue(HeaderProperty, value);
		}

		private static Brush HeaderBrushDefaultValue = null;
		public static readonly DependencyProperty HeaderBrushProperty = DependencyProperty
			.Register(nameof(HeaderBrush), typeof(Brush), typeof(DashBoardGroup), new PropertyMetadata(HeaderBrushDefaultValue));
		public Brush HeaderBrush
		{
			get => (Brush)GetValue(HeaderBrushProperty);
			set => SetValue(HeaderBrushProperty, value);
		}
	}
}
