/*
 * Maps a LocationNavigationSettings value to a checked state. It is checked when the bound value
 * equals the converter parameter, and checking writes the parameter back to the source.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZentaNor.Client.Presentation.Tools
{
    public class NavigationLocationToCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A failed cast, such as a null value or a parameter of another type, gives false
            // instead of breaking the binding.
            try
            {
                var location = (LocationNavigationSettings)value;
                var navLocation = (LocationNavigationSettings)parameter;
                return location == navLocation;
            }
            catch
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                return (LocationNavigationSettings)parameter;
            }
            // Unchecking leaves the source value unchanged.
            return Binding.DoNothing;
        }
    }
}
