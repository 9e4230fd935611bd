using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZentaNor.Rest.Contracts.Helpers
{
    /// <summary>
    /// A converter for conversion enums with some invalide enum values to the format of one sample enum.
    /// </summary>
    public class UnknownEnumConverter: StringEnumConverter
    {
        /// <summary>
        /// The default value for unknown enum values.
        /// </summary>
        private readonly int defaultValue;

        /// <summary>
        /// Enum values of the specified enum type.
        /// </summary>
        private readonly dynamic enumValues;


        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownEnumConverter"/> class.
        /// </summary>
        public UnknownEnumConverter()
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownEnumConverter"/> class, using the specified default value and type.
        /// </summary>
        /// <param name="defaultValue">The default value for unknown enum values.</param>
        /// <param name="enumType">The target type.</param>
        public UnknownEnumConverter(int defaultValue, Type enumType)
        {
            this.defaultValue = defaultValue;
            // This is the OR of every declared member. For example, members 1, 2 and 4 give the
            // mask 7. Aggregate throws for an enum with no members.
            this.enumValues = Enum.GetValues(enumType).Cast<object>().Aggregate((e1, e2) => (dynamic)e1 | (dynamic)e2);
        }


        /// <summary>
        /// Determines whether the value to convert is assigned by the {HasFlags} extension method of the target enum type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>
        /// <c>true</c> if the value has a correct value, otherwise <c>false</c>.
        /// </returns>
        private bool IsFlagsValid(dynamic value)
        {
            // With the parameterless constructor, enumValues is null, so the mask is rebuilt from
            // the runtime type of each value read.
            var flags = this.enumValues ?? Enum.GetValues((Type)value.GetType()).Cast<object>().Aggregate((e1, e2) => (dynamic)e1 | (dynamic)e2);
            // HasFlag accepts any value whose bits all lie inside the mask. With mask 7, the value
            // 5 passes and 8 fails.
            return flags.HasFlag(value);
        }




        #region Public methods

        #region Overrides of StringEnumConverter

        /// <summary>
        /// Reads a value of the specified type from the JSON using the specified serializer.
        /// </summary>
        /// <param name="reader">The JSON reader.</param>
        /// <param name="objectType">The target type.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The current serializer.</param>
        /// <returns>
        /// The value read from the JSON.
        /// </returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                var reflectedValue = base.ReadJson(reader, objectType, existingValue, serializer);
                // A value with a bit outside the mask is replaced by defaultValue rather than kept
                // as an undefined number.
                return this.IsFlagsValid(reflectedValue)
                    ? reflectedValue
                    : Enum.Parse(objectType, this.defaultValue.ToString());
            }
            catch
            {
                // Any read failure, including an unknown name, yields defaultValue instead of
                // propagating.
                return Enum.Parse(objectType, this.defaultValue.ToString());
            }
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">The type of the object.</param>
        /// <returns>
        /// <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            // The converter is offered only for enums that declare defaultValue, so the fallback
            // Enum.Parse always produces a defined member.
            return base.CanConvert(objectType) && objectType.GetTypeInfo().IsEnum && Enum.IsDefined(objectType, this.defaultValue);
        }

        #endregion

        #endregion
    }
}
