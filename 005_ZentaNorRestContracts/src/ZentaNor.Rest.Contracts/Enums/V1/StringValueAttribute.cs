using System;

namespace ZentaNor.Rest.Contracts.Enums.V1
{
    /// <summary>
    ///  Decorates an enum with a string value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        /// <param name="value">The enum value.</param>
        public StringValueAttribute(string value)
        {
            // The value is stored unchecked, so a null or empty string reaches readers of
            // StringValue unchanged.
            this.StringValue = value;
        }

        /// <summary>
        /// Gets the enum value.
        /// </summary>
        public string StringValue { get; }
    }
}
