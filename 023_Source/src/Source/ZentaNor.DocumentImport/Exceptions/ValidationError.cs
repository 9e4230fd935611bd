/*
 * Immutable record of one failed property check: the property name, the expected and actual
 * values, and the error category, formatted for exception messages.
 */
using ZentaNor.DocumentImport.Enumerations;

namespace ZentaNor.DocumentImport.Exceptions
{
    public class ValidationError
    {
        public ValidationError(string propertyName, object expectedValue, object actualValue, ValidationErrorType type)
        {
            PropertyName = propertyName;
            ExpectedValue = expectedValue;
            ActualValue = actualValue;
            Type = type;
        }

        public string PropertyName { get; }

        public object ExpectedValue { get; }

        public object ActualValue { get; }

        public ValidationErrorType Type { get; }

        public override string ToString()
        {
            // The multi-error exception message is built from this text. A null value prints as
            // empty quotes.
            return $"PropertyName: {this.PropertyName}; ExpectedValue: '{this.ExpectedValue}'; ActualValue: '{this.ActualValue}'.";
        }
    }
}
