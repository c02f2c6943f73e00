using FenleLix.ViewModels;
using FenleLix.ViewModels.TreeViewModelDataTypes;
using System;
using System.Windows;
using System.Windows.Data;

namespace FenleLix.Converters
{
    public class BitMaskConverter : DependencyObject, IValueConverter
    {
        public BitMaskViewModel SourceValue
        {
            get { return (BitMaskViewModel)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        public static DependencyProperty SourceValueProperty = DependencyProperty.Register("SourceValue", typeof(BitMaskViewModel), typeof(BitMaskConverter));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var bitMask = value as BitMaskViewModel;
            // Returns null when the value is not a BitMaskViewModel.
            return bitMask?.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An edit that is no whole number (as int or as text) yields a copy of the source mask
            // instead of a new value.
            if (!int.TryParse(System.Convert.ToString(value, culture), out var mask))
            {
                return SourceValue.Clone();
            }

            // Builds the new mask from the number and the source mask.
            return new BitMaskViewModel(mask, SourceValue);
        }
    }
}
