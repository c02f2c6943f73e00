/*
 * Returns true only when the value is an int point position from -1 to -5, that is one to five
 * decimals. A null, a non-int or any other position gives false.
 */
using System;
using System.Globalization;
using Jalmenex.UI.Framework.Converters;

namespace FenleLix.Converters {
    public class FixPointPositionToTemplateTrigger : BaseMarkupCoverter<FixPointPositionToTemplateTrigger> {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {

            int pointPosition;
            if (value is int) {
                pointPosition = (int)value;
            } else {
                return false;
            }

            return pointPosition < 0 && pointPosition > -6;
        }

    }
}
