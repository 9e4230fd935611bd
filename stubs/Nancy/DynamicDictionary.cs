// Stand-in for Nancy: DynamicDictionary (route parameters, Request.Query/Form, ViewBag) and DynamicDictionaryValue,
// whose conversions turn a posted string into the type the module asks for.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Globalization;

namespace Nancy
{
    /// <summary>
    /// Stores values by name regardless of case and serves them through dynamic member and index
    /// access, wrapped in a DynamicDictionaryValue, with a null-valued wrapper for a missing name;
    /// assigning a wrapper stores its inner value. The wrapper converts on demand: null or an empty
    /// string gives null or the type's default. Other text parses invariantly into enums, Guids,
    /// time spans, convertible types or through a TypeDescriptor converter. Booleans also accept
    /// "on" and "1".
    /// </summary>
    public class DynamicDictionary : DynamicObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public dynamic this[string name]
        {
            get => values.TryGetValue(name, out var value) ? value as DynamicDictionaryValue ?? new DynamicDictionaryValue(value) : new DynamicDictionaryValue(null);
            set => values[name] = value is DynamicDictionaryValue dictionaryValue ? dictionaryValue.Value : (object)value;
        }

        // Internal, so that a posted field of that name is not hidden by them in a dynamic lookup.
        internal IEnumerable<string> Keys => values.Keys;

        internal bool ContainsKey(string name) => values.ContainsKey(name);

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            result = this[Convert.ToString(indexes[0], CultureInfo.InvariantCulture)];
            return true;
        }

        public override bool TrySetIndex(SetIndexBinder binder, object[] indexes, object value)
        {
            this[Convert.ToString(indexes[0], CultureInfo.InvariantCulture)] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames() => values.Keys;
    }

    public class DynamicDictionaryValue : DynamicObject, IEquatable<DynamicDictionaryValue>
    {
        public DynamicDictionaryValue(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public bool HasValue => Value != null;

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            result = ConvertTo(binder.Type);
            return true;
        }

        internal object ConvertTo(Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (Value == null || (Value is string empty && empty.Length == 0 && type != typeof(string)))
            {
                return underlying != null || !type.IsValueType ? null : Activator.CreateInstance(type);
            }

            var target = underlying ?? type;
            if (target.IsInstanceOfType(Value))
                return Value;
            if (target == typeof(string))
                return Convert.ToString(Value, CultureInfo.InvariantCulture);
            if (target == typeof(bool))
                return ToBoolean(Value);

            var text = Convert.ToString(Value, CultureInfo.InvariantCulture);
            if (target.IsEnum)
                return Enum.Parse(target, text, true);
            if (target == typeof(Guid))
                return Guid.Parse(text);
            if (target == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (Value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return Convert.ChangeType(Value, target, CultureInfo.InvariantCulture);
            return TypeDescriptor.GetConverter(target).ConvertFromInvariantString(text);
        }

        private static bool ToBoolean(object value)
        {
            if (value is bool flag)
                return flag;
            var text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            if (bool.TryParse(text, out var parsed))
                return parsed;
            return text.Equals("on", StringComparison.OrdinalIgnoreCase) || text == "1";
        }

        public static implicit operator string(DynamicDictionaryValue value) => (string)value?.ConvertTo(typeof(string));

        public static implicit operator bool(DynamicDictionaryValue value) => !(value is null) && value.HasValue && ToBoolean(value.Value);

        public static implicit operator int(DynamicDictionaryValue value) => (int)value.ConvertTo(typeof(int));

        public static implicit operator int?(DynamicDictionaryValue value) => (int?)value?.ConvertTo(typeof(int?));

        public static implicit operator long(DynamicDictionaryValue value) => (long)value.ConvertTo(typeof(long));

        public static implicit operator double(DynamicDictionaryValue value) => (double)value.ConvertTo(typeof(double));

        public static implicit operator decimal(DynamicDictionaryValue value) => (decimal)value.ConvertTo(typeof(decimal));

        public static implicit operator Guid(DynamicDictionaryValue value) => (Guid)value.ConvertTo(typeof(Guid));

        public static implicit operator DateTime(DynamicDictionaryValue value) => (DateTime)value.ConvertTo(typeof(DateTime));

        public static implicit operator TimeSpan(DynamicDictionaryValue value) => (TimeSpan)value.ConvertTo(typeof(TimeSpan));

        public static bool operator ==(DynamicDictionaryValue value, object other)
        {
            var left = value is null ? null : value.Value;
            var right = other is DynamicDictionaryValue dictionaryValue ? dictionaryValue.Value : other;
            if (left == null || right == null)
                return left == null && right == null;
            return left.Equals(right) || string.Equals(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.Ordinal);
        }

        public static bool operator !=(DynamicDictionaryValue value, object other) => !(value == other);

        public bool Equals(DynamicDictionaryValue other) => this == other;

        public override bool Equals(object obj) => this == obj;

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => Value == null ? null : Convert.ToString(Value, CultureInfo.InvariantCulture);
    }
}
