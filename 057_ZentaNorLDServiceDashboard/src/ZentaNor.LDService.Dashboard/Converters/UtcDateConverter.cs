/*
 * A Nancy model-binding converter that turns request strings into UTC values for DateTime and
 * nullable DateTime targets.
 */
using Nancy.ModelBinding;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZentaNor.LDService.Dashboard.Converters
{
    public class UtcDateConverter : ITypeConverter
    {
        private static readonly HashSet<Type> acceptableDateTypes = new HashSet<Type> { typeof(DateTime), typeof(DateTime?) };

        public bool CanConvertTo(Type destinationType, BindingContext context)
        {
            return acceptableDateTypes.Contains(destinationType);
        }

        public object Convert(string input, Type destinationType, BindingContext context)
        {
            // RoundtripKind keeps a Z suffix or offset in the parse result, and the null provider
            // means the current culture is used. Input that does not parse gives null instead of
            // an exception.
            if (!DateTime.TryParse(input, null, DateTimeStyles.RoundtripKind, out var date))
            {
                return null;
            }
            // A string without zone information parses with Unspecified kind, and ToUniversalTime
            // treats it as server local time, shifting it by the server's offset.
            return date.ToUniversalTime();
        }
    }
}
