using System;
using System.Globalization;
using Newtonsoft.Json;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.Infrastructure.RequestParameters
{
    /// <summary>A named value sent in the query or the body of a request.</summary>
    public class RequestParameter<T> : IRequestParameter<T>
    {
        /// <param name="name">Name of the parameter.</param>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="isEncoded">True when the value is already URL encoded and is sent as it is.</param>
        public RequestParameter(string name, T value, bool isEncoded = false)
        {
            Name = name;
            Value = value;
            IsEncoded = isEncoded;
        }

        public string Name { get; protected set; }

        public virtual T Value { get; protected set; }

        public bool IsEncoded { get; }

        public virtual string StringValue => ToStringValue(Value);

        /// <summary>
        /// Invariant formats keep query values independent of the machine's culture, so 1.5 never
        /// turns into 1,5. Dates use the round-trip "o" format. A null value gives null, which the
        /// request builder leaves out of the query.
        /// </summary>
        private static string ToStringValue(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string text:
                    return text;
                case bool flag:
                    return flag ? "true" : "false";
                case Enum _:
                    return value.ToString();
                case DateTime date:
                    return date.ToString("o", CultureInfo.InvariantCulture);
                // This case must stay last among the typed cases: bool, Enum and DateTime are
                // IConvertible too, and would otherwise give True, the number, or a culture
                // format. Other objects are sent as JSON text.
                case IConvertible convertible:
                    return convertible.ToString(CultureInfo.InvariantCulture);
                default:
                    return JsonConvert.SerializeObject(value);
            }
        }
    }
}
