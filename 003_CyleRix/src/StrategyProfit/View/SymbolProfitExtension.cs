/*
 * Declares an empty AttachedEntry for ProfitExecuteState and an attached bool NotFill, default
 * false, with the usual Get and Set accessors.
 */
using System.Windows;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategyProfit.Utility;

namespace CyleRix.StrategyProfit.View
{
	public class ProfitExecuteAttachedEntry : AttachedEntry<ProfitExecuteState>
	{
	}

	public static class SymbolProfitExtension
	{
		private static bool NotFill = false;
		/// <summary>
		/// Inherits lets a value set on an ancestor flow down to its descendants in the element
		/// tree.
		/// </summary>
		public static readonly DependencyProperty NotFillProperty = DependencyProperty.RegisterAttached(nameof(NotFill),
			typeof(bool), typeof(SymbolProfitExtension), new FrameworkPropertyMetadata(NotFill) { Inherits = true });

		public static bool GetNotFill(DependencyObject obj)
		{
			return (bool)obj.GetValue(NotFillProperty);
		}

		public static void SetNotFill(DependencyObject obj, bool value)
		{
			obj.SetValue(NotFillProperty, value);
		}
	}
}
