/*
 * A two-way converter between a FixpointViewModel and decimal text. Convert scales the count by
 * 10^PointPosition and trims trailing zeros. Convert also adds a separator when the text has none.
 * ConvertBack reads typed text back into an integer count at SourceValue's point position. Any
 * failure returns a view model over SourceValue.
 */
using Configurer.CommonObjects.ValueTypes;
using FenleLix.ViewModels;
using FenleLix.ViewModels.TreeViewModelDataTypes;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FenleLix.Converters
{
    public class FixPointFloatConverter : DependencyObject, IValueConverter
    {
        public FixPoint SourceValue
        {
            get { return (FixPoint)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        public static DependencyProperty SourceValueProperty = DependencyProperty.Register("SourceValue", typeof(FixPoint), typeof(FixPointFloatConverter));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Input that is not a FixpointViewModel yields decimal zero rather than text.
            if (!(value is FixpointViewModel))
            {
                return 0m;
            }

            var fixPoint = (FixpointViewModel)value;
            // Value scaled by 10^PointPosition and printed in the binding culture with
            // -PointPosition decimals, then trailing zeros of the decimals cut; e.g. Value 1500,
            // PointPosition -3 gives "1.500" then "1.5", while PointPosition 0 keeps "1500".
            var str = (fixPoint.FixPointModel.Value * Math.Pow(10, fixPoint.FixPointModel.PointPosition)).ToString(
                $"F{-fixPoint.FixPointModel.PointPosition}", culture);
            if (fixPoint.FixPointModel.PointPosition < 0)
            {
                str = str.TrimEnd('0');
            }

            // With position 0, the text has no separator, so "1500" is shown as "1500.".
            if (str.IndexOf(culture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal) == -1)
            {
                str += culture.NumberFormat.NumberDecimalSeparator;
            }

            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var newValue = value?.ToString();

                // A null edit resets the count to 0 at the source point position.
                if (newValue == null)
                {
                    return new FixpointViewModel(new FixPoint(0, SourceValue.PointPosition));
                }

                // A typed dot is accepted as the separator in any culture.
                newValue = newValue.Replace(".", culture.NumberFormat.NumberDecimalSeparator);
                var commaIndex = newValue.IndexOf(culture.NumberFormat.NumberDecimalSeparator,
                    StringComparison.Ordinal);
                // A trailing separator gets a zero appended, so "2." is read as "2.0".
                if (commaIndex == newValue.Length - 1)
                {
                    newValue += "0";
                }

                // Text without a separator is read as whole units and scaled to a count. For
                // example, "2" at position -3 gives count 2000. Text that fails this parse falls
                // through to the steps below, and a failure there ends in the catch.
                if (commaIndex < 0)
                {
                    long result;
                    if (long.TryParse(newValue, out result))
                    {
                        return
                            new FixpointViewModel(
                                new FixPoint((long) (result*Math.Pow(10, -SourceValue.PointPosition)),
                                    SourceValue.PointPosition));
                    }
                }

                // Decimals are matched to the position. For example, "1.2345" at -3 has 4 decimals
                // and shift 1, so it is cut to "1.234" and gives count 1234. "1.5" has 1 decimal
                // and shift -2, so 15 is multiplied by 100 to give 1500.
                var decimalDigitsCount = newValue.Length - commaIndex - 1;
                var pointShift = SourceValue.PointPosition + decimalDigitsCount;
                if (pointShift > 0)
                {
                    // Surplus digits are truncated, not rounded.
                    newValue = newValue.Substring(0, newValue.Length - pointShift);
                }

                var convertResult =
                    Int64.Parse(newValue.Replace(culture.NumberFormat.NumberDecimalSeparator, String.Empty));
                if (pointShift < 0)
                {
                    // появились дополнительные десятичные нули
                    convertResult = (long) (convertResult*Math.Pow(10, -pointShift));
                }

                return new FixpointViewModel(new FixPoint(convertResult, SourceValue.PointPosition));
            }
            catch (Exception)
            {
                // Any failure, such as letters in the text or an overflow, keeps the source value.
                return new FixpointViewModel(SourceValue);
            }
        }
    }
}
