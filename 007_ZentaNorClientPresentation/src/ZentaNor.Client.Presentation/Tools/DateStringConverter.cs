/*
 * Converts between date text and a nullable DateTime using invariant culture formats, so the same
 * string parses the same way on any machine.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZentaNor.Client.Presentation.Tools
{
   [ValueConversion(typeof(string), typeof(DateTime?))]
    public class DateStringConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // Null, non-string or unparsable input gives null instead of an error, and a string with
         // no zone information is read as local time.
         if (DateTime.TryParse((value as string),
             CultureInfo.InvariantCulture.DateTimeFormat,
             DateTimeStyles.AssumeLocal,
             out var result))
            return result;
         return null;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // Any value that is not a DateTime converts back to null.
         return (value as DateTime?)?.ToString(CultureInfo.InvariantCulture);
      }
   }
}
