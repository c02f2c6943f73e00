/*
 * Turns a list of AdditionalStatus entries into a background brush chosen by ErrorLevel. It is for
 * one-way bindings only, because ConvertBack throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Configurer.CommonObjects.DeviceInfoClasses;

namespace FenleLix.Tools
{
    public class DeviceStatusToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = value as IReadOnlyList<AdditionalStatus>;
            // A null value, or one that is not an IReadOnlyList<AdditionalStatus>, gets an empty
            // brush, as does a list with no Info, Critical or Warning entry.
            if (val == null)
                return new SolidColorBrush();

            const double opacity = 0.9;
            // The order of the tests decides the colour: Info is tested before Critical, so a list
            // holding both an Info and a Critical status gets the grey brush.
            if (val.Any(status => status.ErrorLevel == ErrorLevel.Info))
            {
                return new SolidColorBrush(Colors.DarkGray) { Opacity  = opacity };
            }
            if (val.Any(status => status.ErrorLevel == ErrorLevel.Critical))
            {
                // Unlike the other two brushes, this one keeps full opacity.
                return new SolidColorBrush(Color.FromRgb(236, 182, 182));
            }
            if (val.Any(status => status.ErrorLevel == ErrorLevel.Warning))
            {
                return new SolidColorBrush(Colors.Khaki) {Opacity = opacity};
            }
            return new SolidColorBrush();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
