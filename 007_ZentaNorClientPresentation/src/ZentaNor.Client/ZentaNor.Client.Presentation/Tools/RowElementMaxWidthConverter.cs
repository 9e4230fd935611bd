/*
 * Computes the width left for one element in a row. It subtracts the widths of the other bound
 * elements and a fixed amount given in the parameter from a parent width. When no
 * FrameworkElements are bound, it returns double.MaxValue.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ZentaNor.Client.Presentation.Tools
{
	public class RowElementMaxWidthConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			double result = double.MaxValue;
			var list = values?.OfType<FrameworkElement>().ToList();
			if (list?.Any() == true)
			{
				// The first binding value is read as the parent width; if it is not a double,
				// MaxValue is used.
				double parentWidth = (values[0] as double?) ?? double.MaxValue;
				double additionalWidth = 0;
				// A parameter that does not parse leaves the extra width at 0.
				double.TryParse(parameter.ToString(), out additionalWidth);
				result = parentWidth - additionalWidth;
				for (var i = 0; i < list.Count; i++)
				{
					var elem = list[i];
					// Hidden elements still take up space, so only Collapsed ones are skipped.
					// Example: 600 - 40 - 100 - 150 = 310.
					if (elem.Visibility != Visibility.Collapsed)
					{
						result -= elem.ActualWidth;
					}
				}
			}

			return result;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
