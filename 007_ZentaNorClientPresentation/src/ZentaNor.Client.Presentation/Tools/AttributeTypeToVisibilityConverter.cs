/*
 * Turns an NdAttributeType into a Visibility, so that of the two editors named by the converter
 * parameter exactly one shows: the date-range editor for DateTime, the combined lookup editor for
 * any other type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ZentaNor.Rest.Contracts.Enums.V1;

namespace ZentaNor.Client.Presentation.Tools
{
	public class AttributeTypeToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null || parameter == null)
			{
				return null;
			}

			// This is a direct unboxing cast, so a non-null value of another type throws
			// InvalidCastException.
			var attributeType = (NdAttributeType)value;

			switch ((string)parameter)
			{
				case "RangeDateEditor":
					return attributeType == NdAttributeType.DateTime
						? Visibility.Visible
						: Visibility.Collapsed;
				case "CombinedLookupEditor":
					return attributeType == NdAttributeType.DateTime
						? Visibility.Collapsed
						: Visibility.Visible;
				// An unknown editor name yields null, as a null value or parameter does.
				default:
					return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
