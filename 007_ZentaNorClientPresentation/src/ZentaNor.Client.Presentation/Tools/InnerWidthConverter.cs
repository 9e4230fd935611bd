/*
 * Multi-binding converter that subtracts the horizontal padding from a width, giving the width
 * left for content inside that padding; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ZentaNor.Client.Presentation.Tools
{
    public class InnerWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var width = values[0] as double?;
            var padding = values[1] as Thickness?;

            // If either binding value is not of the expected type, the "as" cast yields null and
            // the converter returns null.
            if(!width.HasValue || !padding.HasValue)
                return null;

            // Only Left and Right count, and the result is not clamped: width 200 with Left 10 and
            // Right 5 gives 185, while padding wider than the width gives a negative number.
            return width - (padding.Value.Left + padding.Value.Right);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
