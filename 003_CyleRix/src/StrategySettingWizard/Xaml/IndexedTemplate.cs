/*
 * Supplies WPF binding helpers for the strategy setting pages. IndexedConverter turns a bound
 * collection into IndexedItem wrappers that carry each element's position. ListTemplateSelector
 * then uses that position to choose a DataTemplate from its Templates list, so each row can use
 * its own template. The remaining types add a title converter, an error message property on a
 * content control, and attached properties carrying unit, title and header font size values for
 * XAML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interactivity;
using CyleRix.Utility;

namespace CyleRix.StrategySettingWizard.Xaml
{
	public class ListTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// Only IndexedItem values with a non-empty template list are handled here; anything
			// else falls back to the default selection.
			if (item is IndexedItem && Templates != null && Templates.Any())
			{
				var i = (item as IndexedItem).Index;

				// A negative index or one past the end uses the last template: with three
				// templates, index 5 and index -1 both get Templates[2].
				if (0 <= i && i < Templates.Count())
				{
					return Templates[i];
				}
				return Templates.Last();
			}

			return base.SelectTemplate(item, container);
		}

		public IList<DataTemplate> Templates { get; set; }
	}

	public class IndexedConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Values that are not enumerable, null included, bind as an empty sequence.
			IEnumerable<object> output = Enumerable.Empty<object>();

			if (value is IEnumerable)
			{
				// Positions count from 0 in enumeration order. Select is deferred, so the items
				// are wrapped again each time the result is enumerated. A string also passes the
				// IEnumerable check and is wrapped one char at a time.
				output = (value as IEnumerable)
					.Cast<object>()
					.Select((v, i) => new IndexedItem { Index = i, Value = v });
			}

			return output;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way only: writes back from the target yield null.
			return null;
		}
	}

	public class TradeScriptSelectedConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// value must be a bool; true appends the NotChosen text to the title.
			if ((bool)value)
			{
				return Properties.Resources.TradeStrategyTitle + Properties.Resources.NotChosen;
			}
			return Properties.Resources.TradeStrategyTitle;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	public class ValidationTextBlock : ContentControl
	{
		/// <summary>
		/// Defaults to an empty string.
		/// </summary>
		public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(
			"ErrorMessage", typeof(string), typeof(ValidationTextBlock), new PropertyMetadata(""));

		public string ErrorMessage
		{
			get { return (string)GetValue(ErrorMessageProperty); }
			set { SetValue(ErrorMessageProperty, value); }
		}
	}

	public class DebugBehavior : Behavior<RepeatButton>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
		}
	}

	public static class BasicExtension
	{
		private static string PreExecuteCountUnit = "";
		/// <summary>
		/// The metadata default comes from the field above, an empty string, read once at
		/// registration.
		/// </summary>
		public static readonly DependencyProperty PreExecuteCountUnitProperty = DependencyProperty.RegisterAttached("PreExecuteCountUnit", typeof(string), typeof(BasicExtension), new PropertyMetadata(PreExecuteCountUnit));

		public static string GetPreExecuteCountUnit(DependencyObject obj)
		{
			return (string)obj.GetValue(PreExecuteCountUnitProperty);
		}

		public static void SetPreExecuteCountUnit(DependencyObject obj, string value)
		{
			obj.SetValue(PreExecuteCountUnitProperty, value);
		}

		private static string PreExecuteCountTitle =  "";
		public static readonly DependencyProperty PreExecuteCountTitleProperty = DependencyProperty.RegisterAttached("PreExecuteCountTitle", typeof(string), typeof(BasicExtension), new PropertyMetadata(PreExecuteCountTitle));

		public static string GetPreExecuteCountTitle(DependencyObject obj)
		{
			return (string)obj.GetValue(PreExecuteCountTitleProperty);
		}

		public static void SetPreExecuteCountTitle(DependencyObject obj, string value)
		{
			obj.SetValue(PreExecuteCountTitleProperty, value);
		}
	}

	public static class PartViewExtension
	{
		private static double HeaderFontSize = 16d;
		/// <summary>
		/// Elements without their own value report 16 as their header font size.
		/// </summary>
		public static readonly DependencyProperty HeaderFontSizeProperty = DependencyProperty.RegisterAttached("HeaderFontSize", typeof(double), typeof(PartViewExtension), new PropertyMetadata(HeaderFontSize));

		public static double GetHeaderFontSize(DependencyObject obj)
		{
			return (double)obj.GetValue(HeaderFontSizeProperty);
		}

		public static void SetHeaderFontSize(DependencyObject obj, double value)
		{
			obj.SetValue(HeaderFontSizeProperty, value);
		}
	}
}
