/*
 * A one-way converter that shows any value parsable as a double as a grouped whole number,
 * optionally with a leading plus sign, and shows "--" otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CyleRix.StrategyProfit.Xaml
{
    class SymbolProfitFormatConverter : IValueConverter
    {
        public bool AddPlusSign { get; set; }

        private string PlusSign(double num)
        {
            if (!AddPlusSign) return "";

            if (num > 0)
            {
                return "+";
            }
            else
            {
                return "";
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double outputNum;
            // Both parsing and formatting use the thread's current culture, not the converter's
            // culture argument.
            if (Double.TryParse(value?.ToString(), out outputNum))
            {
                string result;
                // N0 rounds away all decimals and adds group separators, so 1234.6 becomes
                // "1,235". With AddPlusSign it becomes "+1,235"; zero and negative values get no
                // plus.
                result = outputNum.ToString("N0");

                return PlusSign(outputNum) + result;
            }
            else
            {
                return "--";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
